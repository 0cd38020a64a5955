/*
 * Fires a Licht ray after waiting to the end of its first frame. Unless the game is in the death
 * state, it plays a sound, matches the player's rotation, tweens along its right axis by a
 * level-chosen distance and time, then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class LichtRay : MonoBehaviour {
	
	public int level;
    public int side;
	public float distance1;
	public float time1;
	public float distance2;
	public float time2;
	public float distance3;
	public float time3;

	TrailRenderer trail;
	Vector3 startPosition;
	Transform directionTransform;
    int test;

    public bool otherSide;

    void InactivateObject(){
		Destroy(gameObject);
    }

    void Start () {

		StartCoroutine(StartLichtRay());
	}

	IEnumerator StartLichtRay(){

        yield return new WaitForEndOfFrame();

		if (GM.Instance.getState () != GM.States.death) {

			name = "LichtRay";

			Utils.FSound ("licht ray");
			trail = GetComponent<TrailRenderer> ();
			trail.sortingLayerName = "Bullet";

			GetComponent<Renderer> ().sortingLayerName = "Bullet";

			startPosition = transform.position;

			// Level 2 or 3 picks the matching pair, and any other level uses the first. For
			// example, level 2 with otherSide, distance2 300 and time2 0.4 moves 300 units along
			// -right and is destroyed at 0.5 seconds.
			float lichtRayTime = time1;
			float lichtRayDistance = distance1;

			if (level == 2) {
				lichtRayTime = time2;
				lichtRayDistance = distance2;
			} else if (level == 3) {
				lichtRayTime = time3;
				lichtRayDistance = distance3;
			}

            if (otherSide) {

                lichtRayDistance *= -1f;
            }

			transform.rotation = Utils.Player().transform.rotation;

			LeanTween.move(gameObject, transform.right * lichtRayDistance + startPosition, lichtRayTime).setEase(LeanTweenType.easeOutQuint);

            Invoke("InactivateObject", lichtRayTime + 0.1f);
		}

	}
		
	void Update () { 

	}
}
