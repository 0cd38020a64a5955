/*
 * Scrolls a cloud left at speed units per second, with behaviour set by the episode. In episode
 * "1" it is destroyed past x -700. In "3" it wraps local x forward by 2500. In "6" it jumps from
 * 100 left of the left off-screen collider to 100 right of the right one. Other episodes leave it
 * still.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {

    public float speed;
    public Transform leftCameraCollider;
    public Transform rightCameraCollider;
    public Transform thisTransform;

    void Awake () {
        thisTransform = transform;
        leftCameraCollider = Camera.main.transform.Find("OffScreenColliders/LeftCollider");
        rightCameraCollider = Camera.main.transform.Find("OffScreenColliders/RightCollider");
    }
	
	// Update is called once per frame
	void Update () {
        if (Utils.CurrentEpisode() == "1")
        { 
            transform.position += Vector3.left * Time.deltaTime * speed;

            if (transform.position.x < -700)
            {
                Destroy(gameObject);
            }
        }
        else if (Utils.CurrentEpisode() == "3")
        {
            if (speed != 0)
            {
                transform.position += Vector3.left * speed * Time.deltaTime;
            }
            //Wenn die Wolke außerhalb der Kamera ist
            if (transform.localPosition.x < -1250 && speed != 0)
            {
                // For example, a local x of -1260 becomes 1240. No wrap happens while speed is 0.
                transform.localPosition += new Vector3(2500,0,0);
            }
        }
        else if (Utils.CurrentEpisode() == "6")
        {
            if(speed != 0)
            {
                transform.position += Vector3.left * speed * Time.deltaTime;
            }
            if (transform.position.x < leftCameraCollider.position.x - 100 && speed != 0)
            {
                // Only x is reset; y and z stay the same.
                transform.position = new Vector3(rightCameraCollider.position.x + 100,transform.position.y,transform.position.z);
            }
        }
    }
}
