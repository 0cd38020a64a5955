/*
 * Renamed to LichtColumn and drawn on the Bullet sorting layer, it moves vertically by speed units
 * per second and is destroyed after 3 seconds.
 */
using UnityEngine;

public class LichtColumn : MonoBehaviour {

	TrailRenderer trail;
	public float speed;

	void Start () {

        name = "LichtColumn";

		Utils.FSound("licht column");
		trail = GetComponent<TrailRenderer>();
		trail.sortingLayerName = "Bullet";

		GetComponent<Renderer>().sortingLayerName = "Bullet";

		Destroy (gameObject, 3f);
	}

	void LateUpdate () {

		transform.position = new Vector3(transform.position.x, transform.position.y + speed*Time.deltaTime, transform.position.z); //Licht Rain hit test
		
	}
}
