/*
 * Fish enemy of two kinds chosen by stage: "bucket" fish skip SpawnEnemyAtPoint, while "alone"
 * fish spawn normally and move in fixed jumps. While the fish is alive, Update gives an alone fish
 * one walking cycle and a shift by distance whenever its skeleton has no animation. It also
 * freezes any fish the first time isKilling is set. FishToHeadMovement tweens the fish onto a head
 * in 0.5 s.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class FishAlone : Enemy {
	public float distance;
	private bool inHead;
	public string type;

	public void FishToHeadMovement (Transform headTransform) {
		LeanTween.move(gameObject, headTransform.position, 500/1000F);
	}

	private IEnumerator SetPosition () {
		yield return new WaitForFixedUpdate ();
		transform.position += Vector3.left * distance;
	}

	private void SetMovement () {
		enemySkeleton.state.SetAnimation(0, "walking", false);
		// Moves instantly rather than by tween; distance is negated for the left side, so there
		// the jump goes right.
		transform.position += Vector3.left * distance;
	}
		
	// Use this for initialization
	private void Start () {
		enemy = gameObject;
		if (Utils.CurrentLevelStage () == "1.2_4" || Utils.CurrentLevelStage () == "5.2_1" || Utils.CurrentLevelStage() == "6.1_3") {
			type = "bucket";
		} else {
			type = "alone";
		}
		SetSkeletonAnimations (false);
		SetSkin ();
		DisableBones ();
		if (type != "bucket") {
			SpawnEnemyAtPoint();
		}
		if (side == "L") {
			distance *= -1;
		}
	}

        // Update is called once per frame
        private void Update () {
		if (!isDead) {
			if (enemySkeleton.state.ToString () == "<none>" && !isKilling && type == "alone") {
				SetMovement ();
			} else if (isKilling && !inHead) {
				// inHead makes the freeze happen only once.
				inHead = true;
				LeanTween.cancel (gameObject);
				enemySkeleton.timeScale = 0;
			}
          OnDeathStop();
        }
    }
}
