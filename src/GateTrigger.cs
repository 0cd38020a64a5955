/*
 * A trigger variant that, when hit, runs the base shutdown and then drives a snake gate. Two
 * seconds later it plays the gate's "start" animation with "close" queued 6 s after. Two seconds
 * after that it sends EndLevel_3x1 to the background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GateTrigger : TriggerUniversal {

    public Spine.Unity.SkeletonAnimation snakeGate;

    // Use this for initialization
    void Start ()
    {
        base.Start();
	}

    IEnumerator OpenCloseGate()
    {
        yield return new WaitForSeconds(2);
        snakeGate.state.SetAnimation(0, "start", false);
        snakeGate.state.AddAnimation(0, "close", false, 6);
        yield return new WaitForSeconds(2f);
        Utils.Background().SendMessage("EndLevel_3x1");
    }

    /// <summary>
    /// The new keyword hides the base TriggerHit, so this path skips the base's 3 s self-destroy.
    /// </summary>
    internal new void TriggerHit()
    {
        base.EndTrigger();
        StartCoroutine(OpenCloseGate());
    }

    // Update is called once per frame
    void Update () {
		
	}
}
