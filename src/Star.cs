/*
 * Pulses the object's size each frame, keeping its scale within 0.2 of the starting x scale.
 */
using UnityEngine;

public class Star : MonoBehaviour {


    public float random;

	public float startScale;

    public Transform thisTransform;

	// Use this for initialization
	void Awake () {
        thisTransform = transform;
	}
	
	void Start ()    
    {
		 // A random phase offset, so separate instances pulse out of step.
		 random=Random.Range(0, 3.14f);
		startScale = transform.localScale.x;
		
	
	}


	void Update ()
	{
		float scale=startScale+0.2f*Mathf.Sin(Time.time+random);
		transform.localScale = new Vector2(scale,scale);
	}


}
