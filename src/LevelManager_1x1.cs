/*
 * Stage transitions for level 1.1. Each of the first four changes makes the same 10 s move: the
 * player runs for 8 s while the camera and parallax planes tween for 10 s after a 0.7 s delay. The
 * last change runs the player off to the right and hands over to the HUD.
 */
using UnityEngine;

public class LevelManager_1x1 : LevelManager 
{
    /// <summary>
    /// Timing: the camera and parallax start at 0.7 s and finish at 10.7 s, which is when
    /// AfterMoveStage is invoked. The player's 8 s run ends first, at 8 s.
    /// </summary>
    public void ChangeStage1()
    {
        float changeStageTime = 10f;
        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        // The camera and parallax targets use the fixed path "1.1", while the player target uses
        // Utils.CurrentLevel().
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.1/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", changeStageTime + 0.7f);
    }

    public void ChangeStage2()
    {
        float changeStageTime = 10f;
        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.1/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", changeStageTime + 0.7f);
    }

    public void ChangeStage3()
    {
        float changeStageTime = 10f;
        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.1/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", changeStageTime + 0.7f);
    }

    public void ChangeStage4()
    {
        float changeStageTime = 10f;

        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.1/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.1/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", changeStageTime + 0.7f);
    }

    public void ChangeStage5()
    {
        // Does not call GeneralStageChange, so it relies on player and newStageId from earlier
        // calls. The player runs 1500 units right over 7 s, and the HUD's end coroutine starts
        // with 6 s.
        StartCoroutine(PlayerMovement(newStageId, 0f, 7f, player.transform.position.x, player.transform.position.x + 1500f));
        StartCoroutine(HUD.Instance.EndCoroutine(6f));
    }

    /// <summary>
    /// Places the parallax planes for the starting stage after the shared setup has cached the
    /// references they need.
    /// </summary>
    private void StartStageSetup(int startStage)
    {
        GeneralStartStageSetup();
        ParallaxPlanesStartPosition(startStage);
    }
}
