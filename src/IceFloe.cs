using UnityEngine;

public class IceFloe : MonoBehaviour {




	public float speed;     // speed of the right to left movement

    public Transform thisTransform;

	// Use this for initialization
	void Awake () {
        thisTransform = transform; 
	}

 

    void OnEnable ()
	{
        // Registration is skipped when no manager instance exists; removal below uses the same
        // check.
        if(BackgroundObjectsManager.Instance != null)
		BackgroundObjectsManager.Instance.iceFloes.Add(this);

	}

	void OnDisable ()
	{
        if (BackgroundObjectsManager.Instance != null)
		BackgroundObjectsManager.Instance.iceFloes.Remove(this);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Move to the left, independent to platform speeds
		
		if(speed != 0f)
		{
			// Speed is in world units per second; a floe with zero speed never moves or wraps.
			transform.position += Vector3.left * speed * Time.deltaTime;
		}
		
		// Reset position once we are far away
		
		 if(transform.position.x < -1000 && speed != 0f) 
		transform.position += new Vector3(10000, 0, 0);
	}
	
}
