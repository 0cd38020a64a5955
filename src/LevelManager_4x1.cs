/*
 * Scripts the stage-to-stage transitions of level 4.1. Stages 1 to 4 call GeneralStageChange,
 * start the inherited PlayerMovement coroutine from the player's current x to the stage's player
 * point, tween the camera and parallax planes after a 0.7 s delay, and invoke AfterMoveStage at
 * time + 0.7 s. Two force fields, cached by StartStageSetup from BackgroundManager4, switch on
 * after stage 3, and one switches off again in stage 4; stage 5 hands off to the HUD end
 * coroutine.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;

public class LevelManager_4x1 : LevelManager
{
    public GameObject suns;

    /// <summary>
    /// Cached by StartStageSetup and used by the force field coroutines, so they must be set before
    /// ChangeStage3 or ChangeStage4 runs.
    /// </summary>
    SkeletonAnimation forceField1_1;
    SkeletonAnimation forceField1_2;

    public void ChangeStage1()
    {
        float time = 10f;

        GeneralStageChange();

        // PlayerMovement receives time * 0.8, which is 8 for time 10, while the camera moves over
        // the full 10 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, time * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("4.1/Camera" + newStageId).position);

        LeanTween.moveX(cam, startPointsAtStage.Find("4.1/Camera" + newStageId).position.x, time)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", time + 0.7f);
    }

    public void ChangeStage2()
    {
        float time = 10f;

        GeneralStageChange();

        StartCoroutine(PlayerMovement(newStageId, 0f, time * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("4.1/Camera" + newStageId).position);

        LeanTween.moveX(cam, startPointsAtStage.Find("4.1/Camera" + newStageId).position.x, time)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", time + 0.7f);

        // Fires by name together with AfterMoveStage at 10.7 s, once the camera has arrived;
        // renaming StartLaserTurret breaks this call at runtime.
        Invoke("StartLaserTurret", time + 0.7f);
    }

    public void StartLaserTurret()
    {
        LaserTurret turret = GameObject.Find("LaserTurret").GetComponent<LaserTurret>();
        // The turret's coroutine runs on this manager, using the turret's own delayFirst.
        StartCoroutine(turret.StartTurret(turret.delayFirst, false));
    }

    public void ChangeStage3()
    {
        float time = 13f;

        GeneralStageChange();

        // 1.445 replaces 1.38 when GM reports IsAspectX.
        float pivotCameraSize = 1.38f;
        if (GM.Instance.IsAspectX) pivotCameraSize = 1.445f;
        cam.GetComponent<CameraScript>().ChangeCameraSize(pivotCameraSize, time, 0.7f);

        StartCoroutine(PlayerMovement(newStageId, 0f, time * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("4.1/Camera" + newStageId).position);

        LeanTween.move(cam, startPointsAtStage.Find("4.1/Camera" + newStageId).position, time)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        StartCoroutine(CloseForceFields());

        Invoke("AfterMoveStage", time + 0.7f);
    }

    /// <summary>
    /// Waits 14 s, 0.3 s after stage 3's AfterMoveStage at 13.7 s, then raises force field 1_2 with
    /// sound, camera shake and its collider on. One second later force field 1_1 starts the same
    /// way.
    /// </summary>
    IEnumerator CloseForceFields()
    {
        yield return new WaitForSeconds(13f);
        yield return new WaitForSeconds(1f);
        Utils.FSound("forcefield start");
        Camera.main.GetComponent<CameraScript>().DoBossShake(8f, 0.8f, Vector3.zero);
        forceField1_2.transform.Find("Collider").gameObject.SetActive(true);
        forceField1_2.state.SetAnimation(0, "start forcefield1", false);
        forceField1_2.state.AddAnimation(0, "working forcefield1", true, 0);
        yield return new WaitForSeconds(1f);
        Utils.FSound("forcefield start");
        Camera.main.GetComponent<CameraScript>().DoBossShake(8f, 0.8f, Vector3.zero);
        forceField1_1.state.SetAnimation(0, "start forcefield1", false);
        forceField1_1.transform.Find("Collider").gameObject.SetActive(true);
        forceField1_1.state.AddAnimation(0, "working forcefield1", true, 0);
    }

    /// <summary>
    /// Three seconds into stage 4 only force field 1_2 stops and loses its collider; 1_1 keeps
    /// running.
    /// </summary>
    IEnumerator OpenForceField()
    {
        yield return new WaitForSeconds(3f);
        Utils.FSound("forcefield stop");
        forceField1_2.state.SetAnimation(0, "stop forcefield1", false);
        forceField1_2.transform.Find("Collider").gameObject.SetActive(false);
    }

    public void ChangeStage4()
    {
        float time = 12f;

        GeneralStageChange();
        // The camera resize and move take 9 s (time * 0.75), while the player movement gets the
        // full 12 and AfterMoveStage fires at 12.7 s.
        cam.GetComponent<CameraScript>().ChangeCameraSize(1f, time * 0.75f, 0.7f);
        StartCoroutine(PlayerMovement(newStageId, 0f, time, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(time * 0.75f, 0.7f, startPointsAtStage.Find("4.1/Camera" + newStageId).position);

        LeanTween.move(cam, startPointsAtStage.Find("4.1/Camera" + newStageId).position, time * 0.75f)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        StartCoroutine(OpenForceField());

        Invoke("AfterMoveStage", time + 0.7f);
    }

    public void ChangeStage5()
    {
        // Only starts HUD.Instance.EndCoroutine with 3; no camera or player movement.
        StartCoroutine(HUD.Instance.EndCoroutine(3f));
    }

    void StartStageSetup(int startStage)
    {
        GeneralStartStageSetup();
        ParallaxPlanesStartPosition(startStage);
        forceField1_1 = background.GetComponent<BackgroundManager4>().forceField1_1;
        forceField1_2 = background.GetComponent<BackgroundManager4>().forceField1_2;
        // Starting directly at stage 4 recreates the state stage 3 leaves behind, with both force
        // fields working and their colliders on.
        if (startStage == 4)
        {
            forceField1_1.transform.Find("Collider").gameObject.SetActive(true);
            forceField1_1.state.SetAnimation(0, "start forcefield1", false);
            forceField1_1.state.AddAnimation(0, "working forcefield1", true, 0);
            forceField1_2.transform.Find("Collider").gameObject.SetActive(true);
            forceField1_2.state.SetAnimation(0, "start forcefield1", false);
            forceField1_2.state.AddAnimation(0, "working forcefield1", true, 0);
        }
    }
}
