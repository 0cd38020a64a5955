/*
 * Runs the scripted moves between stages for points kept under "2.1/". Each ChangeStageN method
 * fires timed LeanTween moves, coroutines and delayed Invoke calls. StartStageSetup must run
 * first: it stores the BackgroundManager2 in bm and starts the iceberg drift and the looping sea
 * waves. Every ChangeStage method later restarts that drift through bm. A typical change cancels
 * the iceberg tweens, moves the camera and parallax planes after a 0.7 s delay, moves the player,
 * and schedules AfterMoveStage for when the camera tween ends. Stage 5 instead carries the player
 * away on the floating ground.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class LevelManager_2x1 : LevelManager {

	public GameObject lifts;
	public GameObject floatingGround;
	
	BackgroundManager2 bm;



	/// <summary>
	/// Looks the component up directly instead of reading the bm field, then cancels both iceberg
	/// tweens so the drift restarted at the end of a stage change begins with no tweens left
	/// running on these objects.
	/// </summary>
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

		// The player run takes 8 s, which is 0.8 of changeStageTime. The camera tween starts 0.7 s
		// later and lasts the full 10 s, so the player arrives well before the camera.
		StartCoroutine( PlayerMovement( newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find( Utils.CurrentLevel() + "/Player" + newStageId ).position.x) );
		LeanTween.moveX( cam, startPointsAtStage.Find("2.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.1/Camera" + newStageId).position );
		// With changeStageTime 10, AfterMoveStage and the restarted drift both fire at 10.7 s, the
		// moment the delayed camera tween ends.
		Invoke( "AfterMoveStage",  changeStageTime + 0.7f);

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}

	/// <summary>
	/// Same sequence and timing as ChangeStage1; only newStageId selects different target points.
	/// </summary>
	public void ChangeStage2 () {
		float changeStageTime = 10f;
		GeneralStageChange();
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		StartCoroutine( PlayerMovement( newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find( Utils.CurrentLevel() + "/Player" + newStageId ).position.x) );
		LeanTween.moveX( cam, startPointsAtStage.Find("2.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.1/Camera" + newStageId).position );
		Invoke( "AfterMoveStage",  changeStageTime + 0.7f);

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}



	public void ChangeStage3 () {
		float changeStageTime = 16f;
		GeneralStageChange();
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		StartCoroutine( lifts.GetComponent<Lifts>().ChangeScene() );
		LeanTween.move( cam, startPointsAtStage.Find("2.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.1/Camera" + newStageId).position );



		// The run is split into two legs that meet at x 4772. The first passes 0 and 6 as its
		// timing values, and the second passes 11 and 3, picking up where the first stopped.
		StartCoroutine( PlayerMovement( newStageId, 0f, 6, player.transform.position.x, 4772 ) );
		StartCoroutine( PlayerMovement( newStageId, 11, 3, 4772, startPointsAtStage.Find("2.1/Player" + newStageId).position.x ) );


		StartCoroutine( "SpeerChanges" );
		if ( GM.Instance.IsAspectX ) {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 1.097f, 4f, 2f );
		}



		// The run animations are queued behind the current entry with delays of 5.3 s and 2 s,
		// roughly following the two movement legs above.
		playerSkeleton.state.AddAnimation(0, "before running", false, 5.3f);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "new speer", false, 2f);


		// 16 s plus the 0.7 s camera delay gives 16.7 s, when the camera and parallax tweens end.
		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}

	/// <summary>
	/// Timeline relative to ChangeStage3: speer changes are disabled at 1 s and the skeleton goes
	/// idle at 6 s. At 9.7 s the player is lifted 376.7 units, and speer changes return at 11.7 s.
	/// ChangeStage4 lowers the player by the same 376.7.
	/// </summary>
	IEnumerator SpeerChanges () {
		yield return new WaitForSeconds(1);
		speer.disableSpeerChanges = true;

		yield return new WaitForSeconds(5);

		playerSkeleton.state.SetAnimation(0, "idle 1", false);

		



		yield return new WaitForSeconds(0.7f);

		yield return new WaitForSeconds(3);
		player.transform.position += Vector3.up * 376.7f;
		yield return new WaitForSeconds(2);



		speer.disableSpeerChanges = false;
	}




	public void ChangeStage4 () {
		float changeStageTime = 12f;
		GeneralStageChange();
		ClearIceBergTweens();
		StartCoroutine( ClearIceFloeTweens( changeStageTime ) );

		LeanTween.move( cam, startPointsAtStage.Find("2.1/Camera" + newStageId).position, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		MoveParallaxPlanes( changeStageTime, 0.7f, startPointsAtStage.Find("2.1/Camera" + newStageId).position );



		// player
		LeanTween.moveX( player, player.transform.position.x + 125, 0.5f );
		// Chained by delays: first +125 x in 0.5 s, then a 4 s move of +770 x that also drops
		// 376.7, reversing the lift in SpeerChanges. From 4.5 s the player runs to 100 short of
		// its stage point over 3.3 s, then eases the last 0.7 s, ending at 8.5 s.
		LeanTween.move( player, new Vector3( player.transform.position.x + 770, player.transform.position.y - 376.7f, player.transform.position.z ), 4f).setDelay( 0.5f );
		LeanTween.moveX( player, startPointsAtStage.Find("2.1/Player" + newStageId).position.x - 100, 3.3f ).setDelay( 0.5f + 4f );
		LeanTween.moveX( player, startPointsAtStage.Find("2.1/Player" + newStageId).position.x, 0.7f ).setDelay( 0.5f + 4f + 3.3f ).setEase(LeanTweenType.easeOutSine);
			// Tilts to -30 degrees from 0.4 s and returns upright from 4.3 s, roughly bracketing
			// the 4 s descent.
			LeanTween.rotate( player, new Vector3( 0, 0, -30 ), 0.4f).setDelay( 0.4f ).setEase( LeanTweenType.easeInOutSine );
			LeanTween.rotate( player, new Vector3( 0, 0, 0 ), 0.4f).setDelay( 0.4f + 3.9f ).setEase( LeanTweenType.easeInOutSine );
		if ( GM.Instance.IsAspectX ) {
			cam.GetComponent<CameraScript>().ChangeCameraSize( 0.91157705f, 4f, 2f );
		}


		playerSkeleton.timeScale = 1f;
		playerSkeleton.state.SetAnimation(0, "before running", false);
		playerSkeleton.state.AddAnimation(0, "running", true, 0);
		playerSkeleton.state.AddAnimation(0, "after running", false, 7.1f);

		Invoke( "AfterMoveStage", changeStageTime + 0.7f );

		StartCoroutine( bm.IceBergsDrift( changeStageTime + 0.7f ) );
	}






	void MoveFloatingGround () {
		Vector3[] points = new Vector3[ 8 ];

		// LeanTween splines use the first and last points as control points, so the ends are
		// duplicated. The path runs from x 7186 to 8686, with y alternating between -353 and -343
		// every 300 units.
		points[ 0 ] = new Vector3( 7186, -353, 0 ); // 7186	-353
		points[ 1 ] = new Vector3( 7186, -353, 0 ); // 7186	-353
		points[ 2 ] = new Vector3( 7486, -343, 0 ); // 7486	-343
		points[ 3 ] = new Vector3( 7786, -353, 0 ); // 7786	-353
		points[ 4 ] = new Vector3( 8086, -343, 0 ); // 8086	-343
		points[ 5 ] = new Vector3( 8386, -353, 0 ); // 8386	-353
		points[ 6 ] = new Vector3( 8686, -343, 0 ); // 8686	-343
		points[ 7 ] = new Vector3( 8686, -343, 0 ); // 8686	-343

		// Moves along the path over 15 s, rotating the ground to follow the path's 2D direction.
		LeanTween.moveSpline( floatingGround, points, 15 ).setOrientToPath(true).setOrientToPath2d(true);
	}


	public void ChangeStage5 () {
		// Parenting makes the player ride the floating ground through both the shake and the
		// spline.
		player.transform.parent = floatingGround.transform;

		playerSkeleton.state.SetAnimation(0, "idle 1", false);

		// Fifteen 0.1 s shake repeats after a 0.5 s delay end at about 2 s, which is when
		// MoveFloatingGround is invoked.
		LeanTween.moveX( floatingGround, floatingGround.transform.position.x + 2f, 0.1f ).setDelay(0.5f).setEase( LeanTweenType.easeShake ).setRepeat( 15 );
		Invoke( "MoveFloatingGround", 2 );
		StartCoroutine( HUD.Instance.EndCoroutine( 16f ) );
	}


	void StartStageSetup ( int startStage ) {
		GeneralStartStageSetup();
		ParallaxPlanesStartPosition( startStage );

		// bm must be set here before any ChangeStage method runs, since each of them calls
		// bm.IceBergsDrift.
		bm = background.GetComponent<BackgroundManager2>();
		StartCoroutine( bm.IceBergsDrift( 0 ) );
		// Random.Range with ints excludes its upper bound, so each wave swings 20 to 39 units,
		// wave 1 to the right and wave 2 to the left, ping-ponging every 3 s.
		LeanTween.moveX( bm.seaWave1, bm.seaWave1.transform.position.x + UnityEngine.Random.Range( 20, 40 ), 3).setLoopType(LeanTweenType.pingPong);
		LeanTween.moveX( bm.seaWave2, bm.seaWave2.transform.position.x - UnityEngine.Random.Range( 20, 40 ), 3).setLoopType(LeanTweenType.pingPong);
	}



}
