/*
 * Runs a multi-stage boss fight built from Spine skeletons and LeanTween tweens: a tilting ramp
 * with claws and lasers, then a conveyor phase, then a closing sequence. Start chooses difficulty
 * values, looks up child objects by path and sets up whichever boss phase is stored (0 waits for
 * DjShowoff, 1 starts the claw loop, 2 resumes the conveyor). In phase 1 each claw drop ends in
 * ReleaseBallClaw, which opens a hitpoint and, after the ball has rolled, calls RampMovement for
 * the opposite side; that starts the next claw attack or, when nextLaserAttack is set, a laser
 * attack. Hits arrive through HitDj and go to DecreaseHealth, which starts ChangePhase or
 * DjWurstPhase once hitsOverall reaches zero. The coroutines coordinate through shared fields such
 * as hitsOverall, nextLaserAttack, stopLaser, randomMode, conveyorWorking and conveyorSpeed.
 * Update moves the conveyor and changes neon attachments once per new beat.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using System.Collections.Generic; //dodana biblioteka za powerballs

/// <summary>
/// Start finds its children by fixed paths (EngineMaster, DjBooth/Booth/..., Cannon_L/R, Claw_*,
/// LaserTurret_L2/R2) and needs a Teleports component on the same object; if a path is missing,
/// Transform.Find returns null and the chained call throws.
/// </summary>
public class DjTrain : MonoBehaviour 
{
    private GameObject engineMaster;
	/// <summary>
	/// Awake forces this to 1 on stage 5, and any nonzero value is written as the boss phase before
	/// Start reads it.
	/// </summary>
	public int phase = 0;
	private SkeletonAnimation engineMasterSkeleton;
	private Transform player;
	private Transform conveyorPoint;
	public GameObject ballPrefab;
    public GameObject powerballPrefab;
    private Transform powerballPoint;
    public float shootCannonFirst;
    public float shootCannonNext;
    /// <summary>
    /// Hits left in the current phase. It is reset from hitsOverallPhase1 or hitsOverallPhase2, and
    /// DecreaseHealth lowers it by one per hit.
    /// </summary>
    public int hitsOverall; //trenutno

    /// <summary>
    /// These Normal values are the defaults. AppendParameters overwrites them with one of the three
    /// groups below, so every other method reads only these five fields.
    /// </summary>
    [Header("Normal")]
    public float increaseBallSpeed;
    public int hitsOverallPhase1;
    public int hitsOverallPhase2;
    /// <summary>
    /// Applied once per phase-2 hit to both side turrets and the conveyor, so it compounds: a value
    /// of 1.1 after three hits gives 1.1³ ≈ 1.33 times the starting speed.
    /// </summary>
    public float speedMultiplierPhase2;
    /// <summary>
    /// Local x units per second for MoveConveyor. The sign gives the direction, which
    /// ChangeConveyorDirection flips.
    /// </summary>
    public float conveyorSpeed;

    [Header("Normal Plus")]
    public float increaseBallSpeedPlus;
    public int hitsOverallPhase1Plus;
    public int hitsOverallPhase2Plus;
    public float speedMultiplierPhase2Plus;
    public float conveyorSpeedPlus;

    [Header("RQ")]
    public float increaseBallSpeedRQ;
    public int hitsOverallPhase1RQ;
    public int hitsOverallPhase2RQ;
    public float speedMultiplierPhase2RQ;
    public float conveyorSpeedRQ;

    [Header("RQ Plus")]
    public float increaseBallSpeedRQPlus;
    public int hitsOverallPhase1RQPlus;
    public int hitsOverallPhase2RQPlus;
    public float speedMultiplierPhase2RQPlus;
    public float conveyorSpeedRQPlus;

    /// <summary>
    /// The hit count at the start of the phase. It is the denominator for each life-bar step in
    /// DecreaseHealth.
    /// </summary>
    private int hitsOverallMax; //maksimalno pogodaka

	//spine
	SkeletonAnimation playerSkeleton, booth, hitpointL, hitpointR, hitpointSideL, hitpointSideR, laserTriggerUp, laserTriggerDown, laserTriggerActive, directionTrigger, switchL, switchR, cannonL, cannonR;

	/// <summary>
	/// The L/R turrets on the booth serve the phase-1 laser attack. L2/R2 are the side turrets;
	/// they start 300 units further out and are used in phase 2.
	/// </summary>
	private LaserTurret turretL, turretR, turretL2, turretR2;
	/// <summary>
	/// Set by LaserTriggerHit so that TiltRamp skips its remaining tilt steps. LaserAttack clears
	/// it again.
	/// </summary>
	private bool stopLaser;
	/// <summary>
	/// Set by DecreaseHealth when the hits left are odd. RampMovement then runs LaserAttack instead
	/// of a claw attack, and AfterLaserRoutine clears it.
	/// </summary>
	private bool nextLaserAttack;
	/// <summary>
	/// Upper bound for the random attack type in ReleaseBallClaw. It starts at 1 and grows by one
	/// per laser trigger hit, capped at 3.
	/// </summary>
	private int randomMode; //1 - poziti 1 strana, 2 - poziti 2 strane, 3 - poziti 2 strane 50%
    /// <summary>
    /// Gates MoveConveyor and both power-ball cannon events, so clearing it freezes the belt and
    /// stops new power balls.
    /// </summary>
    private bool conveyorWorking;
    private Teleports teleports;
    /// <summary>
    /// Entries are only added, never removed. DestroyPowerballs skips entries already destroyed,
    /// since Unity compares destroyed objects equal to null.
    /// </summary>
    private List<GameObject> powerballs = new List<GameObject>(); //lista power ballova

    private GameObject clawR1, clawR2, clawL1, clawL2, djWurst;
	private SkeletonAnimation djWurstSkeleton;


	/// <summary>
	/// The claws start pushed out by this amount, and MoveClaw moves them in and back out by the
	/// same amount, so changing it keeps both ends aligned.
	/// </summary>
	private float clawDistance;
	BackgroundManager5 bm;
	/// <summary>
	/// Beat count seen on the last NeonManagement change. The attachments change only when
	/// Utils.beatCount() differs from it.
	/// </summary>
	int beatCountLast;


	/// <summary>
	/// This can only switch the component on when a nonzero phase is stored; it never switches it
	/// off.
	/// </summary>
	void Awake()
	{
		if(GM.Instance.getStageId() == 5)
		{
			phase = 1;
		}

		if(phase != 0)
		{
			GM.Instance.setBossPhase (phase);
		}

		if (GM.Instance.getBossPhase() != 0) 
		{
			enabled = true;
		}
	}

    /// <summary>
    /// Mode normal without plus, and any mode not listed, keep the Normal group. Each other mode
    /// and plus combination copies its own group over the working fields.
    /// </summary>
    private void AppendParameters()
    {
        if(GM.Instance.getMode() == GM.Modes.normal && PM.Instance.isPlus())
        {
            increaseBallSpeed = increaseBallSpeedPlus;
            hitsOverallPhase1 = hitsOverallPhase1Plus;
            hitsOverallPhase2 = hitsOverallPhase2Plus;
            speedMultiplierPhase2 = speedMultiplierPhase2Plus;
            conveyorSpeed = conveyorSpeedPlus;
        } else if (GM.Instance.getMode() == GM.Modes.hardcore && !PM.Instance.isPlus())
        {
            increaseBallSpeed = increaseBallSpeedRQ;
            hitsOverallPhase1 = hitsOverallPhase1RQ;
            hitsOverallPhase2 = hitsOverallPhase2RQ;
            speedMultiplierPhase2 = speedMultiplierPhase2RQ;
            conveyorSpeed = conveyorSpeedRQ;
        } else if (GM.Instance.getMode() == GM.Modes.hardcore && PM.Instance.isPlus())
        {
            increaseBallSpeed = increaseBallSpeedRQPlus;
            hitsOverallPhase1 = hitsOverallPhase1RQPlus;
            hitsOverallPhase2 = hitsOverallPhase2RQPlus;
            speedMultiplierPhase2 = speedMultiplierPhase2RQPlus;
            conveyorSpeed = conveyorSpeedRQPlus;
        }
    }


    private void Start () 
	{

        // Must run before hitsOverall is taken from hitsOverallPhase1 or hitsOverallPhase2 further
        // down, or the Normal counts would be used.
        AppendParameters();

        engineMaster = transform.Find ("EngineMaster").gameObject;
		engineMasterSkeleton = engineMaster.GetComponent<SkeletonAnimation> ();

		conveyorPoint = engineMaster.transform.Find ("RampFollower/ConveyorPoint");

		hitpointL = (transform.Find ("DjBooth/Booth/Hitpoint_L").GetComponent<SkeletonAnimation> ());
		hitpointR = (transform.Find ("DjBooth/Booth/Hitpoint_R").GetComponent<SkeletonAnimation> ());
		hitpointSideR = (transform.Find ("DjBooth/Booth/Hitpoint_R_Side").GetComponent<SkeletonAnimation> ());
		hitpointSideL = (transform.Find ("DjBooth/Booth/Hitpoint_L_Side").GetComponent<SkeletonAnimation> ());

		turretL = transform.Find ("DjBooth/Booth/LaserTurret_L").GetComponent<LaserTurret> ();
		turretR = transform.Find ("DjBooth/Booth/LaserTurret_R").GetComponent<LaserTurret> ();
		turretL2 = transform.Find ("LaserTurret_L2").GetComponent<LaserTurret> ();
		turretR2 = transform.Find ("LaserTurret_R2").GetComponent<LaserTurret> ();

		switchL = transform.Find ("DjBooth/Booth/Switch_L").GetComponent<SkeletonAnimation> ();
		switchR = transform.Find ("DjBooth/Booth/Switch_R").GetComponent<SkeletonAnimation> ();

		laserTriggerUp = transform.Find ("DjBooth/Booth/LaserTriggerUp").GetComponent<SkeletonAnimation> ();
		laserTriggerDown = transform.Find ("EngineMaster/LaserTriggerDown").GetComponent<SkeletonAnimation> ();
		directionTrigger = transform.Find ("DjBooth/Booth/LaserTriggerArrow").GetComponent<SkeletonAnimation> ();

		cannonL = transform.Find ("Cannon_L").GetComponent<SkeletonAnimation> ();
		cannonR = transform.Find ("Cannon_R").GetComponent<SkeletonAnimation> ();
		// Spine events from the cannon shoot animations arrive here. They are what create and fire
		// power balls in IceBallEventGeneral.
		cannonL.state.Event += IceBallEventL;
		cannonR.state.Event += IceBallEventR;

		bm = Utils.Background ().GetComponent<BackgroundManager5>();

		booth = transform.Find ("DjBooth").GetComponent<SkeletonAnimation> ();

		clawR1 = transform.Find ("Claw_R1").gameObject;
		clawR2 = transform.Find ("Claw_R2").gameObject;
		clawL1 = transform.Find ("Claw_L1").gameObject;
		clawL2 = transform.Find ("Claw_L2").gameObject;

		// Both claws of each side are shifted away from the centre, R to +x and L to −x. MoveClaw
		// undoes this offset when a claw attacks.
		clawDistance = 675f;

		clawR1.transform.position += new Vector3 (clawDistance, 0f, 0f);
		clawR2.transform.position += new Vector3 (clawDistance, 0f, 0f);
		clawL1.transform.position += new Vector3 (-clawDistance, 0f, 0f);
		clawL2.transform.position += new Vector3 (-clawDistance, 0f, 0f);

		djWurst = transform.Find ("DjBooth/Booth/DjWurst").gameObject;
		djWurstSkeleton = djWurst.GetComponent<SkeletonAnimation>();
		// Complete picks the next music loop each time a wurst animation ends, which keeps the
		// loop going while a phase is active.
		djWurstSkeleton.state.Complete += Complete;

		djWurstSkeleton.state.SetAnimation (0, "wurst playing music", true);

		teleports = GetComponent<Teleports>();
        player = Utils.Player().transform;
		playerSkeleton = player.GetComponent<SkeletonAnimation> ();

		// If no phase is stored yet, the field value is stored, which is 0 unless the Inspector or
		// Awake set it.
		if (GM.Instance.getBossPhase() == 0)
		{
			GM.Instance.setBossPhase(phase);
		}

		// Tilts the ramp bone to +15 degrees. RampRotation writes the same bone, so every tween in
		// the fight animates this one value.
		engineMasterSkeleton.skeleton.FindBone ("bone").rotation = 15f;

		//pomicanje lasera koji ne pocinje prvi
		turretR2.transform.position += new Vector3 (300f, 0f, 0f);
		turretL2.transform.position += new Vector3 (-300f, 0f, 0f);

		// The phase-1 count is the default. The phase-2 branch below replaces it.
		hitsOverall = hitsOverallPhase1;
		if (GM.Instance.getBossPhase () == 1) 
		{
			FirstPhaseGeneral ();
			BassParticles ();

			djWurstSkeleton.state.SetAnimation (0, "wurst playing music 2", false);

			StartCoroutine (EngineRoutine ());


            AudioManager.Instance.GetComponent<MusicManager>().LevelStartBossTransition();
        }else if (GM.Instance.getBossPhase() == 2) 
		{
			// Entering directly in phase 2: the player is made a child of the conveyor point so
			// that MoveConveyor carries them along.
			player.position = conveyorPoint.position;
            player.parent = conveyorPoint;

            conveyorPoint.Find ("ConveyorBelt_L").gameObject.SetActive (true);
			conveyorPoint.Find ("ConveyorBelt_R").gameObject.SetActive (true);
			engineMasterSkeleton.skeleton.FindBone ("bone").rotation = 0f;

			hitpointL.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play();
			hitpointR.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play();

			hitpointR.state.SetAnimation (0, "big hitpoint after death", false);
			hitpointL.state.SetAnimation (0, "big hitpoint after death", false);

			turretL.gameObject.SetActive (false);
			turretR.gameObject.SetActive (false);

			// Undoes the 300-unit offset applied above, so the side turrets sit at their working
			// position straight away. ChangePhase reaches the same spot with tweens instead.
			turretR2.transform.position += new Vector3 (-300f, 0f, 0f);
			turretL2.transform.position += new Vector3 (300f, 0f, 0f);

			directionTrigger.transform.Find ("TriggerFollower/TriggerCollider").tag = "ConveyorHitpoint";
			directionTrigger.state.SetAnimation (0, "trigger expand", false);
			directionTrigger.state.AddAnimation (0, "trigger loop", true, 0f);

			conveyorWorking = true;

			// InvokeRepeating finds ShootCannon by its name string, so renaming that method stops
			// the cannons without a compile error.
			InvokeRepeating ("ShootCannon", shootCannonFirst, shootCannonNext);

			StartCoroutine (SideLaserAttackRoutine(true));
			EnableSwitch ("L");

			hitsOverall = hitsOverallPhase2;
		}
		else if (GM.Instance.getBossPhase () == 0)
		{
			// In phase 0 the booth only plays its pre-showoff animation. Phase 1 is entered
			// through DjShowoff.
			booth.state.SetAnimation (0, "before booth showoff", false); 
		}

        // Set after the phase branch has chosen the count, so the life-bar step matches the active
        // phase.
        hitsOverallMax = hitsOverall;

        randomMode = 1;
	}

	private void BassParticles()
	{
		hitpointL.transform.Find ("BassParticles1").GetComponent<ParticleSystem> ().Play();
		hitpointL.transform.Find ("BassParticles2").GetComponent<ParticleSystem> ().Play();
		hitpointL.transform.Find ("BassParticles3").GetComponent<ParticleSystem> ().Play();

		hitpointR.transform.Find ("BassParticles1").GetComponent<ParticleSystem> ().Play();
		hitpointR.transform.Find ("BassParticles2").GetComponent<ParticleSystem> ().Play();
		hitpointR.transform.Find ("BassParticles3").GetComponent<ParticleSystem> ().Play();
	}

	/// <summary>
	/// The player is placed at the left teleport point and parented to RampFollower so that it
	/// rides along with the ramp tilt.
	/// </summary>
	private void FirstPhaseGeneral()
	{
        teleports.ShowTeleports ();

        player.position = GetComponent<Teleports>().pointL.position; //player se postavlja na lijevo od zida, u odnosu na trenutni vagon
		player.parent = engineMaster.transform.Find ("RampFollower");
		GM.Instance.setPlayerPlace (GM.PlayerPlaces.Left);

		hitpointL.state.SetAnimation (1, "big hitpoint on loop track 2", true);
		hitpointR.state.SetAnimation (1, "big hitpoint on loop track 2", true);
	}

	/// <summary>
	/// Stores phase 1 and holds the state at moveStage for the 4.5 s showoff. It then returns to
	/// play and starts the claw loop through EngineRoutine.
	/// </summary>
	public IEnumerator DjShowoff()
	{
		GM.Instance.setBossPhase(1);
        FirstPhaseGeneral();

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 


		Utils.FSound ("dj train showoff start");
		
		GM.Instance.setState("moveStage");
        
        
        booth.state.SetAnimation (0, "booth showoff", false);
		djWurstSkeleton.state.SetAnimation (0, "wurst showoff", false);
		djWurstSkeleton.state.AddAnimation (0, "wurst playing music 2", false, 0f);

		yield return new WaitForSeconds (4.5f);

		GM.Instance.setState("play");
		playerSkeleton.state.SetAnimation (0, "idle 2", false); //sretan speer!

        StartCoroutine (EngineRoutine());

		BassParticles ();
    }

	/// <summary>
	/// Runs on every completed wurst animation. Random.Range(0, 3) returns 0, 1 or 2, so "wurst
	/// playing music" is chosen one time in three and "wurst playing music 2" otherwise, and each
	/// is set without looping so that Complete fires again.
	/// </summary>
	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (state.GetCurrent (trackIndex).ToString () == "wurst playing music 2" || state.GetCurrent (trackIndex).ToString () == "wurst playing music" || state.GetCurrent (trackIndex).ToString () == "wurst playing music")
		{
			if (GM.Instance.getBossPhase () != 0) 
			{
				var value = Random.Range (0, 3);
				string animationName = "wurst playing music 2";
				if (value == 0)
					animationName = "wurst playing music";
				
				djWurstSkeleton.state.SetAnimation (0, animationName, false);
			}
		}
	}

	/// <summary>
	/// Called every frame but acts at most once per beat. It changes the neon attachments on the
	/// claws, booth and side turrets together.
	/// </summary>
	private void NeonManagement()
	{
		if (beatCountLast != Utils.beatCount()) 
		{
			clawR1.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			clawR2.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			clawL1.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			clawL2.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			booth.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			turretL2.GetComponent<NeonAttachmentManager> ().RandomAttachments ();
			turretR2.GetComponent<NeonAttachmentManager> ().RandomAttachments ();

			beatCountLast = Utils.beatCount ();
		}
	}

	/// <summary>
	/// The suffix comes from the new sign: a speed of 200 becomes −200, so "trigger hit L" plays.
	/// </summary>
	private void ChangeConveyorDirection()
	{
		conveyorSpeed = -conveyorSpeed;

		var suffix = "R";
		if (conveyorSpeed < 0)
			suffix = "L";

		directionTrigger.state.SetAnimation (0, "trigger hit " + suffix, false);
		directionTrigger.state.AddAnimation (0, "trigger loop", true, 0f);
		directionTrigger.state.SetAnimation (1, "trigger hit", false);
	}
		

	/// <summary>
	/// After 2 s the first attack is a right-side type-2 claw. Every later claw or laser attack is
	/// chained from ReleaseBallClaw and RampMovement.
	/// </summary>
	private IEnumerator EngineRoutine()
	{
		float startDelay = 2f;
		yield return new WaitForSeconds (startDelay);

		StartCoroutine(MoveClaw("R", "2", false));
	}

	/// <summary>
	/// Selects the claw by side and type: (R,1) gives R1, (R,2) gives R2, (L,1) gives L1 and (L,2)
	/// gives L2, and any other pair falls back to R1. Type 1 waits an extra 0.2 s, which staggers
	/// the two claws of a type-3 attack. The claw moves in over 0.8 s and opens 0.4 s later; it
	/// closes after 1 s and moves out 1 s after that.
	/// </summary>
	private IEnumerator MoveClaw(string side, string attackType, bool twoSide)
	{
		float clawDelay = 0f;
		if (attackType == "1")
			clawDelay = 0.2f;

		float waitTime1 = 0f;
		// Right claws sit at +clawDistance, so moving in subtracts it. Left claws need the
		// opposite sign.
		float newClawDistance = (side == "R") ? clawDistance : -clawDistance;
		float clawMovementTime = 0.8f;

		yield return new WaitForSeconds (waitTime1 + clawDelay);

		GameObject claw = clawR1;
		if (side == "R" && attackType == "2")
			claw = clawR2;
		else if (side == "L" && attackType == "1")
			claw = clawL1;
		else if (side == "L" && attackType == "2")
			claw = clawL2;

		LeanTween.moveX (claw, claw.transform.position.x - newClawDistance, clawMovementTime).setEase (LeanTweenType.easeOutBack);

        Transform instantiatePoint = claw.transform.Find("InstantiatePoint");
        GameObject ball = Instantiate(ballPrefab, instantiatePoint.position, Quaternion.identity);
        // The ball is parented to the claw so that it rides in with it. ReleaseBallClaw unparents
        // it when the claw opens.
        ball.transform.parent = claw.transform;


        float waitTime2 = 0.4f;
		yield return new WaitForSeconds (clawMovementTime + waitTime2);

		claw.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "claw open", false);
        StartCoroutine (ReleaseBallClaw (side, attackType, ball, twoSide));

        float releaseTime = 1f;
		yield return new WaitForSeconds (releaseTime);


		claw.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "claw close", false);

		float animationTime = 1f;
		yield return new WaitForSeconds (animationTime);
		
		LeanTween.moveX (claw, claw.transform.position.x + newClawDistance, 1f).setEase (LeanTweenType.easeInBack);
	}

	/// <summary>
	/// Left side turret motion begins 3.5 s after start and the right one 4 s later, which staggers
	/// the two side lasers. Without animations the lasers are taken as already running.
	/// </summary>
	private IEnumerator SideLaserAttackRoutine(bool withAnimations)
	{
		yield return new WaitForSeconds (0.5f);

		if(withAnimations)
		{
			turretL2.StartLaserWithAnimations ();
			turretR2.StartLaserWithAnimations ();
		}

		yield return new WaitForSeconds (3f);

		turretL2.GetComponent<DjTurretMovement> ().enabled = true;
		turretL2.GetComponent<DjTurretMovement> ().isMoving = true;
		
		yield return new WaitForSeconds (4f);

		turretR2.GetComponent<DjTurretMovement> ().enabled = true;
		turretR2.GetComponent<DjTurretMovement> ().isMoving = true;
	}


	/// <summary>
	/// The right turret's distance is negated, so the two turrets ping-pong in opposite x
	/// directions.
	/// </summary>
	private void MoveLaser(string side, float time, float distance, bool withRepeat)
	{
		GameObject turret;
		if (side == "L")
		{
			turret = turretL2.gameObject;
		}else
		{
			turret = turretR2.gameObject;
			distance = -distance;
		}

		LeanTween.moveX (turret, turret.transform.position.x + distance, time).setLoopType (LeanTweenType.pingPong);
	}

	/// <summary>
	/// Alternates the ramp between startRotation and −startRotation, opening and closing with
	/// half-length steps and ending at 0. With rampTime 1 the waits add up to 6 s. Each step tweens
	/// from the current bone rotation, so after an interruption it continues without a jump. Once
	/// stopLaser is set, the remaining steps start no tweens, and AfterLaserRoutine cancels those
	/// already running.
	/// </summary>
	private IEnumerator TiltRamp(float rampTime)
	{
		float startRotation = Random.Range (0, 2) == 0 ? 15f : -15f;

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, startRotation, rampTime*0.5f).setEase(LeanTweenType.linear);
		}

		yield return new WaitForSeconds (rampTime*0.5f);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, -startRotation, rampTime).setEase(LeanTweenType.linear);
		}

		yield return new WaitForSeconds (rampTime);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, startRotation, rampTime).setEase(LeanTweenType.linear);
		}
		yield return new WaitForSeconds (rampTime);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, -startRotation, rampTime).setEase(LeanTweenType.linear);
		}
		yield return new WaitForSeconds (rampTime);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, startRotation, rampTime).setEase(LeanTweenType.linear); 
		}
		yield return new WaitForSeconds (rampTime);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, -startRotation, rampTime).setEase(LeanTweenType.linear);
		}
		yield return new WaitForSeconds (rampTime);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, startRotation, rampTime).setEase(LeanTweenType.linear);
		}
		yield return new WaitForSeconds (rampTime*0.5f);

		if(!stopLaser)
		{
			LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, 0f, rampTime*0.5f).setEase(LeanTweenType.linear);
		}
	}

	/// <summary>
	/// Chooses the upper or lower trigger with even odds after 1.5 s and enables its collider.
	/// laserTriggerActive remembers the choice for LaserTriggerHit.
	/// </summary>
	public IEnumerator LaserTriggerEnable()
	{
		yield return new WaitForSeconds (1.5f);

		laserTriggerActive = laserTriggerUp;

		var newVal = Random.Range (0, 2);

		if (newVal == 0)
			laserTriggerActive = laserTriggerDown;

		laserTriggerActive.state.SetAnimation (0, "trigger expand", false);
		laserTriggerActive.state.AddAnimation (0, "trigger loop", true, 0f);
		laserTriggerActive.transform.Find ("TriggerFollower/TriggerCollider").GetComponent<CircleCollider2D>().enabled = true;
	}

	/// <summary>
	/// Levels the ramp over 0.5 s before both booth turrets fire and the tilt sequence starts.
	/// </summary>
	private IEnumerator LaserAttack()
	{
		float rampTime = 1f;
		LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, 0f, rampTime*0.5f).setEase(LeanTweenType.linear);
		yield return new WaitForSeconds (rampTime*0.5f);

		StartCoroutine(turretL.StartTurret (0f, false));
		StartCoroutine(turretR.StartTurret (0f, false));
		StartCoroutine(TiltRamp (rampTime));
		stopLaser = false;
	}

	/// <summary>
	/// Normal mode moves on to the next stage id and adds the stage score to the level score before
	/// the stage score is reset.
	/// </summary>
	private IEnumerator ChangePhase()
	{

        if(GM.Instance.getMode() == GM.Modes.normal)
        {
            GM.Instance.increaseStageId();
            GM.Instance.changeLevelScore(GM.Instance.getStageScore());
            GM.Instance.resetStageScore();
        }


		float rampTime = 1.5f;

		float conveyorTime = 2.5f;
		
		GM.Instance.setBossPhase(2);
        GM.Instance.setState("moveStage");

		// The phase-2 count and maximum are set before anything else runs, so hits during the
		// transition use the new life-bar step.
		hitsOverall = hitsOverallPhase2;
		hitsOverallMax = hitsOverall;
        teleports.DisableTeleports();


		player.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
        playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender());
        Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;
        Utils.Speer().GetComponent<Speer>().leftSideLooking = false;
		
		playerSkeleton.state.SetAnimation (0, "idle 1", false);

		GM.Instance.setPlayerPlace (GM.PlayerPlaces.Middle);
        // The world position is unchanged. The player now follows conveyorPoint for the slide
        // below and for MoveConveyor.
        player.parent = conveyorPoint;

		conveyorPoint.Find ("ConveyorBelt_L").gameObject.SetActive (true);
		conveyorPoint.Find ("ConveyorBelt_R").gameObject.SetActive (true);

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 

		turretL.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "small laser collapse", false);
		turretR.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "small laser collapse", false);

		LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, 0f, rampTime).setEase(LeanTweenType.linear);  

		hitpointL.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play ();
		hitpointR.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play ();
        
		hitpointL.state.ClearTrack (1);
		hitpointR.state.ClearTrack (1);
		hitpointL.transform.Find ("BassParticles1").GetComponent<ParticleSystem> ().Stop();
		hitpointL.transform.Find ("BassParticles2").GetComponent<ParticleSystem> ().Stop();
		hitpointL.transform.Find ("BassParticles3").GetComponent<ParticleSystem> ().Stop();

		hitpointR.transform.Find ("BassParticles1").GetComponent<ParticleSystem> ().Stop();
		hitpointR.transform.Find ("BassParticles2").GetComponent<ParticleSystem> ().Stop();
		hitpointR.transform.Find ("BassParticles3").GetComponent<ParticleSystem> ().Stop();

		hitpointR.state.SetAnimation (0, "big hitpoint death", false);
		hitpointL.state.SetAnimation (0, "big hitpoint death", false);


		yield return new WaitForSeconds (rampTime + 0.5f);


		// Moving the parent by this offset moves the player by the same amount, so the player ends
		// on the conveyor point's earlier spot. For example, with the point at 100 and the player
		// at 40 the offset is 60: the point goes to 160 and the player to 100.
		float conveyorDistanceX = conveyorPoint.position.x - player.position.x;

		LeanTween.moveX (conveyorPoint.gameObject, conveyorPoint.transform.position.x + conveyorDistanceX, conveyorTime);

		yield return new WaitForSeconds (conveyorTime - 1f);

		//laser animation

		float moveTurretIn = 3f;
		float waitTime = 1f;
		float moveTurretOut = 3f;

		// The side turrets start 300 units outward. Moving 750 in and then 450 out brings each
		// back to its base position (−300 + 750 − 450 = 0).
		LeanTween.moveX (turretL2.gameObject, turretL2.transform.position.x + 750f, moveTurretIn).setEase(LeanTweenType.easeInQuart); 
		LeanTween.moveX (turretR2.gameObject, turretR2.transform.position.x - 750f, moveTurretIn).setEase(LeanTweenType.easeInQuart); 

		yield return new WaitForSeconds (moveTurretIn);

		turretL2.StartLaserWithAnimations ();
		turretR2.StartLaserWithAnimations ();

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 

		yield return new WaitForSeconds (waitTime);

        HUD.Instance.RefillBossHealth();

		LeanTween.moveX (turretL2.gameObject, turretL2.transform.position.x - 450f, moveTurretOut).setEase(LeanTweenType.linear); 
		LeanTween.moveX (turretR2.gameObject, turretR2.transform.position.x + 450f, moveTurretOut).setEase(LeanTweenType.linear); 

		yield return new WaitForSeconds (moveTurretOut);

		StartCoroutine (SideLaserAttackRoutine (false));
		directionTrigger.transform.Find ("TriggerFollower/TriggerCollider").tag = "ConveyorHitpoint";
		directionTrigger.state.SetAnimation (0, "trigger expand", false);
		directionTrigger.state.AddAnimation (0, "trigger loop", true, 0f);
		directionTrigger.transform.Find ("TriggerFollower/TriggerCollider").GetComponent<PolygonCollider2D>().enabled = true;

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 

		float newSpeerTime = 0.7f;
		playerSkeleton.state.SetAnimation (0, "new speer", false);
		yield return new WaitForSeconds (newSpeerTime);

		// Control returns to the player only after the "new speer" animation. Then the belt, the
		// first switch and the repeating cannon start.
		GM.Instance.setState("play");
		conveyorWorking = true;
		EnableSwitch ("L");
		InvokeRepeating ("ShootCannon", shootCannonFirst, shootCannonNext);
	}

    //FUNKCIJA ZA UNISTAVANJE POWERBALLOV
    private void DestroyPowerballs()
    {
        // Only entries not yet destroyed are destroyed. The list itself keeps its references.
        for (int a = 0; a < powerballs.Count; a++)
        {
            if (powerballs[a] != null)
            {
                Destroy(powerballs[a]);
            }
        }
    }

	/// <summary>
	/// Closes phase 2: it stops cannons and power balls, turns the player to face back, halts the
	/// turrets and belt, and slides the player to ConveyorPointEnd. The booth then collapses and
	/// DjWurst takes over once the state is play again.
	/// </summary>
	private IEnumerator DjWurstPhase()
	{
        float rampTime = 0.5f;
		float conveyorMovementTime = 2.5f;
		float fallingTime = 2.5f;
		float hitTime = 1f;

        CancelInvoke("ShootCannon");
        DestroyPowerballs(); //unistavaju se power ballovi
        

		directionTrigger.state.SetAnimation (0, "trigger collapse", false);
		directionTrigger.transform.Find ("TriggerFollower/TriggerCollider").GetComponent<PolygonCollider2D>().enabled = false;

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 


		GM.Instance.setState("moveStage");

		playerSkeleton.skeleton.SetSlotsToSetupPose ();
		player.transform.localRotation = Quaternion.Euler (0f, -180f, 0f);
		playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender() + " Back");
		Utils.Speer().GetComponent<Renderer>().sortingOrder = -11;
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
        Utils.Speer().GetComponent<Speer>().leftSideLooking = true;

        turretL2.TriggerHit ();
		turretR2.TriggerHit ();

		turretL2.GetComponent<DjTurretMovement> ().enabled = false;
		turretR2.GetComponent<DjTurretMovement> ().enabled = false;

		conveyorWorking = false;

		LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, 0f, rampTime).setEase(LeanTweenType.linear);  
		yield return new WaitForSeconds (rampTime);

		// Same parent-offset trick as in ChangePhase: the player ends exactly at
		// ConveyorPointEnd's x.
		float conveyorMovementPoint = engineMaster.transform.Find ("ConveyorPointEnd").position.x - player.transform.position.x;

		LeanTween.moveX (conveyorPoint.gameObject, conveyorPoint.transform.position.x + conveyorMovementPoint, conveyorMovementTime);
		yield return new WaitForSeconds (conveyorMovementTime);

		booth.state.SetAnimation (0, "booth death", false);	

		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position); 

		// Waits fallingTime − hitTime = 1.5 s, so the big shake and explosion land 1 s before the
		// fall animation's 2.5 s end.
		yield return new WaitForSeconds (fallingTime - hitTime);

		Camera.main.GetComponent<CameraScript>().DoBossShake(30f, 0.2f, Camera.main.transform.position); 

		djWurst.transform.position = new Vector3 (djWurst.transform.position.x, engineMaster.transform.Find ("WurstZombieEndPhasePosition").position.y, djWurst.transform.position.z);

		hitpointSideL.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play ();
		hitpointSideR.transform.Find ("SmokeParticles").GetComponent<ParticleSystem> ().Play ();

		booth.transform.Find ("Booth/GlassParticles").GetComponent<ParticleSystem> ().Play();

		booth.transform.Find ("Booth/BoothExplosion").gameObject.SetActive(true);

		Utils.FSound ("boss death ground hit");
	
		hitpointSideL.state.SetAnimation (0, "side hitpoint death", false);
		hitpointSideR.state.SetAnimation (0, "side hitpoint death", false);

		yield return new WaitForSeconds (hitTime);

		float newSpeerTime = 0.7f;
		playerSkeleton.state.SetAnimation (0, "new speer", false);
		yield return new WaitForSeconds (newSpeerTime);

		GM.Instance.setState("play");
		djWurst.GetComponent<DjWurst> ().enabled = true;
	}

	/// <summary>
	/// Faces the player away, holds moveStage, and leaves the ending to HUD.EndCoroutine with a 3.5
	/// s delay.
	/// </summary>
	private void DjWurstKilled()
	{
		playerSkeleton.skeleton.SetSlotsToSetupPose ();

		player.transform.localRotation = Quaternion.Euler (0f, -180f, 0f);
        playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender() + " Back");
        Utils.Speer().GetComponent<Renderer>().sortingOrder = -11;
        playerSkeleton.state.SetAnimation (0, "idle 1", false);
		GM.Instance.setState("moveStage");

        StartCoroutine (HUD.Instance.EndCoroutine (3.5f));
	}

	/// <summary>
	/// Each hit removes 1 / hitsOverallMax of the bar, so with a maximum of 8 each step is 0.125.
	/// </summary>
	private void DecreaseHealth()
	{
		hitsOverall--;

        HUD.Instance.LifeBarDecrease(1f / hitsOverallMax);

		djWurstSkeleton.state.SetAnimation (0, "wurst angry", false);
		djWurstSkeleton.state.AddAnimation (0, "wurst playing music", true, 0f);

		// With 8 hits, the first hit leaves 7, which is odd, so the next ramp turn brings a laser
		// attack; 6 left does not. Every other hit triggers one. Only phase 1 reads the flag.
		if (hitsOverall % 2 == 1) 
		{
			nextLaserAttack = true;
		}
		
		// Zero in phase 1 starts the conveyor phase. Zero in any other phase starts the closing
		// sequence.
		if(hitsOverall == 0)
		{
			if(GM.Instance.getBossPhase() == 1) 
			{
				StartCoroutine(ChangePhase());
			}
			else
			{
				StartCoroutine(DjWurstPhase());
			}
			
		}
	}


	/// <summary>
	/// Started by name in SwitchHit so that HitDj can cancel it with StopCoroutine("ResetSwitch");
	/// that string overload stops only coroutines started by name. After 2.5 s the side hitpoint
	/// closes and the same switch opens again.
	/// </summary>
	private IEnumerator ResetSwitch(string side)
	{
		float overlayTime = 2.5f;

		yield return new WaitForSeconds (overlayTime);

		DisableBigHitpoint (side, false);
		EnableSwitch (side);
	}

	/// <summary>
	/// Multiplies rather than adds, so the speed-ups compound across hits.
	/// </summary>
	private void IncreaseGameSpeed()
	{
        turretL2.GetComponent<DjTurretMovement>().speed *= speedMultiplierPhase2;
        turretR2.GetComponent<DjTurretMovement>().speed *= speedMultiplierPhase2;
		conveyorSpeed *= speedMultiplierPhase2;
	}


	//zove se iz DjHitpoint skripte
	public void HitDj(GameObject hitpoint)
	{
		// The side is the text after the first underscore, so "Hitpoint_R_Side" and "Hitpoint_R"
		// both give "R". A name without an underscore throws.
		string side = hitpoint.name.Split (new char[]{ '_' })[1];

		if(GM.Instance.getBossPhase() == 1)
		{

			DisableBigHitpoint (side, true);

			DecreaseHealth ();

		}else if(GM.Instance.getBossPhase() == 2)
		{
			// The speed-up comes before DecreaseHealth, so the final hit still speeds things up
			// even though DjWurstPhase stops the belt.
			IncreaseGameSpeed ();

			DecreaseHealth ();

			DisableBigHitpoint (side, true);


			// Cancels the pending re-open of the side just hit, so only the opposite switch is
			// offered next. No switch is offered after the final hit.
			StopCoroutine ("ResetSwitch");
			if (hitsOverall != 0) 
			{
				if (side == "R") 
				{
					EnableSwitch ("L");
				} else if (side == "L") 
				{
					EnableSwitch ("R");
				}				
			}


			// The extra power ball is requested after 0.5 s. ShootCannonGeneral drops it if that
			// cannon is still animating.
			StartCoroutine (ShootCannonGeneral (true, 0.5f));

			djWurst.transform.eulerAngles = (side == "R") ? new Vector3(0f, 180f, 0f) : new Vector3(0f, 0f, 0f);
		}
	}

	private IEnumerator RampMovement(string side, string attackType, bool withRampMovement)
	{
        // Does nothing unless the state is play, so attacks queued during moveStage transitions
        // fall away.
        if (GM.Instance.getState() == GM.States.play)
        {
            djWurst.transform.eulerAngles = (side == "R") ? new Vector3(0f, 180f, 0f) : new Vector3(0f, 0f, 0f);

            float rampMovementTime = 1.25f;

            // Swings the ramp from one extreme to the other over 1.25 s: toward L goes from +15 to
            // −15, toward R from −15 to +15.
            if (withRampMovement && GM.Instance.getBossPhase() == 1)
            {
                if (side == "L")
                {
                    LeanTween.value(gameObject, RampRotation, 15f, -15f, rampMovementTime).setEase(LeanTweenType.easeInQuart);
                }
                else if (side == "R")
                {
                    LeanTween.value(gameObject, RampRotation, -15f, 15f, rampMovementTime).setEase(LeanTweenType.easeInQuart);
                }

                yield return new WaitForSeconds(rampMovementTime);
            }

            yield return new WaitForSeconds(0f);

            if (GM.Instance.getBossPhase() == 1)
            {
                if (!nextLaserAttack)
                {
                    // Types 1 and 2 drop one claw. Type 3 drops both claws of that side, marked
                    // twoSide so that only one of them continues the chain.
                    if (attackType == "1" || attackType == "2")
                    {
                        StartCoroutine(MoveClaw(side, attackType, false));
                    }
                    else if (attackType == "3")
                    {
                        StartCoroutine(MoveClaw(side, "1", true));
                        StartCoroutine(MoveClaw(side, "2", true));
                    }
                }
                else
                {
                    StartCoroutine(LaserAttack());

                }
            }
        }
	}

	/// <summary>
	/// Cancelling every tween on this object ends the TiltRamp tweens still running. After the ramp
	/// settles at ±15 the loop resumes without a second swing: rnd 0 gives +15 and continues on the
	/// right.
	/// </summary>
	private IEnumerator AfterLaserRoutine()
	{
		float endRotationTime = 0.5f;

		int rnd = Random.Range (0, 2);
		float endRotation = (rnd == 0) ? 15f : -15f;

		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, RampRotation, engineMasterSkeleton.skeleton.FindBone ("bone").rotation, endRotation, endRotationTime).setEase(LeanTweenType.linear);

		yield return new WaitForSeconds (endRotationTime + 0.5f);

		nextLaserAttack = false;

		if(rnd == 0)
		{
			StartCoroutine(RampMovement ("R", "1", false));	
		}else
		{
			StartCoroutine(RampMovement ("L", "1", false));
		}
	}

	//metoda se zove u LaserTourretEvents ( Funkcija collision2D )
	private void LaserTriggerHit()
	{
		// Stopping the tilt, raising the attack-type range and collapsing the trigger all happen
		// in the same frame as the hit. That lets the AfterLaserRoutine tween take over the ramp
		// cleanly.
		stopLaser = true;

		if (randomMode < 3)randomMode++;

		StartCoroutine (AfterLaserRoutine ());

		laserTriggerActive.state.SetAnimation (0, "trigger collapse", false);
		laserTriggerActive.state.SetAnimation (1, "trigger hit", false);
		laserTriggerActive.transform.Find ("TriggerFollower/TriggerCollider").GetComponent<CircleCollider2D>().enabled = false;

		turretL.TriggerHit ();
		turretR.TriggerHit ();
	}

	/// <summary>
	/// Shared setter for every LeanTween.value call. It writes straight to the ramp bone's
	/// rotation.
	/// </summary>
	private void RampRotation(float rotation)
	{
		engineMasterSkeleton.skeleton.FindBone ("bone").rotation = rotation;
	}


	/// <summary>
	/// hitpointR is chosen only for side R in phase 1; every other case uses hitpointL. Tagging the
	/// collider DjHitpoint makes it hittable, and DisableBigHitpoint tags it back to "Ball".
	/// </summary>
	private void EnableBigHitpoint(string side)
	{
		SkeletonAnimation hitpoint = hitpointL;
		if (side == "R" && GM.Instance.getBossPhase() == 1)
		{
			hitpoint = hitpointR;
		}

		hitpoint.state.SetAnimation (0, "big hitpoint expand", false);
		hitpoint.state.AddAnimation (0, "big hitpoint on loop", true, 0f);

		hitpoint.transform.Find ("HitpointFollower/HitpointCollider").tag = "DjHitpoint";
		hitpoint.GetComponent<HitpointState> ().isDisabled = false;
	}

	/// <summary>
	/// Any side other than "R" selects the left switch. Tagging its collider DjSwitch makes it
	/// hittable.
	/// </summary>
	private void EnableSwitch(string side)
	{
		SkeletonAnimation switchSkeleton = (side == "R") ? switchR : switchL; 

		switchSkeleton.state.SetAnimation (0, "small hitpoint expand", false);
		switchSkeleton.state.AddAnimation (0, "small hitpoint on loop", true, 0f);

		switchSkeleton.transform.Find ("HitpointFollower/HitpointCollider").tag = "DjSwitch";
	}

	//Zove se iz DjSwitch skripte
	private void SwitchHit(string switchName)
	{
		// Same parsing as HitDj: "Switch_L" gives "L". The side hitpoint opens for up to 2.5 s
		// while the switch collapses and is tagged "Ball".
		string side = switchName.Split (new char[]{ '_' })[1];

		SkeletonAnimation hitpointSide = hitpointSideL;
		SkeletonAnimation switchSkeleton = switchL;

		if (side == "R") 
		{
			hitpointSide = hitpointSideR;
		}

		if (side == "R") 
		{
			switchSkeleton = switchR;
		}

		hitpointSide.state.SetAnimation (0, "side hitpoint expand", false);
		hitpointSide.state.AddAnimation (0, "side hitpoint on loop", true, 0f);

		hitpointSide.transform.Find ("HitpointFollower/HitpointCollider").tag = "DjHitpoint";
		hitpointSide.GetComponent<HitpointState> ().isDisabled = false;

		switchSkeleton.state.SetAnimation (0, "small hitpoint collapse", false);

		switchSkeleton.transform.Find ("HitpointFollower/HitpointCollider").tag = "Ball";

		StartCoroutine ("ResetSwitch", side);

	}

	/// <summary>
	/// Phase 1 uses the big hitpoints; phase 2 uses the side ones. The isDisabled check makes
	/// repeated calls do nothing, which matters because ResetSwitch and ReleaseBallClaw may disable
	/// a hitpoint already closed by a hit. With the hit animation, the hit plays first and the
	/// collapse is queued after it.
	/// </summary>
	private void DisableBigHitpoint(string side, bool withHitAnimation)
	{
		SkeletonAnimation hitpoint = hitpointL;
		if (side == "R" && GM.Instance.getBossPhase() == 1)
		{
			hitpoint = hitpointR;
		}

		if (side == "L" && GM.Instance.getBossPhase() == 2)
		{
			hitpoint = hitpointSideL;
		}	

		if (side == "R" && GM.Instance.getBossPhase() == 2)
		{
			hitpoint = hitpointSideR;
		}	

		if (hitpoint.GetComponent<HitpointState> ().isDisabled == false) {
			var animationShort = (GM.Instance.getBossPhase() == 1) ? "big hitpoint collapse" : "side hitpoint collapse"; 
			var animationLong = (GM.Instance.getBossPhase() == 1) ? "big hitpoint hit" : "side hitpoint hit";
	
			if (withHitAnimation) 
			{
				hitpoint.transform.Find ("HitpointFollower/HitParticles").GetComponent<ParticleSystem> ().Play ();
			}
			if (withHitAnimation) {
				hitpoint.state.SetAnimation (0, animationLong, false);
				hitpoint.state.AddAnimation (0, animationShort, false, 0f);

			} else {
				hitpoint.state.SetAnimation (0, animationShort, false);
			}

			hitpoint.transform.Find ("HitpointFollower/HitpointCollider").gameObject.tag = "Ball";
			hitpoint.GetComponent<HitpointState> ().isDisabled = true;
		}
	}

	/// <summary>
	/// Type 1 falls for 0.5 s and type 2 for 0.7 s, then the ball rolls for 5 s before the next
	/// attack is queued.
	/// </summary>
	private IEnumerator ReleaseBallClaw(string side, string attackType, GameObject ball, bool twoSide)
    {
		float fallingTime = (attackType == "1") ? 0.5f : 0.7f;
		float rollingTime = 5f;
				
		// The condition is false only for the type-1 claw of a two-side attack. So in a type-3
		// attack the hitpoint opens, the next attack is chosen and the hitpoint closes exactly
		// once, from the type-2 claw.
		if(!twoSide || !(attackType == "1") )EnableBigHitpoint(side);
		
		
        ball.transform.parent = null;

		Transform fallPoint = engineMaster.transform.Find ("RampFollower/BallFallPoint_" + side + attackType);
		Transform comparisonPoint = engineMaster.transform.Find ("RampFollower/BallComparisonPoint");

		// The direction runs from the comparison point toward the fall point. Left flips it, and
		// DjBall receives it negated.
		Vector3 directionVector = (fallPoint.position - comparisonPoint.position).normalized;


		LeanTween.moveY (ball, fallPoint.position.y, fallingTime).setEase(LeanTweenType.easeInQuart);

		if (side == "L")
			directionVector *= -1f;

		
		ball.GetComponent<DjBall> ().fallPoint = fallPoint;
		ball.GetComponent<DjBall> ().directionVector = -directionVector;
		ball.GetComponent<DjBall> ().increaseSpeed = increaseBallSpeed;
	
		
		StartCoroutine (ball.GetComponent<DjBall> ().StartMovement (fallingTime));


		yield return new WaitForSeconds (fallingTime + rollingTime);

		

		string secondSide = (side == "L") ? "R" : "L";
		// Random.Range with int arguments excludes the upper bound, so with randomMode 2 this
		// gives "1" or "2". From three hits left onward it is always "3".
		string newAttackType = Random.Range(1, randomMode + 1).ToString();

		if (hitsOverall <= 3)
		{
			newAttackType = "3";
		}

		if(!twoSide || !(attackType == "1") )
		{
			if (GM.Instance.getBossPhase () == 1) 
			{
				StartCoroutine(RampMovement(secondSide, newAttackType, true));	
			}			
		}


		// The big hitpoint closes 1 s after the next ramp move starts, which leaves a short window
		// to hit it during the swing.
		yield return new WaitForSeconds (1f);

		if(!twoSide || !(attackType == "1") )
		{
			if (GM.Instance.getBossPhase () == 1) 
			{
				DisableBigHitpoint(side, false);
			}
		}

	}

	private void MoveConveyor()
	{
		// Scaled by Time.deltaTime, so the belt speed is per second and does not depend on frame
		// rate.
		if(conveyorWorking && GM.Instance.getBossPhase() == 2)
		conveyorPoint.localPosition += Vector3.right * Time.deltaTime * conveyorSpeed;
		
	}

    private void CannonAnimations(SkeletonAnimation cannon, bool additionalPowerBall) //dodan bool za additionalPowerBall
    {
        cannon.state.SetAnimation(0, "cannon expand", false);
        cannon.state.AddAnimation(0, "cannon shoot", false, 0f);


        if (additionalPowerBall)
        {
            // A second shoot is queued, so one call can fire two power balls in a row.
            cannon.state.AddAnimation(0, "cannon shoot", false, 0f);
        }


        cannon.state.AddAnimation(0, "cannon collapse", false, 0f);
    }

	private IEnumerator ShootCannonGeneral(bool additionalPowerBall, float delay)
	{
		yield return new WaitForSeconds (delay);

		//logica koji top ce biti aktivna, ne zove se u update fji jer nam je potreban metoda delay i slicni racuni
		SkeletonAnimation cannon = cannonL;

		// When the rig's x is greater than the player's, cannonR is used; otherwise cannonL.
		if (transform.position.x - player.transform.position.x > 0)
		{
			cannon = cannonR;
		}

        // As a result, a call made while the cannon is still mid-sequence is dropped entirely, not
        // queued.
        if (cannon.state.ToString() == "<none>") //ako se cannon ne animira, da bi se izbjegao dvostruki poziv animacija
        {
            CannonAnimations(cannon, additionalPowerBall);
        }

        
	}

	/// <summary>
	/// The InvokeRepeating target, called by its name string. It always fires without the extra
	/// power ball.
	/// </summary>
	private void ShootCannon()
    {
       
        StartCoroutine(ShootCannonGeneral(false, 0f));
    }


	/// <summary>
	/// Both handlers route the cannon's Spine events into IceBallEventGeneral with the cannon that
	/// raised them.
	/// </summary>
	public void IceBallEventL(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		IceBallEventGeneral (e, state, cannonL);
	}

	public void IceBallEventR(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		IceBallEventGeneral (e, state, cannonR);
	}
    
    //IZVRSAVANJE POWERBALLA
	private void IceBallEventGeneral(Spine.Event e, Spine.AnimationState state, Spine.Unity.SkeletonAnimation cannon)
    {

		Transform instantiatePoint = cannon.transform.Find ("CannonFollower/InstantiatePoint");


        // "power create" spawns a disabled ball at the muzzle named "PowerBall", and "power shot"
        // finds that child by name, enables it and releases it. If no such child exists, the shot
        // does nothing. Both events are ignored while the belt is stopped.
        if (e.ToString() == "power shot" && conveyorWorking) //ispaljuje se power ball
        {
            if (instantiatePoint.Find("PowerBall") != null)
            {
                GameObject powerball = instantiatePoint.Find("PowerBall").gameObject;

                powerball.GetComponent<PowerBall>().enabled = true;
                powerball.transform.parent = null;
               
            }
        }else if(e.ToString() == "power create" && conveyorWorking) //instancira se power ball
        {
			GameObject powerball = Instantiate(powerballPrefab, instantiatePoint.position, instantiatePoint.rotation);

            powerballs.Add(powerball); //dodaje se novi powerball u listu

            powerball.transform.parent = instantiatePoint;
            powerball.GetComponent<PowerBall>().SetWorldParticles(Utils.CurrentEpisode());
			powerball.GetComponent<PowerBall>().enabled = false;
			powerball.name = "PowerBall";
		}
	}

	void Update()
    {
        // The belt moves before the neon update; the two do not depend on each other.
        MoveConveyor();
        NeonManagement();
    }
}
