/*
 * Scripts the stage-to-stage transitions of level 3.2. Each public ChangeStage method tweens the
 * camera and parallax planes toward the "3.2/Camera" point of the new stage after a 0.7 s delay.
 * It also moves the player through pivot points, queues Spine run animations, and schedules
 * AfterMoveStage or AfterMoveStageBoss3 for when the camera arrives. Stages 3 and 4 hand timed
 * side effects (lifts, teleporter, speer lock, sun reparenting) to coroutines whose waits are tied
 * to the caller's tween delays. Stages 1 to 3 rely on pivotalPoints, which StartStageSetup
 * assigns, and ChangeStage4 stores the teleporter that TeleportLanded later reads.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;

public class LevelManager_3x2 : LevelManager
{
    /// <summary>
    /// Assigned in ChangeStage4 before TeleportLanded is subscribed, and read by TeleportLanded to
    /// reach the particle child, so the handler only works after ChangeStage4 has run.
    /// </summary>
    SkeletonAnimation teleporter;

    /// <summary>
    /// Called by name through Invoke in ChangeStage1, so renaming it breaks that call at runtime
    /// rather than at compile time.
    /// </summary>
    void StartSnakeMech()
    {
        GameObject snake = GameObject.Find("SnakeMech");
        snake.GetComponent<SnakeMech>().StartSetup();
    }

    /// <summary>
    /// Called by name through Invoke in ChangeStage2; a rename fails silently at runtime.
    /// </summary>
    void StartAutomaticHarpoon()
    {
        GameObject.Find("HarpoonGunAutomatic").GetComponent<HarpoonGunAutomatic>().StartSetupAutomatic();
    }

    /// <summary>
    /// With time 12 the camera tween runs from 0.7 s to 12.7 s, the moment AfterMoveStage and
    /// StartSnakeMech fire. The player finishes earlier: walk to 1_1 until 5 s, slope move to 1_2
    /// from 5 to 9 s, then run to the stage start from 9 to 11 s.
    /// </summary>
    public void ChangeStage1()
    {
        float time = 12f;

        GeneralStageChange();

        // Uses the same duration and delay as the camera tween so the planes stay in step with the
        // view.
        MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("3.2/Camera" + newStageId).position);

        LeanTween.move(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position, time)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveX(player, pivotalPoints.Find("1_1").position.x, 5);

        // The 0.4 s tilt starts 0.1 s before the slope move, so the player is leaning as the climb
        // begins; the levelling rotation at 8.9 s mirrors this at the end.
        LeanTween.rotate(player, new Vector3(0, 0, -19), 0.4f)
            .setDelay(4.9f)
            .setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, pivotalPoints.Find("1_2").position, 4)
            .setDelay(5.0f);
        LeanTween.rotate(player, new Vector3(0, 0, 0), 0.4f)
            .setDelay(8.9f)
            .setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveX(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.x, 2)
            .setDelay(9.0f)
            .setEase(LeanTweenType.easeOutSine);
        // Spine measures a positive AddAnimation delay from the start of the previous entry, so
        // "after running" begins 9.6 s after the run loop starts.
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, 9.6f);

        Invoke("AfterMoveStage", time + 0.7f);

        Invoke("StartSnakeMech", time + 0.7f);
    }

    /// <summary>
    /// Same choreography as ChangeStage1 over 11 s. The camera arrives at 11.7 s, when
    /// AfterMoveStage and StartAutomaticHarpoon fire; the final 1 s run ends at 10 s, and "after
    /// running" comes 8.6 s into the run loop.
    /// </summary>
    public void ChangeStage2()
    {
        float time = 11f;

        GeneralStageChange();

        MoveParallaxPlanes(time, 0.7f, startPointsAtStage.Find("3.2/Camera" + newStageId).position);

        LeanTween.move(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position, time)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveX(player, pivotalPoints.Find("2_1").position.x, 5);
        LeanTween.rotate(player, new Vector3(0, 0, -19), 0.4f)
            .setDelay(4.9f)
            .setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(player, pivotalPoints.Find("2_2").position, 4)
            .setDelay(5);
        LeanTween.rotate(player, new Vector3(0, 0, 0), 0.4f)
            .setDelay(8.9f)
            .setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveX(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.x, 1)
            .setDelay(9.0f)
            .setEase(LeanTweenType.easeOutSine);
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, 8.6f);

        Invoke("AfterMoveStage", time + 0.7f);

        Invoke("StartAutomaticHarpoon", time + 0.7f);
    }

    /// <summary>
    /// Started by ChangeStage3. Speer changes stay disabled from 1 s to 11.2 s after the stage
    /// change, and at 4.5 s the player is set to "idle 1" while the lift sequence carries them.
    /// </summary>
    IEnumerator SpeerChanges()
    {
        yield return new WaitForSeconds(1.0f);
        speer.disableSpeerChanges = true;
        yield return new WaitForSeconds(3.5f);
        playerSkeleton.state.SetAnimation(0, "idle 1", false);
        yield return new WaitForSeconds(6.7f);
        speer.disableSpeerChanges = false;
    }

    /// <summary>
    /// Timed from the start of stage 3. At 4 s the lower lift opens, and at 6 s it moves to the
    /// PlayerMoveStage sorting layer and closes. At 8 s the player is placed at 3_2 while the upper
    /// lift lowers its rope and opens; at 11.5 s both lifts return to Background and the player
    /// runs to the stage start over 2 s. The newStageId parameter shadows the inherited field.
    /// </summary>
    IEnumerator LiftsChanges(int newStageId)
    {
        SkeletonAnimation liftDown = background.GetComponent<BackgroundManager3>().liftDown;
        SkeletonAnimation liftUp = background.GetComponent<BackgroundManager3>().liftUp;
        yield return new WaitForSeconds(4.0f);
        liftDown.state.SetAnimation(0, "before open", false);
        liftDown.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(2f);
        liftDown.GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
        liftDown.state.SetAnimation(0, "close", false);
        yield return new WaitForSeconds(2f);
        // The player is placed directly rather than tweened; this jump happens while the lower
        // lift is closed.
        player.transform.position = pivotalPoints.Find("3_2").position;
        liftUp.state.SetAnimation(0, "rope", false);
        liftUp.state.AddAnimation(0, "before open", false, 0f);
        liftUp.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(3.5f);
        liftUp.GetComponent<Renderer>().sortingLayerName = "Background";
        liftDown.GetComponent<Renderer>().sortingLayerName = "Background";
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, 0.6f);
        LeanTween.moveX(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.x, 2f);
    }

    /// <summary>
    /// The camera moves in three legs: to (6217, -676, -3) from 0.7 to 4.7 s, vertically to the
    /// target height from 5.5 to 9.5 s, then to the stage point from 9.5 to 15.5 s. AfterMoveStage
    /// fires at 15.7 s.
    /// </summary>
    public void ChangeStage3()
    {
        float time = 15f;

        GeneralStageChange();

        // Each MoveParallaxPlanes call mirrors one camera leg with the same duration and delay,
        // using z 0.
        MoveParallaxPlanes(4f, 0.7f, new Vector3(6217, -676f, 0));
        MoveParallaxPlanes(4f, 5.5f, new Vector3(6217, startPointsAtStage.Find("3.2/Camera" + newStageId).position.y, 0));
        MoveParallaxPlanes(6f, 9.5f, startPointsAtStage.Find("3.2/Camera" + newStageId).position);

        LeanTween.move(cam, new Vector3(6217, -676, -3), 4)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveY(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position.y, 4)
            .setEase(LeanTweenType.easeInOutSine)
            .setDelay(5.5f);
        LeanTween.move(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position, 6)
            .setEase(LeanTweenType.easeInOutSine)
            .setDelay(9.5f);

        StartCoroutine(SpeerChanges());
        StartCoroutine(LiftsChanges(newStageId));
        // Only the walk to 3_1 is tweened here; the rest of the player's route is driven by
        // LiftsChanges.
        LeanTween.moveX(player, pivotalPoints.Find("3_1").position.x, 4.5f);
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, 3.1f);

        Invoke("AfterMoveStage", time + 0.7f);
    }

    /// <summary>
    /// With ChangeStage4's arguments (t 7, upMove 10): at 7 s the teleporter starts with its sound
    /// loop. At 8 s the player mesh is hidden and player and teleporter rise over 10 s, the
    /// teleporter kept 230 units above the player's target height. At 18 s the loop stops and the
    /// end animation plays, and at 22 s the teleporter drops to the Background layer.
    /// TeleportLanded shows the player again.
    /// </summary>
    IEnumerator CloseTeleporter(SkeletonAnimation teleporter, float t, float upMove, int newStageId)
    {
        float teleporterAnimationDifference = 230f;
        yield return new WaitForSeconds(t);
        Utils.FSoundLoopStart("teleporter loop");
        teleporter.state.SetAnimation(0, "start teleporter", false);
        teleporter.state.AddAnimation(0, "teleport air", true, 0);
        yield return new WaitForSeconds(1.0f);
        player.GetComponent<MeshRenderer>().enabled = false;
        LeanTween.moveY(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.y, upMove);
        LeanTween.moveY(teleporter.gameObject, startPointsAtStage.Find("3.2/Player" + newStageId).position.y + teleporterAnimationDifference, upMove);
        yield return new WaitForSeconds(upMove);
        Utils.FSoundLoopStop("teleporter loop");
        Utils.FSound("teleporter end");
        teleporter.state.SetAnimation(0, "end teleporter", false);
        yield return new WaitForSeconds(4f);
        teleporter.GetComponent<MeshRenderer>().sortingLayerName = "Background";
    }

    /// <summary>
    /// Spine event handler for the teleporter, attached in ChangeStage4, dispatching on the event's
    /// string form. "teleport landed" shows the player mesh hidden by CloseTeleporter, "emitter
    /// start" activates the Teleporter Particles child, "emitter stop" stops its particle system;
    /// other events are ignored.
    /// </summary>
    public void TeleportLanded(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "teleport landed")
        {
            player.GetComponent<MeshRenderer>().enabled = true;
        }
        else if (e.ToString() == "emitter start")
        {
            teleporter.transform.Find("Teleporter Particles").gameObject.SetActive(true);
        }
        else if (e.ToString() == "emitter stop")
        {
            teleporter.transform.Find("Teleporter Particles").GetComponent<ParticleSystem>().Stop();
        }
    }

    /// <summary>
    /// Started by ChangeStage4. It disables speer changes from 1 s to 20 s and at 16 s reparents
    /// the suns under the background's Suns child again, the same step SunsParallax takes when the
    /// stage begins.
    /// </summary>
    IEnumerator SpeerChanges4()
    {
        yield return new WaitForSeconds(1.0f);
        speer.disableSpeerChanges = true;
        yield return new WaitForSeconds(5f);
        yield return new WaitForSeconds(10f);

        BackgroundManager3 bm = background.GetComponent<BackgroundManager3>();
        bm.suns.parent = bm.transform.Find("Suns");

        yield return new WaitForSeconds(4f);
        speer.disableSpeerChanges = false;
    }

    /// <summary>
    /// Scales every generated cloud to multiplier on x and y, keeping z at 1, over changeStageTime;
    /// an empty list tweens nothing.
    /// </summary>
    public void ScaleCameraObjects(float changeStageTime, float multiplier)
    {
        List<Cloud> clouds = background.GetComponent<BackgroundManager3>().cloudsGenerated;
        for (int i = 0; i < clouds.Count; i++)
        {
            LeanTween.scale(clouds[i].gameObject, new Vector3(multiplier, multiplier, 1f), changeStageTime)
                .setEase(LeanTweenType.easeInOutSine);
        }
    }

    /// <summary>
    /// The player walks to the teleport pad from 0 to 6 s, rises from 8 to 18 s and runs to the
    /// start from 20 to 22 s. The camera pans to CameraPivot_4-5_1 from 0.7 to 6.7 s, rises from
    /// 8.7 to 18.7 s and pans to the stage point from 18.7 to 24.7 s. AfterMoveStageBoss3 gets 19.7
    /// s.
    /// </summary>
    public void ChangeStage4()
    {
        float time = 19f;

        GeneralStageChange();

        SunsParallax();
        float firstCameraMovement = 6f;
        float firstMidWaiting = 2.0f;
        float secondCameraMovement = 10f;
        float lastMidWaiting = 2.0f;
        float lastPlayerMovement = 2f;

        // The teleporter field must be assigned before subscribing because TeleportLanded reads
        // it.
        teleporter = background.GetComponent<BackgroundManager3>().teleporter;
        teleporter.state.Event += new Spine.AnimationState.EventDelegate(TeleportLanded);

        GameObject.Find("AncientEye").transform.Find("Eye").GetComponent<SkeletonAnimation>().state.SetAnimation(0, "before showoff", false);

        LeanTween.moveX(player, background.transform.Find("Ground/Teleport").position.x, firstCameraMovement);

        LeanTween.moveY(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.y, secondCameraMovement)
            .setDelay(firstCameraMovement + firstMidWaiting);

        LeanTween.moveX(player, startPointsAtStage.Find("3.2/Player" + newStageId).position.x, lastPlayerMovement)
            .setDelay(firstCameraMovement + firstMidWaiting + secondCameraMovement + lastMidWaiting);

        // The teleporter starts at 7 s, 1 s after the walk to the pad ends, and rises over the
        // same 10 s as the player's vertical tween.
        StartCoroutine(CloseTeleporter(teleporter, firstCameraMovement + 1f, secondCameraMovement, newStageId));

        StartCoroutine(SpeerChanges4());

        LeanTween.moveX(cam, startPointsAtStage.Find("3.2/CameraPivot_4-5_1").position.x, firstCameraMovement)
            .setDelay(0.7f)
            .setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveY(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position.y, secondCameraMovement)
            .setDelay(0.7f + firstCameraMovement + firstMidWaiting)
            .setEase(LeanTweenType.easeInOutSine);

        LeanTween.moveX(cam, startPointsAtStage.Find("3.2/Camera" + newStageId).position.x, 6)
            .setDelay(0.7f + firstCameraMovement + firstMidWaiting + secondCameraMovement)
            .setEase(LeanTweenType.easeInOutSine);


        MoveParallaxPlanes(firstCameraMovement, 0.7f, startPointsAtStage.Find("3.2/CameraPivot_4-5_1").position);

        // The second leg keeps the pivot's x, takes the stage camera's y, and reads the camera's z
        // at call time.
        MoveParallaxPlanes(
            secondCameraMovement, 
            0.7f + firstCameraMovement + firstMidWaiting, 
            new Vector3(startPointsAtStage.Find("3.2/CameraPivot_4-5_1").position.x, startPointsAtStage.Find("3.2/Camera" + newStageId).position.y, cam.transform.position.z)
            );

        MoveParallaxPlanes(
            6f,
            0.7f + firstCameraMovement + firstMidWaiting + secondCameraMovement,
            startPointsAtStage.Find("3.2/Camera" + newStageId).position
            );

        cam.GetComponent<CameraScript>().ChangeCameraSize(1.277f, firstCameraMovement, secondCameraMovement);
        // The suns grow to 1.75 linearly from 6 s to 16 s, during the vertical rise.
        LeanTween.scale(base.GetComponent<BackgroundManager3>().suns.gameObject, new Vector3(1.75f, 1.75f, 1f), secondCameraMovement)
            .setEase(LeanTweenType.linear)
            .setDelay(firstCameraMovement);

        // Queue delays count from the previous entry's start: "after running" comes 4.6 s into the
        // first run loop, then idle. A second run is queued 13.3 s after that idle begins, with
        // "after running" 1.3 s into it, all derived from the same locals as the tweens.
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, firstCameraMovement - 1.4f);
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0);
        playerSkeleton.state.AddAnimation(0, "before running", false, firstMidWaiting + secondCameraMovement + lastMidWaiting - 0.7f);
        playerSkeleton.state.AddAnimation(0, "running", true, 0);
        playerSkeleton.state.AddAnimation(0, "after running", false, lastPlayerMovement - 0.7f);
        playerSkeleton.state.AddAnimation(0, "idle 1", false, 0);  

        StartCoroutine(AfterMoveStageBoss3(time + 0.7f));
    }

    /// <summary>
    /// Only the parent changes; Unity's transform.parent setter keeps the world position.
    /// </summary>
    void SunsParallax()
    {
        BackgroundManager3 bm = background.GetComponent<BackgroundManager3>();
        bm.suns.parent = bm.transform.Find("Suns");
    }

    /// <summary>
    /// Waits changeStageTime, switches the game state to "conditionalPlay", and 1 s later activates
    /// the background's lichtTrigger.
    /// </summary>
    IEnumerator EnableTrigger(float changeStageTime)
    {
        yield return new WaitForSeconds(changeStageTime);
        GM.Instance.setState("conditionalPlay");
        yield return new WaitForSeconds(1.0f);
        background.GetComponent<BackgroundManager3>().lichtTrigger.SetActive(true);
    }

    /// <summary>
    /// Scales the level's camera start point component-wise: a camera point (1000, 200, -3) with
    /// percentages 0.5 and 1 puts the hill at (500, 200, 0), since z is always zeroed.
    /// </summary>
    void HillStartPosition(GameObject hill, int startStage, float percentageX, float percentageY)
    {
        hill.transform.position = Vector3.Scale(startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera" + startStage).position, new Vector3(percentageX, percentageY, 0f));
    }

    /// <summary>
    /// Runs base setup and parallax placement, then caches the background's PlayerPivotPoints
    /// transform, where ChangeStage1 to 3 look up pivot names.
    /// </summary>
    void StartStageSetup(int startStage)
    {
        GeneralStartStageSetup();
        ParallaxPlanesStartPosition(startStage);
        pivotalPoints = background.GetComponent<BackgroundManager3>().transform.Find("PlayerPivotPoints");
    }
}
