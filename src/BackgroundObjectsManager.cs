/*
 * Moves and pulses background objects each frame: stars breathe in size, clouds drift left by an
 * episode-specific rule, and ice floes drift left and wrap. The lists are created empty in Awake,
 * and Update acts only on what gets added to them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundObjectsManager : MonoBehaviour 
{
	public static BackgroundObjectsManager Instance;

	public List<Star> stars;
	public List<Cloud> clouds;
	public List<IceFloe> iceFloes;

	//"temp" object reference for use within Update
	Star temp1;
	Cloud temp2;
	IceFloe temp3;

	//Star vars
	float scale;

	int episode;

	Vector3 tempVec1 = new Vector3 (2500f, 0f, 0f);
	Vector3 tempVectorIceFloe = new Vector3 (10000f, 0f, 0f);

	void Awake() 
	{
		Instance = this;

		stars = new List<Star>();
		clouds = new List<Cloud>();
		iceFloes = new List<IceFloe>();

		episode = int.Parse (Utils.CurrentEpisode ());
	}
		
	void Update () 
	{
		for (int i = 0; i < stars.Count; i++) 
		{
			temp1 = stars [i];

			// Scale swings 0.2 either side of startScale, and the per-star random value offsets
			// the phase so stars pulse out of step.
			scale = temp1.startScale + 0.2f * Mathf.Sin (Time.time + temp1.random);

			temp1.thisTransform.localScale = new Vector2 (scale, scale);
		}

		for (int i = 0; i < clouds.Count; i++) 
		{
			temp2 = clouds [i];

			// Only episodes 1, 3, 6 and 7 move clouds.
			if (episode == 1) {
				// Destroyed clouds stay in the list but compare equal to null, so they are
				// skipped.
				if (temp2 != null) {
					temp2.thisTransform.position += Vector3.left * Time.deltaTime * temp2.speed;

					if (temp2.thisTransform.position.x < -700f) 
					{
						Destroy (temp2.gameObject);
					}
				}
			} else if (episode == 3) {
				if (temp2.speed != 0) {
					temp2.thisTransform.position += Vector3.left * temp2.speed * Time.deltaTime;	
				}

				// Clouds with zero speed never wrap; moving ones jump 2500 units right once their
				// local x is below -1250.
				if (temp2.thisTransform.localPosition.x < -1250f && temp2.speed != 0) {
					temp2.thisTransform.localPosition += tempVec1;
				}
			} else if (episode == 6 || episode == 7) {
				if (temp2.speed != 0) {
					temp2.thisTransform.position += Vector3.left * temp2.speed * Time.deltaTime;	
				}

				// Clouds reappear 100 units beyond the right camera collider once they pass 100
				// units left of the left one.
				if (temp2.thisTransform.position.x < temp2.leftCameraCollider.position.x - 100f && temp2.speed != 0) {
					temp2.thisTransform.position = new Vector3 (temp2.rightCameraCollider.position.x + 100f, temp2.thisTransform.position.y, temp2.thisTransform.position.z);
				}
			}
		}

		for (int i = 0; i < iceFloes.Count; i++) 
		{
			temp3 = iceFloes [i];

			if (temp3.speed != 0) {
				temp3.thisTransform.position += Vector3.left * temp3.speed * Time.deltaTime;	
			}

			// Moving ice floes jump 10000 units right once x drops below -1000.
			if (temp3.thisTransform.position.x < -1000f && temp3.speed != 0) {
				temp3.thisTransform.position += tempVectorIceFloe;
			}
		}
	}
}
