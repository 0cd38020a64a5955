/*
 * Shows or hides a "new powers" marker drawn by a Spine skeleton on the same object. The renderer
 * starts hidden in Start. SwitchNewPowers compares the requested state with isSwitchedOn and calls
 * the on or off routine only when they differ, so repeated requests do not restart an animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Spine.Unity;

public class ExclamationMarkLevel : MonoBehaviour {

    SkeletonAnimation exclamationSkeleton;
    public bool isSwitchedOn;

	// Use this for initialization
	void Start () {
        this.exclamationSkeleton = GetComponent<SkeletonAnimation>();
        // Stays hidden until the first switch; both switch routines turn it back on.
        GetComponent<MeshRenderer>().enabled = false;
    }

    public void SwitchNewPowersOn()
    {
        GetComponent<MeshRenderer>().enabled = true;
        // Clearing the level and power slots leaves only the new-power icon attached.
        this.exclamationSkeleton.skeleton.SetAttachment("level", null);
        this.exclamationSkeleton.skeleton.SetAttachment("power", null);
        this.exclamationSkeleton.skeleton.SetAttachment("NewPowerIcon", "NewPowerIcon");
        // The intro plays once on track 0, then the queued loop follows with no extra delay.
        this.exclamationSkeleton.state.SetAnimation(0, "new power on", false);
        this.exclamationSkeleton.state.AddAnimation(0, "new power loop", true, 0);
        isSwitchedOn = true;
    }

    public void SwitchNewPowersOff()
    {
        GetComponent<MeshRenderer>().enabled = true;
        // The renderer is kept on so the off animation is visible. The slots cleared by the on
        // routine are not restored here.
        this.exclamationSkeleton.state.SetAnimation(0, "new power off", false);
        isSwitchedOn = false;
    }

    public void SwitchNewPowers(bool switchOn)
    {
        // For example, isSwitchedOn true and switchOn true does nothing.
        if (isSwitchedOn)
        {
            if (!switchOn)
            {
                SwitchNewPowersOff();
            }
        }
        else
        {
            if (switchOn)
            {
                SwitchNewPowersOn();
            }
        }
    }

    /// <summary>
    /// Clears the level slot and then the power slot, each after waiting delay seconds, so the
    /// whole run takes twice delay.
    /// </summary>
    IEnumerator ClearAllSlots(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.exclamationSkeleton.skeleton.SetAttachment("level", null);
        yield return new WaitForSeconds(delay);
        this.exclamationSkeleton.skeleton.SetAttachment("power", null);
    }
}
