/*
 * Runs the stage changes of level 6.1. Each ChangeStageN calls GeneralStageChange, pairs a camera
 * tween with a matching parallax move, and runs the player through PlayerMovement. Stages 1 to 4
 * schedule AfterMoveStage by name with Invoke. Stages 4 and 5 also lift numbered background
 * bridges through MoveBridge, and stage 5 starts the HUD's EndCoroutine in place of
 * AfterMoveStage.
 */
using UnityEngine;

public class LevelManager_6x1 : LevelManager {

    public GameObject suns;
    public LevelManager_6x1() {
    }

    public void ChangeStage1() {
        GeneralStageChange();

        float cameraMovementTime = 14f;
        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.31f, cameraMovementTime, .7f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, cameraMovementTime, 0.7f);
        }

        // The player gets 80% of the camera time, 14 × 0.8 = 11.2 s, so it stops before the camera
        // settles at 14.7 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, cameraMovementTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel()+ "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.1/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.1/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
        // Both turrets and the shake start together with AfterMoveStage, at 14.7 s.
        Invoke("StartLaserTurret", cameraMovementTime + 0.7f);
    }

    public void StartLaserTurret() {
        LaserTurret lt = GameObject.Find("LaserTurret_L").GetComponent<LaserTurret>();
        StartCoroutine(lt.StartTurret(lt.delayFirst, true));
        lt = GameObject.Find("LaserTurret_R").GetComponent<LaserTurret>();
        StartCoroutine(lt.StartTurret(lt.delayFirst, true));

        // The main camera shakes with 10, 0.15 and a zero vector right after both turrets start;
        // the flag true is passed to each turret.
        Camera.main.GetComponent<CameraScript>().DoBossShake(10, .15f, Vector3.zero);
    }

    public void ChangeStage2() {
        float cameraMovementTime = 8f;
        GeneralStageChange();

        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.049f, cameraMovementTime, 0.7f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1f, cameraMovementTime, 0.7f);
        }

        // The player runs 8 × 0.8 = 6.4 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, cameraMovementTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.1/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.1/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    public void ChangeStage3() {
        GeneralStageChange();

        float cameraMovementTime = 10f;

        // This stage requests no camera resize; the player runs 10 × 0.8 = 8 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, cameraMovementTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.1/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.1/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    public void ChangeStage4()
    {
        GeneralStageChange();

        float cameraMovementTime = 17f;
        float cameraMovementTime1 = 11;
        float cameraMovementTime2 = 13f;
        float playerMovementPauseTime = 3;
        // Bridge names must parse as integers, or int.Parse throws. Bridges 2 to 10 rise and come
        // back down, each delayed by its number minus one: bridge 2 starts at 1 s and bridge 10 at
        // 9 s.
        foreach (Transform bridge in background.GetComponent<BackgroundManager6>().bridges) {
            if (int.Parse(bridge.name) > 1 && int.Parse(bridge.name) < 11) {
                MoveBridge(bridge, int.Parse(bridge.name) - 1f, true);
            }

        }

        // The two branches use different durations, 17 s and 13 s, with the same 3.7 s delay.
        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.31f, cameraMovementTime, playerMovementPauseTime + 0.7f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, cameraMovementTime2, playerMovementPauseTime + 0.7f);
        }

        // The camera waits out the 3 s pause plus 0.7 s and moves from 3.7 to 16.7 s. The player
        // starts after the same 3 s pause and runs 11 s. AfterMoveStage comes at 17 + 0.7 = 17.7
        // s.
        MoveParallaxPlanes(cameraMovementTime2, playerMovementPauseTime + 0.7f, startPointsAtStage.Find("6.1/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.1/Camera" + newStageId).position, cameraMovementTime2).setDelay(playerMovementPauseTime + 0.7f).setEase(LeanTweenType.easeInOutSine);
        StartCoroutine(PlayerMovement(newStageId, playerMovementPauseTime, cameraMovementTime1, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);

    }

    /// <summary>
    /// Raises the bridge 300 units over 2.5 s while it shakes sideways: 17 repeats of a 0.11 s
    /// shake, about 1.9 s. The targets are read at call time, so the lowering returns to the
    /// original height. The lowering starts 3.5 s after the raise, after the 2.5 s raise has ended.
    /// </summary>
    void MoveBridge(Transform bridge, float delay, bool withLower) {
        LeanTween.moveY(bridge.gameObject, bridge.transform.position.y + 300, 2.5f).setDelay(delay);
        LeanTween.moveX(bridge.gameObject, bridge.transform.position.x + 2f, 0.11f).setDelay(delay).setEase(LeanTweenType.easeShake).setRepeat(17);

        if (withLower) {
            float lowerDelay = 3.5f;
            LeanTween.moveY(bridge.gameObject, bridge.transform.position.y, 2.5f).setDelay(delay + lowerDelay);
            LeanTween.moveX(bridge.gameObject, bridge.transform.position.x + 2f, 0.11f).setDelay(delay + lowerDelay).setEase(LeanTweenType.easeShake).setRepeat(17);
        }
    }

    public void ChangeStage5()
    {
        GeneralStageChange();

        foreach (Transform bridge in background.GetComponent<BackgroundManager6>().bridges) {
            if (int.Parse(bridge.name) >= 13 && int.Parse(bridge.name) <= 16) {
                // Bridges 13 to 16 rise with delays of 1 to 4 s (name − 12) and stay up.
                MoveBridge(bridge, int.Parse(bridge.name)-1-11f, false);
            }

        }

        // After 4 s, the player runs over 7 s to 1500 units right of where it stands. The HUD end
        // coroutine starts at the same time, with 9.
        StartCoroutine(PlayerMovement(newStageId, 4f, 7f, player.transform.position.x, player.transform.position.x + 1500f));

        StartCoroutine(HUD.Instance.EndCoroutine(9f));

    }

    void StartStageSetup(int startStage) {
        GeneralStartStageSetup();

        ParallaxPlanesStartPosition(startStage);
    }
}
