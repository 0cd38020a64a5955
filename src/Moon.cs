using UnityEngine;

public class Moon : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        float x = transform.localPosition.x - Time.deltaTime * 5f;
        // Parabola peaking at y 250 at x 0; at x ±500 y is about 173.5. Moves left 5 units per
        // second.
        float y = -0.000306122f * x * x + 250f;
        transform.localPosition = new Vector3(x, y, 10f);

    }
}
