/*
 * Moves the object left in local space at movementSpeed per second and resets it to
 * startPosition's local position whenever a level loads.
 */
using UnityEngine;

public class StratusMovement : MonoBehaviour {

    public Transform startPosition;
    public float movementSpeed;

    void OnLevelWasLoaded ()
    {
        transform.localPosition = startPosition.localPosition;
    }

	// Update is called once per frame
	void Update ()
    {
        transform.localPosition += Vector3.left * Time.deltaTime * movementSpeed;
	}
}
