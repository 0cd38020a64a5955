/*
 * Sequences the stage transitions for points kept under "2.2/". Each ChangeStageN method cancels
 * the iceberg tweens, tweens the camera and parallax planes, moves or reparents the player, and
 * schedules the end of the move. Stages 2 and 3 play Animator clips on the floating ground with
 * the player parented to it. Stage 4 is a long lift ride whose camera path passes pivot points and
 * whose end goes to AfterMoveStageBoss2. StartStageSetup must run first to set bm and
 * pivotalPoints; it also adjusts the floating ground, sun and sky for the starting stage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class LevelManager_2x2 : LevelManager {

	public GameObject lifts; // 4
	public GameObject floatingGround; // 2, 3
	public GameObject sky;
	public GameObject sun;
	BackgroundManager2 bm;



	void ClearIceBergTweens () {
		BackgroundManager2 bm = background.GetComponent<BackgroundManager2>();
		LeanTween.cancel( bm.middleIceBerg );
		LeanTween.cancel( bm.closeIceBerg );
	}

	public void ChangeStage1 () {
		float changeStageTime = 10f;

		GeneralStageChange();

		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		StartCoroutine( PlayerMovement( newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find( Utils.CurrentLevel() + "/Player" + newStageId ).position.x) );
		LeanTween.moveX( cam, startPointsAtStage.Find("2.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.2/Camera" + newStageId).position );
		Invoke( "AfterMoveStage",  changeStageTime + 0.7f);

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}

	public void ChangeStage2 () {
		float changeStageTime = 12;
		GeneralStageChange();
			// Enabling the Animator and playing the stage clip moves the floating ground.
			// Parenting carries the player with it, and this stage starts no PlayerMovement.
			Animator fg = floatingGround.GetComponent<Animator>();
			fg.enabled = true;
			fg.Play("FloatingGround_2.2_2");
			player.transform.parent = floatingGround.transform;
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		LeanTween.moveX( cam, startPointsAtStage.Find("2.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.2/Camera" + newStageId).position );

		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "idle 1", false);
		// new speer, AfterMoveStage and the drift all use 12 s without the 0.7 s camera delay used
		// elsewhere. They therefore fire 0.7 s before the camera tween ends at 12.7 s.
		playerSkeleton.state.AddAnimation(0, "new speer", false, changeStageTime);


		Invoke( "AfterMoveStage", changeStageTime );

		StartCoroutine( bm.IceBergsDrift( changeStageTime ) );
	}



	public void ChangeStage3 () {
		float changeStageTime = 12f;
		GeneralStageChange();
		Animator fg = floatingGround.GetComponent<Animator>();
		fg.enabled = true;
		fg.Play("FloatingGround_2.2_3");
		player.transform.parent = floatingGround.transform;
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		LeanTween.moveX( cam, startPointsAtStage.Find("2.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.2/Camera" + newStageId).position );

		// Starts from the fixed x 4498 rather than the player's current x, passing 6.7 and 3 as
		// its timing values.
		StartCoroutine( PlayerMovement( newStageId, 6.7f, 3, 4498, startPointsAtStage.Find( Utils.CurrentLevel() + "/Player" + newStageId ).position.x) );


		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "idle 1", false);

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}


	/// <summary>
	/// Timeline relative to ChangeStage4: speer changes are off at 1 s and the skeleton goes idle
	/// at 7 s. At 7.767 s the player moves inside the lift, and sky and sun are reparented to
	/// background. Speer changes return at 19.767 s.
	/// </summary>
	IEnumerator SpeerChanges () {
		yield return new WaitForSeconds(1);
		speer.disableSpeerChanges = true;
		yield return new WaitForSeconds(6);
		playerSkeleton.state.SetAnimation(0, "idle 1", false);
		yield return new WaitForSeconds(0.767f);
		player.transform.parent = lifts.transform.Find("LiftMovement/Inside");
		sky.transform.parent = background;
		sun.transform.parent = background;
		yield return new WaitForSeconds(12);



		speer.disableSpeerChanges = false;
	}


	public void ChangeStage4 () {
		float changeStageTime = 21.5f;
		GeneralStageChange();
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		StartCoroutine( lifts.GetComponent<Lifts>().ChangeScene22() );

		StartCoroutine( "SpeerChanges" );

		// The camera path has three legs: x to Camera_4 from 0.7 to 8.7 s, y to Camera_5 from 8.7
		// to 19.7 s, then x to the stage point from 19.7 to 22.2 s. The end time 22.2 equals
		// changeStageTime + 0.7, the value passed to AfterMoveStageBoss2. Each leg has a matching
		// MoveParallaxPlanes call.
		LeanTween.moveX( cam, pivotalPoints.Find("Camera_4").position.x, 8).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( 8, 0.7f, pivotalPoints.Find("Camera_4").position );
		// The last argument, 8.7, matches the end of the first camera leg and the start of the
		// vertical one.
		cam.GetComponent<CameraScript>().ChangeCameraSize( 1.5f, 10f, 8.7f );
		LeanTween.moveY( cam, pivotalPoints.Find("Camera_5").position.y, 11f).setDelay( 8.7f ).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( 11, 8.7f, pivotalPoints.Find("Camera_5").position );
		LeanTween.moveX( cam, startPointsAtStage.Find("2.2/Camera" + newStageId).position.x, 2.5f).setDelay( 0.7f + 11f + 8f ).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( 2.5f, 0.7f + 11f + 8f, startPointsAtStage.Find("2.2/Camera" + newStageId).position );

		// The two legs meet at x 6875. The second passes 19, close to when the final camera leg
		// starts at 19.7 s.
		StartCoroutine( PlayerMovement( newStageId, 0f, 7, player.transform.position.x, 6875 ) );
		StartCoroutine( PlayerMovement( newStageId, 19, 2.5f, 6875, startPointsAtStage.Find("2.2/Player" + newStageId).position.x ) );


		StartCoroutine( AfterMoveStageBoss2( changeStageTime + 0.7f ) );

		StartCoroutine( bm.IceBergsDrift( 8.7f ) );
	}





	void MoveFloatingGround () {
	}




	void StartStageSetup ( int startStage ) {
		GeneralStartStageSetup();
		// pivotalPoints must be found here before ChangeStage4 reads Camera_4 and Camera_5 from
		// it.
		pivotalPoints = background.GetComponent<BackgroundManager2>().transform.Find("PivotalPoints");
		ParallaxPlanesStartPosition( startStage );
		bm = background.GetComponent<BackgroundManager2>();
		StartCoroutine( bm.IceBergsDrift( 0 ) );
		LeanTween.moveX( bm.seaWave1, bm.seaWave1.transform.position.x + UnityEngine.Random.Range( 20, 40 ), 3).setLoopType(LeanTweenType.pingPong);
		LeanTween.moveX( bm.seaWave2, bm.seaWave2.transform.position.x - UnityEngine.Random.Range( 20, 40 ), 3).setLoopType(LeanTweenType.pingPong);

		if ( startStage == 3 ) {
			// A start directly at stage 3 places the floating ground at x 3328, keeping its y and
			// z.
			floatingGround.transform.position = new Vector3( 3328, floatingGround.transform.position.y, floatingGround.transform.position.z );
		}
		if ( GM.Instance.getMode() == GM.Modes.hardcore ) {
			// In hardcore mode the floating ground's Animator is rebound, resetting it to its
			// bound default state.
			Animator _animator = floatingGround.GetComponent<Animator>();
       		_animator.Rebind();
		}

		if ( startStage == 5 ) {
			// A start at stage 5 skips stage 4, where SpeerChanges would reparent sun and sky, and
			// hides both instead.
			sun.SetActive( false );
			sky.SetActive( false );
		}
	}



}
