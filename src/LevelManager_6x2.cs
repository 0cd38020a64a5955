/*
 * Scripts the stage changes of level 6.2. Stages 1 and 2 follow the common pattern: a camera
 * resize, a paired camera and parallax tween, PlayerMovement and a timed AfterMoveStage. Stages 3
 * to 5 hand the sequence to coroutines that step through waits, put the player on a lift and flip
 * the main camera upside down while a TV artefact filter is on. The Invoke delays in ChangeStage3
 * and ChangeStage4 are set to land after those coroutines' own timelines. StartStageSetup sets
 * pivotalPoints, which PlayerMovement3 reads.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_6x2 : LevelManager {

    public GameObject suns;
    public LevelManager_6x2() {
    }

    public void ChangeStage1() {
        GeneralStageChange();

        float cameraMovementTime = 15f;
        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.31f, cameraMovementTime, 0.7f);
        }
        else {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.38f, cameraMovementTime, 0.7f);
        }

        // 15 × 0.8 = 12 s of running, which ends before the camera settles at 15.7 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, cameraMovementTime*0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    public void ChangeStage2() {
        float cameraMovementTime = 12f;
        GeneralStageChange();

        // A resize is requested only on wide aspect; otherwise this stage requests none.
        if (GM.Instance.IsAspectX) {
            cam.GetComponent<CameraScript>().ChangeCameraSize(1.447f, cameraMovementTime, 0.7f);
        }

        StartCoroutine(PlayerMovement(newStageId, 0f, cameraMovementTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));

        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    public void ChangeStage3() {
        // Here 24 s is only the wait before AfterMoveStage. PlayerMovement3 runs about 7 + 1 + 4 +
        // 5 + 1 + 0.5 + 3 + 1 + 1 = 23.5 s, so AfterMoveStage at 24.7 s comes after it ends.
        float cameraMovementTime = 24f;
        GeneralStageChange();

        StartCoroutine(PlayerMovement3());

        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);
    }

    IEnumerator PlayerMovement3() {
        float movementTime = 7f; 
        // The lift is found by path under background. The player runs over 7 s to 5 units right of
        // the lift, while the camera moves to Camera_3 from 0.7 to 6.7 s.
        GameObject lift = background.Find("Level/TurboLift").gameObject;
        LeanTween.moveX(player, lift.transform.position.x+5f, movementTime);
        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, movementTime - 1.4f);

        float cameraMovementTime = 6f;
        Debug.Log(pivotalPoints);
        MoveParallaxPlanes(cameraMovementTime, 0.7f, pivotalPoints.Find("Camera_3").position);
        LeanTween.move(cam, pivotalPoints.Find("Camera_3").position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        yield return new WaitForSeconds(movementTime);
        
        SetPlayerRotation("back");
        playerSkeleton.state.SetAnimation(0, "idle 1", false);

        // From here the player is a child of the lift's PlayerPosition and moves with that
        // transform for the rest of the coroutine.
        player.transform.parent = lift.transform.Find("PlayerPosition");

        yield return new WaitForSeconds(1f);
        // The lift's expand animation starts 1 s after the player boards.
        lift.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "turbo lift expand", false);
        

        float cameraMovementTime2 = 3f;
        // On wide aspect the Camera_3 marker itself shifts 100 units left, so every later read of
        // Camera_3 sees the shift.
        if (GM.Instance.IsAspectX) {
            pivotalPoints.Find("Camera_3").position += new Vector3(-100, 0, 0);
        }
        // The camera moves to the stage's y and z and keeps Camera_3's x. It needs no delay
        // because the coroutine has already waited; the next wait covers these 3 s plus 1 s.
        MoveParallaxPlanes(cameraMovementTime2, 0f,  new Vector3(pivotalPoints.Find("Camera_3").position.x, startPointsAtStage.Find("6.2/Camera" + newStageId).position.y, startPointsAtStage.Find("6.2/Camera" + newStageId).position.z));
        LeanTween.move(cam, new Vector3(pivotalPoints.Find("Camera_3").position.x, startPointsAtStage.Find("6.2/Camera" + newStageId).position.y, startPointsAtStage.Find("6.2/Camera" + newStageId).position.z), cameraMovementTime2).setEase(LeanTweenType.easeInOutSine);

        yield return new WaitForSeconds(cameraMovementTime2 + 1);

        float cameraMovementTime3 = 5f;
        // The player moves to the stage start point over 5 s, and the stop animation is queued 5 −
        // 1.4 = 3.6 s in.
        LeanTween.move(player, startPointsAtStage.Find("6.2/Player" + newStageId).position, cameraMovementTime3);
        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, cameraMovementTime3 - 1.4f);


        float cameraMovementTime4 = 4f;
        // The camera goes back to size 1 and reaches the stage camera point from 0.7 to 4.7 s,
        // inside the 5 s wait below.
        cam.GetComponent<CameraScript>().ChangeCameraSize(1f, 3f, 0.7f);
        MoveParallaxPlanes(cameraMovementTime4, 0.7f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.2/Camera" + newStageId).position, cameraMovementTime4).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
        
        yield return new WaitForSeconds(cameraMovementTime3);

        SetPlayerRotation("front");

        playerSkeleton.state.SetAnimation(0, "idle 1", false);

        yield return new WaitForSeconds(1f);

        // The glitch is a shake, then the filter on with Colorisation 3 and Parasite 5. Six flips
        // follow, each 0.15 s at 180° and 0.35 s back at 0°, 3 s in all, and the camera is left at
        // 180°.
        Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = true;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 3;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 5;
        yield return new WaitForSeconds(0.5f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);

        yield return new WaitForSeconds(1f);

        // A second shake comes 1 s after the last flip. A second later the filter is switched off
        // and both of its values are set back to 1.
        Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);

        yield return new WaitForSeconds(1f);

        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = false;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 1;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 1;

    }

    /// <summary>
    /// The player turns to the back, and the camera moves from 0.7 to 7.7 s and resizes. After 2 s
    /// the player runs 7 s toward the camera point's x, not the player point's, and turns to the
    /// front at 9 s.
    /// </summary>
    IEnumerator PlayerMovement4() {
        SetPlayerRotation("back");
        playerSkeleton.state.SetAnimation(0, "idle 1", false);

        int cameraMovementTime = 7;
        MoveParallaxPlanes(cameraMovementTime, 0.7f, startPointsAtStage.Find("6.2/Camera" + newStageId).position);
        LeanTween.move(cam, startPointsAtStage.Find("6.2/Camera" + newStageId).position, cameraMovementTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        float cameraSize = 1.316f;
        if (!GM.Instance.IsAspectX) {
            cameraSize = 1.38f;
        }
        cam.GetComponent<CameraScript>().ChangeCameraSize(cameraSize, 3f, 0.7f);

        yield return new WaitForSeconds(2f);

        float movementTime = 7f;
        LeanTween.moveX(player, startPointsAtStage.Find("6.2/Camera" + newStageId).position.x, movementTime);
        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, movementTime - 1.4f);

        yield return new WaitForSeconds(movementTime);

        SetPlayerRotation("front");
    }
    
    public void ChangeStage4()
    {
        GeneralStageChange();

        float cameraMovementTime = 11f;

        StartCoroutine(PlayerMovement4());

        // AfterMoveStage at 11.7 s comes after PlayerMovement4 ends at 9 s and after the camera
        // arrives at 7.7 s.
        Invoke("AfterMoveStage", cameraMovementTime + 0.7f);

    }

    /// <summary>
    /// The glitch from stage 3 again, in a shorter form: six flips in all, ending at 0°, about 4.15
    /// s. The player runs 1300 units left over 5 s, starting after the first flip, about 1.65 s in.
    /// The shake uses the fixed Camera5 point, not newStageId.
    /// </summary>
    IEnumerator CameraChanges5() {
        SetPlayerRotation("back");
        yield return new WaitForSeconds(1f);

        Camera.main.GetComponent<CameraScript>().DoBossShake(10, 0.8f, startPointsAtStage.Find("6.2/Camera5").position);
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = true;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 3;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 5;
        yield return new WaitForSeconds(0.5f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);

        float movementTime = 5f;
        playerSkeleton.timeScale = 1f;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "after running", false, movementTime - 1.4f);
        LeanTween.moveX(player, player.transform.position.x-1300, movementTime);

        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);
        yield return new WaitForSeconds(0.35f);

        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 180);
        yield return new WaitForSeconds(0.15f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 0, 0);

        // The filter is switched off and reset right after the last flip back.
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = false;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 1;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 1;
    }
    /// <summary>
    /// Starts the glitch coroutine and the HUD end coroutine with 6 at the same moment. No
    /// GeneralStageChange or AfterMoveStage call is made here.
    /// </summary>
    public void ChangeStage5()
    {
        StartCoroutine(CameraChanges5());

        StartCoroutine(HUD.Instance.EndCoroutine(6f));

    }


    /// <summary>
    /// Sets pivotalPoints from the background's PivotalPoints child after the general setup;
    /// PlayerMovement3 reads Camera_3 from it.
    /// </summary>
    void StartStageSetup(int startStage) {
        GeneralStartStageSetup();

        ParallaxPlanesStartPosition(startStage);

        pivotalPoints = background.transform.Find("PivotalPoints");

    }
}
