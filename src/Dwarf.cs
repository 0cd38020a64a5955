/*
 * Dwarf enemy that moves in tweened steps rather than every frame. Start randomizes accessories on
 * both the body and bones skeletons, stores the skeleton's time scale in currentTimeScale and
 * starts looping walking. Each start of a walking entry calls OneMove, which tweens one
 * walkingDistance step along transform.right and queues the next walking entry.
 */
using UnityEngine;
using Spine.Unity;

public class Dwarf : Enemy {
	public AnimationCurve movementCurve;
	public float walkingDistance;

	private void OneMove () {
		if (!isDead && !isKilling) {
			enemySkeleton.timeScale = currentTimeScale;
			// Dividing by currentTimeScale shortens the step when boosted: walkingTime 1.2 with a
			// boost of 1.5 gives 0.8 s.
			LeanTween.move(gameObject, transform.position + walkingDistance * transform.right, walkingTime/currentTimeScale).setEase(movementCurve);
			enemySkeleton.state.AddAnimation(0, "walking", true, 0);
		}
	}

	// Use this for initialization
	private void Start () {
        enemy = gameObject;
        tweenMovement = true;
        stateMovement.Add("headshot death", 0);
        stateMovement.Add("body death", 0);
        stateMovement.Add("<none>", 0);
        stateMovement.Add("kill player 1", 0);
        stateMovement.Add("walking", speed);
        SetSkeletonAnimations(false);
        SetSkin();
		// Clears the hat on both skeletons before RandomAttachment, which may then leave the slot
		// empty.
		enemySkeleton.skeleton.SetAttachment ("hat1", null);
		enemyBonesSkeleton.skeleton.SetAttachment ("hat1", null);
		RandomAttachment("glasses", true);
		RandomAttachment("beard1", false);
		RandomAttachment("hat1", true);
		DisableBones();
        SpawnEnemyAtPoint();
        currentTimeScale = enemySkeleton.timeScale;
        enemySkeleton.state.Start += StartWalking;
        enemySkeleton.state.SetAnimation(0, "walking", true);
    }

	public void StartWalking (Spine.AnimationState state, int trackIndex) {
		if (state.GetCurrent(trackIndex).ToString () == "walking") {
			OneMove ();
		}
	}

	private void Update () {
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		OnDeathStop ();
	}
}
