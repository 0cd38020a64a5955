using UnityEngine;

public class SnowParticleMovement : MonoBehaviour {

    public float movementTime;

	// Use this for initialization
	void Start ()
    {
        // Swings 100 units left and back endlessly over movementTime each way.
        LeanTween.moveX(gameObject, transform.position.x - 100, movementTime).setLoopType(LeanTweenType.pingPong).setEase(LeanTweenType.easeInOutCubic);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
