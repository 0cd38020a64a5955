/*
 * Walrus variant that alternates walking steps with cannon volleys instead of taking a slide path.
 * On the listed rocket stages, each start of a walking entry reaches StartWalking. That handler
 * either tweens one step and queues the next walking entry, or on every walkingCannonChange-th
 * time runs FireRoutine. The "fire cannon" animation event then spawns a rocket in FireCannon.
 * walkingLoops and instantiatedRockets are shared by these handlers, and new volleys stop once
 * maxInstantiatedRockets is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class DasWalrusRocket : DasWalrus {
	public EyeRocket rocketPrefab;
	private Transform rocketTransform;
	private int walkingLoops;
	private int instantiatedRockets;	
	public int walkingCannonChange;
	public int maxInstantiatedRockets;
	public float movementDistance;

    // Use this for initialization
    private void Start () {
		enemy = gameObject;
		// skeleton data
		enemySkeleton = GetComponent<SkeletonAnimation>();
		// Negated for the left side, so OneMove's subtraction moves the walrus the other way.
		if (side == "L") {
			movementDistance *= -1;
		}
		SetSkeletonAnimations(false);
		SetSkin();
		DisableBones ();
		SpawnEnemyAtPoint ();
		state = "up";
		rocketTransform = gameObject.transform.Find ("CannonFollower/MissilePosition");
		if (isWalrusRocketStage()) {
			enemySkeleton.state.Start += StartWalking;
			enemySkeleton.state.SetAnimation(0, "walking", true);
		}
		// Subscribed on every stage, so a rocket spawns whenever an animation raises "fire cannon"
		// while the walrus is alive and not killing.
		enemySkeleton.state.Event += FireCannon;
	}

	private bool isWalrusRocketStage () {
		if (Utils.CurrentLevelStage () == "5.1_1" || Utils.CurrentLevelStage () == "5.1_4" || Utils.CurrentLevelStage () == "5.1_5" || Utils.CurrentLevelStage () == "5.2_4"
			|| Utils.CurrentLevelStage () == "6.1_1" || Utils.CurrentLevelStage () == "6.1_3" || Utils.CurrentLevelStage () == "6.2_3" || Utils.CurrentLevelStage () == "6.3_4") {
			return true;
		} else {
			return false;
		}
	}

	private void CannonRotation(float rotation) {
		enemySkeleton.skeleton.FindBone("cannon bone").rotation = rotation;
	}

	/// <summary>
	/// Tweens the cannon bone from 170 to 110 degrees and opens it on track 1, then fires after 1.5
	/// s. One second later it swings back and closes, and after another second it restarts looping
	/// walking on track 0, whose start resumes the StartWalking chain. A dead or killing walrus
	/// skips each later step.
	/// </summary>
	private IEnumerator FireRoutine () {
		LeanTween.value(gameObject, CannonRotation, 170, 110, 1f).setEase(LeanTweenType.linear);
		enemySkeleton.state.SetAnimation(1, "cannon open", false);
		yield return new WaitForSeconds(1.5f);
		if (!isDead && !isKilling) { 
			enemySkeleton.state.SetAnimation(1, "cannon fire", false);
		}
		yield return new WaitForSeconds (1f);
		if (!isDead && !isKilling) {
			LeanTween.value(gameObject, CannonRotation, 110, 170, 1f).setEase(LeanTweenType.linear);
			enemySkeleton.state.SetAnimation(1, "cannon close", false);
		}
		yield return new WaitForSeconds (1);
		if (!isDead && !isKilling) {
			enemySkeleton.state.SetAnimation (0, "walking", true);
		}
	}

	private void OneMove () {
		if (!isDead && !isKilling) {
			LeanTween.moveX(gameObject, transform.position.x - movementDistance, 1.167f).setEase(LeanTweenType.easeInOutSine);           
			enemySkeleton.state.AddAnimation(0, "walking", true, 0);
		}
	}

	public void FireCannon (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if (e.ToString () == "fire cannon" && !isDead && !isKilling) {
			EyeRocket rocketInstance = Object.Instantiate(rocketPrefab);
			rocketInstance.transform.position = rocketTransform.position;
			// Resets the marker's rotation before copying it, so each rocket spawns unrotated.
			rocketTransform.rotation = Quaternion.Euler(0, 0, 0);
			rocketInstance.transform.rotation = rocketTransform.rotation;
			rocketInstance.targetPosition = transform.Find("RocketTargetPosition");
			instantiatedRockets++;
		}
	}

	public void StartWalking (Spine.AnimationState state, int trackIndex) {
		if (state.GetCurrent(trackIndex).ToString ().Split(',')[0] == "walking") {
			walkingLoops++;
			// With walkingCannonChange 3, the first two walking starts each make a step and the
			// third clears track 0 and fires, after which the counter restarts at zero. A
			// walkingCannonChange of zero makes the modulo throw.
			if (walkingLoops % walkingCannonChange == 0 && instantiatedRockets < maxInstantiatedRockets) {
				enemySkeleton.state.ClearTrack(0);
				StartCoroutine(FireRoutine());
				walkingLoops = 0;
			} else {
				OneMove ();
			}
		}
	}

	private void Update () {
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		OnDeathStop();
	}
}
