/*
 * Runs a Spine-animated sea serpent boss: it schedules jumps and jaw attacks, spawns minions, and
 * strips body segments from tail toward head as hits land. Start caches jump positions, builds
 * bodyBones (0 tail, 1–10 body, 11 and 12 head parts), and either plays a showoff jump with
 * DisableShowoff 5 seconds later or starts attacking at once. NextAttack picks the next move.
 * LowJump calls NextAttack as soon as it begins, while in this class the attack after a jaw attack
 * is started by MouthHit. SerpentHit handles each hit, and the tenth one starts SerpentDeath.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// One detachable segment: its follower transform plus the skeleton slots cleared when it falls
/// off; either slot may be null (the tail has no joint, the head parts have neither).
/// </summary>
public class BodyBone
{
	public Slot bodySlot;

	public Slot jointSlot;

	public Transform boneFollower;

	public BodyBone(Transform boneFollowerObject, Slot boneSlot, Slot boneJointSlot)
	{
		bodySlot = boneSlot;
		jointSlot = boneJointSlot;
		boneFollower = boneFollowerObject;
	}
}

public class SeaSerpent : MonoBehaviour
{
    private SkeletonAnimation serpentSkeleton;

    /// <summary>
    /// Count of registered hits, which is also the bodyBones key of the next segment to detach.
    /// </summary>
    private int hits;

    /// <summary>
    /// bodyBones key of the segment most recently struck.
    /// </summary>
    private int hitBoneFollower;

    public GameObject minionPrefab;

    public bool isDead;

    private CameraScript screen;

    /// <summary>
    /// NextAttack increments attackCount; a jaw attack is chosen when it is a multiple of
    /// nextAttackDivisor or once hits reaches maxHits.
    /// </summary>
    private int attackCount;
    private int nextAttackDivisor;
    private int maxHits;

    private Dictionary<int, BodyBone> bodyBones = new Dictionary<int, BodyBone>();
    private Dictionary<string, Vector3> animationPositions = new Dictionary<string, Vector3>();
    private Dictionary<string, Vector3> animationRotations = new Dictionary<string, Vector3>();

	/// <summary>
	/// afterAttackDelay is the pause added after each attack animation; AppendParameters may
	/// replace it with one of the three variants below.
	/// </summary>
	[Header("Normal")]
	public float afterAttackDelay;
	[Header("Normal Plus")]
	public float afterAttackDelayPlus;
	[Header("RQ")]
	public float afterAttackDelayRQ;
	[Header("RQ Plus")]
	public float afterAttackDelayRQPlus;

    /// <summary>
    /// Invoked 5 seconds after ShowoffJump; the empty attack name makes the first NextAttack wait
    /// only afterAttackDelay.
    /// </summary>
    private void DisableShowoff()
    {
        GM.Instance.stopShowoff();
        GetComponent<Renderer>().sortingLayerName = "Boss";
        screen.DoBossShake(10f, 0.08f, Vector3.zero);
        StartCoroutine(NextAttack(string.Empty));
    }

    /// <summary>
    /// Played at half speed on the Cutscene layer from the HighJump marker position.
    /// </summary>
    private void ShowoffJump()
    {
        GetComponent<Renderer>().sortingLayerName = "Cutscene";
        GetComponent<Renderer>().enabled = true;
        serpentSkeleton.timeScale = 0.5f;
        transform.position = animationPositions["high jump"];
        serpentSkeleton.state.SetAnimation(0, "high jump", false);
    }

    /// <summary>
    /// Waits for the named animation's duration plus afterAttackDelay; thisAttack must name an
    /// animation in the skeleton data unless it is empty.
    /// </summary>
    private IEnumerator NextAttack(string thisAttack)
    {
        var animationTime = 0f;

        if (thisAttack != string.Empty)
            animationTime = serpentSkeleton.skeletonDataAsset.GetSkeletonData(true).FindAnimation(thisAttack).duration;

        attackCount++;

        yield return new WaitForSeconds(animationTime + afterAttackDelay);

        Utils.FVO("2 boss jump");

        if (!isDead)
        {
            // Example with divisor 3: counts 1 and 2 give a low jump, 3 gives a jaw attack, whose
            // SetNextAttackDivisor resets the count to 0. With 9 hits taken only jaw attacks
            // follow.
            if (attackCount % nextAttackDivisor != 0 && hits < maxHits)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                    StartCoroutine(LowJump("left"));
                else
                    StartCoroutine(LowJump("right"));
            }
            else
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                    StartCoroutine(JawAttack("left"));
                else
                    StartCoroutine(JawAttack("right"));
            }
        }
    }

    private IEnumerator LowJump(string side)
    {
        // Started first, so the timer for the next attack runs alongside this jump's animation.
        StartCoroutine(NextAttack("low jump"));

        ActivateSerpentColliders(true);

        serpentSkeleton.timeScale = 1f;

        transform.position = animationPositions["low " + side];

        transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        // The right side mirrors the serpent by turning it 180 degrees around Y.
        if (side == "right")
        {
            transform.rotation = Quaternion.Euler(0f, -180f, 0f);
        }

        // The renderer is switched on only after this wait, once the new position and rotation are
        // set.
        yield return new WaitForEndOfFrame();

        GetComponent<Renderer>().enabled = true;

        serpentSkeleton.state.SetAnimation(0, "low jump", false);

        // Minions spawn from the InstantiatePoint under ChickenBoneFollower: 0.52–0.6 s into a
        // left jump or 1.1–1.2 s into a right one, with a second spawn 0.05–0.07 s later in
        // hardcore.
        if (side == "left")
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(.52f, .6f));
            Instantiate(minionPrefab, transform.Find("ChickenBoneFollower/InstantiatePoint").transform.position, Quaternion.identity);
            
            if(GM.Instance.getMode() == GM.Modes.hardcore)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(.05f, .07f));
                Instantiate(minionPrefab, transform.Find("ChickenBoneFollower/InstantiatePoint").transform.position, Quaternion.identity);
            }
        }
        else
        {
            if (GM.Instance.getMode() == GM.Modes.hardcore)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.1f, 1.15f));
                Instantiate(minionPrefab, transform.Find("ChickenBoneFollower/InstantiatePoint").transform.position, Quaternion.identity);
                yield return new WaitForSeconds(UnityEngine.Random.Range(.05f, .06f));
                Instantiate(minionPrefab, transform.Find("ChickenBoneFollower/InstantiatePoint").transform.position, Quaternion.identity);
            }
            else
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(1.15f, 1.2f));
                Instantiate(minionPrefab, transform.Find("ChickenBoneFollower/InstantiatePoint").transform.position, Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// Loops a random low jump every 4 seconds after startTime until isDead is set.
    /// </summary>
    private IEnumerator RegularJump(float startTime)
    {
        yield return new WaitForSeconds(startTime);

        while (!isDead)
        {
            yield return new WaitForSeconds(4f);

            Utils.FVO("2 boss jump");

            if (!isDead)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                    StartCoroutine(LowJump("left"));
                else
                    StartCoroutine(LowJump("right"));
            }
        }
    }

    /// <summary>
    /// Fixed cycle: every third attack is a jaw attack and the rest are low jumps;
    /// nextAttackDivisor is not used here.
    /// </summary>
    private IEnumerator AttackRoutine(float startTime)
    {
        yield return new WaitForSeconds(startTime);

        while (!isDead)
        {
            yield return new WaitForSeconds(4f);

            // isDead is checked again because death may have come during the 4-second wait.
            if (isDead)
                yield break;

            attackCount++;

            Utils.FVO("2 boss jump");

            if (attackCount % 3 != 0)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                    StartCoroutine(LowJump("left"));
                else
                    StartCoroutine(LowJump("right"));
            }
            else
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                    StartCoroutine(JawAttack("left"));
                else
                    StartCoroutine(JawAttack("right"));
            }
        }
    }

    /// <summary>
    /// Resets attackCount and picks a new divisor, then marks both head parts "SeaSerpentBad" for
    /// the attack.
    /// </summary>
    private IEnumerator JawAttack(string side)
    {
        GetComponent<Renderer>().enabled = true;

        SetNextAttackDivisor();

        ActivateSerpentColliders(true);

        transform.Find("HeadTop").tag = "SeaSerpentBad";

        transform.Find("HeadBottom").tag = "SeaSerpentBad";

        serpentSkeleton.timeScale = 1f;

		// Both sides start from the "low left" marker, raised by 25 units.
		Vector3 additionalYVectorForMobile = new Vector3 (0f, 25f, 0f);
		transform.position = animationPositions["low left"] + additionalYVectorForMobile;

        transform.eulerAngles = animationRotations["low "+side];

        // Mirrors x around the camera: camera at x 0 and serpent at -300 gives 300.
        if (side == "right")
        {
            var changedX = Camera.main.transform.position.x + (Camera.main.transform.position.x - transform.position.x);
            transform.position = new Vector3(changedX, transform.position.y, transform.position.z);
        }

        // Hardcore mode plays the "attack rq" variant.
        if (GM.Instance.getMode() == GM.Modes.hardcore)
        {
            serpentSkeleton.state.SetAnimation(0, "attack rq", false);
        }
        else
        {
            serpentSkeleton.state.SetAnimation(0, "attack", false);
        }
        

        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Spine event handler attached in Start; the mouth collider is open only between the
    /// animation's "collider on" and "collider off" events, and events are ignored in the death
    /// state.
    /// </summary>
    public void MouthEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (GM.Instance.getState() != GM.States.death)
        {
            if (e.ToString() == "collider on")
            {
                transform.Find("MouthHitpoint").GetComponent<BoxCollider2D>().enabled = true;
            }

            if (e.ToString() == "collider off")
            {
                transform.Find("MouthHitpoint").GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Each direct child must carry a Renderer.
    /// </summary>
    private void ChangeSortingLayer(Transform objectTransform)
    {
        foreach (Transform child in objectTransform)
        {
            child.gameObject.GetComponent<Renderer>().sortingLayerName = "Cutscene";
        }
    }

    /// <summary>
    /// isDead is set first so the attack loops and NextAttack stop choosing moves; the player's
    /// kill colliders are turned off for the death sequence.
    /// </summary>
    private IEnumerator SerpentDeath()
    {
        isDead = true;

        Utils.Player().GetComponent<Player>().ActivateKillColliders(false);

        screen.DoBossShake(15f, 0.08f, Vector3.zero);

        yield return new WaitForSeconds(2f);

        ActivateSerpentColliders(true);

        transform.Find("HeadTop").tag = "SeaSerpentBad";

        transform.Find("HeadBottom").tag = "SeaSerpentBad";

        transform.position = animationPositions["low left"];

        transform.rotation = Quaternion.Euler(0f, 0f, 0f);

        serpentSkeleton.state.SetAnimation(0, "death", false);

        // The death loop is queued to repeat after the one-shot "death" animation.
        serpentSkeleton.state.AddAnimation(0, "death loop", true, 0f);
    }

    private IEnumerator Deactivate(GameObject deatachedBody)
    {
        yield return new WaitForSeconds(0.6f);
        deatachedBody.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pulses the element to 1.5 scale and back over 2 × overlayTime; only the last element stays
    /// visible afterwards.
    /// </summary>
    private IEnumerator ScaleBoneElement(GameObject boneElement, float overlayTime, bool lastElement)
    {
        boneElement.SetActive(true);
        LeanTween.scale(boneElement, new Vector3(1.5f, 1.5f, 1f), overlayTime);
        LeanTween.scale(boneElement, new Vector3(1f, 1f, 1f), overlayTime).setDelay(overlayTime);

        yield return new WaitForSeconds(overlayTime * 2f);

        if (!lastElement)
            boneElement.SetActive(false);
    }

    /// <summary>
    /// The overlay fades to 0.8 alpha and back to 0 in step with the scale pulse, so a segment
    /// flashes as it is hit.
    /// </summary>
    private void OverlayElement(GameObject detachedElementOverlay, GameObject detachedElement, float overlayTime, bool lastElement)
    {
        HOTween.To(detachedElementOverlay.GetComponent<tk2dSprite>(), overlayTime, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.8f)));
        HOTween.To(detachedElementOverlay.GetComponent<tk2dSprite>(), overlayTime, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(overlayTime));
        LeanTween.scale(detachedElementOverlay, new Vector3(1.5f, 1.5f, 1f), overlayTime);
        LeanTween.scale(detachedElementOverlay, new Vector3(1f, 1f, 1f), overlayTime).setDelay(overlayTime);
        StartCoroutine(ScaleBoneElement(detachedElement, overlayTime, lastElement));
    }

    /// <summary>
    /// Colliders go off so the escape or final animation cannot register further hits.
    /// </summary>
    private void MouthHit()
    {
        ActivateSerpentColliders(false);

        transform.Find("MouthHitpoint").GetComponent<BoxCollider2D>().enabled = false;

        if (!isDead)
        {
            transform.Find("HeadTop").tag = "SeaSerpent";

            transform.Find("HeadBottom").tag = "SeaSerpent";

            serpentSkeleton.state.SetAnimation(0, "escape", false);

            // The next attack waits for the "escape" animation to end plus afterAttackDelay.
            StartCoroutine(NextAttack("escape"));
        }
        else
        {
            // A mouth hit after death ends the fight: the stage moves on, the spear trajectory is
            // removed and the HUD end sequence starts after 2 seconds.
            serpentSkeleton.state.SetAnimation(0, "after death", false);
            screen.DoBossShake(10f, 1f, Vector3.zero);

            GM.Instance.setState("moveStage");
            Utils.Speer().GetComponent<Speer>().DestroyTrajectory();
            StartCoroutine(HUD.Instance.EndCoroutine(2f));
        }
    }

    private void ActivateSerpentColliders(bool isActive)
    {
        foreach (var bodyBone in bodyBones)
        {
            bodyBone.Value.boneFollower.GetComponent<Collider2D>().enabled = isActive;
        }
    }

    /// <summary>
    /// Entry point for each hit; a mouth hit also starts MouthHit before the segments are
    /// processed.
    /// </summary>
    public IEnumerator SerpentHit(GameObject hitBone)
    {
        Utils.FVO("2 boss hitpoint");

        if (hitBone.name == "MouthHitpoint")
        {
            MouthHit();
        }

        // hits runs from 0 to maxHits (9) here, so only keys 0–9 ever detach; 11 and 12 only
        // flash.
        if (hits <= maxHits)
        {
            foreach (var bodyBone in bodyBones)
            {
                if (bodyBone.Value.boneFollower.gameObject == hitBone)
                {
                    hitBoneFollower = bodyBone.Key;
                }
            }

            // A mouth hit is treated as striking HeadTop, key 11. If the struck object matches no
            // follower and is not the mouth, the previous key is reused.
            if (hitBone.name == "MouthHitpoint")
            {
                hitBoneFollower = 11;
            }

            var overlayTime = 0.1f;

            // Walks from the struck segment down to the lowest remaining one. Example: hits 3 and
            // key 6 flash segments 6, 5 and 4 with 0.1 s pulses, then detach segment 3. A key
            // below hits skips the loop, but the hit still counts.
            for (var i = hitBoneFollower; i >= hits; i--)
            {
                hitBone = bodyBones[i].boneFollower.gameObject;

                if (i == hits)
                {
                    yield return new WaitForSeconds(.03f);
                    var heldBodyBoneFollower = bodyBones[hits].boneFollower;

                    Utils.ActivateChildren(heldBodyBoneFollower);

                    ChangeSortingLayer(heldBodyBoneFollower);

                    heldBodyBoneFollower.GetComponent<BoneFollower>().enabled = false;

                    // Unparented with its follower disabled so the piece falls free of the
                    // skeleton: it tips by 40–60 degrees and drops 1300 units.
                    heldBodyBoneFollower.parent = null;

                    LeanTween.rotateZ(heldBodyBoneFollower.gameObject, heldBodyBoneFollower.transform.rotation.z - UnityEngine.Random.Range(40, 60), 0.7f).setEase(LeanTweenType.easeOutBack);

                    LeanTween.moveY(heldBodyBoneFollower.gameObject, heldBodyBoneFollower.transform.position.y - 1300f, 1.3f).setEase(LeanTweenType.easeInExpo);

                    heldBodyBoneFollower.GetComponent<Collider2D>().enabled = false;

                    if (bodyBones[hits].jointSlot != null)
                        bodyBones[hits].jointSlot.attachment = null;

                    if (bodyBones[hits].bodySlot != null)
                        bodyBones[hits].bodySlot.attachment = null;

                    // Detaching "body3" or "body5" also removes the wing attachments carried by
                    // that segment.
                    if (bodyBones[hits].bodySlot.ToString() == "body3")
                    {
                        serpentSkeleton.skeleton.FindSlot("wing_far2").attachment = null;
                        serpentSkeleton.skeleton.FindSlot("wing_close2").attachment = null;
                    }

                    if (bodyBones[hits].bodySlot.ToString() == "body5")
                    {
                        serpentSkeleton.skeleton.FindSlot("wing_far").attachment = null;
                        serpentSkeleton.skeleton.FindSlot("wing_close").attachment = null;
                    }

                    // The detached segment gets a longer 0.4 s pulse than the 0.1 s flashes before
                    // it.
                    overlayTime = 0.4f;
                }

                if (hitBone.transform.Find("DetachedBodyOverlay") != null)
                    OverlayElement(hitBone.transform.Find("DetachedBodyOverlay").gameObject, hitBone.transform.Find("DetachedBody").gameObject, overlayTime, i == hits ? true : false);

                if (hitBone.transform.Find("DetachedJointOverlay") != null)
                    OverlayElement(hitBone.transform.Find("DetachedJointOverlay").gameObject, hitBone.transform.Find("DetachedJoint").gameObject, overlayTime, i == hits ? true : false);

                yield return new WaitForSeconds(.03f);
            }

            // Each hit takes 1/(9+1) = 0.1 of the bar, so the tenth hit empties it as hits ==
            // maxHits starts the death.
            HUD.Instance.LifeBarDecrease(1f / (maxHits + 1));

            if (hits == maxHits)
                StartCoroutine(SerpentDeath());

            hits++;
        }
    }

    /// <summary>
    /// Looks up the child named "Body_" + i; Dictionary.Add throws if the key already exists.
    /// </summary>
    public void AddBodyBoneData(int i, string bodySlotName, string jointSlotName)
    {
        bodyBones.Add(i, new BodyBone(transform.Find("Body_" + i), serpentSkeleton.skeleton.FindSlot(bodySlotName), serpentSkeleton.skeleton.FindSlot(jointSlotName)));
    }

    private void Awake()
    {
        // Stage 5 sets the boss-revenge flag that Start reads to skip the showoff.
        if (GM.Instance.getStageId() == 5)
        {
            enabled = true;
            GM.Instance.setBossRevenge(true);
        }
    }

	private void AppendParameters()
	{
		// Normal mode without plus keeps the inspector value of afterAttackDelay.
		if (GM.Instance.getMode () == GM.Modes.normal && PM.Instance.isPlus ()) {
			afterAttackDelay = afterAttackDelayPlus;
		}

		if (GM.Instance.getMode () == GM.Modes.hardcore && !PM.Instance.isPlus ()) {
			afterAttackDelay = afterAttackDelayRQ;
		}

		if (GM.Instance.getMode () == GM.Modes.hardcore && PM.Instance.isPlus ()) {
			afterAttackDelay = afterAttackDelayRQPlus;
		}
	}

    private void SetNextAttackDivisor()
    {
        // Integer Random.Range excludes the upper bound, so the divisor is 2 or 3.
        nextAttackDivisor = UnityEngine.Random.Range(2, 4);
        attackCount = 0;
    }

    private void Start()
    {
        HUD.Instance.BossStageReached = 5;

		// Applied before any NextAttack so the first wait already uses the mode's delay.
		AppendParameters ();

        SetNextAttackDivisor();

        maxHits = 9;
        serpentSkeleton = GetComponent<SkeletonAnimation>();
        screen = Camera.main.gameObject.GetComponent<CameraScript>();

        // Marker positions are read once here; ShowoffJump, LowJump and JawAttack rely on these
        // keys.
        animationPositions.Add("low left", transform.Find("LowJumpLeft").position);
        animationPositions.Add("low right", transform.Find("LowJumpRight").position);
        animationPositions.Add("high jump", transform.Find("HighJump").position);

        animationRotations.Add("low left", transform.Find("LowJumpLeft").eulerAngles);
        animationRotations.Add("low right", transform.Find("LowJumpRight").eulerAngles);

        serpentSkeleton.state.Event += MouthEvent;

        if (!GM.Instance.getBossRevenge())
        {
            ShowoffJump();
            GM.Instance.startShowoff();
            Invoke("DisableShowoff", 5f);
        }
        else
        {
            StartCoroutine(NextAttack(string.Empty));
            AudioManager.Instance.GetComponent<MusicManager>().LevelStartBossTransition();
        }

        // Keys run from the tail at 0 to body1 at 10, so hits detach segments from the tail toward
        // the head; the skeleton's slot numbers run the other way.
        bodyBones.Add(0, new BodyBone(transform.Find("Tail"), serpentSkeleton.skeleton.FindSlot("tail"), null));
        AddBodyBoneData(1, "body10", "joint11");
        AddBodyBoneData(2, "body9", "joint10");
        AddBodyBoneData(3, "body8", "joint9");
        AddBodyBoneData(4, "body7", "joint8");
        AddBodyBoneData(5, "body6", "joint7");
        AddBodyBoneData(6, "body5", "joint6");
        AddBodyBoneData(7, "body4", "joint5");
        AddBodyBoneData(8, "body3", "joint4");
        AddBodyBoneData(9, "body2", "joint3");
        AddBodyBoneData(10, "body1", "joint2");
        bodyBones.Add(11, new BodyBone(transform.Find("HeadTop"), null, null));
        bodyBones.Add(12, new BodyBone(transform.Find("HeadBottom"), null, null));
    }

    void Update()
    {
    }
}
