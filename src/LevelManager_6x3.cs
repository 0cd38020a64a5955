/*
 * Scripts the camera and player moves between the stages of level 6.3, one ChangeStageN method per
 * stage. Each change first calls the inherited GeneralStageChange, then tweens the camera and
 * parallax planes toward the "6.3/Camera<newStageId>" point under startPointsAtStage. It also
 * moves the player toward "6.3/Player<newStageId>" while queuing a Spine run cycle timed to end
 * near arrival. Most changes then schedule AfterMoveStage with Invoke once the slowest tween is
 * done. Stages 4 to 6 also hand off to boss coroutines on the object named "LichtBoss", and
 * StartStageSetup prepares pivotalPoints, which stages 1 and 3 read.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

using UnityEngine;

public class LevelManager_6x3 : LevelManager
{
    public GameObject suns;
    /// <summary>
    /// With stageChangeTime 18, the camera pans for 16 s after a 0.7 s delay and arrives at 16.7 s.
    /// AfterMoveStage and the laser turret both fire at 18.7 s, so the turret starts only after the
    /// move is over.
    /// </summary>
    public void ChangeStage1()
    {
        GeneralStageChange();

        float stageChangeTime = 18.0f;

        MoveParallaxPlanes(stageChangeTime - 2.0f, 0.7f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, stageChangeTime - 2.0f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        cam.GetComponent<CameraScript>().ChangeCameraSize(1.67f, 5f, 5f);
        StartCoroutine(PlayerMovement1());
        Invoke("AfterMoveStage", stageChangeTime + 0.7f);
        Invoke("StartLaserTurret", stageChangeTime + 0.7f);
    }
    /// <summary>
    /// The player runs in x to "Player_1" for 6 s. From 5.9 s it tilts to 19 degrees over 0.4 s,
    /// then moves 11 s to the stage point. The final rotation is set after 6 + 11 + 0.7 = 17.7 s,
    /// when both tweens are done.
    /// </summary>
    IEnumerator PlayerMovement1()
    {
        LeanTween.moveX(player, pivotalPoints.Find("Player_1").position.x, 6.0f);
        LeanTween.rotate(player, new Vector3(0.0f, 0.0f, 19.0f), 0.4f).setDelay(5.9f).setEase(LeanTweenType.easeInOutSine);

        playerSkeleton.timeScale = 1.0f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        // Spine counts a positive delay from the start of the previous queued entry, so "after
        // running" begins 15.6 s into the looping run.
        playerSkeleton.state.AddAnimation(0, "after running", false, 15.6f);

        yield return new WaitForSeconds(6.0f);

        LeanTween.move(player, startPointsAtStage.Find("6.3/Player" + newStageId).position, 11.0f);

            yield return new WaitForSeconds(11.0f);

            yield return new WaitForSeconds(0.7f);

            // The rotation path comes from Utils.CurrentLevel() rather than the fixed "6.3" used
            // for the positions.
            player.transform.rotation = startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).rotation;
        SetPlayerRotation("back", -19.0f);
    }
    public void StartLaserTurret()
    {
        // The turret is found by object name at call time, so the scene must hold an object named
        // "LaserTurret" when this runs.
        LaserTurret laserTurret = GameObject.Find("LaserTurret").GetComponent<LaserTurret>();
        StartCoroutine(laserTurret.StartTurret(laserTurret.delayFirst,true));
    }
    public void ChangeStage2()
    {
        // The camera pans for 7 s after a 0.7 s delay and arrives at 7.7 s. AfterMoveStage fires
        // at 8.7 s.
        float stageChangeTime = 8.0f;

        GeneralStageChange();
        StartCoroutine(PlayerMovement2());
        cam.GetComponent<CameraScript>().ChangeCameraSize(1.0f, 6.0f, 0.7f);
        MoveParallaxPlanes(stageChangeTime - 1.0f, 0.7f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, stageChangeTime - 1.0f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", stageChangeTime + 0.7f);
    }
    IEnumerator PlayerMovement2()
    {
        // The player faces front and idles for 2 s before running. During the 5 s move, "after
        // running" is queued 5 - 1.4 = 3.6 s into the run.
        SetPlayerRotation("front", 19.0f);
        playerSkeleton.state.SetAnimation(0, "idle 1", false);

        yield return new WaitForSeconds(2.0f);

        float movementTime = 5.0f;

        LeanTween.move(player, startPointsAtStage.Find("6.3/Player" + newStageId).position, movementTime);

        playerSkeleton.timeScale = 1.0f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, movementTime - 1.4f);
    }
    public void ChangeStage3()
    {
        float stageChangeTime = 14.0f;

        GeneralStageChange();
        // Two move tweens are chained: 6 s to "Player_3", then 7 s to the stage point starting at
        // 6 s, so the player arrives at 13 s. The camera arrives at 14.7 s, the same moment
        // AfterMoveStage fires.
        LeanTween.move(player, pivotalPoints.Find("Player_3").position, 6.0f);
        LeanTween.rotate(player, new Vector3(0.0f, 0.0f, 0.0f), 0.4f).setDelay(5.9f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, startPointsAtStage.Find("6.3/Player" + newStageId).position, 7.0f).setDelay(6.0f);
        MoveParallaxPlanes(stageChangeTime, 0.7f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, stageChangeTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        cam.GetComponent<CameraScript>().ChangeCameraSize(1.222f, 4f, 0.7f);

        playerSkeleton.timeScale = 1.0f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, 11.6f);

        Invoke("AfterMoveStage", stageChangeTime + 0.7f);
    }
    public void ChangeStage4()
    {
        // Only playerMovementTime drives the timing here. The camera pans for 11 s after 0.7 s,
        // and only the player's x changes.
        float stageChangeTime = 16.0f;

        float playerMovementTime = 10.0f;

        GeneralStageChange();

        cam.GetComponent<CameraScript>().ChangeCameraSize(1.0f, 7.0f, 1.0f);
        MoveParallaxPlanes(playerMovementTime + 1.0f, 0.7f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, playerMovementTime + 1.0f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveX(player, startPointsAtStage.Find("6.3/Player" + newStageId).position.x, playerMovementTime);

        playerSkeleton.timeScale = 1.0f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, playerMovementTime - 1.4f);
        // Queuing "idle 1" with delay 0 plays it once "after running" ends, so the player does not
        // freeze in its last frame.
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0.0f);

        // The coroutine gets 11 s, the camera pan length, in place of an Invoke of AfterMoveStage.
        StartCoroutine(AfterMoveStageBoss6(playerMovementTime + 1.0f));
    }
    //Custom function for camera zoom out at specific time of boss6x3 drone showoff.
    public void ZoomOutCamera()
    {
        // No delay is used, so the 4 s pan starts the moment this method is invoked.
        MoveParallaxPlanes(4.0f, 0.0f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, 4.0f).setDelay(0.0f).setEase(LeanTweenType.easeInOutSine);
        // The aspect check picks a different camera size for IsAspectX screens.
        if (GM.Instance.IsAspectX)
        {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.43f, 3f, 0f);
        }
        else
        {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.5f, 4f, 0f);
        }
    }
    public void ChangeStage5()
    {
        float stageChangeTime = 18.0f;

        float playerMovementTime = 11.0f;

        float stageCameraChangeTime = 13.0f;

        GeneralStageChange();
        // The target keeps x and z of the new stage camera but takes y from "Camera5", so the
        // first pan stays level. ZoomOutCamera, invoked at 11 s, then starts a 4 s move to the
        // full stage point, including its y.
        Vector3 cameraPosition = new Vector3(startPointsAtStage.Find("6.3/Camera" + newStageId).position.x,
                                            startPointsAtStage.Find("6.3/Camera5").position.y,
                                            startPointsAtStage.Find("6.3/Camera" + newStageId).position.z
                                            );
        MoveParallaxPlanes(stageCameraChangeTime, 0.7f, cameraPosition);
        LeanTween.move(cam, cameraPosition, stageCameraChangeTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        Invoke("ZoomOutCamera",playerMovementTime);

        LeanTween.moveX(player, startPointsAtStage.Find("6.3/Player" + newStageId).position.x, playerMovementTime);

        playerSkeleton.timeScale = 1.0f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, playerMovementTime - 1.4f);
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0.0f);

        // The body show-off gets 11 + 3 = 14 s, so it is timed to begin after the player has
        // stopped.
        StartCoroutine(GameObject.Find("LichtBoss").GetComponent<LichtBoss>().BodyShowoff(playerMovementTime + 3.0f));

        Invoke("AfterMoveStage", stageChangeTime + 0.7f);
    }
    public void ChangeStage6()
    {
        // The player runs 8 s while the camera pans 9 s after 0.7 s. The Licht show-off gets a 10
        // s delay, and AfterMoveStage waits 10 + 6.3 + 0.7 = 17 s, leaving 6.3 s of show-off after
        // that delay plus the usual 0.7 s.
        float delayToLichtPlayerShowoff = 10.0f;
        float playerMovementTime = 8.0f;

        GeneralStageChange();

        if (GM.Instance.IsAspectX)
        {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.15f, 5.0f, 4.0f);
        }
        else
        {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.0f, 5.0f, 4.0f);
        }
        MoveParallaxPlanes(playerMovementTime + 1.0f, 0.7f, startPointsAtStage.Find("6.3/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera" + newStageId).position, playerMovementTime + 1.0f).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveX(player, startPointsAtStage.Find("6.3/Player" + newStageId).position.x, playerMovementTime);

        playerSkeleton.timeScale = 1.0f;
        // This entry uses "before running idle" as its start-up animation instead of "before
        // running".
        playerSkeleton.state.SetAnimation(0, "before running idle", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0.0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, playerMovementTime - 1.4f);
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0.0f);

        

        StartCoroutine(GameObject.Find("LichtBoss").GetComponent<LichtBoss>().LichtPlayerShowoff(delayToLichtPlayerShowoff));

        Invoke("AfterMoveStage", delayToLichtPlayerShowoff + 6.3f + 0.7f);
    }
    public void ChangeStage7()
    {
        float stageChangeTime = 5.0f;

        // GeneralStageChange is not called here and no AfterMoveStage is scheduled. This only pans
        // to "Camera8" for 5 s after a 2 s delay and resizes the camera.
        MoveParallaxPlanes(stageChangeTime, 2.0f, startPointsAtStage.Find("6.3/Camera8").position);
        LeanTween.move(cam, startPointsAtStage.Find("6.3/Camera8").position, stageChangeTime).setDelay(2.0f).setEase(LeanTweenType.easeInOutSine);
        cam.GetComponent<CameraScript>().ChangeCameraSize(0.6f, 4.0f, 4.0f);
    }
    /// <summary>
    /// Reached by SendMessage from StageManager with the current stage id. pivotalPoints must be
    /// looked up here because PlayerMovement1 and ChangeStage3 read "Player_1" and "Player_3" from
    /// it.
    /// </summary>
    void StartStageSetup(int startStage)
    {
        GeneralStartStageSetup();
        ParallaxPlanesStartPosition(startStage);
        pivotalPoints = background.transform.Find("PivotalPoints");
    }
}
