/*
 * Walrus variant whose movement Start picks by stage. On four stages it plays two pre-slide
 * cycles, then loops the slide while one 7.5 s tween carries it 1750 units along its negative
 * right axis. On three others it loops walking, and each "push" animation event moves it 110
 * units. Update only culls it and calls DasWalrus.OnDeathStop.
 */
using UnityEngine;
using Spine.Unity;

public class DasWalrusSkater : DasWalrus {
	// Use this for initialization
	private void Start () {
		enemy = gameObject;
		// skeleton data
		enemySkeleton = GetComponent<SkeletonAnimation>();
		stateMovement.Add("before slide", 100);
		stateMovement.Add("slide", 300);
		SetSkeletonAnimations(false);
		SetSkin();
		DisableBones ();
		SpawnEnemyAtPoint ();
		state = "slide";
		enemySkeleton.state.Event += Push;
		if (Utils.CurrentLevelStage () == "3.1_2" || Utils.CurrentLevelStage() == "5.1_2" || Utils.CurrentLevelStage() == "5.2_3" || Utils.CurrentLevelStage() == "6.3_3") {
			enemySkeleton.state.SetAnimation (0, "before slide", false);
			enemySkeleton.state.AddAnimation (0, "before slide", false, 0f);
			enemySkeleton.state.AddAnimation (0, "slide", true, 0f);
			// easeInCubic starts slowly and accelerates, so most of the 1750 units are covered
			// late in the 7.5 s.
			LeanTween.move (gameObject, transform.position - transform.right * 1750f, 7500/1000F).setEase(LeanTweenType.easeInCubic);
		} else if (Utils.CurrentLevelStage () == "3.1_4" || Utils.CurrentLevelStage () == "5.1_3" || Utils.CurrentLevelStage() == "6.3_2") {
			enemySkeleton.state.SetAnimation (0, "walking", true);
		}
	}

	private void Climbing () {
		LeanTween.move(gameObject, transform.position - transform.right * 100, 1.333f).setEase(LeanTweenType.easeOutBack);
	}

	public void Push (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if (e.ToString () == "push") {
			// easeOutBack overshoots the 110-unit target slightly before settling.
			LeanTween.move(gameObject, transform.position - transform.right * 110, 1.3f).setEase(LeanTweenType.easeOutBack);
		}
	}

	private void Update () {
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		OnDeathStop ();
	}
}
