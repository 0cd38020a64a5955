using UnityEngine;

public class LichtRain : MonoBehaviour {

	TrailRenderer trail;
	public float speed;

	void Start () {
		
		trail = GetComponent<TrailRenderer>();
		trail.sortingLayerName = "Bullet";

		GetComponent<Renderer>().sortingLayerName = "Bullet";
	}
	

	void Update () {

		transform.position = new Vector3(transform.position.x, transform.position.y + speed*Time.deltaTime, transform.position.z); //Licht Rain hit test
		// Called every frame, but each call only schedules destruction 5 seconds from that frame,
		// so the object lives until 5 seconds after its last update.
		Destroy (gameObject, 5f); //to loook fantastic with any fps
	}
}
