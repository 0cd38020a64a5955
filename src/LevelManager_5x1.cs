/*
 * Drives the stage changes of this level, in which the player crosses opening bridges, rides a
 * lift and finally leaves the screen. Most ChangeStageN methods call GeneralStageChange, tween the
 * camera and parallax to the new stage's Camera point after a 0.7 s delay, move the player
 * directly or through a helper coroutine, and invoke AfterMoveStage by name at time + 0.7 s.
 * StartStageSetup must run first because it sets pivotalPoints, which the player moves read.
 * ChangeStage6 only walks the player away and starts the HUD end coroutine.
 */
using System.Collections;
using UnityEngine;

public class LevelManager_5x1 : LevelManager
{
	// stage 1
	public void ChangeStage1() {
		GeneralStageChange();
		
		float time = 12f;
		
		MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("5.1/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("5.1/Camera" + newStageId).position, time ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );

		// first bridge
		StartCoroutine( OpenBridge("TrainBridge1", 5.5f) );
		
		// The player walks to Player_1 in 8 s. At 7.9 s it starts tilting to 19° over 0.4 s, and
		// at 8 s a 2.5 s eased move to the stage point takes over, so it arrives at 10.5 s, before
		// AfterMoveStage at 12.7 s.
		LeanTween.moveX(player, pivotalPoints.Find("Player_1").position.x, 8f);
		
		LeanTween.rotate (player, new Vector3 (0f, 0f, 19), 0.4f).setDelay (7.9f).setEase (LeanTweenType.easeInOutSine);
		
		LeanTween.move(player, startPointsAtStage.Find("5.1/Player" + newStageId).position, 2.5f).setEase( LeanTweenType.easeOutSine ).setDelay(8f);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, 9.1f);

		Invoke("AfterMoveStage", time + 0.7f);
	}

	/// <summary>
	/// Waits delay seconds, then plays "open" on the skeleton under TrainBridges with this name, so
	/// the name must match a child there.
	/// </summary>
	IEnumerator OpenBridge(string bridgeName, float delay) {
		yield return new WaitForSeconds(delay);
		background.GetComponent<BackgroundManager5>().transform.Find("TrainBridges/" + bridgeName).GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "open", false);
	}

	/// <summary>
	/// Waits delay seconds, then copies the rotation of the new stage's start point onto the player
	/// at once, without a tween.
	/// </summary>
	IEnumerator ChangePlayerSide(float delay) {
		yield return new WaitForSeconds(delay);
		player.transform.rotation = startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).rotation;
	}

	// stage 2
	public void ChangeStage2() {
		GeneralStageChange();
		
		float time = 10f;
		
		MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("5.1/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("5.1/Camera" + newStageId).position, time ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );

		cam.GetComponent<CameraScript>().ChangeCameraSize(1.67f, time, 0.7f);

		float movementTime = 9f;
		LeanTween.move(player, startPointsAtStage.Find("5.1/Player" + newStageId).position, movementTime);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime-1.4f);

		// Given the full 10 s, so the rotation changes after the 9 s walk ends and before
		// AfterMoveStage at 10.7 s.
		StartCoroutine( ChangePlayerSide(time) );

		Invoke("AfterMoveStage", time + 0.7f);
	}

	/// <summary>
	/// Player moves for ChangeStage3. It idles 4 s still tilted 19°, the tilt set in ChangeStage1,
	/// moves to Player_3 in 2 s, levels out from 1.9 s, then walks to the stage point. The walk
	/// ends 12 s after the call, before AfterMoveStage at 13.7 s.
	/// </summary>
	IEnumerator PlayerMovement3() {
		SetPlayerRotation("front", 19);
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		
		yield return new WaitForSeconds(4);
		
		LeanTween.move (player, pivotalPoints.Find("Player_3").position, 2f);
		
		LeanTween.rotate (player, new Vector3 (0f, 0f, 0f), 0.4f).setDelay (1.9f).setEase (LeanTweenType.easeInOutSine);
		
		// The 2 s delay starts this x move just as the 2 s move to Player_3 ends, so the two moves
		// run one after the other.
		LeanTween.moveX(player, startPointsAtStage.Find("5.1/Player" + newStageId).position.x, 6f).setDelay(2f);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, 6.6f);
	}

	// stage 3
	public void ChangeStage3() {
		float time = 13f;
		
		GeneralStageChange();

		StartCoroutine( PlayerMovement3() );

		// second bridge
		StartCoroutine(OpenBridge("TrainBridge2", 7f));
		
		MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("5.1/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("5.1/Camera" + newStageId).position, time ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );
		
		if(GM.Instance.IsAspectX) {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.316f, time, 0.7f);
		}
		else {
			cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, time, 0.7f);
		}

		Invoke("AfterMoveStage", time + 0.7f);
		Invoke("StartLaserTurret", time + 0.7f);
	}

	public void StartLaserTurret() {
		LaserTurret turret = GameObject.Find("LaserTurret").GetComponent<LaserTurret>();
		StartCoroutine( turret.StartTurret(turret.delayFirst, false) );
	}

	/// <summary>
	/// Run by ChangeStage4. The player walks to 5 units right of the lift, is parented to the
	/// lift's PlayerPosition, the camera climbs, the lift plays, then the player walks to the stage
	/// point. The waits total 9 s, and the last 0.7 s + 2 s camera move ends 11.7 s in, before
	/// AfterMoveStage at 13.7 s.
	/// </summary>
	IEnumerator PlayerMovement4() {
		float movementTime = 4f;
		GameObject lift = background.Find("Level/TrainLift").gameObject;
		LeanTween.moveX(player, lift.transform.position.x+5, movementTime);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime-1.4f);
		
		float cameraTime = 3f;
		MoveParallaxPlanes(cameraTime, 0.7f, pivotalPoints.Find("Camera_4").position);
		LeanTween.move( cam, pivotalPoints.Find("Camera_4").position, cameraTime ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );
		
		yield return new WaitForSeconds(movementTime);

		SetPlayerRotation("back");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		// From here the player's transform follows the lift, so the "lift moving" animation
		// carries the player.
		player.transform.parent = lift.transform.Find("PlayerPosition");
		
		// The camera only climbs: x stays at Camera_4, while y and z come from the new stage
		// point. The parallax gets the same target.
		MoveParallaxPlanes(cameraTime, 0f, new Vector3(pivotalPoints.Find("Camera_4").position.x, startPointsAtStage.Find("5.1/Camera" + newStageId).position.y, startPointsAtStage.Find("5.1/Camera" + newStageId).position.z));
		LeanTween.move( cam, new Vector3(pivotalPoints.Find("Camera_4").position.x, startPointsAtStage.Find("5.1/Camera" + newStageId).position.y, startPointsAtStage.Find("5.1/Camera" + newStageId).position.z), cameraTime ).setEase( LeanTweenType.easeInOutSine );

		yield return new WaitForSeconds(1);

		lift.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation (0, "lift moving", false);
		
		yield return new WaitForSeconds(4);
		
		float movementTime2 = 2f;
		LeanTween.move(player, startPointsAtStage.Find("5.1/Player" + newStageId).position, movementTime2);
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation (0, "before running", false);
		playerSkeleton.state.AddAnimation (0, "running", true, 0f);
		playerSkeleton.state.AddAnimation (0, "after running", false, movementTime2-1.4f);
		
		float cameraTime2 = 2f;
		MoveParallaxPlanes(cameraTime2, 0.7f, startPointsAtStage.Find("5.1/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("5.1/Camera" + newStageId).position, cameraTime2 ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );
	}

	public void ChangeStage4() {
		float time = 13f;
		
		GeneralStageChange();

		StartCoroutine( PlayerMovement4() );

		Invoke("AfterMoveStage", time + 0.7f);
	}

	// stage 5
	public void ChangeStage5() {
		float time = 11f;
		
		GeneralStageChange();
		
		StartCoroutine( OpenBridge("TrainBridge3", 5.5f) );

		SetPlayerRotation("front");
		playerSkeleton.state.SetAnimation (0, "idle 1", false);
		
		// The resize waits 3.7 s and lasts 11 − 3 = 8 s, ending at 11.7 s, the same moment
		// AfterMoveStage is invoked.
		cam.GetComponent<CameraScript>().ChangeCameraSize(1f, time-3, 3.7f);
		
		StartCoroutine( PlayerMovement(newStageId, 3, 7f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x) );
		
		MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("5.1/Camera" + newStageId).position);
		LeanTween.move( cam, startPointsAtStage.Find("5.1/Camera" + newStageId).position, time ).setDelay(0.7f).setEase( LeanTweenType.easeInOutSine );

		Invoke("AfterMoveStage", time + 0.7f);
	}

	// stage 6
	public void ChangeStage6() {
		// No GeneralStageChange or AfterMoveStage here. The player walks 1500 units along +x from
		// where it stands over 7 s, while the HUD end coroutine starts at once.
		StartCoroutine( PlayerMovement(newStageId, 0, 7f, player.transform.position.x, player.transform.position.x + 1500) );
		StartCoroutine( HUD.Instance.EndCoroutine(6) );
	}

	// general level functions
	void StartStageSetup(int startStage) {
		// Base setup and parallax placement for the starting stage, then pivotalPoints from the
		// background's PivotalPoints child, which ChangeStage1, PlayerMovement3 and
		// PlayerMovement4 read.
		GeneralStartStageSetup();
		ParallaxPlanesStartPosition(startStage);
		pivotalPoints = background.GetComponent<BackgroundManager5>().transform.Find("PivotalPoints");
	}
}
