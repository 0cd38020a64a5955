/*
 * Runs a walking boss built from two Spine skeletons, a body and a separate arm, which get the
 * same animation queues so they stay in step. Start picks per-mode hit counts and queues either an
 * intro cutscene or a direct showoff. Afterwards Update refills an empty track with random walk
 * cycles and moves the object left only while a full walking clip is current. Spine events on the
 * body drive footsteps, camera shake, chandeliers and power-ball volleys. The public Hit methods
 * spend helmet hits, then brain hits, and shrink the HUD life bar. When brain hits run out, the
 * live skeletons are swapped for death skeletons and Update runs a one-time ending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using Random = UnityEngine.Random;

public class PinguinVikingKing : MonoBehaviour {

    public static PinguinVikingKing boss;

    public float speed;

    Hashtable stateMovement;

    private SkeletonAnimation bossSkeleton; 
    private SkeletonAnimation armSkeleton;
    private CameraScript screen;
    public bool isDead;
    /// <summary>
    /// Number of power balls in the next volley. It is 1 normally and 2 after a "hit belly", set
    /// both by Complete and by the "hit belly start" event. It goes back to 1 once a volley is
    /// scheduled.
    /// </summary>
    private int balls;
    /// <summary>
    /// Equals helmetHits + brainHits after AppendParameters, so each good hit takes
    /// 1/hitsOverallMax of the life bar.
    /// </summary>
    private int hitsOverallMax;
    /// <summary>
    /// Guards the one-time ending block in Update once isDead is set.
    /// </summary>
    private bool deadEnd;
    public bool isKilling;

    public GameObject powerballPrefab;

    private List<GameObject> powerballs = new List<GameObject>();

    /// <summary>
    /// Starts a brain overlay pulse in SlotOverlayBrain, which clears it when the pulse ends.
    /// </summary>
    public bool brainHit;
    /// <summary>
    /// Starts a helmet overlay pulse the same way. SlotOverlayHelmetLate also sets it every 3 s
    /// until the helmet falls.
    /// </summary>
    public bool helmetHit;


    private Spine.Slot brainSlot;
    private Spine.Slot helmetSlot;

    /// <summary>
    /// Elapsed time of the current overlay pulse. Both overlay methods share it, so while both
    /// flags are set it grows by two frame times per frame.
    /// </summary>
    private float t;
    /// <summary>
    /// Pulse length in seconds and peak alpha, set in Start to 0.28 and 0.65.
    /// </summary>
    private float alphaTime;
    private float alphaMax;

    private SkeletonAnimation chandelierSkeleton1;
    private SkeletonAnimation chandelierSkeleton2;
    private SkeletonAnimation chandelierSkeleton3;
    private SkeletonAnimation helmetSkeleton;

    /// <summary>
    /// These two fields are also the live counters. AppendParameters copies a mode's pair over
    /// them; normal mode without plus, and any other mode, keep the Inspector values.
    /// </summary>
    [Header("Normal")]
    public int helmetHits;
    public int brainHits;
    [Header("Normal Plus")]
    public int helmetHitsPlus;
    public int brainHitsPlus;
    [Header("RQ")]
    public int helmetHitsRQ;
    public int brainHitsRQ;
    /// <summary>
    /// Power-ball speed, applied only in hardcore. Plus hardcore overwrites it with
    /// powerBallSpeedRQPlus.
    /// </summary>
    public float powerBallSpeedRQ;
    [Header("RQ Plus")]
    public int helmetHitsRQPlus;
    public int brainHitsRQPlus;
    public float powerBallSpeedRQPlus;


    /// <summary>
    /// Costs no hit points: plays the belly reaction, then shooting energy, on both skeletons. When
    /// "hit belly" completes, Complete sets balls to 2, so the next volley has two balls.
    /// </summary>
    public void HitBadCollider() {
        Utils.FVO("1 boss belly");
        bossSkeleton.state.SetAnimation(0, "hit belly", false);
        bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
        armSkeleton.state.SetAnimation(0, "hit belly", false);
        armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
    }

    /// <summary>
    /// Helmet hit: spends one helmet hit and plays one of two reactions at random, since Range(0,
    /// 2) gives 0 or 1. It also pulses the helmet size and overlay and takes one share off the life
    /// bar.
    /// </summary>
    public void HitGoodColliderHelmet() {
        helmetHits--;
        Utils.FVO("1 boss hitpoint");
        if (UnityEngine.Random.Range(0, 2) == 0) {
            bossSkeleton.state.SetAnimation(0, "hit helmet", false);
            armSkeleton.state.SetAnimation(0, "hit helmet", false);
        } else {
            bossSkeleton.state.SetAnimation(0, "hit head", false);
            armSkeleton.state.SetAnimation(0, "hit head", false);
        }

        GameObject helmet = transform.Find("HelmetCollider/Helmet").gameObject;
        // Scale pulse: a scale of 1 grows to 1.5 over 0.14 s, then the delayed tween brings it
        // back to the scale read here, ending at 0.28 s.
        LeanTween.scale(helmet, helmet.transform.localScale * 1.5f, 0.14f);
        LeanTween.scale(helmet, helmet.transform.localScale, 0.14f).setDelay(0.14f);

        helmetHit = true;

        // At zero or below, the helmet drops off and the brain colliders are enabled.
        if (helmetHits <= 0) {
            HelmetFalling();
        }
        HUD.Instance.LifeBarDecrease(1f / (hitsOverallMax));
    }

    /// <summary>
    /// Brain hit: the same reaction as the helmet but with a 1.3x pulse. Once brain hits reach zero
    /// or below, the boss dies.
    /// </summary>
    public void HitGoodColliderBrain() {
        brainHits--;
        Utils.FVO("1 boss hitpoint");
        if (UnityEngine.Random.Range(0, 2) == 0) {
            bossSkeleton.state.SetAnimation(0, "hit helmet", false);
            armSkeleton.state.SetAnimation(0, "hit helmet", false);
        } else {
            bossSkeleton.state.SetAnimation(0, "hit head", false);
            armSkeleton.state.SetAnimation(0, "hit head", false);
        }

        GameObject brain = transform.Find("BrainCollider/Brain").gameObject;
        LeanTween.scale(brain, brain.transform.localScale * 1.3f, 0.14f);
        LeanTween.scale(brain, brain.transform.localScale, 0.14f).setDelay(0.14f);

        brainHit = true;

        HUD.Instance.LifeBarDecrease(1f / (hitsOverallMax));

        if (brainHits <= 0) {
            // Death swap: stops further hits, releases live power balls, hides the live body and
            // arm, and shows the death skeletons in their place.
            Utils.DisableAllColliders(gameObject);
            DestroyPowerballs();
            GetComponent<Renderer>().enabled = false;
            transform.Find("ArmAnimation").GetComponent<Renderer>().enabled = false;
            var deathSkeleton = transform.Find("BodyDeathAnimation").gameObject;
            var deathArmSkeleton = transform.Find("ArmDeathAnimation").gameObject;
            transform.Find("BrainCollider/Blood").gameObject.SetActive(true);
            deathSkeleton.SetActive(true);
            deathArmSkeleton.SetActive(true);

            // HelmetFalling unparents the helmet, so after it has dropped Find misses it and only
            // the remaining colliders move over.
            if (transform.Find("HelmetCollider")) {
                TransformColliders("HelmetCollider", deathSkeleton);
            }
            // Each moved collider's BoneFollower is retargeted to the death skeleton so it tracks
            // the death animation.
            TransformColliders("TorsoCollider", deathSkeleton);
            TransformColliders("BrainCollider", deathSkeleton);
            TransformColliders("GlassCollider1", deathSkeleton);
            TransformColliders("GlassCollider2", deathSkeleton);
            TransformColliders("NoseCollider", deathSkeleton);
            TransformColliders("FaceCollider", deathSkeleton);
            TransformColliders("ForeheadCollider", deathSkeleton);
            TransformColliders("ForeheadCollider0", deathSkeleton);

            // Subscribed before SetAnimation, so events of the death animation reach
            // DeathHitGroundEvent.
            deathSkeleton.GetComponent<SkeletonAnimation>().state.Event += DeathHitGroundEvent;

            deathSkeleton.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "boss death", false);
            deathArmSkeleton.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "boss death", false);
            transform.Find("RightHand/Blood").gameObject.SetActive(true);
            transform.Find("LeftHand/Blood").gameObject.SetActive(true);

            // Read by Update's one-time ending block. It also stops InstantiatePowerBall and the
            // random walk cycles.
            isDead = true;
        }
    }

    /// <summary>
    /// Spawns one ball at bone "bone15". Its skeleton coordinates become world coordinates by
    /// scaling with localScale and adding position, without rotation: bone (2, 3), scale (0.5, 0.5)
    /// and position (10, 0) give (11, 1.5, 0). Delayed calls that land after death spawn nothing.
    /// </summary>
    public void InstantiatePowerBall() {

        if (!isDead) {

            var powerball = Instantiate(powerballPrefab, new Vector3(bossSkeleton.skeleton.FindBone("bone15").WorldX * gameObject.transform.localScale.x + gameObject.transform.position.x,
                        bossSkeleton.skeleton.FindBone("bone15").WorldY * gameObject.transform.localScale.y + gameObject.transform.position.y, 0f), Quaternion.identity);

            powerball.GetComponent<PowerBall>().enabled = true;
            powerball.GetComponent<PowerBall>().SetWorldParticles("1");
            // Only hardcore changes the ball's speed; other modes keep the prefab's value.
            if (GM.Instance.getMode() == GM.Modes.hardcore) {
                //add more speed to power ball
                powerball.GetComponent<PowerBall>().speed = powerBallSpeedRQ;
            }

            // Tracked so DestroyPowerballs can release the balls on death.
            powerballs.Add(powerball);
        }
    }

    /// <summary>
    /// Schedules one delayed spawn per ball, 0.3 s apart, then resets the count. After a belly hit
    /// balls is 2 and hardcore adds one, making 3, so balls spawn at 0.3, 0.6 and 0.9 s.
    /// </summary>
    public void InstantiatePowerBalls() {
        if (GM.Instance.getMode() == GM.Modes.hardcore) {
            balls++;
        }
        for (int i = 1; i <= balls; i++) {
            Invoke("InstantiatePowerBall", i * 0.3f);
        }
        balls = 1;
    }

    /// <summary>
    /// Drops the helmet. It stops the periodic overlay, detaches the helmet from its bone and from
    /// the boss, flies it along four marker points while spinning, and makes the brain hittable.
    /// </summary>
    public void HelmetFalling() {
        CancelInvoke("SlotOverlayHelmetLate");
        GameObject helmet = transform.Find("HelmetCollider").gameObject;
        // With its BoneFollower still enabled, the helmet would keep following its bone instead of
        // the tween.
        helmet.GetComponent<BoneFollower>().enabled = false;

        Vector3[] hitPoints = new Vector3[4];

        hitPoints[0] = transform.Find("HelmetPoint0").position;
        hitPoints[1] = transform.Find("HelmetPoint1").position;
        hitPoints[2] = transform.Find("HelmetPoint2").position;
        hitPoints[3] = transform.Find("HelmetPoint3").position;

        // Unparented so the tween moves it in world space and the boss's later movement or death
        // swap does not carry it along.
        helmet.transform.parent = null;

        // Four points, as LeanTween's bezier path takes them. easeInCubic starts slow and speeds
        // up like a fall, while the rotation spins it -1200 degrees, more than three turns, in the
        // same second.
        LeanTween.move(helmet, hitPoints, 1f).setEase(LeanTweenType.easeInCubic);
        LeanTween.rotate(helmet, new Vector3(0, 0, -1200), 1f).setEase(LeanTweenType.easeInCubic);

        Utils.DisableAllColliders(helmet);
        // With the helmet colliders off, these two colliders expose the brain to hits.
        transform.Find("BrainCollider").gameObject.GetComponent<PolygonCollider2D>().enabled = true;
        transform.Find("ForeheadCollider").gameObject.GetComponent<PolygonCollider2D>().enabled = true;


        // Sorting orders bring the flying helmet forward, with trails at 54 drawn under meshes at
        // 55.
        helmet.transform.Find("Helmet").gameObject.GetComponent<Renderer>().sortingOrder = 50;

        Component[] meshRends = helmet.GetComponentsInChildren(typeof(MeshRenderer));
        foreach (MeshRenderer rend in meshRends) {
            rend.sortingOrder = 55;
        }

        Component[] trailRends = helmet.GetComponentsInChildren(typeof(TrailRenderer));
        foreach (TrailRenderer item in trailRends) {
            item.sortingOrder = 54;
        }
    }

    public void GlassesFalling() {
        // Clears the "oksy" attachment on the body skeleton.
        bossSkeleton.skeleton.SetAttachment("oksy", null);
    }

    public void HelmetRotate() {
        GameObject helmet = transform.Find("HelmetCollider/Helmet").gameObject;
        // Turns the helmet 10 degrees clockwise per call.
        helmet.transform.Rotate(new Vector3(0, 0, -10));
    }

    /// <summary>
    /// Ends the intro: after the delay the showoff stops, and 5 s later the three renderers move
    /// from the Cutscene layer back to Boss. Start passes 10, so the move happens 15 s after Start.
    /// </summary>
    IEnumerator DisableShowoff(float delay) {
        yield return new WaitForSeconds(delay);
        GM.Instance.stopShowoff();
        yield return new WaitForSeconds(5f);
        GetComponent<Renderer>().sortingLayerName = "Boss";
        armSkeleton.GetComponent<Renderer>().sortingLayerName = "Boss";
        helmetSkeleton.GetComponent<Renderer>().sortingLayerName = "Boss";
    }

    /// <summary>
    /// Only on stage 5 does the boss enable itself, move to the Boss5 start point and set the
    /// revenge flag that Start reads.
    /// </summary>
    void Awake() {
        if (GM.Instance.getStageId() == 5) {
            enabled = true;
            transform.position = Utils.StartPointsAtStage().transform.Find("Boss5").position;
            GM.Instance.setBossRevenge(true);
        }
    }

    /// <summary>
    /// Caches the skeletons and chandeliers, hooks body Spine events, builds the speed table and
    /// queues the opening animations. It then applies mode parameters before summing
    /// hitsOverallMax.
    /// </summary>
    void Start() {
        HUD.Instance.BossStageReached = 5;
        bossSkeleton = GetComponent<SkeletonAnimation>();

        armSkeleton = transform.Find("ArmAnimation").GetComponent<SkeletonAnimation>();
        helmetSkeleton = transform.Find("HelmetCollider").transform.Find("Helmet").GetComponent<SkeletonAnimation>();
        screen = Camera.main.gameObject.GetComponent<CameraScript>();
        armSkeleton.GetComponent<MeshRenderer>().enabled = true;
        GetComponent<MeshRenderer>().enabled = true;
        // Volleys start with one ball.
        balls = 1;

        chandelierSkeleton1 = GameObject.Find("Chandelier1").GetComponent<SkeletonAnimation>();
        chandelierSkeleton2 = GameObject.Find("Chandelier2").GetComponent<SkeletonAnimation>();
        chandelierSkeleton3 = GameObject.Find("Chandelier3").GetComponent<SkeletonAnimation>();



        // Only the body skeleton's events and completions are handled; the arm just mirrors its
        // queue.
        bossSkeleton.state.Event += new Spine.AnimationState.EventDelegate(StepEvent);


        bossSkeleton.state.Complete += new Spine.AnimationState.CompleteDelegate(Complete);

        stateMovement = new Hashtable();
        // Only the two full walking clips move the boss; the start halves and every other clip
        // stand still. The table copies speed now, so later changes to speed do not reach it.
        stateMovement.Add("walking l.leg", speed);
        stateMovement.Add("walking r.leg", speed);
        stateMovement.Add("walking l.leg start", 0f);
        stateMovement.Add("walking r.leg start", 0f);
        stateMovement.Add("standing", 0f);
        stateMovement.Add("showoff", 0f);
        stateMovement.Add("shooting energy", 0f);
        stateMovement.Add("<none>", 0f);
        stateMovement.Add("hit belly", 0f);
        stateMovement.Add("hit helmet", 0f);
        stateMovement.Add("hit head", 0f);
        stateMovement.Add("boss death", 0f);
        stateMovement.Add("kill player 1", 0f);

        // The body's own helmet attachment is cleared, leaving the helmet to the
        // HelmetCollider/Helmet skeleton.
        bossSkeleton.skeleton.SetAttachment("helmet", null);

        brainSlot = transform.Find("BrainCollider/Brain").GetComponent<SkeletonAnimation>().skeleton.FindSlot("brain color");
        helmetSlot = helmetSkeleton.skeleton.FindSlot("overlay");

        // Intro path: the Cutscene layer and three left-right walk cycles, then showoff, one more
        // right step and a shot, all mirrored on the arm.
        if (!GM.Instance.getBossRevenge()) {
            GM.Instance.startShowoff();
            GetComponent<Renderer>().sortingLayerName = "Cutscene";
            helmetSkeleton.GetComponent<Renderer>().sortingLayerName = "Cutscene";
            armSkeleton.GetComponent<Renderer>().sortingLayerName = "Cutscene";
            StartCoroutine(DisableShowoff(10f));

            bossSkeleton.state.SetAnimation(0, "walking l.leg start", false);
            bossSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);

            bossSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);

            armSkeleton.state.SetAnimation(0, "walking l.leg start", false);
            armSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);

            armSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);

            bossSkeleton.state.AddAnimation(0, "showoff", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);

            armSkeleton.state.AddAnimation(0, "showoff", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
        } else {
            // Without the intro, only showoff, one right step and a shot are queued. AddAnimation
            // on an empty track starts them at once.
            AudioManager.Instance.GetComponent<MusicManager>().LevelStartBossTransition();

            bossSkeleton.state.AddAnimation(0, "showoff", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);

            armSkeleton.state.AddAnimation(0, "showoff", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
            armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
            armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
        }

        // The helmet overlay pulses every 3 s, starting 8 s in, until HelmetFalling cancels it.
        InvokeRepeating("SlotOverlayHelmetLate", 8f, 3f);
        alphaTime = 0.28f;
        alphaMax = 0.65f;

        AppendParameters();

        // Summed after AppendParameters so the mode's counts are used. For example, 10 helmet + 20
        // brain gives 30, so each good hit takes 1/30 of the bar.
        hitsOverallMax = helmetHits + brainHits;

    }

    /// <summary>
    /// Picks the hit counts for the current mode and plus flag; the RQ plus case also swaps the
    /// ball speed. Normal without plus fails all three checks and keeps the default fields.
    /// </summary>
    private void AppendParameters() {
        if (GM.Instance.getMode() == GM.Modes.normal && PM.Instance.isPlus()) {
            helmetHits = helmetHitsPlus;
            brainHits = brainHitsPlus;
        } else if (GM.Instance.getMode() == GM.Modes.hardcore && !PM.Instance.isPlus()) {
            helmetHits = helmetHitsRQ;
            brainHits = brainHitsRQ;
        } else if (GM.Instance.getMode() == GM.Modes.hardcore && PM.Instance.isPlus()) {
            helmetHits = helmetHitsRQPlus;
            brainHits = brainHitsRQPlus;
            powerBallSpeedRQ = powerBallSpeedRQPlus;
        }
    }

    /// <summary>
    /// Moves the named child under newParent, points its BoneFollower at newParent's skeleton and
    /// resets it. Both the child and its BoneFollower must exist.
    /// </summary>
    public void TransformColliders(string colliderObjectName, GameObject newParent) {
        transform.Find(colliderObjectName).parent = newParent.transform;
        newParent.transform.Find(colliderObjectName).gameObject.GetComponent<BoneFollower>().skeletonRenderer = newParent.GetComponent<SkeletonAnimation>();
        newParent.transform.Find(colliderObjectName).gameObject.GetComponent<BoneFollower>().Reset();
    }

    void DestroyPowerballs() {
        // Destroyed balls compare equal to null in Unity and are skipped. Live balls detach their
        // particles, so the particles outlive the ball.
        for (int i = 0; i < powerballs.Count; i++) {
            if (powerballs[i] != null)
                powerballs[i].GetComponent<PowerBall>().ReleaseParticles(true);
        }
    }

    // Spine events
    public void StepEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        // Ignored while GM reports the death state. Events are matched by name through
        // e.ToString().
        if (GM.Instance.getState() != GM.States.death) {
            if (e.ToString() == "step") {
                // Each footstep shakes the camera and swings all three chandeliers once before
                // they loop "still".
                screen.DoShake(4f, .3f);
                chandelierSkeleton1.state.SetAnimation(0, "moving", false);
                chandelierSkeleton2.state.SetAnimation(0, "moving", false);
                chandelierSkeleton3.state.SetAnimation(0, "moving", false);

                chandelierSkeleton1.state.AddAnimation(0, "still", true, 0f);
                chandelierSkeleton2.state.AddAnimation(0, "still", true, 0f);
                chandelierSkeleton3.state.AddAnimation(0, "still", true, 0f);

                Utils.FSound("pinguin viking footstep");
            }
            // The volley size is whatever balls holds when this event fires.
            if (e.ToString() == "power ball") {
                InstantiatePowerBalls();
            }
            if (e.ToString() == "hit belly start") {
                balls = 2;
            }

            if (e.ToString() == "showoff talk") {
                Utils.FVO("1 boss showoff talking");
            }

            if (e.ToString() == "showoff hahaha") {
                Utils.FVO("1 boss showoff hahaha");
            }

            if (e.ToString() == "boss death ground hit") {
                Utils.FSound("boss death ground hit");
            }

        }
    }

    /// <summary>
    /// Handler on the death skeleton only. A stronger shake around the camera's current position
    /// marks the body landing.
    /// </summary>
    public void DeathHitGroundEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
        if (e.ToString() == "boss death ground hit") {
            Utils.FSound("boss death ground hit");
            Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position);
        }
    }

    /// <summary>
    /// Runs whenever a body track entry completes. A finished "hit belly" arms a two-ball volley;
    /// any other clip resets the count to one.
    /// </summary>
    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount) {
        if (state.GetCurrent(trackIndex).ToString() == "hit belly") {
            balls = 2;
        } else {
            balls = 1;
        }
    }

    /// <summary>
    /// Fades the brain overlay in and out once per hit with alpha = alphaMax * sin(t / alphaTime *
    /// PI). With 0.28 and 0.65, t = 0.14 gives 0.65 and t = 0.28 gives 0. Negative values just past
    /// the end are clamped to 0, and t resets once it exceeds alphaTime.
    /// </summary>
    void SlotOverlayBrain(Spine.Slot objectSlot) {
        if (brainHit) {
            t += Time.deltaTime;
            float fVal = Mathf.Sin(t / alphaTime * Mathf.PI);
            if (fVal < 0) {
                fVal = 0;
            }
            objectSlot.a = alphaMax * fVal;

            if (t > alphaTime) {
                brainHit = false;
                t = 0;
            }
        }
    }

    /// <summary>
    /// Called by InvokeRepeating to start a helmet pulse without a hit.
    /// </summary>
    void SlotOverlayHelmetLate() {
        helmetHit = true;
    }

    /// <summary>
    /// The same pulse as SlotOverlayBrain, applied to the helmet's overlay slot.
    /// </summary>
    void SlotOverlayHelmet(Spine.Slot objectSlot) {
        if (helmetHit) {
            t += Time.deltaTime;
            float fVal = Mathf.Sin(t / alphaTime * Mathf.PI);
            if (fVal < 0) {
                fVal = 0;
            }
            objectSlot.a = alphaMax * fVal;

            if (t > alphaTime) {
                helmetHit = false;
                t = 0;
            }
        }
    }

    void Update() {


        // Both overlays advance every frame, even after death.
        SlotOverlayBrain(brainSlot);
        SlotOverlayHelmet(helmetSlot);

        if (GM.Instance.getState() != GM.States.death) {
            // Leftward move at the table speed for the current clip. At speed 2 and 60 fps that is
            // about 0.033 units per frame during a walking clip.
            transform.position += Vector3.left * Time.deltaTime * (float)stateMovement[bossSkeleton.state.ToString()];
        }

        // When the body's queue runs empty and the boss lives, a random cycle is queued. Range(0,
        // 2) picks the leading leg, and after each step Range(0, 4) gives 0 in one case of four
        // for a shot, otherwise standing. The arm gets the identical queue.
        if (bossSkeleton.state.ToString() == "<none>" && !isDead && GM.Instance.getState() != GM.States.death) {
            int randomStance = Random.Range(0, 2);
            if (randomStance == 0) {
                int aBall = Random.Range(0, 4);
                int rBall = Random.Range(0, 4);

                bossSkeleton.state.SetAnimation(0, "walking l.leg start", false);
                bossSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
                if (aBall == 0) {
                    bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    bossSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
                bossSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
                bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
                if (rBall == 0) {
                    bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    bossSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }

                armSkeleton.state.SetAnimation(0, "walking l.leg start", false);
                armSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
                if (aBall == 0) {
                    armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    armSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
                armSkeleton.state.AddAnimation(0, "walking r.leg start", false, 0f);
                armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
                if (rBall == 0) {
                    armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    armSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
            } else {
                int rBall = Random.Range(0, 4);
                int aBall = Random.Range(0, 4);

                bossSkeleton.state.SetAnimation(0, "walking r.leg start", false);
                bossSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
                if (rBall == 0) {
                    bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    bossSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
                bossSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
                bossSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
                if (aBall == 0) {
                    bossSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    bossSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }

                armSkeleton.state.SetAnimation(0, "walking r.leg start", false);
                armSkeleton.state.AddAnimation(0, "walking r.leg", false, 0f);
                if (rBall == 0) {
                    armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    armSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
                armSkeleton.state.AddAnimation(0, "walking l.leg start", false, 0f);
                armSkeleton.state.AddAnimation(0, "walking l.leg", false, 0f);
                if (aBall == 0) {
                    armSkeleton.state.AddAnimation(0, "shooting energy", false, 0f);
                } else {
                    armSkeleton.state.AddAnimation(0, "standing", false, 0f);
                }
            }
        }

        // One-time ending: a big shake, four chandelier swings and the start of the showoff. The
        // Speer trajectory is removed, and the HUD ends after 7 s.
        if (isDead == true && deadEnd == false) {
            deadEnd = true;
            screen.DoShake(15f, .08f);
            chandelierSkeleton1.state.SetAnimation(0, "moving", false);
            chandelierSkeleton2.state.SetAnimation(0, "moving", false);
            chandelierSkeleton3.state.SetAnimation(0, "moving", false);
            for (int i = 0; i < 3; i++) { // so they will not immediatelly still
                chandelierSkeleton1.state.AddAnimation(0, "moving", false, 0f);
                chandelierSkeleton2.state.AddAnimation(0, "moving", false, 0f);
                chandelierSkeleton3.state.AddAnimation(0, "moving", false, 0f);
            }

            GM.Instance.startShowoff();
            Utils.Speer().GetComponent<Speer>().DestroyTrajectory();
            StartCoroutine(HUD.Instance.EndCoroutine(7f));
        }

        // When GM reports death and isKilling is false, both skeletons freeze. Movement has
        // already stopped, because the move step above skips the death state.
        if (GM.Instance.getState() == GM.States.death && isKilling == false ) {
            speed = 0;
            bossSkeleton.timeScale = 0;
            armSkeleton.timeScale = 0;
        }
    }
}
