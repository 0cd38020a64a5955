/*
 * Scripts the camera, parallax, player and scenery moves for each stage change of this level,
 * using helpers inherited from LevelManager. Each ChangeStageN calls GeneralStageChange. It then
 * either tweens directly or starts a matching StageN coroutine that chains shakes, Spine
 * animations and LeanTween moves with fixed waits, and most schedule AfterMoveStage by name.
 * StartStageSetup caches the tube and force-field skeletons and pivotalPoints, so it must run
 * before any stage change that plays them. Stage 4 finishes through AfterMoveStageBoss4 instead of
 * a timed Invoke.
 */
using System.Collections;
using UnityEngine;

public class LevelManager_4x2 : LevelManager
{
	public GameObject suns;
	/// <summary>
	/// Spine skeletons taken from BackgroundManager4 in StartStageSetup. They stay null until it
	/// runs, and Stage2, Stage3 and Stage4 play animations on them without checking.
	/// </summary>
	private Spine.Unity.SkeletonAnimation travelTube1;
	private Spine.Unity.SkeletonAnimation travelTube2;
	private Spine.Unity.SkeletonAnimation travelTube3;
	private Spine.Unity.SkeletonAnimation forceField2_1;
	private Spine.Unity.SkeletonAnimation forceField2_2;

	// stage 1
	public void ChangeStage1() {
		// The camera size, camera move and parallax all start after this 0.7 s delay, and
		// AfterMoveStage is scheduled at 13 + 0.7 = 13.7 s so it fires as those tweens end.
		float delayCameraPlanets = 0.7f;
		float time = 13f;
		
		GeneralStageChange();
		
		if(GM.Instance.IsAspectX) {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.316f, time, delayCameraPlanets);
		}
		else {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, time, delayCameraPlanets);
		}

		// The player walk lasts 80% of the camera time (13 × 0.8 = 10.4 s) and gets no 0.7 s
		// delay, so the player arrives about 3.3 s before the camera settles.
		StartCoroutine( PlayerMovement(newStageId, 0, time * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x) );
		
		// The parallax planes and the camera get the same target, duration and delay, so they move
		// in step.
		MoveParallaxPlanes(time, delayCameraPlanets, startPointsAtStage.Find("4.2/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position, time ).setDelay(delayCameraPlanets).setEase( LeanTweenType.easeInOutSine );

		Invoke("AfterMoveStage", time + delayCameraPlanets);
	}
	
	// stage 2
	public IEnumerator Stage2() {
		playerSkeleton.state.SetAnimation (0, "idle 1", false);

		yield return new WaitForSeconds(1);
		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, Vector3.zero);
		travelTube1.state.SetAnimation(0, "tube extend", false);
		speer.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "collapse", false);
		// Speer changes stay blocked from the collapse until the final pan starts at the end of
		// this coroutine.
		speer.disableSpeerChanges = true;
		
		yield return new WaitForSeconds(1f);
		float travelTime = 3f;
		Utils.FSound("tube sucks");
		// Vertical tube ride: the camera tweens only y. The parallax target therefore keeps the
		// previous stage's Camera x and takes y and z from the new stage point, so it follows the
		// camera's path.
		LeanTween.moveY( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, travelTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(travelTime, 0, new Vector3(startPointsAtStage.Find("4.2/Camera" + (newStageId-1)).position.x, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, startPointsAtStage.Find("4.2/Camera" + newStageId).position.z));
		if(GM.Instance.IsAspectX) {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.049f, 3, 0f);
		}
		else {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1, 3, 0f);
		}
		// The player rises in 2.5 s with easeOutCubic and arrives 0.5 s before the camera's 3 s
		// climb ends.
		LeanTween.moveY(player, pivotalPoints.Find("Player_4.3").position.y, 2.5f).setEase( LeanTweenType.easeOutCubic );
		
		yield return new WaitForSeconds(3);

		SetPlayerRotation("back");
		float movementTime = 2;
		LeanTween.moveX(player, pivotalPoints.Find("Player_4.3").position.x, movementTime);
		playerSkeleton.timeScale = 1f;
		// Run chain: "before running", then the "running" loop, then "after running" queued with a
		// delay of movementTime − 1.4 (2 − 1.4 = 0.6 s here). Most walks below reuse this chain,
		// each taking the delay from its own movement time.
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime-1.4f);

		float cameraTime = 1.5f;
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.3").position.x, cameraTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime, 0f, pivotalPoints.Find("Camera_4.3").position);
		
		yield return new WaitForSeconds(1.5f);

		Utils.FSound("forcefield start");

		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.3").position);
		// The field is started once and then loops its working animation; Stage3 plays the stop
		// animation on this same skeleton.
		forceField2_1.state.SetAnimation (0, "start forcefield2", false);
		forceField2_1.state.AddAnimation (0, "working forcefield2", true, 0f);
		
		yield return new WaitForSeconds(1);

		SetPlayerRotation("front");
		float movementTime2 = 2;
		LeanTween.moveX(player, startPointsAtStage.Find("4.2/Player" + newStageId).position.x, movementTime2);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime2-1.4f);
		
		yield return new WaitForSeconds(1f);

		float cameraTime2 = 2.5f;
		LeanTween.moveX( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.x, cameraTime2 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime2, 0f, startPointsAtStage.Find("4.2/Camera" + newStageId).position);
		
		// Re-enabled as the final pan begins, not when it ends, because the coroutine does not
		// wait out cameraTime2.
		speer.disableSpeerChanges = false;
	}
	
	public void ChangeStage2() {
		float time = 11.5f;

		GeneralStageChange();

		// The coroutine runs on its own; the Invokes below do not wait for it and are simply timed
		// to land after its roughly 11 s run.
		StartCoroutine( Stage2() );

		// Particle collider 3 is switched on at the start of the change, not when the move
		// finishes.
		ActivatParticleCollider(3);
		Invoke("AfterMoveStage", time + 0.7f);
		Invoke("StartLaserTurret", time + 0.7f);
	}

	public void StartLaserTurret() {
		// The ceiling turret is looked up by scene name on each call, so that object must exist
		// and be active when the Invoke fires.
		LaserTurret turret = GameObject.Find("LaserTurretCeiling_R").GetComponent<LaserTurret>();
		// The turret's coroutine is started on this manager, so it runs only while this component
		// stays enabled.
		StartCoroutine( turret.StartTurret(turret.delayFirst, false) );
	}

	// stage 3
	public IEnumerator Stage3() {
		SetPlayerRotation("back");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);

		float cameraTime = 3f;
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.3").position.x, cameraTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime, 0f, pivotalPoints.Find("Camera_4.3").position);

		yield return new WaitForSeconds(3);

		Utils.FSound("forcefield stop");

		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.3").position);
		// This stops the field that Stage2 started. The player only begins walking after a further
		// 1 s wait, so the stop animation gets a head start.
		forceField2_1.state.SetAnimation (0, "stop forcefield2", false);

		yield return new WaitForSeconds(1);
		
		float movementTime = 4;
		LeanTween.moveX(player, pivotalPoints.Find("Player_4.4").position.x, movementTime);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime-1.4f);
		
		yield return new WaitForSeconds(2);

		// Blocked from the middle of the 4 s walk, through the tube ride, until the last pan
		// starts.
		speer.disableSpeerChanges = true;

		float cameraTime2 = 2f;
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.4").position.x, cameraTime2 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime2, 0f, pivotalPoints.Find("Camera_4.4").position);
		
		yield return new WaitForSeconds(2);
		SetPlayerRotation("front");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		
		yield return new WaitForSeconds(1);

		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.4").position);
		travelTube2.state.SetAnimation(0, "small tube extend", false);
		
		yield return new WaitForSeconds(1);
		float travelTime = 2.5f;
		Utils.FSound("tube sucks");
		// Same tube ride as in Stage2, with a 2.5 s camera climb and a 2 s player rise. The
		// parallax keeps Camera_4.4's x because only y changes.
		LeanTween.moveY( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, travelTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(travelTime, 0f, new Vector3(pivotalPoints.Find("Camera_4.4").position.x, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, startPointsAtStage.Find("4.2/Camera" + newStageId).position.z));
		LeanTween.moveY(player, startPointsAtStage.Find("4.2/Player" + newStageId).position.y, 2f).setEase( LeanTweenType.easeOutCubic );
		
		yield return new WaitForSeconds(3);
		
		float movementTime2 = 5;
		LeanTween.moveX(player, pivotalPoints.Find("Player_4.4_b").position.x, movementTime2);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime2-1.4f);
		
		yield return new WaitForSeconds(1);

		float cameraTime3 = 3f;
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.4_b").position.x, cameraTime3 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime3, 0f, pivotalPoints.Find("Camera_4.4_b").position);
		
		yield return new WaitForSeconds(3);
		Utils.FSound("forcefield start");
		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.4_b").position);
		// The second field starts and loops. StartStageSetup rebuilds this running state when a
		// level starts at stage 4.
		forceField2_2.state.SetAnimation (0, "start forcefield2", false);
		forceField2_2.state.AddAnimation (0, "working forcefield2", true, 0f);

		yield return new WaitForSeconds(1.5f);

		SetPlayerRotation("back");
		float movementTime3 = 2;
		LeanTween.moveX(player, startPointsAtStage.Find("4.2/Player" + newStageId).position.x, movementTime3);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0f);
		playerSkeleton.state.AddAnimation(0, "after running", false, movementTime3-1.4f);
		
		yield return new WaitForSeconds(1f);

		float cameraTime4 = 2.5f;
		LeanTween.moveX( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.x, cameraTime4 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime4, 0f, startPointsAtStage.Find("4.2/Camera" + newStageId).position);
		
		speer.disableSpeerChanges = false;
	}
	
	public void ChangeStage3() {
		float time = 20f;
		
		GeneralStageChange();

		StartCoroutine( Stage3() );

		ActivatParticleCollider(4);
		Invoke("AfterMoveStage", time + 0.7f);
	}

	// stage 4
	public IEnumerator Stage4() {
		SetPlayerRotation("front");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		
		float cameraTime = 2f;
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.4_b").position.x, cameraTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime, 0f, pivotalPoints.Find("Camera_4.4_b").position);
		
		yield return new WaitForSeconds(2);
		
		Utils.FSound("forcefield stop");
		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.4_b").position);
		forceField2_2.state.SetAnimation (0, "stop forcefield2", false);
		
		yield return new WaitForSeconds(1);
		
		float movementTime = 4;
		LeanTween.moveX(player, pivotalPoints.Find("Player_4.5").position.x, movementTime);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime-1.4f);
		
		float cameraTime2 = 2f;
		// Unlike in Stage2 and Stage3, the pan starts together with the 4 s walk, with no wait
		// between them.
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4.5").position.x, cameraTime2 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime2, 0f, pivotalPoints.Find("Camera_4.5").position);
		
		yield return new WaitForSeconds(2);
		
		speer.disableSpeerChanges = true;
		
		yield return new WaitForSeconds(2.5f);
		
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, pivotalPoints.Find("Camera_4.5").position);
		travelTube3.state.SetAnimation(0, "small tube extend", false);
		// The two aspect cases differ in duration as well as size: IsAspectX takes 3 s to reach
		// 1.29, the other case 2 s to reach 1.277, both with no delay.
		if(GM.Instance.IsAspectX) {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.29f, 3, 0f);
		}
		else {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.277f, 2, 0f);
		}
		yield return new WaitForSeconds(2);
		
		float travelTime = 2.5f;
		Utils.FSound("tube sucks");
		LeanTween.moveY( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, travelTime ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(travelTime, 0f, new Vector3(pivotalPoints.Find("Camera_4.5").position.x, startPointsAtStage.Find("4.2/Camera" + newStageId).position.y, startPointsAtStage.Find("4.2/Camera" + newStageId).position.z));
		LeanTween.moveY(player, startPointsAtStage.Find("4.2/Player" + newStageId).position.y, 2f).setEase( LeanTweenType.easeOutCubic );
		
		yield return new WaitForSeconds(3);
		
		float movementTime2 = 2.5f;
		LeanTween.moveX(player, startPointsAtStage.Find("4.2/Player" + newStageId).position.x, movementTime2);
		SetPlayerRotation("back");
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime2-1.4f);
		
		float cameraTime3 = 3f;
		LeanTween.moveX( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position.x, cameraTime3 ).setEase( LeanTweenType.easeInOutSine );
		MoveParallaxPlanes(cameraTime3, 0f, startPointsAtStage.Find("4.2/Camera" + newStageId).position);
		
		yield return new WaitForSeconds(1.5f);
		
		speer.disableSpeerChanges = false;
		
		yield return new WaitForSeconds(1f);
		
		SetPlayerRotation("front");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		
		// Started as a separate coroutine after the last 1 s wait, so the boss follow-up begins 15
		// s into the change.
		StartCoroutine( AfterMoveStageBoss4(1) );
	}
	
	public void ChangeStage4() {
		float time = 27f;
		
		GeneralStageChange();
		
		// No Invoke here: Stage4's coroutine alone decides when this change ends.
		StartCoroutine( Stage4() );
	}
	
	// stage 5
	public void ChangeStage5() {
		// Camera size, camera move and parallax all use 0.75 × 10 = 7.5 s after the 0.7 s delay,
		// ending at 8.2 s, while AfterMoveStage waits the full 10 + 0.7 = 10.7 s.
		float time = 10f;
		float delayCameraPlanets = 0.7f;
		
		GeneralStageChange();

		cam.GetComponent<CameraScript>().ChangeCameraSize(1.277f, time*0.75f, delayCameraPlanets);
		
		MoveParallaxPlanes(time*0.75f, delayCameraPlanets, startPointsAtStage.Find("4.2/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("4.2/Camera" + newStageId).position, time*0.75f ).setDelay(delayCameraPlanets).setEase( LeanTweenType.easeInOutSine );

		// The 8 s walk has no delay, and "after running" uses a fixed 8.6 s delay instead of the
		// movementTime − 1.4 used elsewhere.
		LeanTween.move(player, startPointsAtStage.Find("4.2/Player" + newStageId).position, 8f);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, 8.6f);
		
		ActivatParticleCollider(5);
		Invoke("AfterMoveStage", time + delayCameraPlanets);
	}

	// general level functions
	void ActivatParticleCollider(int stage) {
		// The path Floor/ParticleCollider<stage> must exist under this manager, because the result
		// of Find is used without a check.
		transform.Find("Floor/ParticleCollider" + stage).gameObject.SetActive(true);
	}

	/// <summary>
	/// Prepares a level that starts at any stage: base setup, parallax placement for that stage,
	/// colliders, cached skeletons, pivot points and any force field that should already be
	/// running.
	/// </summary>
	void StartStageSetup(int startStage) {
		GeneralStartStageSetup();
		ParallaxPlanesStartPosition(startStage);
		
		// activated pase collider
		if(startStage >= 3) {
			// Colliders from 3 up to startStage are switched on; startStage 5 turns on 3, 4 and 5,
			// while 1 and 2 turn on none.
			for(int i = 3; i <= startStage; i++) {
				ActivatParticleCollider(i);
			}
		}
		
		// These caches and pivotalPoints must be set before any stage coroutine runs, since those
		// coroutines use them directly.
		travelTube1 = background.GetComponent<BackgroundManager4>().travelTube1;
		travelTube2 = background.GetComponent<BackgroundManager4>().travelTube2;
		travelTube3 = background.GetComponent<BackgroundManager4>().travelTube3;
		forceField2_1 = background.GetComponent<BackgroundManager4>().forceField2_1;
		forceField2_2 = background.GetComponent<BackgroundManager4>().forceField2_2;
		pivotalPoints = background.transform.Find("PlayerPivotPoints");
		
		// start forcefield2
		if(startStage == 3) {
			forceField2_1.state.SetAnimation (0, "start forcefield2", false);
			forceField2_1.state.AddAnimation (0, "working forcefield2", true, 0f);
		}
		
		// start forcefield2
		if(startStage == 4) {
			forceField2_2.state.SetAnimation (0, "start forcefield2", false);
			forceField2_2.state.AddAnimation (0, "working forcefield2", true, 0f);
		}
	}
}
