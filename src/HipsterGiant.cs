/*
 * Giant that walks in a straight line through MovementLine every frame, with a random beard and
 * glasses that may be left empty.
 */
using UnityEngine;
using Spine.Unity;

public class HipsterGiant : Enemy {
	// Use this for initialization
	private void Start () {
		enemy = gameObject;
		// Every animation it can show has an entry; only walking moves it, while the hit, death
		// and kill entries hold it still.
		stateMovement.Add("walking", speed);
		stateMovement.Add("death", 0);
		stateMovement.Add("body hit", 0);
		stateMovement.Add("hit death", 0);
		stateMovement.Add("body death", 0);
		stateMovement.Add("headshot death", 0);
		stateMovement.Add("kill player 1", 0);
		stateMovement.Add("<none>", 0);
		SetSkeletonAnimations(true);
		SetSkin ();
		RandomAttachment ("beard", true);
		RandomAttachment ("glasses", true);
		DisableBones();
		SpawnEnemyAtPoint ();
	}

	// Update is called once per frame
	private void Update () {
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		MovementLine ();
        OnDeathStop();
    }
}
