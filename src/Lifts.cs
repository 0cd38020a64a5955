/*
 * Drives lift skeletons for scene changes. Start finds the LiftUp and LiftDown skeletons and hides
 * the construction and rope attachments on LiftDown. In level 2.2 it also finds the LiftMovement
 * cabin, makes it transparent, and on stage 5 moves the mountain and LiftUp to other sorting
 * layers. ChangeScene and ChangeScene22 are timed coroutines to be run with StartCoroutine.
 * ChangeScene22 uses liftMovement, which is only set in level 2.2, and sets the alpha flags that
 * Update uses to fade the player and cabin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Lifts : MonoBehaviour {

    SkeletonAnimation liftUp;
    SkeletonAnimation liftDown;
    SkeletonAnimation liftMovement;
    /// <summary>
    /// Set only by ChangeScene22, which also assigns playerSkeleton first. Update touches that
    /// skeleton only while a flag is true.
    /// </summary>
    bool alphaDown = false;
    bool alphaUp = false;

    SkeletonAnimation playerSkeleton;

    public GameObject mountain;
    // Use this for initialization
    void Start ()
    {
        liftUp = transform.Find("LiftUp").GetComponent<SkeletonAnimation>();
        liftDown = transform.Find("LiftDown").GetComponent<SkeletonAnimation>();
        if (Utils.CurrentLevel() == "2.2")
        {
            liftMovement = transform.Find("LiftMovement").GetComponent<SkeletonAnimation>();
            // The cabin starts invisible and is faded in during ChangeScene22.
            liftMovement.skeleton.a = 0;

            if (GM.Instance.getStageId() == 5)
            {
                mountain.GetComponent<Renderer>().sortingLayerName = "Ground";
                liftUp.GetComponent<Renderer>().sortingLayerName = "Background";
            }
        }

        // Setting a slot's attachment to null hides it, so LiftDown shows none of these parts.
        liftDown.skeleton.SetAttachment("construction", null);
        liftDown.skeleton.SetAttachment("cog",          null);
        liftDown.skeleton.SetAttachment("cog2",         null);
        liftDown.skeleton.SetAttachment("rope",         null);
        liftDown.skeleton.SetAttachment("rope2",        null);
        liftDown.skeleton.SetAttachment("rope3",        null);
        liftDown.skeleton.SetAttachment("rope4",        null);
        liftDown.skeleton.SetAttachment("rope5",        null);
        liftDown.skeleton.SetAttachment("rope6",        null);
        liftDown.skeleton.SetAttachment("rope7",        null);
        liftDown.skeleton.SetAttachment("rope8",        null);
        liftDown.skeleton.SetAttachment("rope9",        null);
        liftDown.skeleton.SetAttachment("rope10",       null);
        liftDown.skeleton.SetAttachment("rope11",       null);
        liftDown.skeleton.SetAttachment("rope12",       null);
        liftDown.skeleton.SetAttachment("con plank",    null);
    }

    /// <summary>
    /// Waits 5 s, opens LiftDown, and after 2 s moves it to the PlayerMoveStage layer and closes
    /// it. After 0.3 s LiftUp plays rope, then before open, then open. After 3.133 s both lifts
    /// drop to Background, about 10.4 s in total.
    /// </summary>
    public IEnumerator ChangeScene()
    {
        yield return new WaitForSeconds(5f);
        liftDown.state.SetAnimation(0, "before open", false);
        liftDown.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(2f);
        liftDown.GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
        liftDown.state.SetAnimation(0, "close", false);
        yield return new WaitForSeconds(0.3f);
        liftUp.state.SetAnimation(0, "rope", false);
        liftUp.state.AddAnimation(0, "before open", false, 0f);
        liftUp.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(3.133f);
        liftUp.GetComponent<Renderer>().sortingLayerName = "Background";
        liftDown.GetComponent<Renderer>().sortingLayerName = "Background";
    }

    /// <summary>
    /// Timeline: the lower lift opens after 5.5 s and closes 3.5 s later. The player is then hidden
    /// while the cabin rides to y 1847 over 9 s. The cabin fades in for 5 s, then fades out for 2.5
    /// s. The upper lift then opens, the player is released running, and the mountain returns to
    /// Background 12 s later.
    /// </summary>
    public IEnumerator ChangeScene22()
    {
        yield return new WaitForSeconds(5.5f);
        liftDown.state.SetAnimation(0, "before open", false);
        liftDown.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(3.5f);
        liftDown.GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
        liftDown.state.SetAnimation(0, "close", false);
        yield return new WaitForSeconds(0.5f);
        playerSkeleton = Utils.Player().GetComponent<SkeletonAnimation>();
        // The player is hidden as it enters the cabin and fades back in alongside it.
        playerSkeleton.skeleton.a = 0;
        LeanTween.moveY(liftMovement.gameObject, 1847f, 9f).setEase(LeanTweenType.easeInSine);
        liftMovement.state.SetAnimation(0, "animation", true);
        yield return new WaitForSeconds(1);
        alphaUp = true;
        yield return new WaitForSeconds(5);
        alphaDown = true;
        // Clearing alphaUp in the same step as setting alphaDown stops both fades from running
        // together and cancelling out.
        alphaUp = false;
        yield return new WaitForSeconds(2.5f);
        // After the fade-out the player is snapped back to full alpha, while the cabin stays
        // transparent.
        playerSkeleton.skeleton.a = 1f;
        playerSkeleton.GetComponent<Renderer>().sortingLayerName = "Background";
        alphaDown = false;
        liftMovement.state.ClearTracks();
        liftUp.state.SetAnimation(0, "before open", false);
        liftUp.state.AddAnimation(0, "open", false, 0f);
        yield return new WaitForSeconds(1f);
        liftUp.GetComponent<Renderer>().sortingLayerName = "Background";
        liftDown.GetComponent<Renderer>().sortingLayerName = "Background";
        playerSkeleton.GetComponent<Renderer>().sortingLayerName = "Cutscene";
        playerSkeleton.transform.Find("SpeerFollower/Speer").GetComponent<Renderer>().sortingLayerName = "Cutscene";
        // Unparenting and resetting rotation puts the player back at the scene root, upright.
        playerSkeleton.transform.parent = null;
        playerSkeleton.transform.localRotation = Quaternion.Euler(0, 0, 0);
        mountain.GetComponent<Renderer>().sortingLayerName = "Cutscene";
        playerSkeleton.state.AddAnimation(0, "before running", false, 0f);
        playerSkeleton.state.AddAnimation(0, "running", true, 0f);
        playerSkeleton.state.AddAnimation(0, "new speer", false, 2f);
        playerSkeleton.skeleton.SetToSetupPose();
        yield return new WaitForSeconds(1f);
        liftUp.state.SetAnimation(0, "close", false);
        yield return new WaitForSeconds(12);
        mountain.GetComponent<Renderer>().sortingLayerName = "Background";
    }
    // Update is called once per frame

    void Update ()
    {
		if (alphaUp)
        {
            // Each flag changes alpha by 1 per second and clamps to 0–1, so a fade from 0 reaches
            // 1 in about a second.
            playerSkeleton.skeleton.a += 1 * Time.deltaTime;
            liftMovement.skeleton.a += 1 * Time.deltaTime;
            if (playerSkeleton.skeleton.a >= 1f)
                playerSkeleton.skeleton.a = 1f;
            if (liftMovement.skeleton.a >= 1f)
                liftMovement.skeleton.a = 1f;
        }
        if (alphaDown)
        {
            playerSkeleton.skeleton.a -= 1 * Time.deltaTime;
            liftMovement.skeleton.a -= 1 * Time.deltaTime;
            if (playerSkeleton.skeleton.a <= 0f)
                playerSkeleton.skeleton.a = 0f;
            if (liftMovement.skeleton.a <= 0f)
                liftMovement.skeleton.a = 0f;
        }
    }
}
