/*
 * Runs the head of the boss fight: after an entrance it cycles through attacks picked from a fixed
 * successor table, moving and tilting the head with LeanTween and playing Spine animations on
 * several skeletons. AttackExecutionSystem reads lastAttack, starts the matching coroutine and
 * stores the new attack. Powerball and reverse attacks schedule the next round themselves. Laser
 * and charge attacks do not; the cycle resumes only through LaserColliderHitHead or
 * AfterColumnHit. lastAttack and reverseRunning are shared by the coroutines and HeadHit, and
 * Awake must have resolved all named children before any attack runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LichtBossHead : LichtBoss {
	/// <summary>
	/// Extra delay in seconds before the next attack, added in HeadReturnMovement, PowerBallAttack,
	/// ReverseMovement and AfterColumnHit.
	/// </summary>
	public float attackTime;
	public Spine.Unity.SkeletonAnimation headSkeleton;
	public Spine.Unity.SkeletonAnimation faceSkeleton;
	public Spine.Unity.SkeletonAnimation globeSkeleton;
	public Spine.Unity.SkeletonAnimation groundSkeleton;

	Transform startHeadTransform;
	Transform endHeadTransform;
	Transform laserHeadTransform;
	Transform ballHeadTransform;
	Transform chargeHeadTransform;
	Transform instantiatePowerBall;
	Transform columnAttackTransform;

	LichtBoss lichtBoss;

	/// <summary>
	/// Incremented each time a round follows a laser; every even count swaps the usual charge for a
	/// reverse.
	/// </summary>
	int hitPointAttacks = 0;
	/// <summary>
	/// True only while ReverseMovement runs, so HeadHit can start the additional laser just during
	/// a reverse.
	/// </summary>
	bool reverseRunning = false;
	/// <summary>
	/// Must always be a key of attackExecution, or the lookup in AttackExecutionSystem throws
	/// KeyNotFoundException.
	/// </summary>
	public string lastAttack;
	/// <summary>
	/// Successor table: powerball leads to laser, laser to charge, and charge back to powerball.
	/// Reverse and additionalLaser both lead to powerball.
	/// </summary>
	Dictionary<string, string> attackExecution = new Dictionary<string, string>() {
		{ "reverse", "powerball" },
		{ "additionalLaser", "powerball" },
		{ "powerball", "laser" },
		{ "laser", "charge" },
		{ "charge", "powerball" }
	};

	GameObject hit, ray; //hit on head
	/// <summary>
	/// Position the laser end object is put back to whenever the laser is switched off.
	/// </summary>
	Vector3 hitStartPosition;
	[SerializeField] GameObject triggerPrefab;
	[SerializeField] GameObject columnAttackPrefab;

	void Awake () {
		// Every lookup below goes by child name, so renaming a child in the scene breaks Awake
		// with a null reference.
		lichtBoss = transform.root.GetComponent<LichtBoss> ();
		Transform lickDragon = transform.root.Find ("LichtDragon");
		faceSkeleton = lickDragon.transform.Find ("Face").GetComponent <Spine.Unity.SkeletonAnimation> ();
		globeSkeleton = lickDragon.transform.Find ("Globe").GetComponent <Spine.Unity.SkeletonAnimation> ();
		groundSkeleton = lickDragon.transform.Find ("Ground").GetComponent <Spine.Unity.SkeletonAnimation> ();

		startHeadTransform = transform.root.Find ("StartHeadPosition");
		endHeadTransform = transform.root.Find ("EndHeadPosition");
		laserHeadTransform = transform.root.Find ("LaserHeadPosition");
		ballHeadTransform = transform.root.Find ("PowerBallHeadPosition");
		chargeHeadTransform = transform.root.Find ("ChargeHeadPosition");
		columnAttackTransform = transform.root.Find ("ColumnAttackHeadPosition");
		instantiatePowerBall = transform.Find ("InstantiatePowerBall");

		ray = transform.root.Find ("RayHead").gameObject;
		hit = transform.root.Find ("HitHead").gameObject;
		hitStartPosition = hit.transform.position;

		headSkeleton = GetComponent<Spine.Unity.SkeletonAnimation> ();
		headSkeleton.skeleton.SetSkin (PM.Instance.getLichtGodGender ());

		// Seeds the cycle so that the first lookup yields "laser".
		lastAttack = "powerball";

	}

	void Start () {
		
	}

	/// <summary>
	/// Subscribed in Showoff to the head skeleton's events and reacts only to the event whose
	/// string form is "showoff scream".
	/// </summary>
	public void ScreamEvent (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if (e.ToString () == "showoff scream") {
			Utils.FVO ("6 boss showoff scream");
		}
	}

	/// <summary>
	/// Turns the component and renderer back on, loops track 2, and after one second both starts
	/// the first attack and starts the idle bobbing.
	/// </summary>
	public void GeneralHeadStart () {

		if (enabled == false) {
			enabled = true;
		}
		GetComponent<MeshRenderer> ().enabled = true;
		headSkeleton.state.SetAnimation (2, "second track licht loop", true);

		StartCoroutine (AttackExecutionSystem (1));
		RoutineHeadMovement (1f);
	}

	/// <summary>
	/// Entrance sequence lasting five seconds before play: slide in over one second, scream
	/// animation, then after four more seconds the game state switches to "play" and the attack
	/// cycle begins.
	/// </summary>
	public IEnumerator Showoff () {
		Camera.main.GetComponent <CameraScript> ().DoBossShake (8, 0.04f, Vector3.zero);

		int differenceX = 700;
		float moveInTime = 1f;
		// Jumping right by 700 and tweening left by the same amount leaves the head at its placed
		// position.
		transform.position += new Vector3 (differenceX, 0, 0);
		LeanTween.moveX (gameObject, transform.position.x - differenceX, moveInTime).setEase (LeanTweenType.easeOutQuart);
		GetComponent<MeshRenderer> ().enabled = true;

		yield return new WaitForSeconds (1);

		headSkeleton.state.Event += ScreamEvent;
		headSkeleton.state.SetAnimation (0, "head showoff", false);
		yield return new WaitForSeconds (4);
		GM.Instance.setState ("play");
		Utils.Player ().GetComponent <Spine.Unity.SkeletonAnimation> ().state.SetAnimation (0, "idle 2", false);

		GeneralHeadStart ();
	}

	/// <summary>
	/// Trace: lastAttack "laser" with hitPointAttacks 0 becomes 1, which is odd, so charge follows.
	/// At the next laser the count becomes 2, which is even, so reverse follows instead.
	/// </summary>
	IEnumerator AttackExecutionSystem (float startDelay) {
		yield return new WaitForSeconds (startDelay);

		string nextAttack = attackExecution [lastAttack];
		if (lastAttack == "laser") {
			hitPointAttacks += 1;
			if (hitPointAttacks % 2 == 0) {
				nextAttack = "reverse";
			}
		}

		if (nextAttack == "reverse") {
			StartCoroutine (ReverseMovement ());
		} else if (nextAttack == "powerball") {
			StartCoroutine (PowerBallAttack ());
		} else if (nextAttack == "laser") {
			StartCoroutine (LaserAttack ());
		} else if (nextAttack == "charge") {
			StartCoroutine (ChargeMovement ());
		}

		// Updated after StartCoroutine; ReverseMovement reads lastAttack only after its first
		// wait, by which point it already holds "reverse".
		lastAttack = nextAttack;
	}

	///"colliders hit" animation triggers here
	public void LaserColliderHitHead () {
		// Ends a laser attack: the head returns and the next attack is scheduled. The collider
		// gets back the "Ball" tag, replacing the "LichtBossLaser" tag set by LaserHeadAnimations.
		HeadReturnMovement ();
		transform.Find ("LaserColliderFollower/LaserCollider").tag = "Ball";
		headSkeleton.state.SetAnimation (1, "after laser attack", false);
		LaserEnabled (false);
	}

	void HeadReturnMovement () {
		// Cancelling first stops the laser sweep and the idle bob so they don't fight the return
		// tweens.
		LeanTween.cancel (gameObject);
		float movementToStartPos = 1f;
		LeanTween.move (gameObject, startHeadTransform.position, movementToStartPos).setEase(LeanTweenType.easeOutBack);
		LeanTween.rotateZ (gameObject, startHeadTransform.eulerAngles.z, movementToStartPos).setEase (LeanTweenType.easeOutElastic);

		// Bobbing restarts 0.8 s in, 0.2 s before the 1 s return ends. The next attack waits 1 +
		// attackTime seconds.
		RoutineHeadMovement (movementToStartPos - 0.2f);
		StartCoroutine (AttackExecutionSystem (movementToStartPos + attackTime));
	}

	/// <summary>
	/// Timeline: tilt 0.5 s, move 0.5 s, tilt 0.5 s. Then the head drifts back over 2.5 s while up
	/// to five balls fire at 0.5 s intervals. The after animation plays 0.5 s later, and the next
	/// attack waits attackTime + 1.
	/// </summary>
	IEnumerator PowerBallAttack () {
		LeanTween.cancel (gameObject);
		float headPowerballMove = 0.5f;
		float ballAttackMovement = 0.5f;
		float ballAttackReturn = 2.5f;

		LeanTween.rotateZ (gameObject, -15, headPowerballMove).setEase (LeanTweenType.easeInSine);

        // Slots 1 to 5 each gate one of the five shots below through CheckRandom.
        var randomizerList = new List<int>() { 1, 2, 3, 4, 5 };
        PrepareRandomList(randomizerList, 4);

		yield return new WaitForSeconds (headPowerballMove);
		LeanTween.move (gameObject, ballHeadTransform.position, ballAttackMovement).setEase (LeanTweenType.easeInOutSine);
		yield return new WaitForSeconds (ballAttackMovement);

		LeanTween.rotateZ (gameObject, ballHeadTransform.rotation.eulerAngles.z, headPowerballMove).setEase (LeanTweenType.easeInSine);
		yield return new WaitForSeconds (headPowerballMove);

		headSkeleton.state.SetAnimation (0, "before powerball attack", false);
		headSkeleton.state.AddAnimation (0, "powerball attack loop", true, 0); //loopt die Animation bis Arena-Animation abgeschlossen

		LeanTween.move (gameObject, startHeadTransform.position, ballAttackReturn).setEase (LeanTweenType.linear);
		LeanTween.rotateZ (gameObject, startHeadTransform.rotation.eulerAngles.z, ballAttackReturn).setEase (LeanTweenType.easeInCubic);
	
		// Delay equals the return time, so bobbing begins as the head reaches its start.
		RoutineHeadMovement (ballAttackReturn);

        if (CheckRandom(randomizerList, 1)) InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballHeadSpeedRQ);
        yield return new WaitForSeconds(0.5f);
        if (CheckRandom(randomizerList, 2)) InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballHeadSpeedRQ);
        yield return new WaitForSeconds(0.5f);
        if (CheckRandom(randomizerList, 3)) InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballHeadSpeedRQ);
        yield return new WaitForSeconds(0.5f);
        if (CheckRandom(randomizerList, 4)) InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballHeadSpeedRQ);
        yield return new WaitForSeconds(0.5f);
        if (CheckRandom(randomizerList, 5)) InstantiatePowerBall(instantiatePowerBall, lichtBoss.powerballPrefab, lichtBoss.powerballHeadSpeedRQ);
        
        yield return new WaitForSeconds(0.5f); 

        headSkeleton.state.SetAnimation(0, "after powerball attack", false);

		float additionalDelay = 1f;
		StartCoroutine (AttackExecutionSystem (attackTime + additionalDelay));
	}

	/// <summary>
	/// Moves to the laser x over 1.5 s and starts a 180° turn 0.25 s before arriving. It then
	/// travels back 1.5 s and turns back 0.5 s, for 3.5 s in all.
	/// </summary>
	IEnumerator ReverseMovement () {		
		float movementTime = 1.5f;
		float movementTimeBack = 1.5f;
		float rotationTime = .5f;
		reverseRunning = true;

		LeanTween.moveX (gameObject, laserHeadTransform.position.x, movementTime).setEase (LeanTweenType.easeInOutSine);
		yield return new WaitForSeconds (movementTime - (.5f * rotationTime));

		// If HeadHit has started AdditionalLaserAttack, lastAttack is "additionalLaser". The
		// remaining tweens here are then skipped so they don't override that attack's tweens, and
		// no next round is scheduled from here.
		if (lastAttack != "additionalLaser") {
			LeanTween.rotateZ (gameObject, gameObject.transform.rotation.eulerAngles.z - 180f, rotationTime).setEase (LeanTweenType.easeInSine);
		}
		yield return new WaitForSeconds (.5f * rotationTime);

		if (lastAttack != "additionalLaser") {
			LeanTween.moveX (gameObject, startHeadTransform.position.x, movementTimeBack).setEase (LeanTweenType.easeInOutSine);
		}
		yield return new WaitForSeconds (movementTimeBack);

		if (lastAttack != "additionalLaser") {
			LeanTween.rotateZ (gameObject, startHeadTransform.eulerAngles.z, rotationTime).setEase (LeanTweenType.easeInSine);
		}
		yield return new WaitForSeconds (rotationTime);
		// Cleared after the last wait even when the reverse was cut short.
		reverseRunning = false;

		if (lastAttack != "additionalLaser") {
			StartCoroutine (AttackExecutionSystem (attackTime));
		}
	}

	void LaserHeadAnimations () {
		// The tag marks the collider as the boss laser until LaserColliderHitHead sets it back.
		transform.Find ("LaserColliderFollower/LaserCollider").tag = "LichtBossLaser";
		headSkeleton.state.SetAnimation (1, "before laser attack", false);
		// Track 1 is used so the laser animations play alongside whatever runs on track 0.
		headSkeleton.state.AddAnimation (1, "laser attack loop", true, 0);
	}

	protected void LaserEnabled (bool isEnabled) {
		transform.Find ("RayStart/LaserStartParticles").gameObject.SetActive (isEnabled);
		hit.transform.Find ("LaserEndParticles").gameObject.SetActive (isEnabled);
		ray.SetActive (isEnabled);
		if (!isEnabled) {
			// Resetting on disable makes each new laser start its end effect from the same spot.
			hit.transform.position = hitStartPosition;
		}
	}

	/// <summary>
	/// Tilts to 40° over 0.5 s, then switches the laser on and sweeps to the laser x over
	/// headLaserMovementTime. It never schedules the next attack; that happens in
	/// LaserColliderHitHead.
	/// </summary>
	IEnumerator LaserAttack () {
		LeanTween.rotateZ (gameObject, 40f, .5f);
		LaserHeadAnimations ();

		yield return new WaitForSeconds (.5f);
		LaserEnabled (true);
		LeanTween.moveX (gameObject, laserHeadTransform.position.x, lichtBoss.headLaserMovementTime);
	}

	public IEnumerator AdditionalLaserAttack () {
		LeanTween.cancel (gameObject);
		// Through the table this makes powerball the next attack, and it tells ReverseMovement to
		// stop.
		lastAttack = "additionalLaser";

		float returnMovementTime = .5f;
		// Returns to the start over 0.5 s tilted 40° past the start angle. The laser comes on 1 s
		// after the call, and 0.25 s later sweeps down to start + 20° over
		// headAdditionalLaserMovementTime.
		LeanTween.move (gameObject, startHeadTransform.position, returnMovementTime).setEase (LeanTweenType.easeOutBack);
		LeanTween.rotateZ (gameObject, startHeadTransform.eulerAngles.z + 40f, returnMovementTime).setEase (LeanTweenType.easeOutBack);
		LaserHeadAnimations ();

		yield return new WaitForSeconds (returnMovementTime + .5f);

		LaserEnabled (true);
		float waitTime = .25f;
		yield return new WaitForSeconds (waitTime);
		LeanTween.rotateZ (gameObject, startHeadTransform.eulerAngles.z + 20f, lichtBoss.headAdditionalLaserMovementTime).setEase (LeanTweenType.linear);
	}

	/// <summary>
	/// Opens the dragon face and ground trigger and spawns a trigger. After 2 s the head moves to
	/// the charge x over 4 s; this coroutine never schedules the next attack.
	/// </summary>
	IEnumerator ChargeMovement () {

		headSkeleton.state.SetAnimation (0, "angry charge attack", false);
		headSkeleton.state.AddAnimation (0, "charge attack loop", true, 0);
		InstantiateTrigger ();
		faceSkeleton.state.SetAnimation (0, "lichtdragon open", false);
		groundSkeleton.state.SetAnimation (0, "lichtdragon ground trigger on", false);
		groundSkeleton.state.AddAnimation (0, "lichtdragon ground trigger on loop", true, 0);

		float angryTime = 2;
		yield return new WaitForSeconds (angryTime);

		float movementTime = 4;
		LeanTween.moveX (gameObject, chargeHeadTransform.position.x, movementTime).setEase (LeanTweenType.easeInOutSine);
	}

	void InstantiateTrigger () {
		Transform triggerPoint = transform.root.Find ("InstantiateTriggerPoint");
		GameObject trigger = Instantiate (triggerPrefab, triggerPoint.position, triggerPoint.rotation);
		// Stores this head as the spawned trigger's source.
		trigger.GetComponent <TriggerUniversal> ().source = gameObject;
	}

	public void TriggerHit () {
		GameObject column = Instantiate (columnAttackPrefab, columnAttackTransform.position, columnAttackTransform.rotation);
		faceSkeleton.state.SetAnimation (0, "lichtdragon close", false);
		groundSkeleton.state.SetAnimation (0, "lichtdragon ground trigger fire", false);
		groundSkeleton.state.AddAnimation (0, "lichtdragon ground trigger off", false, 0);
		// Queued with AddAnimation, so the globe's hit plays after its current entry finishes.
		globeSkeleton.state.AddAnimation (0, "trigger hit", false, 0);
	}

	/// <summary>
	/// Knockback: over 0.5 s the head returns to the start x and turns 180°, hopping up 100 units
	/// and back in two 0.25 s halves. The face collider stays off meanwhile.
	/// </summary>
	public IEnumerator AfterColumnHit () {
		float rotationTime = .2f;
		float movementTimeBack = .5f;

		headSkeleton.state.SetAnimation (0, "lichtcolumn hit", false);
		headSkeleton.skeleton.SetSlotsToSetupPose ();
		LeanTween.cancel (gameObject);
		transform.Find ("FaceCollider").GetComponent <PolygonCollider2D> ().enabled = false;
		LeanTween.moveX (gameObject, startHeadTransform.position.x, movementTimeBack).setEase (LeanTweenType.easeOutBack);
		LeanTween.rotateZ (gameObject, transform.rotation.eulerAngles.z + 180f, movementTimeBack).setEase (LeanTweenType.easeOutBack);
		LeanTween.moveY (gameObject, transform.position.y + 100f, movementTimeBack * .5f).setEase (LeanTweenType.linear);
		// transform.position.y is read at call time, before the first hop moves the head, so this
		// lands on the original height.
		LeanTween.moveY (gameObject, transform.position.y, movementTimeBack * .5f).setEase (LeanTweenType.linear).setDelay (movementTimeBack * .5f);
		yield return new WaitForSeconds (movementTimeBack);

		transform.Find ("FaceCollider").GetComponent <PolygonCollider2D> ().enabled = true;
		headSkeleton.state.SetAnimation (0, "after lichtcolumn hit", false);

		float waitTime = 1.5f;
		yield return new WaitForSeconds (waitTime);
		float rotationTime2 = .5f;
		// Only when the boss still has head hits left does the head turn back and resume the
		// cycle; at zero the cycle stops here.
		if (lichtBoss.hitsOverallHead > 0) {
			LeanTween.rotateZ (gameObject, transform.rotation.eulerAngles.z - 180f, rotationTime2).setEase (LeanTweenType.easeInSine);
			yield return new WaitForSeconds (rotationTime2);
			StartCoroutine (AttackExecutionSystem (attackTime));
		}
	}

	/// <summary>
	/// When hitsOverall is zero, the head moves to the end position, is destroyed after 1 s, and
	/// the stage trigger coroutine starts. A hit during a running reverse with hits left starts the
	/// additional laser.
	/// </summary>
	public void HeadHit (int hitsOverall) {
		Utils.FVO ("6 boss hitpoint");
		headSkeleton.state.SetAnimation (0, "head hit", false);
		if (lastAttack == "reverse" && reverseRunning && hitsOverall > 0) {
			StartCoroutine (AdditionalLaserAttack ());
		}
		if (hitsOverall == 0) {
			LeanTween.move (gameObject, endHeadTransform.position, 1).setEase (LeanTweenType.easeOutQuint);
			Destroy (gameObject, 1);
			StartCoroutine (Utils.StartPointsAtStage().GetComponent<StageManager>().MoveStageTrigger (0));
		}
	}

	void RoutineHeadMovement (float delay) {
		// Endless ping-pong on y between the current height and 30 below the start, one second
		// each way. Any LeanTween.cancel on this object stops it.
		LeanTween.moveY (gameObject, startHeadTransform.position.y - 30f, 1f).setEase (LeanTweenType.easeInOutSine).setLoopType (LeanTweenType.pingPong).setRepeat (-1).setDelay (delay);
	}

	void Update () {
		
	}

}
