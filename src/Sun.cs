using UnityEngine;

public class Sun : MonoBehaviour {

    public float gradientTime;

	// Use this for initialization
	void Start ()
    {
        // 20000 units over 5000 s, about 4 units per second.
        LeanTween.moveLocal(gameObject, transform.position - new Vector3(20000f, 0, 0), 5000);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
