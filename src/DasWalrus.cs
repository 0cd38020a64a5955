/*
 * Drives a walrus enemy on three listed stages. It steps left until it nears a stage-specific path
 * start, then slides along a fixed Bezier path, takes to the air and drops to the floor for its
 * kill animation. Start places it and picks walrusPathStart. Update watches the position and
 * switches the shared state string from "up" to "slide" once. The EnableTweenPath coroutine then
 * runs the path tween, the animations and the "air" state on timers, skipping each timed step once
 * state reads "death".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class DasWalrus : Enemy {
	/// <summary>
	/// Phase string shared with the coroutine: "up" while stepping, "slide" once the path is
	/// triggered, "air" after the jump.
	/// </summary>
	public string state;
	/// <summary>
	/// Set only for the three stages below; Update's path logic runs only on those same stages.
	/// </summary>
	private Vector3 walrusPathStart;
	// Use this for initialization
	private void Start () {
		enemy = gameObject;
		// skeleton data
		enemySkeleton = GetComponent<SkeletonAnimation>();
		SetSkeletonAnimations(false);
		SetSkin();
		DisableBones ();
		SpawnEnemyAtPoint ();
		// The path points in EnablePath are offsets from this start, so one path shape serves all
		// three stages.
		if (Utils.CurrentLevelStage() == "2.1_3") {
			walrusPathStart = new Vector3 (4260, 241f, 0f);
		} else if (Utils.CurrentLevelStage () == "2.2_4") {
			walrusPathStart = new Vector3 (6174, 241f, 0f);
		} else if (Utils.CurrentLevelStage () == "5.2_2") {
			walrusPathStart = new Vector3 (3326, 302f, 0f);
		}
		state = "up";
	}

	private void EnablePath () {
		// The path lasts 3 seconds. The ease curve below covers about 82% of the path by 60% of
		// the time, creeps to about 88% by 95%, then finishes.
		float time = 3;
		// LeanTween reads the sixteen points as four Bezier segments of four points each. Each
		// segment's last point repeats as the next one's first (x-324, y-425 appears twice), which
		// keeps the path continuous. The walrus starts 122 units below walrusPathStart and ends
		// about 973 units left of it and 491 below, turned along the curve by the orient settings.
		LeanTween.move(gameObject,new Vector3[]{
			new Vector3(walrusPathStart.x, walrusPathStart.y -122 ,0),
			new Vector3(walrusPathStart.x - 39 , walrusPathStart.y - 354,0),
			new Vector3(walrusPathStart.x - 76, walrusPathStart.y - 124,0),
			new Vector3(walrusPathStart.x - 324 , walrusPathStart.y - 425,0),
			new Vector3(walrusPathStart.x - 324 , walrusPathStart.y - 425,0),
			new Vector3(walrusPathStart.x - 526.3f , walrusPathStart.y - 422.5f,0),
			new Vector3(walrusPathStart.x - 409.49997f , walrusPathStart.y - 446.3f,0),
			new Vector3(walrusPathStart.x - 631.8f , walrusPathStart.y - 374.3f,0),
			new Vector3(walrusPathStart.x - 631.8f , walrusPathStart.y - 374.3f,0),
			new Vector3(walrusPathStart.x - 801.9f , walrusPathStart.y - 291.19998f,0),
			new Vector3(walrusPathStart.x - 705.2f , walrusPathStart.y - 338.8f,0),
			new Vector3(walrusPathStart.x - 900.30005f , walrusPathStart.y - 255.6f,0),
			new Vector3(walrusPathStart.x - 900.30005f , walrusPathStart.y - 255.6f,0),
			new Vector3(walrusPathStart.x - 919.5f , walrusPathStart.y - 406.40002f,0),
			new Vector3(walrusPathStart.x - 1015.9f , walrusPathStart.y - 235.29999f,0),
			new Vector3(walrusPathStart.x - 972.99994f , walrusPathStart.y - 491,0),
		
		}, time).setOrientToPath(true).setOrientToPath2d(true)
		.setEase(new AnimationCurve(new Keyframe[] {new Keyframe(0.00144091f, -0.002209067f),
			new Keyframe(0.01688118f, -0.001362436f),
			new Keyframe(0.03010621f, -0.0002756611f), 
			new Keyframe(0.04186451f, 0.001074222f), new Keyframe(0.05947805f, 0.003963867f), 
			new Keyframe(0.07718405f, 0.008173741f), new Keyframe(0.09410238f, 0.01368531f), 
			new Keyframe(0.1095051f, 0.02018536f), new Keyframe(0.1255565f, 0.02867514f), 
			new Keyframe(0.144697f, 0.0413848f),	new Keyframe(0.1594628f, 0.05332964f), 
			new Keyframe(0.1741386f, 0.06723148f), new Keyframe(0.1888724f, 0.08339044f), 
			new Keyframe(0.1996567f, 0.09671271f), new Keyframe(0.2104589f, 0.1113976f), 
			new Keyframe(0.2257812f, 0.1389174f), new Keyframe(0.2392708f, 0.1715801f),
			new Keyframe(0.2524196f, 0.209687f), new Keyframe(0.2666366f, 0.2564059f), 
			new Keyframe(0.2750666f, 0.2861941f), new Keyframe(0.2870988f, 0.3306293f), 
			new Keyframe(0.2984792f, 0.3739654f), new Keyframe(0.3126264f, 0.428383f), 
			new Keyframe(0.325795f, 0.4783162f), new Keyframe(0.3361795f, 0.5163621f), 
			new Keyframe(0.3480957f, 0.5577189f), new Keyframe(0.361012f, 0.5987507f),
			new Keyframe(0.3714252f, 0.6281779f), new Keyframe(0.3838919f, 0.6581922f), 
			new Keyframe(0.3954263f, 0.6800365f), new Keyframe(0.4034525f, 0.6914194f), 
			new Keyframe(0.4182118f, 0.7084411f), new Keyframe(0.4316962f, 0.7226099f), 
			new Keyframe(0.4408886f, 0.7315446f), new Keyframe(0.4592617f, 0.7477253f), 
			new Keyframe(0.4704816f, 0.756557f), new Keyframe(0.4860597f, 0.7675776f), 
			new Keyframe(0.4985912f, 0.7754546f), new Keyframe(0.5110298f, 0.7824533f),
			new Keyframe(0.5234044f, 0.7886489f), new Keyframe(0.5366892f, 0.7944998f),
			new Keyframe(0.5499973f, 0.7995875f), new Keyframe(0.5653362f, 0.8045701f), 
			new Keyframe(0.5808809f, 0.8087367f), new Keyframe(0.5955213f, 0.81193f), 
			new Keyframe(0.6116863f, 0.8147276f), new Keyframe(0.6264296f, 0.8166954f), 
			new Keyframe(0.6455407f, 0.8185451f), new Keyframe(0.6602594f, 0.8195333f),
			new Keyframe( 0.6757038f,0.8202506f), new Keyframe(0.6904019f, 0.8207126f), 
			new Keyframe(0.7132036f, 0.8211868f), new Keyframe(0.7264389f, 0.8214222f), 
			new Keyframe(0.7484962f, 0.8219338f), new Keyframe(0.7683493f, 0.822712f), 
			new Keyframe(0.7845126f, 0.8237042f), new Keyframe(0.799956f, 0.8250546f),
			new Keyframe(0.817632f,0.8272023f),
			new Keyframe(0.8315864f, 0.8294336f), new Keyframe(0.8521823f, 0.833746f),
			new Keyframe(0.8719881f, 0.8392107f), new Keyframe(0.8866936f, 0.8442155f),
			new Keyframe(0.9014325f, 0.8501278f), new Keyframe(0.9101892f, 0.8540975f), 
			new Keyframe(0.9234118f, 0.8607814f), new Keyframe(0.9381926f, 0.8692988f),
			new Keyframe(0.9525642f, 0.8787078f), new Keyframe(0.9675459f, 0.907759f),
			new Keyframe(0.9772446f, 0.938341f), new Keyframe(0.9851896f, 0.964014f),
			new Keyframe(0.9926977f, 0.9847862f), new Keyframe(1.001435f, 0.9999791f)}));
	}
	/// <summary>
	/// Timeline from the trigger in Update: at 1.167 s, matching the last 40-unit step, the path
	/// starts with slide, slide, jump and air queued on track 0. One second later state becomes
	/// "air", and 1.2667 s after that, at about 3.43 s, the kill animation plays. The 3 s path
	/// began at 1.167 s, so the cancel there cuts it off about 2.27 s in.
	/// </summary>
	private IEnumerator EnableTweenPath () {
		yield return new WaitForSeconds (1167/1000f);
		if (state != "death") {
			EnablePath ();
			enemySkeleton.state.SetAnimation (0, "slide", false);
			enemySkeleton.state.AddAnimation (0, "slide", false, 0f);
			enemySkeleton.state.AddAnimation (0, "jump", false, 0f); 
			enemySkeleton.state.AddAnimation (0, "air", false, 0f);
		}
		// 3F / 3 is one second.
		yield return new WaitForSeconds (3F / 3);
		if (state != "death") {
			state = "air";
		}
		yield return new WaitForSeconds (1.2667f);
		if (state != "death") {
			enemySkeleton.state.SetAnimation (0, "kill player", false);
            // Stops the unfinished path tween so the drop below alone controls the position.
            LeanTween.cancel(gameObject);
			if (Utils.CurrentLevelStage () == "2.1_3" || Utils.CurrentLevelStage() == "2.2_4" || Utils.CurrentLevelStage() == "5.2_2") {
				// Drops to 15 units above the point Utils.FindFloor returns, with easeInExpo
				// keeping the start slow and speeding up at the end.
				Vector3 floorPosition = Utils.FindFloor ();
				LeanTween.moveY (gameObject, floorPosition.y + 15, 0.6667f).setEase(LeanTweenType.easeInExpo);
			}
		}
	}

	/// <summary>
	/// This declaration hides Enemy.OnDeathStop, so calls to OnDeathStop from DasWalrus and its
	/// subclasses reach this version. It acts only in the death state, ignores beforeDeath, and
	/// leaves a killing walrus running.
	/// </summary>
	public void OnDeathStop () {
		if (GM.Instance.getState () == GM.States.death && !isKilling) {
			speed = 0;
			enemySkeleton.timeScale = 0;
			if (LeanTween.isTweening (gameObject)) {
				LeanTween.cancel (gameObject);
			}
		}
	}

	// Update is called once per frame
	private void Update () {
		// Removes a walrus that has fallen far below the level.
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		if (Utils.CurrentLevelStage () == "2.1_3" || Utils.CurrentLevelStage () == "2.2_4" || Utils.CurrentLevelStage () == "5.2_2") {
			// When the skeleton reports no animation, it plays one walking cycle and steps 40
			// units left over the same 1.167 s.
			if (enemySkeleton.state.ToString () == "<none>" && state == "up") {
				enemySkeleton.state.SetAnimation (0, "walking", false);
				LeanTween.moveX (gameObject, transform.position.x - 40, 1.167f).setEase (LeanTweenType.easeInOutSine);
			}
			// Triggers once, because setting state to "slide" stops this test from passing again.
			// On stage 2.1_3 it fires when x is at most 4300, and the last 40-unit step brings the
			// walrus close to 4260, the x of the path's first point.
			if (transform.position.x <= walrusPathStart.x + 40 && state == "up") {
				state = "slide";
				enemySkeleton.state.SetAnimation (0, "before slide", false);
				LeanTween.moveX (gameObject, transform.position.x - 40, 1.167f).setEase (LeanTweenType.easeInOutSine);
				StartCoroutine (EnableTweenPath ());
			}
        }
        OnDeathStop();
	}
}
