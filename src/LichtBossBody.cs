/*
 * Drives the body of a multi-phase boss fight using Spine skeleton animations and LeanTween
 * motion. The attack loop runs as chained coroutines: AttackExecutionRoutine picks the next attack
 * from part and attackNumber, and each attack coroutine calls it again when done, unless part has
 * changed meanwhile. From part 2 on, a mirrored copy of the body is instantiated and driven by
 * this same component through the SetAnimations, AddAnimations and ClearAnimations helpers.
 * ChangeColliders periodically hands the switches and hatch between the two bodies. The public hit
 * methods (SwitchBodyHit, HatchHit, LaserColliderHitBody, Knockback) feed back into the loop
 * through the shared knockbackHit, isLaserAttack and part fields, and ChangePart advances the
 * phase or starts the death sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;

public class LichtBossBody : LichtBoss {
	/// <summary>
	/// cloneSkeleton is set only once CloneLichtBossBody has run, and every use of it is guarded by
	/// a check on clone.
	/// </summary>
	private SkeletonAnimation bodySkeleton;
	private SkeletonAnimation cloneSkeleton;
	/// <summary>
	/// Rest position under the scene root: the body bobs around its height, ChangePart returns the
	/// body here, and the clone's rest spot is this point mirrored about the camera's x.
	/// </summary>
	private Transform startBodyTransform;
	private Transform instantiatePowerBall;
	private GameObject chest;
	private GameObject switch1;
	private GameObject switch2;	
	private GameObject hatch;

	/// <summary>
	/// The clone's switch and hatch objects, found in CloneLichtBossBody; SwitchesMovement swaps
	/// their state with switch1, switch2 and hatch.
	/// </summary>
	private GameObject cloneSwitch1;
	private GameObject cloneSwitch2;
	private GameObject cloneHatch;

	private GameObject clone;
	/// <summary>
	/// Whichever body, this one or clone, currently carries the live switches, hatch and laser
	/// collider; ChangeColliders flips it.
	/// </summary>
	private GameObject original; 
	/// <summary>
	/// Remembers which body opened the laser, so LaserColliderHitGeneral closes that one even if
	/// original has flipped since.
	/// </summary>
	private GameObject originalLaser; 

	/// <summary>
	/// Set in SwitchBodyHit and cleared by CloseSwitch1/2; the hatch opens only while both are
	/// true.
	/// </summary>
	private bool isSwitchHit1 = false;
	private bool isSwitchHit2 = false;

	/// <summary>
	/// True from the start of LaserAttackBody until LaserColliderHitGeneral; LaserAttackBody checks
	/// it after turning its head to abort, and Knockback and ChangePart use it to shut the laser.
	/// </summary>
	private bool isLaserAttack = false;

	/// <summary>
	/// Every rocket spawned by InstantiateRocketNew is kept here so LichtBossDeath can explode
	/// those still alive.
	/// </summary>
	private List<EyeRocket> rockets = new List<EyeRocket>();


	private LichtBoss lichtBoss;

	/// <summary>
	/// 0 before the fight and after KillPlayer, then 1 to 3. Each attack coroutine takes it as
	/// startPart and only continues the loop if it is unchanged, so changing part ends the current
	/// chain.
	/// </summary>
	private int part = 0;
	/// <summary>
	/// Counts attacks within a part; ChangePart resets it to 0 and AttackExecutionRoutine
	/// increments it before choosing, so the first attack of a part is number 1.
	/// </summary>
	private int attackNumber = 0;
	/// <summary>
	/// Holds the head angle last written by HeadRotation, so return tweens start from wherever the
	/// head currently is; poseHeadRotation is the setup-pose angle read in Start.
	/// </summary>
	private float bodyHeadRotation = 0f;
	private float poseHeadRotation;
	/// <summary>
	/// Tracked per body so each arm tween starts from that body's current arm angle.
	/// </summary>
	private float missileArmRotation;
	private float missileArmRotationClone;
	private float missileArmStartRotation;

	/// <summary>
	/// Laser ray and end-point objects under the scene root, one pair per body; LaserEnabled
	/// toggles them.
	/// </summary>
	private GameObject hitBody;
	private GameObject rayBody;
	private GameObject hitClone;
	private GameObject rayClone;

	/// <summary>
	/// Captured in Start; LaserEnabled(false) snaps the hit objects back here.
	/// </summary>
	private Vector3 hitBodyStartPosition;
	private Vector3 hitCloneStartPosition;

	public EyeRocket rocketPrefab;
	
	/// <summary>
	/// Set by Knockback and cleared at the start of each AttackExecutionRoutine call; attack
	/// coroutines poll it to skip their remaining steps.
	/// </summary>
	public bool knockbackHit = false;
	/// <summary>
	/// Set when a phase-change hit interrupts an attack with the head turned; ChangePart then
	/// tweens the head back to the pose after its hit animation.
	/// </summary>
	private bool headAngleNotStraight = false;
	/// <summary>
	/// SetSlotsNew empties any slot whose name matches a key here.
	/// </summary>
	private Dictionary<string, string> originalSlots = new Dictionary<string, string> 
		{
			{"top_shell_clone", "top_shell_clone"},
			{"bottom_shell_clone", "bottom_shell_clone"},
			{"bottom_trigger_off", "bottom_trigger_off"},
			{"top_trigger_off", "top_trigger_off"}
		};
	
	/// <summary>
	/// Looks up children by fixed paths, so a renamed child makes Find return null and the
	/// following .gameObject access throw. Must run before any attack, since the arm angles, hit
	/// start positions and pose head angle are captured here.
	/// </summary>
	void Start () {
		// The LichtBoss on the scene root supplies the hit counters, powerball prefab and
		// powerball speed read elsewhere in this class.
		lichtBoss = transform.root.GetComponent<LichtBoss>();

		this.original = this.gameObject;
		this.bodySkeleton = this.GetComponent<SkeletonAnimation>();
		this.chest = transform.Find ("Chest").gameObject;
		this.startBodyTransform = transform.root.Find("StartBodyPosition");
		this.instantiatePowerBall = transform.Find("HeadFollower/InstantiatePowerBall");
		this.switch1 = chest.transform.Find ("Switch1").gameObject;
		this.switch2 = chest.transform.Find ("Switch2").gameObject;
		this.hatch = chest.transform.Find ("Hatch").gameObject;

		this.hitBody = transform.root.Find("HitBody").gameObject;
		this.rayBody = transform.root.Find("RayBody").gameObject;
		this.hitClone = transform.root.Find("HitClone").gameObject;
		this.rayClone = transform.root.Find("RayClone").gameObject;

		missileArmStartRotation = -28.12f;
		missileArmRotation = missileArmStartRotation;
		missileArmRotationClone = missileArmStartRotation;

		this.hitBodyStartPosition = hitBody.transform.position;
		this.hitCloneStartPosition = hitClone.transform.position;

		// Resets the slots to setup pose and clears the clone-only slots, so the main body starts
		// without clone parts.
		this.SetSlotsNew(bodySkeleton);
		poseHeadRotation = bodySkeleton.skeleton.FindBone("head").rotation;
		
		// Only this body's AnimationState is subscribed; the clone raises no callbacks here, so
		// Complete and LichtBossEvents react to this body's animations alone.
		this.bodySkeleton.state.Complete += new Spine.AnimationState.CompleteDelegate (Complete);
		this.bodySkeleton.state.Event += LichtBossEvents;
	}

	/// <summary>
	/// Setting part to 0 makes every running attack coroutine fail its part check, so the loop
	/// stops after the current step; cancelling the tweens stops bobbing and stepping.
	/// </summary>
	public void KillPlayer() {

		Debug.Log("test");

		LeanTween.cancel(gameObject);

		this.bodySkeleton.state.SetAnimation(0, "body kill player", false);
		this.part = 0;
	}

	/// <summary>
	/// Matches on the string forms of the event and the animation state; each death event starts a
	/// particle effect and a camera shake, and "boss blood 1" also deactivates the boss panel.
	/// </summary>
	public void LichtBossEvents(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(e.ToString() == "smoke particles" && state.ToString() == "body showoff") {
			HUD.Instance.RefillBossHealth();
		}
		if(state.ToString() == "lichtboss death") {
			 if(e.ToString() == "smoke particles") {
				transform.Find("HeadFollower/SmokeParticles").GetComponent<ParticleSystem>().Play();
				Camera.main.GetComponent<CameraScript>().DoBossShake(18f, .2f, Vector3.zero);
			} else if(e.ToString() == "boss blood 1") {
				HUD.Instance.DeactivateBossPanel();
				transform.Find("NeckFollower/BloodParticles").GetComponent<ParticleSystem>().Play();
				Camera.main.GetComponent<CameraScript>().DoBossShake(18f, .2f, Vector3.zero);
			} else if(e.ToString() == "boss blood 2") {
				transform.Find("ArmFollower/BloodParticles").GetComponent<ParticleSystem>().Play();
				Camera.main.GetComponent<CameraScript>().DoBossShake(18f, .2f, Vector3.zero);
			} else if(e.ToString() == "screenshake now") {
				Camera.main.GetComponent<CameraScript>().DoBossShake(18f, .2f, Vector3.zero);
				Utils.FSound("boss death ground hit");
			}	
		}
	}
	
	/// <summary>
	/// Enters part 1 after half a second; the first attack is picked 2 s later, while the hover and
	/// trigger loops and the bobbing start at once.
	/// </summary>
	public IEnumerator GeneralBodyStart() {
		yield return new WaitForSeconds(.5f);
		this.part = 1;

		StartCoroutine(AttackExecutionRoutine(2f));

		SetAnimations(9, "hover loop", true);

		SetAnimations(1, "up trigger loop", true);
		SetAnimations(2, "bottom trigger loop", true);

		RoutineBodyMovement(0);
	}

	/// <summary>
	/// Plays "before body showoff" for delay seconds, then "body showoff" for 5.5 s, then
	/// GeneralBodyStart, so the first attack is chosen delay + 8 s after the call (5.5 + 0.5 + 2).
	/// </summary>
	public IEnumerator Showoff(float delay) {

		bodySkeleton.state.SetAnimation(0, "before body showoff", false);

		yield return new WaitForSeconds(delay);

		bodySkeleton.state.SetAnimation(0, "body showoff", false);

		yield return new WaitForSeconds(5.5f);

		StartCoroutine(GeneralBodyStart());
	}

	/// <summary>
	/// Enters part 2 directly: makes the clone, hands it the switches through
	/// ChangeColliders(true), starts the attack loop and, after 1 s, the bobbing; collider swapping
	/// begins after 5 s.
	/// </summary>
	private void StartWithPart2() {
		part = 2;

		attackNumber = 0;
		
		CloneLichtBossBody();
		
		ChangeColliders(true);

		StartCoroutine(AttackExecutionRoutine(2f));

		RoutineBodyMovement(1f);
		
		StartCoroutine(RoutineCollliderChange(5f));
	}

	/// <summary>
	/// SetSlotsToSetupPose first restores every slot's default attachment, then the loop clears the
	/// slots listed in originalSlots; ChangeSlots uses this to turn the body receiving the switches
	/// back into a plain body.
	/// </summary>
	private void SetSlotsNew(SkeletonAnimation originalSkeleton) {
		originalSkeleton.skeleton.SetSlotsToSetupPose();
		ExposedList<Slot> slots = originalSkeleton.skeleton.slots;		

		foreach(Slot slot in slots) {
			string slotName = slot.ToString();

        	if (originalSlots.ContainsKey(slotName)) {
        		originalSkeleton.skeleton.SetAttachment(slotName, null);
        	}
		}
	}

	/// <summary>
	/// if(clone) is false both before cloning and after the clone object is destroyed, so these
	/// helpers work in every part; the clone gets the same track, name and loop flag.
	/// </summary>
	private void SetAnimations(int track, string name, bool loop) {
		bodySkeleton.state.SetAnimation(track, name, loop);
		if(clone) {
			cloneSkeleton.state.SetAnimation(track, name, loop);
		}
	}

	private void AddAnimations(int track, string name, bool loop) {
		bodySkeleton.state.AddAnimation(track, name, loop, 0);
		if(clone) {
			cloneSkeleton.state.AddAnimation(track, name, loop, 0);
		}
	}

	private void ClearAnimations(int track) {
		bodySkeleton.state.ClearTrack(track);

		if(clone) {
			cloneSkeleton.state.ClearTrack(track);
		}
	}

	/// <summary>
	/// Two chained Y tweens: first to the rest height over 0.5 s, then an endless ping-pong between
	/// that height and 30 units lower, 1 s per leg. Both are shifted by delay so a caller can let
	/// another tween finish first. They run on the body objects, so LeanTween.cancel on those stops
	/// the bobbing.
	/// </summary>
	private void RoutineBodyMovement(float delay) {
		LeanTween.moveY(gameObject, startBodyTransform.position.y, .5f).setEase(LeanTweenType.easeInSine).setDelay(delay);
		if(clone) {
			LeanTween.moveY(clone, startBodyTransform.position.y, .5f).setEase(LeanTweenType.easeInSine).setDelay(delay);
		}

		// The extra 0.5 s delay starts the ping-pong exactly when the first tween ends, so it bobs
		// from the rest height.
		LeanTween.moveY(gameObject, startBodyTransform.position.y - 30, 1).setEase(LeanTweenType.easeInOutSine).setLoopType(LeanTweenType.pingPong).setRepeat(-1).setDelay(.5f + delay);
		if(clone) {
			LeanTween.moveY(clone, startBodyTransform.position.y - 30, 1).setEase(LeanTweenType.easeInOutSine).setLoopType(LeanTweenType.pingPong).setRepeat(-1).setDelay(.5f + delay);
		}

	}

	/// <summary>
	/// The chosen attack calls back here with delay 0 when it finishes, which forms the loop.
	/// attackNumber is bumped and the player distance measured before the wait, so the choice uses
	/// positions at call time.
	/// </summary>
	private IEnumerator AttackExecutionRoutine(float delay) {
		attackNumber++;

		int attackNumberMaxPart1 = 7;
		int attackNumberMaxPart2 = 12;

		float stepLength = 80;
		float stepTime = 3;

		// Part 1 example: attacks 2, 4 and 6 are powerballs; 1, 3, 5 and every attack from 7 on
		// are steps.
		int attackModulo2 = attackNumber % 2;
		int attackModulo4 = attackNumber % 4;

		knockbackHit = false;

		float distanceLimitX = 450f;
		// Signed, so it is positive only while the boss is at a greater x than the player; in
		// parts 2 and 3 anything but a step needs it above 450, otherwise the boss just steps.
		float distance = (transform.position.x - Utils.Player().transform.position.x);

		yield return new WaitForSeconds(delay);

		if(part == 1) {
			if(attackNumber < attackNumberMaxPart1 && attackModulo2 == 0) {	//powerballs
				StartCoroutine(PowerBallAttackBody(part));
			} else {
				StartCoroutine(MoveBoss(stepTime, stepLength, part));
			}
		} else if(part == 2) {
			// Part 2 example: attacks 1, 5 and 9 are lasers; 3, 7 and 11 are powerballs; even
			// numbers and everything from 12 on are steps.
			if(distance > distanceLimitX) {
				if(attackNumber < attackNumberMaxPart2 && attackModulo4 == 1) {	//laser
					StartCoroutine(LaserAttackBody());
				} else if(attackNumber < attackNumberMaxPart2 && attackModulo2 == 0){
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(attackNumber < attackNumberMaxPart2 && attackModulo4 == 3) {	//powerballs
					StartCoroutine(PowerBallAttackBody(part));
				} else {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				}
			} else {
				StartCoroutine(MoveBoss(stepTime, stepLength, part));
			}
		} else if(part == 3) {
			// Part 3 runs rocket, step, laser, step, powerballs, step three times over attacks 1
			// to 17, then steps from 18 on.
			if(distance > distanceLimitX) {
				if(this.attackNumber == 1) {
					StartCoroutine(RocketAttackHand(part));
				} else if(this.attackNumber == 2) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 3) {
					StartCoroutine(LaserAttackBody());
				} else if(this.attackNumber == 4) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 5) {
					StartCoroutine(PowerBallAttackBody(part));
				} else if(this.attackNumber == 6) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 7) {
					StartCoroutine(RocketAttackHand(part));
				} else if(this.attackNumber == 8) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 9) {
					StartCoroutine(LaserAttackBody());
				} else if(this.attackNumber == 10) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 11) {
					StartCoroutine(PowerBallAttackBody(part));
				} else if(this.attackNumber == 12) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 13) {
					StartCoroutine(RocketAttackHand(part));
				} else if(this.attackNumber == 14) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 15) {
					StartCoroutine(LaserAttackBody());
				} else if(this.attackNumber == 16) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				} else if(this.attackNumber == 17) {
					StartCoroutine(PowerBallAttackBody(part));
				} else if(this.attackNumber >= 18) {
					StartCoroutine(MoveBoss(stepTime, stepLength, part));
				}
			} else {
				StartCoroutine(MoveBoss(stepTime, stepLength, part));
			}			
		}
	}

	/// <summary>
	/// Instantiate copies this body with all its children; the copy's LichtBossBody is destroyed so
	/// this instance alone drives both, and its HandCollider is removed. Must run before
	/// SwitchesMovement, RocketAttackHand or part-2 powerballs, which read the clone fields
	/// directly.
	/// </summary>
	private void CloneLichtBossBody() {
		
		this.clone = Instantiate(this.gameObject);

		this.clone.transform.parent = transform.parent;
		// Mirrors about the camera: x' = 2·camX − x, so a camera at 1000 and a body at 1400 put
		// the clone at 600; the added 180° about Y turns it to face the other way.
		this.clone.transform.position = new Vector3(Camera.main.transform.position.x - (clone.transform.position.x - Camera.main.transform.position.x), clone.transform.position.y, clone.transform.position.z);
		this.clone.transform.eulerAngles = new Vector3(clone.transform.eulerAngles.x, clone.transform.eulerAngles.y + 180, clone.transform.eulerAngles.z);

		Destroy(clone.GetComponent<LichtBossBody>());
		Destroy(clone.transform.Find("HandCollider").gameObject);

		this.cloneSkeleton = clone.GetComponent<SkeletonAnimation>();
		this.cloneSwitch1 = clone.transform.Find("Chest/Switch1").gameObject;
		this.cloneSwitch2 = clone.transform.Find("Chest/Switch2").gameObject;
		this.cloneHatch = clone.transform.Find("Chest/Hatch").gameObject;

		// The clone starts like a body without the switches; ChangeColliders(true), which both
		// callers run right after, then gives it the switches.
		this.cloneSwitch1.SetActive(false);
		this.cloneSwitch2.SetActive(false);
		this.cloneHatch.tag = "Ball";

		// Points the clone's ray at HitClone and at the clone head's direction and start points,
		// so LaserEnabled can drive a second laser.
		this.rayClone.GetComponent<EyeRay>().laserHit = hitClone.transform;
		this.rayClone.GetComponent<EyeRay>().directionPoint = clone.transform.Find("HeadFollower/RayDirection");
		this.rayClone.GetComponent<EyeRay>().startPoint = clone.transform.Find("HeadFollower/RayStart");

		// The clone's animation tracks start empty, so the hover and trigger loops are set again
		// on both bodies.
		SetAnimations(9, "hover loop", true);

		SetAnimations(1, "up trigger loop", true);
		SetAnimations(2, "bottom trigger loop", true);
	}

	/// <summary>
	/// Runs on a phase-change hit; hitsOverall is the count of hits remaining, and 0 leads to
	/// LichtBossDeath instead of resuming the loop.
	/// </summary>
	public IEnumerator ChangePart(int hitsOverall, bool isChangePhaseHit) {
		
		float hitAnimationTime = .5f;
		
		this.attackNumber = 0;
		
		// Bumping part before the first yield makes every running attack coroutine see a changed
		// part and drop out instead of restarting the loop.
		this.part++;

		// Stops bobbing, steps and the head and arm value tweens, which all run on these two
		// objects.
		LeanTween.cancel(this.gameObject);

		if(clone) {
			LeanTween.cancel(clone);
		}

		if(isLaserAttack) {
			LaserColliderHitGeneral(.5f, isChangePhaseHit);
		}
		
		SetAnimations(0, "body chest trigger hit", false);

		// The main body returns to rest only when hits remain; on the final hit it stays where it
		// is.
		if(hitsOverall > 0) {
			LeanTween.move(this.gameObject, this.startBodyTransform.position, hitAnimationTime).setEase(LeanTweenType.easeOutQuint);
		}
		if(clone) {
			// Same mirror formula as in CloneLichtBossBody, applied to the rest point.
			LeanTween.move(clone, new Vector3(Camera.main.transform.position.x - (this.startBodyTransform.position.x - Camera.main.transform.position.x), this.startBodyTransform.position.y, this.startBodyTransform.position.z), hitAnimationTime).setEase(LeanTweenType.easeOutQuint);
		}
		
		DestroyPowerballs();
		
		yield return new WaitForSeconds(hitAnimationTime);
		
		// Straightens the head if an interrupted powerball or laser attack left it turned, which
		// adds another 0.5 s.
		if(headAngleNotStraight) {
			headAngleNotStraight = false;
			float afterAttackHeadRotationTime = .5f;
			SetAnimations(0, "head fire powerball stop", false);
			LeanTween.value(this.gameObject, HeadRotation, bodyHeadRotation, poseHeadRotation, afterAttackHeadRotationTime).setEase(LeanTweenType.linear);
			
			yield return new WaitForSeconds(afterAttackHeadRotationTime);
		}
		
		// Only the step into part 2 creates the clone; part 3 keeps the existing clone and swap
		// cycle.
		if(part == 2) {
			
			StartCoroutine(CameraGlitch(1.5f));
			
			this.CloneLichtBossBody();
			
			ChangeColliders(true);

			StartCoroutine(RoutineCollliderChange(5f));
		}

		if(hitsOverall > 0) {
			RoutineBodyMovement(0);
			// The new part's first attack is picked after 2.5 s.
			StartCoroutine(AttackExecutionRoutine(2.5f));
		} else {
			StartCoroutine(LichtBossDeath());
		}
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null, so rockets already gone are skipped.
	/// </summary>
	private void DestroyRockets() {
		foreach(EyeRocket eyeRocket in rockets) {
			if(eyeRocket != null) {
				eyeRocket.SelfExplode();
			}
		}
	}

	/// <summary>
	/// The clone is hidden by disabling its renderer rather than destroyed. Tracks 1 to 9 are
	/// cleared so only the death animation, queued on track 0, plays. After 8 s control passes to
	/// the StageManager.
	/// </summary>
	private IEnumerator LichtBossDeath() {
		this.DestroyRockets();
		if(clone) {
			this.cloneSkeleton.state.ClearTracks();
			clone.GetComponent<MeshRenderer>().enabled = false;
		}
		Utils.DisableAllColliders(this.gameObject);
		
		for(int i = 1; i < 10; i++) {
			this.bodySkeleton.state.ClearTrack(i);
		}

		this.bodySkeleton.state.AddAnimation(0, "lichtboss death", false, 0);

		GM.Instance.setState("moveStage");

		GameObject player = Utils.Player();
		SkeletonAnimation playerSkeleton = player.GetComponent<SkeletonAnimation>();
		// Resets the player's rotation, skin and animation and raises the sort order of
		// Utils.Speer()'s renderer for the death sequence.
		player.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender());
		Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;
		playerSkeleton.state.SetAnimation(0, "idle 1", false);

		Camera.main.GetComponent<CameraScript>().DoBossShake(18f, .2f, Vector3.zero);

		yield return new WaitForSeconds(8f);

		StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().MoveStageTrigger(0));
	}
	
	/// <summary>
	/// Swaps which body holds the switches every 9 s, with a 1.5 s camera glitch starting 1 s
	/// before each swap, until hitsOverallBody drops to 1. Example with firstDelay 5: glitches at
	/// 13 s and 22 s, swaps at 14 s and 23 s.
	/// </summary>
	private IEnumerator RoutineCollliderChange(float firstDelay) {

		yield return new WaitForSeconds(firstDelay);

		float changeTime = 9;
		float beforeTime = 1;
		
		while(lichtBoss.hitsOverallBody > 1) {
			yield return new WaitForSeconds(changeTime - beforeTime);
			// Checked again after the 8 s wait because the last hits may land meanwhile.
			if(lichtBoss.hitsOverallBody > 1) {
				StartCoroutine(CameraGlitch(1.5f));
				yield return new WaitForSeconds(beforeTime);
				ChangeColliders(false);
			}
		}
	}
	
	/// <summary>
	/// Gives the body losing the switches the clone look: shell and top trigger attachments
	/// cleared, bottom trigger shown off, clone shell pieces shown. The gaining body is reset to
	/// its setup look by SetSlotsNew.
	/// </summary>
	private void ChangeSlots(GameObject oldBoss, GameObject newBoss) {
		SkeletonAnimation oldSkeleton = oldBoss.GetComponent<SkeletonAnimation>();
		SkeletonAnimation newSkeleton = newBoss.GetComponent<SkeletonAnimation>();

		oldSkeleton.skeleton.SetAttachment("top_shell_1", null);
		oldSkeleton.skeleton.SetAttachment("top_shell_2", null);
		oldSkeleton.skeleton.SetAttachment("top_shell_3", null);

		oldSkeleton.skeleton.SetAttachment("bottom_shell_1", null);
		oldSkeleton.skeleton.SetAttachment("bottom_shell_2", null);
		oldSkeleton.skeleton.SetAttachment("bottom_shell_3", null);

		oldSkeleton.skeleton.SetAttachment("top_trigger", null);

		oldSkeleton.skeleton.SetAttachment("bottom_trigger", "bottom_trigger_off");

		oldSkeleton.skeleton.SetAttachment("clone top", "top_shell_clone");
		oldSkeleton.skeleton.SetAttachment("clone bottom", "bottom_shell_clone");

		this.SetSlotsNew(newSkeleton);
	}

	/// <summary>
	/// Re-parents to the grandparent first so the local pose is read relative to that level,
	/// applies the same local pose under toObject, then parents to toObject's Chest keeping the
	/// world pose. A collider under one body's Chest thus lands at the same body-relative spot on
	/// toObject.
	/// </summary>
	private void MoveCollider(GameObject colliderObject, GameObject fromObject, GameObject toObject) {
		colliderObject.transform.parent = colliderObject.transform.parent.parent;
		Vector3 localPosition = colliderObject.transform.localPosition;
		Quaternion localRotation = colliderObject.transform.localRotation;
		colliderObject.transform.parent = toObject.transform;
		colliderObject.transform.localPosition = localPosition;
		colliderObject.transform.localRotation = localRotation;
		colliderObject.transform.parent = toObject.transform.Find("Chest");
	}
	
	/// <summary>
	/// Both sides are read into locals before any write, so the swap never overwrites a value still
	/// to be read. On the first call the clone gets both switches, this body's are hidden, and both
	/// hatches are tagged "Ball".
	/// </summary>
	private void SwitchesMovement(bool firstTime) {
		bool hatchSwitch1 = switch1.activeSelf;
		bool hatchSwitch2 = switch2.activeSelf;
		string hatchTag = hatch.tag;
		
		bool cloneHatchSwitch1 = cloneSwitch1.activeSelf;
		bool cloneHatchSwitch2 = cloneSwitch2.activeSelf;
		string cloneHatchTag = cloneHatch.tag;
		
		if(!firstTime) {
			cloneSwitch1.SetActive(hatchSwitch1);
			cloneSwitch2.SetActive(hatchSwitch2);
			cloneHatch.tag = hatchTag;
			
			switch1.SetActive(cloneHatchSwitch1);
			switch2.SetActive(cloneHatchSwitch2);
			hatch.tag = cloneHatchTag;
		} else {
			cloneSwitch1.SetActive(true);
			cloneSwitch2.SetActive(true);
			cloneHatch.tag = "Ball";
			
			switch1.SetActive(false);
			switch2.SetActive(false);
			hatch.tag = "Ball";
		}	
	}

	/// <summary>
	/// Swaps original between the two bodies and moves the switches and slots with it; clone must
	/// already exist.
	/// </summary>
	private void ChangeColliders(bool firstTime) {
		GameObject newOriginal = null;

		if(original == this.gameObject) {
			newOriginal = clone;
			SwitchesMovement(firstTime);
		} else if(original == clone) {
			newOriginal = this.gameObject;
			SwitchesMovement(firstTime);
		}
		ChangeSlots(original, newOriginal);
		original = newOriginal;
	}


	/// <summary>
	/// Callback for LeanTween.value: writes the same head angle to both bodies and records it in
	/// bodyHeadRotation.
	/// </summary>
	private void HeadRotation(float rotation) {
		this.bodyHeadRotation = rotation;
		this.bodySkeleton.skeleton.FindBone("head").rotation = rotation;
		if(clone) { 
			this.cloneSkeleton.skeleton.FindBone("head").rotation = rotation;
		}
	}

	/// <summary>
	/// Separate setters per body because the two arms turn independently during the rocket attack.
	/// </summary>
	private void MissileArmRotation(float rotation) {
		this.missileArmRotation = rotation;
		this.bodySkeleton.skeleton.FindBone("missile_arm").rotation = rotation;
	}

	private void MissileArmRotationClone(float rotation) {
		this.missileArmRotationClone = rotation;
		if(clone) { 
			this.cloneSkeleton.skeleton.FindBone("missile_arm").rotation = rotation;
		}
	}

	/// <summary>
	/// Turns the head over 0.5 s to 10° short of endHeadRotation, fires a volley, turns the head
	/// back and continues the loop 0.5 s later. At distance 650, endHeadRotation gives 33.75, so
	/// the head turns to pose + 23.75.
	/// </summary>
	private IEnumerator PowerBallAttackBody(int startPart) {

		float beforeFirstTime = .5f;
		float betweenTime = .5f;
		int currentAttackNumber = this.attackNumber;

		// The unsigned camera-to-original gap in x gives the same head angle on either side of the
		// camera.
		float distance = Mathf.Abs(Camera.main.transform.position.x - original.transform.position.x);
		
		SetAnimations(0, "head fire powerball start", false);
		AddAnimations(0, "head fire powerball loop", true);
		
		float newEndHeadRotation = endHeadRotation(distance) - 10;
		LeanTween.value(this.gameObject, HeadRotation, poseHeadRotation, poseHeadRotation + newEndHeadRotation, beforeFirstTime).setEase(LeanTweenType.linear);
		
		yield return new WaitForSeconds(beforeFirstTime);

			// The snapshot checks skip the volley if a phase change or a new attack cycle happened
			// while the head turned.
			if(part == startPart && currentAttackNumber == attackNumber) {	//checking for knockback or showoff

				if(this.part == 1) {
					// Five slots, one every 0.5 s; CheckRandom against the list prepared by
					// PrepareRandomList decides which slots fire. Knockback or a new attack cycle
					// ends the loop early.
					List<int> randomizerList = new List<int>(){1, 2, 3, 4, 5};
					PrepareRandomList(randomizerList, 4);
					
					int attackNumberPowerballs = 1;
					int allAttacks = 5;

					while(attackNumberPowerballs <= allAttacks && part == startPart && !knockbackHit && currentAttackNumber == attackNumber) {
						if(CheckRandom(randomizerList, attackNumberPowerballs)) {
							InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballBodySpeedRQ);
						}
						attackNumberPowerballs++;
						yield return new WaitForSeconds(betweenTime);
					}

				} else  {
					Transform instantiatePowerBallClone = clone.transform.Find("HeadFollower/InstantiatePowerBall");
					
					List<int> randomizerNormal = new List<int>(){1, 2, 3};
					List<int> randomizerClone = new List<int>(){1, 2, 3};
					PrepareRandomList(randomizerNormal, 2);
					PrepareRandomList(randomizerClone, 2);
					
					int attackNumberPowerballs = 1;
					int allAttacks = 6;
					while(attackNumberPowerballs <= allAttacks && part == startPart && !knockbackHit) {
				
						// Six slots alternate between the clone's spawn point (odd) and the main
						// one (even); listInt = ceil(n/2) maps slots 1 to 6 to 1, 1, 2, 2, 3, 3,
						// so each three-entry list is checked once per value.
						int listInt = (int)Mathf.Ceil(attackNumberPowerballs * 0.5f);
						if(attackNumberPowerballs % 2 == 0) {
							if(CheckRandom(randomizerNormal, listInt)) {
								InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballBodySpeedRQ);
							}
						} else {
							if(CheckRandom(randomizerClone, listInt)) {
								InstantiatePowerBall(instantiatePowerBallClone, lichtBoss.powerballPrefab, lichtBoss.powerballBodySpeedRQ);
							} 
						}
						attackNumberPowerballs++;
						yield return new WaitForSeconds(betweenTime);
					}
				}
			}


		// On a changed part the head is left turned, because ChangePart cancels the tweens on this
		// object.
		if(part == startPart) {
			SetAnimations(0, "head fire powerball stop", false);
			LeanTween.value(this.gameObject, HeadRotation, bodyHeadRotation, poseHeadRotation, beforeFirstTime).setEase(LeanTweenType.linear);
		} else {
			this.headAngleNotStraight = true;
			//headrotationChange must be happening in ChangePart();!
		}

		yield return new WaitForSeconds(betweenTime);

		if(part == startPart) {
			StartCoroutine(AttackExecutionRoutine(0));
		}
	}
	
	/// <summary>
	/// Spawns a rocket at the body's RocketPoint, drawn one sort order behind the body and
	/// targeting a point targetDistance along RocketPoint's right axis. TargetPoint is first moved
	/// onto RocketPoint and only moved out after the rocket is placed.
	/// </summary>
	private void InstantiateRocketNew(GameObject boss, float targetDistance) {
		EyeRocket rocket = Instantiate(this.rocketPrefab);
		
		Transform rocketPoint = boss.transform.Find("MissileArmFollower/RocketPoint");
		Transform targetPoint = boss.transform.Find("MissileArmFollower/TargetPoint");
		targetPoint.position = rocketPoint.position;
		
		rocket.transform.position = rocketPoint.position;

		rocket.transform.rotation = Quaternion.Euler(0, 0, rocketPoint.eulerAngles.z - 90);
		// For the clone, which is turned 180° about Y, the z angle is negated and the 90° offset
		// flipped.
		if(boss == clone) {
			rocket.transform.rotation = Quaternion.Euler(0, 0, -rocketPoint.eulerAngles.z + 90);
		}

		rocket.GetComponent<MeshRenderer>().sortingLayerName = boss.GetComponent<MeshRenderer>().sortingLayerName;
		rocket.GetComponent<MeshRenderer>().sortingOrder = boss.GetComponent<MeshRenderer>().sortingOrder - 1;
		
		targetPoint.position = rocketPoint.position + (targetDistance * rocketPoint.right);
		rocket.targetPosition = targetPoint;
		rockets.Add(rocket);
	}

	/// <summary>
	/// With withInMovement the passed body's arm first turns a further 25 to 40 degrees negative
	/// over 0.4 s, and the shot comes 0.5 s later; a knockback skips the turn or the shot.
	/// </summary>
	private IEnumerator MissileFire(GameObject boss, bool withInMovement, float distance) {

		float handMovementTime = .5f;
		float nextRotation = (UnityEngine.Random.Range(-25f, -40f));


		if(withInMovement && !knockbackHit) {
			if(boss == this.gameObject) {
				LeanTween.value(this.gameObject, MissileArmRotation, this.missileArmRotation, this.missileArmRotation + nextRotation, handMovementTime * .8f).setEase(LeanTweenType.easeInQuart);
			} else if(boss == clone) {
				LeanTween.value(this.gameObject, MissileArmRotationClone, this.missileArmRotationClone, this.missileArmRotationClone + nextRotation, handMovementTime * .8f).setEase(LeanTweenType.easeInQuart);
			}
			yield return new WaitForSeconds(handMovementTime);
		}

		if(!knockbackHit) {
			boss.GetComponent<SkeletonAnimation>().state.SetAnimation(7, "missile fire", false);
			this.InstantiateRocketNew(boss, distance);
		}
	}

	/// <summary>
	/// Without knockback: arms swing to random angles between −80 and −100 at 1 s; shots at 1.5 s
	/// (main, dist1), 2.5 s (clone, dist1), 4.0 s and 5.0 s (main then clone, dist2, each after a
	/// further swing); arms return at 5.5 s and the loop continues at 7.5 s. It uses clone
	/// directly, which part 3 always has.
	/// </summary>
	private IEnumerator RocketAttackHand(int startPart) {
		float rotationTime = 1f;
		float beforeMissileFire = 1f;
		float beginRotation = UnityEngine.Random.Range(-80f, -100f);
		float beginRotationClone = UnityEngine.Random.Range(-80f, -100f);
		float beginMovementTime = .5f;

		float betweenTime = 1f;
		float returnTime = 0.5f;

		// The int Range excludes its max, so dist1 is 150 to 199 and dist2 200 to 249; both bodies
		// share each distance.
		float dist1 = UnityEngine.Random.Range(150, 200);
		float dist2 = UnityEngine.Random.Range(200, 250);
		
		SetAnimations(7, "before missile fire", false);

		// Every step rechecks knockbackHit, so after a knockback the rest collapses to the arm
		// return and closing animation with no further shots.
		if(!knockbackHit) {
			yield return new WaitForSeconds(beforeMissileFire);
		}

		if(!knockbackHit) {
			LeanTween.value(this.gameObject, MissileArmRotation, this.missileArmRotation, beginRotation, beginMovementTime * .8f).setEase(LeanTweenType.easeInQuart);
		}
		if(!knockbackHit) {
			LeanTween.value(this.gameObject, MissileArmRotationClone, this.missileArmRotationClone, beginRotationClone, beginMovementTime * .8f).setEase(LeanTweenType.easeInQuart);
		}

		if(!knockbackHit) {
			yield return new WaitForSeconds(beginMovementTime);
		}
		
		if(!knockbackHit) {
			StartCoroutine(this.MissileFire(this.gameObject, false, dist1));
		}

		if(!knockbackHit) {
			yield return new WaitForSeconds(betweenTime);
		}

		if(!knockbackHit) {
			StartCoroutine(this.MissileFire(clone, false, dist1));
		}

		if(!knockbackHit) {
			yield return new WaitForSeconds(betweenTime);
		}

		if(!knockbackHit) {
			StartCoroutine(this.MissileFire(this.gameObject, true, dist2));
		}

		if(!knockbackHit) {
			yield return new WaitForSeconds(betweenTime);
		}

		if(!knockbackHit) {
			StartCoroutine(this.MissileFire(clone, true, dist2));
		}

		if(!knockbackHit) {
			yield return new WaitForSeconds(betweenTime);
		}

		// The arms return to missileArmStartRotation whether or not a knockback happened.
		LeanTween.value(this.gameObject, MissileArmRotation, this.missileArmRotation, this.missileArmStartRotation, returnTime * .8f).setEase(LeanTweenType.easeInQuart);
		LeanTween.value(this.gameObject, MissileArmRotationClone, this.missileArmRotationClone, this.missileArmStartRotation, returnTime * .8f).setEase(LeanTweenType.easeInQuart);

		yield return new WaitForSeconds(betweenTime);

		SetAnimations(7, "after missile fire", false);

		yield return new WaitForSeconds(beforeMissileFire);

		if(part == startPart) {
			StartCoroutine(AttackExecutionRoutine(0));
		}
	}
	
	/// <summary>
	/// The main body steps left by stepLength and the clone right by the same amount, mirroring
	/// each other; with the caller's values that is 80 units over 3 s. The wait runs even if
	/// Knockback cancels the tween, so the loop resumes 3 s after the step began.
	/// </summary>
	private IEnumerator MoveBoss(float stepTime, float stepLength, int startPart) {
		
		SetAnimations(0, "body walking", false);

		LeanTween.moveX(this.gameObject, (this.transform.position.x - stepLength), stepTime).setEase(LeanTweenType.easeInOutSine);

		if(clone) {
			LeanTween.moveX(clone, (clone.transform.position.x + stepLength), stepTime).setEase(LeanTweenType.easeInOutSine);
		}
		
		yield return new WaitForSeconds(stepTime);

		if(part == startPart) {
			StartCoroutine(AttackExecutionRoutine(0));
		}
	}

	/// <summary>
	/// Toggles start particles, end particles and ray for each body; when turned off, the hit
	/// objects snap back to their recorded start positions.
	/// </summary>
	protected void LaserEnabled(bool isEnabled) {
		
			transform.Find("HeadFollower/RayStart/LaserStartParticles").gameObject.SetActive(isEnabled);
			hitBody.transform.Find("LaserEndParticles").gameObject.SetActive(isEnabled);
			rayBody.SetActive(isEnabled);

			if(!isEnabled) {
				hitBody.transform.position = hitBodyStartPosition;
			}

		if(clone) {
			clone.transform.Find("HeadFollower/RayStart/LaserStartParticles").gameObject.SetActive(isEnabled);
			hitClone.transform.Find("LaserEndParticles").gameObject.SetActive(isEnabled);
			rayClone.SetActive(isEnabled);
			
			if(!isEnabled) {
				hitClone.transform.position = hitCloneStartPosition;
			}
		}
	}

	/// <summary>
	/// Re-tags the laser collider of the body that fired, closes its trigger, turns the lasers off
	/// and cancels the tweens, which stops the head sweep. On a phase-change hit the head is left
	/// turned for ChangePart to straighten.
	/// </summary>
	private void LaserColliderHitGeneral(float backToStandardPositionTime, bool isChangePhaseHit) {
		originalLaser.transform.Find("LaserFollower/LaserCollider").tag = "Ball";
		this.originalLaser.GetComponent<SkeletonAnimation>().state.SetAnimation(6, "head laser tirgger close", false);
		LaserEnabled(false);
		isLaserAttack = false;

		LeanTween.cancel(this.gameObject);

		if(clone) {
			LeanTween.cancel(clone);
		}

		if(!isChangePhaseHit) {
			LeanTween.value(this.gameObject, HeadRotation, bodyHeadRotation, poseHeadRotation, backToStandardPositionTime).setEase(LeanTweenType.linear);
		} else {
			this.headAngleNotStraight = true;
		}
		
	}

	/// <summary>
	/// Ends the laser: the head returns over 0.5 s, bobbing resumes after that, and the next attack
	/// is picked after 2 s. LaserAttackBody does not restart the loop itself, so this call
	/// continues it.
	/// </summary>
	public void LaserColliderHitBody () {
		
		float backToStandardPositionTime = .5f;
		
		LaserColliderHitGeneral(backToStandardPositionTime, false);
		
		RoutineBodyMovement(backToStandardPositionTime);
		
		StartCoroutine(AttackExecutionRoutine(2f));
	}

	/// <summary>
	/// Straight line through (800, 55) and (500, 65): k = −10/300 ≈ −0.033 and d = 24500/300 ≈
	/// 81.67, so distance 650 gives 60; distances outside 500 to 800 extrapolate on the same line.
	/// </summary>
	private float startHeadRotation(float distance) {
		float x1 = 800;
		float y1 = 55;

		float x2 = 500;
		float y2 = 65;

		float k = (y1 - y2)/(x1 - x2);
		float d = (x1 * y2 - x2 * y1)/(x1 - x2);
		return k * distance + d;
	}

	/// <summary>
	/// Line through (800, 27.5) and (500, 40): k ≈ −0.0417 and d ≈ 60.83, so distance 650 gives
	/// 33.75; the laser sweeps from the start angle down to this one.
	/// </summary>
	private float endHeadRotation(float distance) {
		float x1 = 800;
		float y1 = 27.5f;

		float x2 = 500;
		float y2 = 40;

		float k = (y1 - y2)/(x1 - x2);
		float d = (x1 * y2 - x2 * y1)/(x1 - x2);
		return k * distance + d;
	}
	
	/// <summary>
	/// Opens the laser trigger on the current original, tags its collider "LichtBossLaser" and
	/// turns the head to the start angle over 0.5 s. Unless the laser was shut meanwhile, it then
	/// enables the lasers and sweeps both heads to the end angle over 6 s.
	/// </summary>
	private IEnumerator LaserAttackBody() {

		float rotationTime = .5f;

		this.original.GetComponent<SkeletonAnimation>().state.SetAnimation(6, "head laser tirgger open", false);
		this.original.GetComponent<SkeletonAnimation>().state.AddAnimation(6, "head laser tirgger open loop", true, 0);
		original.transform.Find("LaserFollower/LaserCollider").tag = "LichtBossLaser";
		
		// Stored because ChangeColliders may flip original before the laser ends.
		originalLaser = original;

		isLaserAttack = true;

		float laserMovement = 6f;

		float distance = Mathf.Abs(Camera.main.transform.position.x - original.transform.position.x);

		LeanTween.value(this.gameObject, HeadRotation, poseHeadRotation, poseHeadRotation + startHeadRotation(distance), rotationTime).setEase(LeanTweenType.linear);

		yield return new WaitForSeconds(rotationTime);	

		if(!isLaserAttack) {
			yield break;
		}

		LaserEnabled(true);

		LeanTween.value(this.gameObject, HeadRotation, poseHeadRotation + startHeadRotation(distance), poseHeadRotation + endHeadRotation(distance), laserMovement).setEase(LeanTweenType.linear);
		
	} 
	
	/// <summary>
	/// Flags the running attack, cancels tweens and pushes the main body 50 units toward +x and the
	/// clone 50 toward −x over 0.5 s; bobbing resumes after the push unless no hits remain. A
	/// running laser is ended here, except on a phase-change hit, where ChangePart ends it.
	/// </summary>
	public void Knockback (int hitsOverall) {
		
		float knockback = 50;
		float knockbackMovementTime = .5f;
		knockbackHit = true;
		
		LeanTween.cancel(this.gameObject);

		if(clone) {
			LeanTween.cancel(clone);
		}
		
		if(isLaserAttack && !IsChangePhase(hitsOverall)) {
			LaserColliderHitBody();
		}
		
		SetAnimations(0, "body chest trigger hit", false);

		LeanTween.moveX(this.gameObject, (this.transform.position.x + knockback), knockbackMovementTime).setEase(LeanTweenType.easeOutQuart);
		if(clone) {
			LeanTween.moveX(clone, (clone.transform.position.x - knockback), knockbackMovementTime).setEase(LeanTweenType.easeOutQuart);
		}
		if(hitsOverall > 0) {
			RoutineBodyMovement(knockbackMovementTime);
		}
	}

	/// <summary>
	/// hitsOverall counts hits remaining, so this is true at the two part boundaries and at 0; if
	/// hitsOverallMax were 15 with 5 hits in each of the first two parts, those would be 10, 5 and
	/// 0.
	/// </summary>
	private bool IsChangePhase(int hitsOverall) {
		if(hitsOverall == lichtBoss.hitsOverallMax - lichtBoss.hitsOverallPart1 || hitsOverall == lichtBoss.hitsOverallMax - lichtBoss.hitsOverallPart1 - lichtBoss.hitsOverallPart2 || hitsOverall == 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// With one hit left and the switches on the clone, swaps them back to this body after a 1 s
	/// glitch lead-in, and checks once more 2 s later.
	/// </summary>
	private IEnumerator BeforeLastHitChangeColliders(int hitsOverall) {
		if(hitsOverall == 1 && original == clone) {
			StartCoroutine(CameraGlitch(1.5f));
			yield return new WaitForSeconds(1f);
			ChangeColliders(false);
		}
		yield return new WaitForSeconds(2);

		if(hitsOverall == 1 && original == clone) {
			StartCoroutine(CameraGlitch(1.5f));
			yield return new WaitForSeconds(1f);
			ChangeColliders(false);
		}
	}

	/// <summary>
	/// Cancels the pending hatch close and closes the hatch now unless no hits remain; knockback,
	/// the last-hit swap and any phase change follow in that order, all driven by the same
	/// remaining-hit count.
	/// </summary>
	public void HatchHit(int hitsOverall) {
		
		Utils.FVO("6 boss hitpoint");

		this.CancelInvoke("CloseHatch");
		if(hitsOverall > 0) {
			CloseHatch();
		}
		Knockback(hitsOverall);

		StartCoroutine(BeforeLastHitChangeColliders(hitsOverall));

		if(IsChangePhase(hitsOverall)) {
			StartCoroutine(ChangePart(hitsOverall, true));
		}
		
	}
	
	/// <summary>
	/// Closing-animation completions drive the switch cycle: a finished trigger close re-enables
	/// that switch on the current original, a finished hatch close closes both switches, and a
	/// finished showoff resumes the trigger loops.
	/// </summary>
	void Complete (Spine.AnimationState state, int trackIndex, int loopCount) {
		if(state.GetCurrent (trackIndex).ToString() == "up trigger close") {
			if(original) {
				original.transform.Find("Chest/Switch1").gameObject.SetActive(true);
			}
		} else if(state.GetCurrent (trackIndex).ToString() == "bottom trigger close") {
			if(original) {
				original.transform.Find("Chest/Switch2").gameObject.SetActive(true);
			}
		} else if(state.GetCurrent (trackIndex).ToString() == "chest hitpoint close") {
			CloseSwitch1();
			CloseSwitch2();
		} else if(state.GetCurrent(trackIndex).ToString() == "body showoff") {
			this.SetAnimations(1, "up trigger loop", true);
			this.SetAnimations(2, "bottom trigger loop", true);
		}
	}
	
	/// <summary>
	/// Queues the idle loop after the close animation and clears the hit flag; the switch object
	/// reappears only when Complete sees the close finish.
	/// </summary>
	private void CloseSwitch1() {
		SetAnimations(1, "up trigger close", false);
		AddAnimations(1, "up trigger loop", true);
		isSwitchHit1 = false;
	}

	private void CloseSwitch2() {
		SetAnimations(2, "bottom trigger close", false);
		AddAnimations(2, "bottom trigger loop", true);
		isSwitchHit2 = false;
	}

	/// <summary>
	/// Sets the hatch tag back to "Ball", undoing the "LichtBoss" tag SwitchBodyHit gives it while
	/// open; the close animation finishing then closes both switches through Complete.
	/// </summary>
	private void CloseHatch() {
		SetAnimations(3, "chest hitpoint close", false);

		original.transform.Find("Chest/Hatch").tag = "Ball";
	}		
	
	/// <summary>
	/// A hit on either body's switch counts for that number, and each switch closes again 5 s after
	/// its hit. Example: switch 1 at t=0 and switch 2 at t=3 open the hatch at 3 and close it at 7;
	/// switch 2 at t=6 is too late, since switch 1 closed at 5.
	/// </summary>
	public void SwitchBodyHit(GameObject switchHit) {
		
		float switchOpenTime = 5;
		float hatchOpenTime = 4;
		int switchNumber = 0;
		string stringHit = String.Empty;
		
		if(switchHit == switch1 || switchHit == cloneSwitch1) {
			switchNumber = 1;
			isSwitchHit1 = true;
			stringHit = "up";
			Invoke("CloseSwitch1", switchOpenTime);
		} else if(switchHit == switch2 || switchHit == cloneSwitch2) {
			switchNumber = 2;
			isSwitchHit2 = true;
			stringHit = "bottom";
			Invoke("CloseSwitch2", switchOpenTime);
		} 

		SetAnimations(switchNumber, stringHit + " trigger hit", false);
		AddAnimations(switchNumber, stringHit + " trigger open", false);

		// The hit switch object stays hidden until its close animation completes.
		switchHit.gameObject.SetActive(false);

		if(isSwitchHit1 && isSwitchHit2) {
			// Both switches are open: the current original's hatch is tagged "LichtBoss", the
			// pending switch closes are cancelled so both stay open, and the hatch closes in 4 s
			// unless HatchHit cancels that first.
			original.transform.Find("Chest/Hatch").tag = "LichtBoss";
			
			SetAnimations(3, "chest hitpoint open", false);
			AddAnimations(3, "chest hitpoint open loop", true);

			CancelInvoke("CloseSwitch1");
			CancelInvoke("CloseSwitch2");

			Invoke("CloseHatch", hatchOpenTime);
		} 
	}

	void Update () {
	
	}
}
