/*
 * Runs the boss side of the final fight. After a show-off animation the boss raises a shield,
 * throws three spears on a fixed schedule, and raises the shield again unless it has been struck.
 * Start hooks handlers onto the Spine animation events of both the boss skeleton and the player
 * skeleton, so kill prompts, blood, particles and spear visibility follow animation timing.
 * hitBullets counts spear hits per round, and the third hit drops the shield. isDead stops further
 * shield rounds. killphase and hitsEnd drive the three-press kill sequence that ends the scene.
 */
using InControl;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LichtBossPlayer : MonoBehaviour {

	LichtBoss lichtBoss;
	SkeletonAnimation lichtbossPlayerSkeleton;
	SkeletonAnimation playerSkeleton;
	SkeletonAnimation shieldSkeleton;
	SkeletonAnimation speerSkeleton;

	List<GameObject> bullets = new List<GameObject>();

	float throwingTimescale;
	/// <summary>
	/// Set to 10 in Start. It feeds the trajectory coefficient in ReleaseSpeer and is also copied
	/// onto each spawned bullet.
	/// </summary>
	float gravity;

	GameObject speer;
	GameObject shield;
	GameObject player;

	public BulletMovement bulletPrefab;

	/// <summary>
	/// Reset to 0 at the start of every ThrowingRoutine. Only the exact value 3 drops the shield,
	/// so extra hits in the same round do nothing.
	/// </summary>
	int hitBullets;
	/// <summary>
	/// Counts kill-input releases. The first release stops the "endgame" voice and the third starts
	/// EndDeathScene.
	/// </summary>
	int hitsEnd;

	/// <summary>
	/// killphase gates input polling in Update. isDead keeps ThrowingRoutine from re-raising the
	/// shield once the boss has been hit.
	/// </summary>
	bool killphase, isDead;

	void Start () {

		// The root LichtBoss supplies the timings timeBetweenSpeers and timeShieldActivation used
		// by ThrowingRoutine.
		lichtBoss = transform.root.GetComponent<LichtBoss>();
		lichtbossPlayerSkeleton = GetComponent<SkeletonAnimation>();
		speer = transform.Find("SpeerFollower/Speer").gameObject;

		shield = transform.Find("Shield").gameObject;
		shieldSkeleton = shield.GetComponent<SkeletonAnimation>();
		speerSkeleton = speer.GetComponent<SkeletonAnimation>();

		gravity = 10f;

		player = Utils.Player();
		playerSkeleton = player.GetComponent<SkeletonAnimation>();
		// The player's skeleton events drive KillEvent, so the kill markers in the player's
		// animations freeze both skeletons.
		playerSkeleton.state.Event += KillEvent;

		lichtbossPlayerSkeleton.state.Complete += Complete;
		lichtbossPlayerSkeleton.state.Event += BloodEvent;
		lichtbossPlayerSkeleton.state.Event += TeleportParticlesEvent;
		
	}

	

	//Method for showing the lichtboss himself.
	public IEnumerator ShowOff () {

		AudioManager.Instance.GetComponent<MusicManager>().BattleTransition();


		GameObject lichtbossBody = transform.Find("LichtBossBodyShowoff").gameObject;
		lichtbossBody.GetComponent<SkeletonAnimation>().skeleton.SetSkin(PM.Instance.getLichtGodGender());
		lichtbossBody.GetComponent<MeshRenderer>().enabled = true;
		GetComponent<MeshRenderer>().enabled = true;

		//switch sprite to showoff
		lichtbossBody.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"lichtboss showoff death",false);
		lichtbossPlayerSkeleton.state.SetAnimation(0,"endgame lichtgod showoff",false);

		// The duration is looked up by the same name as the animation set above, so the wait lasts
		// exactly one play-through before the battle starts.
		float showoffTime = lichtbossPlayerSkeleton.skeletonDataAsset.GetSkeletonData(false).FindAnimation("endgame lichtgod showoff").duration;


		yield return new WaitForSeconds(showoffTime);
		
		//start battle
		ActivateShield(true);

	}

	/// <summary>
	/// first is true only for the opening call. Later calls also play "after nolicht". Every call
	/// starts a new ThrowingRoutine, which in turn calls this method again, so the rounds chain
	/// until isDead is set.
	/// </summary>
	public void ActivateShield (bool first) {

		//activates the image of the lichtboss
		if (!GetComponent<MeshRenderer>().enabled) {
			GetComponent<MeshRenderer>().enabled = true;
			lichtbossPlayerSkeleton.state.AddAnimation(0, "new speer high", false, 0);
		}
		


		//start shield effect
		speer.GetComponent<MeshRenderer>().enabled = true;
		speer.GetComponent<SkeletonAnimation>().state.SetAnimation(0,"expand",false);
		shieldSkeleton.state.SetAnimation(0,"god shield on",false);
		shieldSkeleton.state.AddAnimation(0,"god shield loop", true, 0);
		shield.GetComponent<PolygonCollider2D>().enabled = true;

		//deactivate kill collider
		transform.Find("KillCollider").gameObject.SetActive(false);

		Utils.FSound("licht orb activation");

		if (!first) {
			lichtbossPlayerSkeleton.state.SetAnimation(0, "after nolicht", false);
		}

		//plays the throwing routine
		StartCoroutine(ThrowingRoutine(1f));

	}

	void DeactivateShield() {

		//end shield effect
		speer.GetComponent<MeshRenderer>().enabled = false;
		shieldSkeleton.state.SetAnimation(0,"god shield off",false);
		shield.GetComponent<PolygonCollider2D>().enabled = false;

		//activate kill collider
		transform.Find("KillCollider").gameObject.SetActive(true);

	}
	
	/// <summary>
	/// Only spears whose state is "flight" are destroyed; spears in other states stay. Destroyed
	/// entries compare equal to null in Unity, which is why the null check skips them.
	/// </summary>
	protected void DestroyBullets() {

      	for(int i=0; i<bullets.Count; i++) {

	        if(bullets[i] != null) {
	          	//if bullet is in flight, destroy it
	          	if(bullets[i].GetComponent<BulletMovement>().state == "flight") {
	            	Destroy(bullets[i]);
	          	}
	        }
      	}
  	}


  	/// <summary>
  	/// timeScale is reset because ThrowAnimation leaves the boss skeleton at 4. After the shield
  	/// drops, the boss loops "loop nolicht" until the next round.
  	/// </summary>
  	void BulletHit() {

  		hitBullets++;
  		if (hitBullets == 3) {
  			//switch boss back to normal but disable renderer --> was enabled
  			//for spawning a speer in the boss' hand
  			lichtbossPlayerSkeleton.timeScale = 1;
  			DeactivateShield();
  			lichtbossPlayerSkeleton.state.SetAnimation(0, "before nolicht", false);
  			lichtbossPlayerSkeleton.state.AddAnimation(0, "loop nolicht", true, 0);
  		}
  		
  	}
  	

  	/// <summary>
  	/// Spine event names are compared via ToString. Setting both timeScales to 0 pauses both
  	/// skeletons until CheckKillAction restores them.
  	/// </summary>
  	public void KillEvent (Spine.AnimationState state, int trackIndex, Spine.Event e) {

		if (e.ToString() == "kill 1" || e.ToString() == "kill 2" || e.ToString() == "kill 3") {
			killphase = true;
			playerSkeleton.timeScale = 0;
			lichtbossPlayerSkeleton.timeScale = 0;

			//Show the spacial kill prompt of player.
			HUD.Instance.ShowLichtbossKill();

		}
		
	}


  	/// <summary>
  	/// Switching to "moveStage" first makes the play-state checks in ThrowingRoutine and
  	/// CreateBullet fail, so no pending spear is thrown. Example: with runTime 4, "after running
  	/// idle" is queued 2.6 s after the running loop starts, and the final kill animations begin 7 s
  	/// after the initial delay.
  	/// </summary>
  	IEnumerator KillLichtBossRoutine (float delay) {

  		GM.Instance.setState("moveStage");

  		yield return new WaitForSeconds(delay);
  		Utils.FVOStart("endgame");
  		float runTime = 4f;
  		float waitTimeKill = 3f;

  		//continue both animations
  		playerSkeleton.timeScale = 1;


  		//make player run towards inner castle
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running idle", false, runTime - 1.4f);


		// The move lasts runTime seconds, matching the run animation timing.
		LeanTween.move(player, transform.Find("PlayerKillPosition").position, runTime);

		//apply changes to level manager gothic stage
		Utils.Background().GetComponent<LevelManager_6x3>().ChangeStage7();

		yield return new WaitForSeconds(runTime + waitTimeKill);

		//slowly stop player walking and kill.
		playerSkeleton.state.SetAnimation(0, "endgame player final kill", false);

		lichtbossPlayerSkeleton.state.SetAnimation(0, "endgame lichtgod final kill", false);

  	}

  	/// <summary>
  	/// isDead is set before anything else, so a ThrowingRoutine still waiting on
  	/// timeShieldActivation will not raise the shield again.
  	/// </summary>
  	void LichtBossPlayerHit() {

  		isDead = true;
  		
		lichtbossPlayerSkeleton.state.SetAnimation(0, "endgame lichtgod final hit", false);
		lichtbossPlayerSkeleton.state.AddAnimation(0, "endgame lichtgod before final kill loop", true, 0);



  		Utils.FSound("licht column");
  		Utils.FVO("6 boss speer hit");

      	StartCoroutine(KillLichtBossRoutine(0.5f));

  	}



  	/// <summary>
  	/// TrackEntry.ToString gives the animation name. The spear is only shown once a "new speer"
  	/// animation has finished, so it appears in the hand after the regrab.
  	/// </summary>
  	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount){

  		if (state.GetCurrent(trackIndex).ToString() == "new speer"
  			|| state.GetCurrent(trackIndex).ToString() == "new speer high"){
  			speer.GetComponent<MeshRenderer>().enabled = true;
  		}
  		
  	}


  	#region Throw Routine

	/// <summary>
	/// Three throws at fixed angles, each skipped if the game is no longer in play. Example: with
	/// startDelay 1 and timeBetweenSpeers t, throws fall at 1, 1+t and 1+2t seconds, and the next
	/// shield round starts timeShieldActivation later.
	/// </summary>
	IEnumerator ThrowingRoutine (float startDelay) {

		//reset number of hits
		hitBullets = 0;

		//set speer angle
		SetSpeer(40f);
		yield return new WaitForSeconds(startDelay);
		if (GM.Instance.getState() == GM.States.play) {
			ThrowAnimation();
			ReleaseSpeer(new Vector2(-0.8f, 1f), 109.2f);
		}
		


		//set speer angle
		SetSpeer(20f);

		yield return new WaitForSeconds(lichtBoss.timeBetweenSpeers);
		if (GM.Instance.getState() == GM.States.play) {
			ThrowAnimation();
			ReleaseSpeer(new Vector2(-1f, 0.7f), 110f);
		}

		SetSpeer(10f);
		
		yield return new WaitForSeconds(lichtBoss.timeBetweenSpeers);
		if (GM.Instance.getState() == GM.States.play) {
			ThrowAnimation();
			ReleaseSpeer(new Vector2(-1f, 0.4f), 129f);
		}

		//wait and check end of shield
		yield return new WaitForSeconds(lichtBoss.timeShieldActivation);
		
		
		if (!isDead) {
			ActivateShield(false);
		}
		
	}

	void SetSpeer (float speerAngle) {
		speer.transform.localEulerAngles = new Vector3 (speer.transform.localEulerAngles.x, speer.transform.localEulerAngles.y, speerAngle);
	}

	/// <summary>
	/// Example for aim (-0.8, 1) and velocity 109.2: the normalized aim is (-0.625, 0.781),
	/// angleInHand = 90 − 38.66 = 51.34°, and angle = 128.66°. That gives cos ≈ -0.625, tan ≈ -1.25
	/// and motion_b ≈ -10/(2·11924.6·0.390) ≈ -0.00107.
	/// </summary>
	void ReleaseSpeer (Vector2 aimDirection, float velocity) {

		//Timescale speer anims
		float releaseTime = 0.1f;
		// Always true here, so the angle is mirrored to 180° − angleInHand.
		bool leftSideLooking = true;

		aimDirection = aimDirection.normalized;

		//Calculate angle of speer
		float angleInHand = 90 + (Mathf.Atan2(aimDirection.x, aimDirection.y) * Mathf.Rad2Deg);
		float angle = leftSideLooking ? (-angleInHand +180) * Mathf.Deg2Rad : angleInHand * Mathf.Deg2Rad;
		float angleCos = Mathf.Cos(angle);
		float angleTan = Mathf.Tan(angle);

		// This equals the x² coefficient of the projectile path y = x·tanθ − g·x²/(2v²cos²θ).
		float motion_b = -1 * gravity / (2 * Mathf.Pow(velocity, 2) * Mathf.Pow(angleCos, 2));

		// The start point is captured now, before CreateBullet's 0.1 s delay, so the spear's later
		// movement does not shift it.
		float StartPointX = speer.transform.position.x;
		float StartPointY = speer.transform.position.y;

		StartCoroutine(CreateBullet(releaseTime, aimDirection, velocity, angle, angleCos, angleTan, motion_b, StartPointX, StartPointY, leftSideLooking , angleInHand));

	}
  	public void PlayerHit() {

  		DestroyBullets();

  	}

  	void ThrowAnimation () {

  		// Quadruple speed makes the throw quick; BulletHit sets it back to 1 when the shield
  		// drops.
  		lichtbossPlayerSkeleton.timeScale = 4f;
		lichtbossPlayerSkeleton.state.SetAnimation(0,"throwing high",false);
		lichtbossPlayerSkeleton.state.AddAnimation(0,"new speer high", false, 0);
  	}


	//sets the velocity of a bullet during its lifetime

	protected IEnumerator CreateBullet (float releaseTime, Vector2 aimDirection, float velocity, float angle, float angleCos, float angleTan, float motion_b, float StartPointX, float StartPointY, bool leftSideLooking , float angleInHand) {

		yield return new WaitForSeconds(releaseTime);

		//only spawn bullets as long as the animation and boss are still existent.
		if (GM.Instance.getState() == GM.States.play || GM.Instance.getState() == GM.States.conditionalPlay) {

			//turn off speer
			speer.GetComponent<MeshRenderer>().enabled = false;


			// The spear spawns at the boss position, not the spear's. A y rotation of -180 mirrors
			// it for the left-facing throw, and the bullet's t starts at 0.3 (releaseTime × 3).
			BulletMovement bullet = Instantiate(bulletPrefab, transform.position, Quaternion.Euler(0, leftSideLooking ? -180 : 0, angleInHand));
			bullet.t = releaseTime * 3;
			bullet.aimDirection = aimDirection;
			bullet.velocity = velocity;
			bullet.angleCos = angleCos;
			bullet.angleTan = angleTan;
			bullet.motion_b = motion_b;
			bullet.StartPointX = StartPointX;
			bullet.StartPointY = StartPointY;

			bullet.isClone = false;
			bullet.gravity = gravity;
			bullet.state = "flight";
			bullet.leftSide = leftSideLooking ? true : false;
			Utils.FSound("release speer");
			bullet.source = this.gameObject;

			//add bullet to list
			bullets.Add(bullet.gameObject);
		}

	}

	#endregion Throw Routine

	#region Show Animations

	/// <summary>
	/// The event's integer selects which child under BloodEmitters is activated.
	/// </summary>
	public void BloodEvent(Spine.AnimationState state, int trackIndex, Spine.Event e){

      if(e.ToString() == "emitter on"){

      	Utils.ActivateChildren(transform.Find("BloodEmitters/" + e.Int));


      }
    }

    public void TeleportParticlesEvent (Spine.AnimationState state, int trackIndex, Spine.Event e){

    	if (e.ToString() == "teleport particles on") {
    		transform.Find("TeleportParticles").GetComponent<ParticleSystem>().Play();

    		//make camera rumble
      		Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 1f, Camera.main.transform.position);
    	}
    	

    }

    /// <summary>
    /// Waits 2 s after the third kill press, then plays the player's closing animation and hands
    /// over to the HUD end sequence.
    /// </summary>
    IEnumerator EndDeathScene () {

    	yield return new WaitForSeconds(2f);
		playerSkeleton.state.SetAnimation(0, "cutscene end", false);
    	StartCoroutine(HUD.Instance.EndCoroutine(1f));
    	
    }

    #endregion Show Animations


	/// <summary>
	/// Each qualifying frame counts once and clears killphase. Further input therefore needs
	/// another kill event from the player's animation, so the three presses map to the three kill
	/// markers.
	/// </summary>
	void CheckKillAction () {

	    if (Input.GetButtonUp("Stretch") 
      		|| InputManager.ActiveDevice.Action1.WasReleased 
      		|| InputManager.ActiveDevice.RightTrigger.WasReleased 
      		|| InputManager.ActiveDevice.RightBumper.WasReleased) {

      		hitsEnd++;
      		if (hitsEnd == 1) {
      			Utils.FVOStop("endgame");
      		}

      		//deactivate keyprompt
      		killphase = false;
      		HUD.Instance.HideLichtbossKill();

		    //continue both animations
		    playerSkeleton.timeScale = 1;
		    lichtbossPlayerSkeleton.timeScale = 1;

			Utils.FSound("licht column");
			Utils.FVO("6 boss nein");

		    //make camera rumble
		    Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 1f, Camera.main.transform.position);

		    Camera.main.GetComponent<CameraScript>().ChangeCameraSize(0.55f, 0.3f, 0f);
		    Camera.main.GetComponent<CameraScript>().ChangeCameraSize(0.6f, 0.3f, 0.3f);

		    if (hitsEnd == 3) {
		      	//do showoff routine and switch between scenes
		      	StartCoroutine(EndDeathScene());
		    }
      		
      	}
	}

	void Update () {
		if (killphase) {
			CheckKillAction();
		}
	}


}
