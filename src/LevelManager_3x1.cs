/*
 * Sequences the stage transitions for points kept under "3.1/". Each ChangeStageN method moves the
 * camera and parallax planes after a 0.7 s delay and drives the player through chained LeanTween
 * moves and rotations, with a matching Spine run animation. Most stages then invoke AfterMoveStage
 * when the camera arrives. Stages 2 and 3 also zoom the camera and scale the suns and clouds to
 * match, and stage 2 lights the bridge and statue on a timer. StartStageSetup must run first,
 * since it caches the skeletons used by StartLichtBridge. Stage 5 ends in EnableTrigger instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;


public class LevelManager_3x1 : LevelManager {

	SkeletonAnimation lichtBridge;
	SkeletonAnimation lichtStatue;


	public void ChangeStage1 () {
		GeneralStageChange();	
		float changeStageTime = 11f;
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("3.1/Camera" + newStageId).position );

		LeanTween.move( cam, startPointsAtStage.Find("3.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
			// The player runs to x 1212 in 8 s and tilts to 19 degrees from 7.9 s. It then eases
			// to its stage point by 10 s, before AfterMoveStage at 11.7 s.
			LeanTween.moveX( player, 1212f, 8f );
			LeanTween.rotate( player, new Vector3( 0, 0, 19 ), 0.4f).setDelay( 0.4f + 7.5f ).setEase( LeanTweenType.easeInOutSine );
			LeanTween.move( player, startPointsAtStage.Find("3.1/Player" + newStageId).position, 2f ).setDelay( 8f ).setEase(LeanTweenType.easeOutSine);

		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 8.6f);

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

	}

	/// <summary>
	/// Scales the suns object and each cloud currently in cloudsGenerated to multiplier on x and y.
	/// It uses the camera's duration and 0.7 s delay, so 1.38 follows the 1.38 zoom of stage 2 and
	/// 1 restores normal size in stage 3. Clouds added to the list after this call keep their
	/// scale.
	/// </summary>
	public void ScaleCameraObjects ( float changeStageTime, float multiplier ) {

		BackgroundManager3 bm = background.GetComponent<BackgroundManager3>();

		LeanTween.scale( bm.suns.gameObject, new Vector3( multiplier, multiplier, 1 ), changeStageTime).setEase(LeanTweenType.easeInOutSine).setDelay(0.7f);
		List<Cloud> clouds = bm.cloudsGenerated;
		for ( int i = 0; i <clouds.Count; i ++ ) {
			LeanTween.scale( (clouds[ i ].gameObject), new Vector3( multiplier, multiplier, 1 ), changeStageTime).setEase(LeanTweenType.easeInOutSine).setDelay(0.7f);
		}

	}

	/// <summary>
	/// Timed from ChangeStage2. At 9 s the bridge plays start and then loops start2, and pyramid
	/// light 4 begins. At 12.5 s the statue plays start, shortly before the camera arrives at 13.2
	/// s.
	/// </summary>
	IEnumerator StartLichtBridge () {
		yield return new WaitForSeconds(9);
		lichtBridge.state.SetAnimation(0, "start", false);
		lichtBridge.state.AddAnimation(0, "start2", true, 0);
		SkeletonAnimation pyramidLicht = background.GetComponent<BackgroundManager3>().pyramidLicht4;
		StartCoroutine( background.GetComponent<BackgroundManager3>().StartpyramidLicht( pyramidLicht, 2, 1, true ) );

		yield return new WaitForSeconds(3.5f);
		lichtStatue.state.SetAnimation(0, "start", false);
	}


	public void ChangeStage2 () {
		float changeStageTime = 12.5f;
		GeneralStageChange();
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("3.1/Camera" + newStageId).position );

		LeanTween.move( cam, startPointsAtStage.Find("3.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

			// The player reaches (3191, 428) in 8 s, then runs 4.5 s more to the stage x, ending
			// at 12.5 s. The rotation back to 0 from 7.9 s undoes the 19 degree tilt of stage 1.
			LeanTween.move( player, new Vector3( 3191, 428, 0 ), 8f );
			LeanTween.moveX( player, startPointsAtStage.Find("3.1/Player" + newStageId).position.x, 4.5f ).setDelay( 8f );
			LeanTween.rotate( player, new Vector3( 0, 0, 0 ), 0.4f).setDelay( 0.4f + 7.5f ).setEase( LeanTweenType.easeInOutSine );


		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 11.1f);

		// The wider aspect zooms to 1.316 and the other to 1.38, while the suns and clouds follow
		// 1.38 in both cases.
		if ( GM.Instance.IsAspectX ) {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 1.316f, changeStageTime, 0.7f );
		} else {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 1.38f, changeStageTime, 0.7f );
		}
		ScaleCameraObjects( changeStageTime, 1.38f );
		StartCoroutine( StartLichtBridge() );

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );
	}




	public void ChangeStage3 () {
		float changeStageTime = 6f;
		GeneralStageChange();
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("3.1/Camera" + newStageId).position );
		LeanTween.move( cam, startPointsAtStage.Find("3.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

			// The player runs to x 5400 in 4.5 s, then spends 1.5 s reaching the stage point,
			// ending at 6 s. It tilts to -19 degrees from 4.4 s.
			LeanTween.moveX( player, 5400, 4.5f );
			LeanTween.move( player, startPointsAtStage.Find("3.1/Player" + newStageId).position, 1.5f ).setDelay( 4.5f );
			LeanTween.rotate( player, new Vector3( 0, 0, -19 ), 0.4f).setDelay( 0.4f + 4 ).setEase( LeanTweenType.easeInOutSine );

		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 4.6f);

		if ( GM.Instance.IsAspectX ) {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 1.097f, changeStageTime, 0.7f );
		} else {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 1f, changeStageTime, 0.7f );
		}
		// Returns suns and clouds to scale 1 as the camera zooms back.
		ScaleCameraObjects( changeStageTime, 1f );

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

	}




	public void ChangeStage4 () {
		float changeStageTime = 14f;
		GeneralStageChange();
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("3.1/Camera" + newStageId).position );
		LeanTween.move( cam, startPointsAtStage.Find("3.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		
		// The player reaches (7400, -258) in 8 s and the stage x by 12.5 s. It straightens from
		// the -19 degree tilt of stage 3 starting at 7.9 s.
		LeanTween.move( player, new Vector3( 7400, -258, 0 ), 8f );
		LeanTween.moveX( player, startPointsAtStage.Find("3.1/Player" + newStageId).position.x, 4.5f ).setDelay( 8f );
		LeanTween.rotate( player, new Vector3( 0, 0, 0 ), 0.4f).setDelay( 0.4f + 7.5f ).setEase( LeanTweenType.easeInOutSine );

		SkeletonAnimation pyramidLicht = background.GetComponent<BackgroundManager3>().pyramidLicht5;
		StartCoroutine( background.GetComponent<BackgroundManager3>().StartpyramidLicht( pyramidLicht, 10, 1, true ) );

		// Only the wider aspect changes the camera size in this stage.
		if ( GM.Instance.IsAspectX ) {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 0.91157705f, changeStageTime, 0.7f );
		}

		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 11.1f);

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

	}

	/// <summary>
	/// After changeStageTime the game state becomes conditionalPlay, and one second later
	/// lichtTrigger is activated. For stage 5 that is 4 s and 5 s, while the camera tween ends at
	/// 4.7 s.
	/// </summary>
	IEnumerator EnableTrigger ( float changeStageTime ) {
		yield return new WaitForSeconds(changeStageTime);
		GM.Instance.setState("conditionalPlay");
		yield return new WaitForSeconds(1f);
		background.GetComponent<BackgroundManager3>().lichtTrigger.SetActive( true );
	}

	public void ChangeStage5 () {
		float changeStageTime = 4f;
		GeneralStageChange();
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("3.1/Camera" + newStageId).position );
		LeanTween.moveX( player, startPointsAtStage.Find("3.1/Player" + newStageId).position.x, 3 );
		LeanTween.moveX( cam, startPointsAtStage.Find("3.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 1.6f);



		StartCoroutine( EnableTrigger( changeStageTime ) );
	}


	void EndLevel_3x1 () {
		SetMovingObjects();
		// The 4 s run to x 10800 has after running queued at 2.6 s, and 6 s is passed to the HUD's
		// EndCoroutine.
		LeanTween.moveX( player, 10800, 4f );
		GM.Instance.startShowoff();
		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 2.6f);
		StartCoroutine( HUD.Instance.EndCoroutine( 6f ) );
	}

	/// <summary>
	/// Places hill at the camera start point of startStage, scaled per axis with z set to zero. For
	/// example, a point (1000, 200, -10) with 0.5 and 0.25 gives (500, 50, 0).
	/// </summary>
	void HillStartPosition ( GameObject hill, int startStage, float percentageX, float percentageY ) {
		hill.transform.position = Vector3.Scale( startPointsAtStage.Find( Utils.CurrentLevel() + "/Camera" + startStage.ToString() ).position, new Vector3( percentageX, percentageY, 0 ) );
	}

	void StartStageSetup ( int startStage ) {
		GeneralStartStageSetup();

		// Both skeletons are cached here for StartLichtBridge, so this must run before
		// ChangeStage2.
		lichtBridge = background.GetComponent<BackgroundManager3>().lichtBridge;
		lichtStatue = background.GetComponent<BackgroundManager3>().lichtStatue;


		ParallaxPlanesStartPosition( startStage );

		if ( startStage == 3 ) {

			BackgroundManager3 bm = background.GetComponent<BackgroundManager3>();

			// A start at stage 3 comes after the bridge's start intro in stage 2, so the bridge
			// goes straight to its looping start2 animation.
			lichtBridge.state.SetAnimation(0, "start2", true);



		}

	}
}
