/*
 * Stage transitions for level 1.2. They follow the same player, camera and parallax pattern as
 * level 1.1, with extra scenery. A collapsing bridge is added in the second change, and a gate
 * opening, camera zoom and boss intro in the fourth. Setup also starts four sea layers drifting
 * independently.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_1x2 : LevelManager 
{
    public void ChangeStage1()
    {
        float changeStageTime = 10f;

        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.2/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);

        Invoke("AfterMoveStage", changeStageTime + 0.7f);
    }

    public void ChangeStage2()
    {
        float changeStageTime = 10f;
        // Shifts every part of the move by 2.5 s. The player finishes at 10.5 s, and the camera
        // and AfterMoveStage at 13.2 s. The bridge itself starts at once.
        float additionalDelay = 2.5f;
        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, additionalDelay, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f + additionalDelay, startPointsAtStage.Find("1.2/Camera" + newStageId).position);

        // Camera movement
        LeanTween.moveX(cam, startPointsAtStage.Find("1.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f + additionalDelay).setEase(LeanTweenType.easeInOutSine);

        // Bridge
        float bridgeDelay = 1f;
        // The pieces start at 0, 1, 2 and 4 s and each lands 2.5 s later, so the sounds play at
        // 2.5, 3.5, 4.5 and 6.5 s.
        MoveBridge("bridge2", 0f * bridgeDelay);
        MoveBridge("bridge3", 1f * bridgeDelay);
        MoveBridge("bridge4", 2f * bridgeDelay);
        MoveBridge("bridge8", 4f * bridgeDelay);

        Invoke("AfterMoveStage", changeStageTime + 0.7f + additionalDelay);
    }
	
	public void ChangeStage3()
	{
		float changeStageTime = 7.5f;
		
		GeneralStageChange ();
		
		// Player movement
		StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
		MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.2/Camera" + newStageId).position);
		
		// Camera movement
		LeanTween.moveX(cam, startPointsAtStage.Find("1.2/Camera" + newStageId).position.x, changeStageTime).setDelay(0.7f).setEase(LeanTweenType.easeInOutSine);
		
		// Invoked 0.767 s after the 7.5 s tween begins, so it runs just after the camera tween,
		// which ends at 8.2 s.
		Invoke("AfterMoveStage", changeStageTime + 0.767f);
	}

    /// <summary>
    /// The gate is looked up under the root; it rises 300 units from 3 s to 10 s.
    /// </summary>
    private IEnumerator OpenGate()
    {
        yield return new WaitForSeconds(3f);
        GameObject gate = background.Find("Level/Castle/gate").gameObject;
        LeanTween.moveY(gate, gate.transform.position.y + 300f, 7f);
    }

    public void ChangeStage4()
    {
        float changeStageTime = 10f;

        GeneralStageChange();

        // Player movement
        StartCoroutine(PlayerMovement(newStageId, 0f, changeStageTime * 0.8f, player.transform.position.x, startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + newStageId).position.x));
        MoveParallaxPlanes(changeStageTime, 0.7f, startPointsAtStage.Find("1.2/Camera" + newStageId).position);

        // Camera movement
        LeanTween.move(cam, startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera" + newStageId).position, changeStageTime).setDelay(0.767f).setEase(LeanTweenType.easeInOutSine);
        // The camera tween here moves on both axes rather than only x, and waits 0.767 s.
        cam.GetComponent<CameraScript>().ChangeCameraSize(1.222f, 4.0f, 2f);

        StartCoroutine(OpenGate());
        // The boss intro starts at 10.767 s, when the camera tween ends.
        StartCoroutine(AfterMoveStageBoss1(changeStageTime + 0.767f));
    }

    public void ChangeStage5()
    {
        // Moves player and speer to the PlayerMoveStage layer with the speer on top, and starts
        // "before running" at normal speed.
        player.GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
        player.GetComponent<Renderer>().sortingOrder = 1;
        speer.GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
        speer.GetComponent<Renderer>().sortingOrder = 2;
        playerSkeleton.timeScale = 1;
        playerSkeleton.state.SetAnimation(0, "before running", false);
    }

    /// <summary>
    /// The piece is found under this object. It drops to y −281 over 2.5 s while shaking sideways
    /// in 17 repeats of 0.11 s, which is about 1.9 s.
    /// </summary>
    private void MoveBridge(string name, float delay)
    {
        GameObject bridge = transform.Find("Level/Bridge/" + name).gameObject;

        float bridgeTime = 2.5f;
        LeanTween.moveY(bridge, -281f, bridgeTime).setDelay(delay);
        LeanTween.moveX(bridge, bridge.transform.position.x + 2f, 0.11f).setDelay(delay).setEase(LeanTweenType.easeShake).setRepeat(17);

        StartCoroutine(PlayBridgeSound(bridgeTime + delay));
    }

    private IEnumerator PlayBridgeSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        Utils.FSound("outro ground blocks");
    }

    private void StartStageSetup(int startStage)
    {
        GeneralStartStageSetup();

        GameObject farSeaFar = transform.Find("Seas/FarSeaFar").gameObject;
        GameObject farSeaClose = transform.Find("Seas/FarSeaClose").gameObject;
        GameObject closeSeaFar = transform.Find("Seas/CloseSeaFar").gameObject;
        GameObject closeSeaClose = transform.Find("Seas/CloseSeaClose").gameObject;
        
        // Random.Range with ints gives offsets of 10 to 29. The random start delays of 0–2 s keep
        // the four ping-pong loops out of step with each other.
        LeanTween.moveX(farSeaFar, farSeaFar.transform.position.x + Random.Range(10, 30), 2f).setDelay(Random.Range(0f, 2f)).setLoopType(LeanTweenType.pingPong);
        LeanTween.moveX(farSeaClose, farSeaClose.transform.position.x + Random.Range(10, 30), 2f).setDelay(Random.Range(0f, 2f)).setLoopType(LeanTweenType.pingPong);
        LeanTween.moveX(closeSeaFar, closeSeaFar.transform.position.x + Random.Range(10, 30), 2f).setDelay(Random.Range(0f, 2f)).setLoopType(LeanTweenType.pingPong);
        LeanTween.moveX(closeSeaClose, closeSeaClose.transform.position.x + Random.Range(10, 30), 2f).setDelay(Random.Range(0f, 2f)).setLoopType(LeanTweenType.pingPong);
        

        ParallaxPlanesStartPosition(startStage);
    }
}
