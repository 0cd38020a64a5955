/*
 * Shuttles the object along world x between its start and a point 460 units away. Start fixes both
 * ends from the initial direction, and Update moves it each frame.
 */
using UnityEngine;
using System;

public class DjTurretMovement : MonoBehaviour
{
	public bool isMoving;
	public float speed;
	public float direction;
	private Vector3 minPosition;
	private Vector3 maxPosition;
	private string side;

	public DjTurretMovement ()
	{
	}

	private void Movement()
	{
		if (isMoving) {
			// With direction -1 at Start and x 0, max is -460; R2 then turns right below -460 and
			// left above 0.
			if (side == "R2") {
				if (direction == -1f) {
					if (transform.position.x < maxPosition.x) {
						direction = 1f;
					}
				}
				if (direction == 1f) {
					if (transform.position.x > minPosition.x) {
						direction = -1f;
					}
				}
			} else if (side == "L2") {
				if (direction == 1f) {
					if (transform.position.x > maxPosition.x) {
						direction = -1f;
					}
				}
				if (direction == -1f) {
					if (transform.position.x < minPosition.x) {
						direction = 1f;
					}
				}
			}
			transform.position += Vector3.right * Time.deltaTime * speed * direction;
		}
	}

	private void Start ()
	{
		minPosition = transform.position;
		float dist = 460;
		maxPosition = minPosition + Vector3.Scale(Vector3.right,new Vector3(dist * direction,0,0));
		side = name.Split ('_') [1];
	}

	private void Update ()
	{
		Movement ();
	}
}
