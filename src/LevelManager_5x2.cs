/*
 * Scripts the camera, parallax, player and train-bridge moves for the stage changes of level 5.2.
 * Each ChangeStageN calls GeneralStageChange first, then starts LeanTween tweens, Spine animation
 * queues and coroutines, all timed by fixed delays counted from that call, so their numbers must
 * be changed together. Every camera tween is paired with a MoveParallaxPlanes call that has the
 * same duration, delay and target, which keeps the layers in step with the camera. StartStageSetup
 * sets pivotalPoints, and ChangeStage2 to ChangeStage4 read their waypoints from it.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_5x2 : LevelManager {

    public LevelManager_5x2() {
    }

    public void ChangeStage1()
    {
        // 3 + 2 + 2 + 2 + 2.5 = 11.5 s; with the 0.7 s delay, the camera arrives and
        // AfterMoveStage fires at 12.2 s.
        float cameraMovementTime = 3 + 2 + 2 + 2 + 2.5f;
        GeneralStageChange();

        // The bridge starts opening 4.5 s in, while the player is still on its way.
        StartCoroutine(OpenBridge("TrainBridge1", 4.5f));
        SetPlayerRotation("front");
        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.316f, cameraMovementTime, 0.7f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, cameraMovementTime, 0.7f);
        }

        // The timing arguments are 3 and 8 (2 + 2 + 2 + 2). The x values are the player's current
        // x and the level's start point for the new stage.
        StartCoroutine(PlayerMovement(newStageId, 3f, 2f + 2 + 2 + 2, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("5.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("5.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        
        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    /// <summary>
    /// Waits delay seconds, then plays the non-looping "open" animation on track 0 of the named
    /// bridge under TrainBridges. If no child has that name, Find returns null and the chained call
    /// throws.
    /// </summary>
    IEnumerator OpenBridge(string bridgeName, float delay) {
        yield return new WaitForSeconds(delay);
        background.GetComponent<BackgroundManager5>().transform.Find("TrainBridges/" + bridgeName).GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "open", false);
    }

    /// <summary>
    /// After delay seconds, copies the rotation of the new stage's player start marker onto the
    /// player.
    /// </summary>
    IEnumerator ChangePlayerSide(float delay) {
        yield return new WaitForSeconds(delay);
        player.transform.rotation = startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).rotation;
    }

    public void ChangeStage2()
    {
        GeneralStageChange();

        // The camera leg runs from 0.7 s to 12.7 s, and AfterMoveStage is invoked at that end.
        float cameraMovementTime = 12f;

        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.049f, 3f, 8f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1f, 3f, 8f);
        }

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("5.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("5.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        StartCoroutine(OpenBridge("TrainBridge2", 6f));

        // The player has two legs: a horizontal run to Player_3 from 0 to 8 s, then a 3 s move to
        // the start point from 8 to 11 s. The 0.4 s tilt to 19° starts at 7.9 s, so it straddles
        // the corner between the legs.
        LeanTween.moveX(player, pivotalPoints.Find("Player_3").position.x, 8f);
        LeanTween.rotate(player, new Vector3(0, 0, 19), .4f).setDelay(7.9f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, startPointsAtStage.Find("5.2/Player" + newStageId).position, 3f).setEase(LeanTweenType.easeOutSine).setDelay(8f);

        // "before running" plays once, then "running" loops, then "after running" is queued with a
        // 9.6 s delay, timed against the 11 s path.
        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, 9.6f);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    public void ChangeStage3()
    {
        GeneralStageChange();

        float cameraMovementTime = 12f;

        // Here the size does not depend on IsAspectX.
        cam.GetComponent<CameraScript>().ChangeCameraSize(1.33f, 3f, 3f);
        
        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("5.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("5.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        StartCoroutine(OpenBridge("TrainBridge3", 7f));

        // A full move to Player_4 over 7 s is followed by a 5 s horizontal ease to the start
        // point, from 7 to 12 s. The tilt back to 0° starts at 6.9 s.
        LeanTween.move(player, pivotalPoints.Find("Player_4").position, 7f);
        LeanTween.rotate(player, new Vector3(0, 0, 0), .4f).setDelay(6.9f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveX(player, startPointsAtStage.Find("5.2/Player" + newStageId).position.x, 5f).setEase(LeanTweenType.easeOutSine).setDelay(7f);

        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, 10.6f);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
        // The turret starts at the same moment as AfterMoveStage, 12.7 s in.
        Invoke("StartLaserTurret", cameraMovementTime + 0.7f);
    }

    public void StartLaserTurret()
    {
        // Looks the turret up by scene name on each call and runs its StartTurret coroutine on
        // this manager, with lt.delayFirst and false.
        LaserTurret lt = GameObject.Find("LaserTurret").GetComponent<LaserTurret>();
        StartCoroutine(lt.StartTurret(lt.delayFirst, false));
    }

    /// <summary>
    /// Waits delayTime, then starts the showoff coroutine of the object named "DjTrain" on this
    /// manager.
    /// </summary>
    IEnumerator BossShowoff(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        StartCoroutine(GameObject.Find("DjTrain").GetComponent<DjTrain>().DjShowoff());
    }

    public void ChangeStage4()
    {
        GeneralStageChange();

        // The camera has three chained legs, and each delay is 0.7 plus the durations before it.
        // Camera_5 runs from 0.7 to 7.7 s, Camera_6 from 7.7 to 17.7 s and the stage point from
        // 17.7 to 21.7 s, so the legs never overlap.
        float cameraMovementTime2 = 7;

        MoveParallaxPlanes(cameraMovementTime2, 0.7f, pivotalPoints.Find("Camera_5").position);
        LeanTween.move(cam, pivotalPoints.Find("Camera_5").position, cameraMovementTime2).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        float cameraMovementTime3 = 10f;
        
        MoveParallaxPlanes(cameraMovementTime3, 0.7f + cameraMovementTime2, pivotalPoints.Find("Camera_6").position);
        LeanTween.move(cam, pivotalPoints.Find("Camera_6").position, cameraMovementTime3).setDelay(0.7f + cameraMovementTime2).setEase(LeanTweenType.easeInOutSine);

        float cameraMovementTime4 = 4f;

        MoveParallaxPlanes(cameraMovementTime4, 0.7f + cameraMovementTime2 + cameraMovementTime3, startPointsAtStage.Find("5.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("5.2/Camera" + newStageId).position, cameraMovementTime4).setDelay(0.7f + cameraMovementTime2 + cameraMovementTime3).setEase(LeanTweenType.easeInOutSine);

        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.645f, 3f, 8f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.5f, 3f, 3f);
        }

        // The legs total 9 + 9 + 1.5 + 2 = 21.5 s. Each 0.4 s tilt starts 0.1 s before a leg ends,
        // at 8.9, 17.9 and 19.4 s.
        float playerMovementTime1 = 9f;
        float playerMovementTime2 = 9f;
        float playerMovementTime3 = 1.5f;
        float playerMovementTime4 = 2;
        float totalMovementTime = playerMovementTime1 + playerMovementTime2 + playerMovementTime3 + playerMovementTime4;

        StartCoroutine(OpenBridge("TrainBridge4", 6f));
        LeanTween.moveX(player, pivotalPoints.Find("Player_5").position.x, playerMovementTime1);
        LeanTween.rotate(player, new Vector3(0, 0, -19), .4f).setDelay(playerMovementTime1 - .1f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, pivotalPoints.Find("Player_6").position, playerMovementTime2).setDelay(playerMovementTime1);
        LeanTween.rotate(player, new Vector3(0, 0, 0), .4f).setDelay(playerMovementTime1 + playerMovementTime2 - .1f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveX(player, pivotalPoints.Find("Player_7").position.x, playerMovementTime3).setDelay(playerMovementTime1 + playerMovementTime2);
        LeanTween.rotate(player, new Vector3(0, 0, 19), .4f).setDelay(playerMovementTime1 + playerMovementTime2 + playerMovementTime3 - .1f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position, playerMovementTime4).setDelay(playerMovementTime1 + playerMovementTime2 + playerMovementTime3);

        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        // "after running" is queued at 21.5 − 1.4 = 20.1 s, and "idle 1" follows it.
        playerSkeleton.state.AddAnimation(0, "after running", false, totalMovementTime - 1.4f);
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0f);

        // The camera settles at 7 + 10 + 4 + 0.7 = 21.7 s, when AfterMoveStageBoss5 starts. The
        // boss showoff comes 8 s later, at 29.7 s.
        StartCoroutine(AfterMoveStageBoss5(cameraMovementTime3 + cameraMovementTime2 + cameraMovementTime4 + 0.7f));
        StartCoroutine(BossShowoff(cameraMovementTime3 + cameraMovementTime2 + cameraMovementTime4 + 0.7f + 8));
    }

    /// <summary>
    /// Sets pivotalPoints from the background after the general setup and the parallax placement.
    /// It must run before ChangeStage2 to ChangeStage4 look up waypoints.
    /// </summary>
    void StartStageSetup(int startStage) {
        GeneralStartStageSetup();

        ParallaxPlanesStartPosition(startStage);

        pivotalPoints = background.GetComponent<BackgroundManager5>().transform.Find("PivotalPoints");
    }
}
