/*
 * Runs a boss made of an eye, two rings, a rocket gun and a base. The attackState string drives
 * it: Update and several coroutines switch it between "cutscene", "rotating", "spinning",
 * "changing", "ray" and "stop". HitEye is where damage comes in. Ordinary hits count down
 * healthHits and from time to time push the boss into a ray phase. A hit during the ray phase
 * raises healthStage, returns the boss to rotating and restarts the repeating rocket volleys.
 * Spine callbacks on the eye skeleton end the intro, drive the death drop and turn on the laser
 * objects when the "fire laser" event fires.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AncientEye : MonoBehaviour
{
    private GameObject eye, ring1, ring2, eyeGun, eyeBase;
    public EyeRocket rocketPrefab;

    /// <summary>
    /// One slot per rocket point, with index equal to the point number minus one. Start seeds three
    /// nulls so ReleaseMissile can assign by index. A slot reads as null again once its rocket
    /// object is destroyed, through Unity's object equality.
    /// </summary>
    private List<EyeRocket> rockets = new List<EyeRocket>();

    private Transform rocketPosition1, rocketPosition2, rocketPosition3;

    /// <summary>
    /// attackState selects what Update animates and which transitions HitEye and the coroutines may
    /// start.
    /// </summary>
    private String attackState, bossState;

    private GameObject ray, hit;
    /// <summary>
    /// World position of the hit marker at start, restored when a ray phase ends.
    /// </summary>
    private Vector3 hitStartPosition;

    /// <summary>
    /// The plain pair is active while rotating and the Ray pair while the eye is turned for the ray
    /// phase; ChangeStateToRay and ChangeStateToRotating swap them.
    /// </summary>
    private PolygonCollider2D eyeColliderBadRay, eyeColliderBad, eyeColliderGoodRay, eyeColliderGood;

    /// <summary>
    /// Number of rockets per volley. Each hit during a ray phase raises it, it is capped at 3, and
    /// it is set to 0 on death.
    /// </summary>
    public float healthStage;
    /// <summary>
    /// healthHits as it stands after AppendParameters, used as the denominator for each life bar
    /// step.
    /// </summary>
    private int healthHitsMax;

    /// <summary>
    /// Seconds between volleys; both intervals shrink in IncreaseSpeed.
    /// </summary>
    public float releaseMissleTime = 10;
    public float releaseMissleTimeAfterRay = 2;
    private float releaseTime;
    /// <summary>
    /// True from the moment a volley starts until its first rocket exists, so noRockets does not
    /// report an empty field during the gun's 0.2 s aim.
    /// </summary>
    private bool beforeRocketsRelease;
    /// <summary>
    /// Set by DeathCoroutine; ReleaseMissile checks it before aiming, so launches still pending in
    /// a volley are dropped.
    /// </summary>
    public bool bossDead;

    SkeletonAnimation eyeSkeleton;
    SkeletonAnimation eyeGunSkeleton;
    SkeletonAnimation eyeBaseSkeleton;

   
    CameraScript screen;
    public GameObject laserStartParticles, laserMiddleParticles, laserEndParticles;

    /// <summary>
    /// Base values. AppendParameters overwrites them with one of the sets below, and this set stays
    /// in use in normal mode without plus.
    /// </summary>
    [Header("Normal")]
    public float eyeSpeed;
    public float ringSpeed1;
    public float ringSpeed2;
    public float raySpeed;
    public int changeHealthStageHits;
    public float increaseParameter;
    public int healthHits;

    [Header("Normal Plus")]
    public float eyeSpeedPlus;
    public float ringSpeed1Plus;
    public float ringSpeed2Plus;
    public float raySpeedPlus;
    public int changeHealthStageHitsPlus;
    public float increaseParameterPlus;
    public int healthHitsPlus;

    [Header("RQ")]
    public float eyeSpeedRQ;
    public float ringSpeed1RQ;
    public float ringSpeed2RQ;
    public float raySpeedRQ;
    public int changeHealthStageHitsRQ;
    public float increaseParameterRQ;
    public int healthHitsRQ;

    [Header("RQ Plus")]
    public float eyeSpeedRQPlus;
    public float ringSpeed1RQPlus;
    public float ringSpeed2RQPlus;
    public float raySpeedRQPlus;
    public int changeHealthStageHitsRQPlus;
    public float increaseParameterRQPlus;
    public int healthHitsRQPlus;



    
    /// <summary>
    /// On stage id 5 the component enables itself and sets the revenge flag, so Start skips the
    /// intro cutscene and begins rotating at once.
    /// </summary>
    void Awake()
    {
        if (GM.Instance.getStageId() == 5)
        {
            GetComponent<AncientEye>().enabled = true;
            GM.Instance.setBossRevenge(true);
        }
    }

    /// <summary>
    /// Child lookups use fixed paths and must match the prefab hierarchy.
    /// </summary>
    void Start()
    {
        HUD.Instance.BossStageReached = 5;        

        eye = transform.Find("Eye").gameObject;
        ring1 = transform.Find("Ring1").gameObject;
        ring2 = transform.Find("Ring2").gameObject;
        eyeGun = eye.transform.Find("EyeFollower/EyeGun").gameObject;
        eyeBase = transform.Find("Base").gameObject;

        rocketPosition1 = transform.Find("RocketPoints/1");
        rocketPosition2 = transform.Find("RocketPoints/2");
        rocketPosition3 = transform.Find("RocketPoints/3");

        AppendParameters();

        ray = transform.Find("Ray").gameObject;
        hit = transform.Find("Hit").gameObject;
        hitStartPosition = hit.transform.position;

        eyeColliderBad = eye.transform.Find("EyeColliderBad").GetComponent<PolygonCollider2D>();
        eyeColliderBadRay = eye.transform.Find("EyeColliderBadRay").GetComponent<PolygonCollider2D>();
        eyeColliderGood = eye.transform.Find("EyeColliderGood").GetComponent<PolygonCollider2D>();
        eyeColliderGoodRay = eye.transform.Find("EyeColliderGoodRay").GetComponent<PolygonCollider2D>();

        attackState = "cutscene";

        eyeColliderBad.enabled = true;
        eyeColliderGood.enabled = true;
        eyeColliderBadRay.enabled = false;
        eyeColliderGoodRay.enabled = false;
        
        

        // Three placeholder slots, one per rocket point, so rockets[pointNumber - 1] can be
        // assigned without growing the list.
        rockets.Add(null);
        rockets.Add(null);
        rockets.Add(null);

        

        eyeSkeleton = eye.GetComponent<SkeletonAnimation>();
        eyeBaseSkeleton = eyeBase.GetComponent<SkeletonAnimation>();
        // Complete ends the intro and drives the death drop; FireLaserEvent turns the beam on from
        // the animation's event.
        eyeSkeleton.state.Complete += Complete;
        eyeSkeleton.state.Event += FireLaserEvent;
        eyeGunSkeleton = eyeGun.GetComponent<SkeletonAnimation>();


        screen = Camera.main.gameObject.GetComponent<CameraScript>();

        laserStartParticles = eye.transform.Find("RayStart/LaserStartParticles").gameObject;
        laserMiddleParticles = eye.transform.Find("RayStart/LaserMiddleParticles").gameObject;
        laserEndParticles = hit.transform.Find("LaserEndParticles").gameObject;
        // Must follow AppendParameters so the life bar fraction matches the hit count of the
        // active mode.
        healthHitsMax = healthHits;

        // no revenge mode
        if (!GM.Instance.getBossRevenge())
        {
            screen.DoBossShake(18, 0.06f, Vector3.zero);
            

            GM.Instance.startShowoff();
            Utils.FVO("3 boss showoff");
            attackState = "cutscene";
            // The showoff animation is queued 2 s after the pre-showoff one, and the base platform
            // starts opening at the same 2 s mark.
            float showoffTime = 2f;
            eyeSkeleton.state.SetAnimation(0, "before showoff", false);
            eyeSkeleton.state.AddAnimation(0, "showoff", false, showoffTime);
            // Rings stay hidden during the intro, and the gun rides the eye's follower until
            // Complete detaches it.
            ring1.SetActive(false);
            ring2.SetActive(false);
            eyeGun.transform.parent = eye.transform.Find("EyeFollower");
            Invoke("StartBaseAnimation", showoffTime);
        }
        else
        {
            AudioManager.Instance.GetComponent<MusicManager>().LevelStartBossTransition();

            // Revenge path: reaches the same end state that Complete sets after the showoff,
            // without the cutscene.
            ring1.SetActive(true);
            ring2.SetActive(true);
            attackState = "rotating";
            eyeSkeleton.state.ClearTracks();
            // Blank the rings drawn inside the eye skeleton, since the separate ring objects now
            // show them.
            eyeSkeleton.skeleton.SetAttachment("ring1", null);
            eyeSkeleton.skeleton.SetAttachment("ring2", null);
            eyeGun.transform.parent = transform;
            eyeBase.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "after open platform", false);
        }
    }

    /// <summary>
    /// Only three of the four mode and plus combinations are handled here; normal mode without plus
    /// keeps the base values.
    /// </summary>
    void AppendParameters()
    {
        if (GM.Instance.getMode() == GM.Modes.normal && PM.Instance.isPlus())
        {
            eyeSpeed = eyeSpeedPlus;
            ringSpeed1 = ringSpeed1Plus;
            ringSpeed2 = ringSpeed2Plus;
            raySpeed = raySpeedPlus;
            changeHealthStageHits = changeHealthStageHitsPlus;
            increaseParameter = increaseParameterPlus;
            healthHits = healthHitsPlus;
        }
        else if (GM.Instance.getMode() == GM.Modes.hardcore && !PM.Instance.isPlus())
        {
            eyeSpeed = eyeSpeedRQ;
            ringSpeed1 = ringSpeed1RQ;
            ringSpeed2 = ringSpeed2RQ;
            raySpeed = raySpeedRQ;
            changeHealthStageHits = changeHealthStageHitsRQ;
            increaseParameter = increaseParameterRQ;
            healthHits = healthHitsRQ;
        }
        else if (GM.Instance.getMode() == GM.Modes.hardcore && PM.Instance.isPlus())
        {
            eyeSpeed = eyeSpeedRQPlus;
            ringSpeed1 = ringSpeed1RQPlus;
            ringSpeed2 = ringSpeed2RQPlus;
            raySpeed = raySpeedRQPlus;
            changeHealthStageHits = changeHealthStageHitsRQPlus;
            increaseParameter = increaseParameterRQPlus;
            healthHits = healthHitsRQPlus;
        }
    }

    void StartBaseAnimation()
    {
        eyeBase.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "open platform", false);
    }
    private void HitGroundEffect()
    {
        Utils.FSound("boss death ground hit");
        screen.DoBossShake(15, 0.1f, Vector3.zero);
    }

    /// <summary>
    /// Compares the finished track entry's text with animation names. After "death", the eye falls
    /// 360 units over 1 s starting 0.4 s in, and the ground-hit shake is timed at 1 s. After
    /// "showoff", the boss switches to rotating, the player is set to idle, and the revenge flag is
    /// set so a later Start skips the intro.
    /// </summary>
    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        String curAnim =  state.GetCurrent(trackIndex).ToString();

        if (curAnim == "death")
        {            
            LeanTween.moveY(eye, eye.transform.position.y - 360, 1).setEase(LeanTweenType.easeInOutElastic).setDelay(0.4f);
            Invoke("HitGroundEffect", 1f);
        }
        else if (curAnim == "showoff")
        {
            attackState = "rotating";
            ring1.SetActive(true);
            ring2.SetActive(true);
            eyeSkeleton.skeleton.SetAttachment("ring1", null);
            eyeSkeleton.skeleton.SetAttachment("ring2", null);
            Utils.Player().GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle 2", false);
            GM.Instance.setState("play");
            GM.Instance.setBossRevenge(true);
            // Detach the gun from the eye so the eye's own rotation no longer carries it.
            eyeGun.transform.parent = transform;
            GM.Instance.stopShowoff();
        }
    }

    /// <summary>
    /// Runs for every event on the eye skeleton. Only "fire laser" acts, and ChangeStateToRay plays
    /// that animation looping.
    /// </summary>
    public void FireLaserEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "fire laser")
        {
            laserStartParticles.SetActive(true);
            laserMiddleParticles.SetActive(true);
            laserEndParticles.SetActive(true);
            ray.SetActive(true);
        }
    }

    /// <summary>
    /// Speeds scale up and volley intervals scale down by the same fraction. Example: an
    /// increaseParameter of 0.2 turns eyeSpeed 100 into 120 and releaseMissleTime 10 into 8. HitEye
    /// restarts the volley timer before calling this, so the new intervals take effect at the next
    /// ray-phase hit.
    /// </summary>
    void IncreaseSpeed()
    {
        eyeSpeed *= 1 + increaseParameter;
        ringSpeed1 *= 1 + increaseParameter;
        ringSpeed2 *= 1 + increaseParameter;
        releaseMissleTime *= 1 - increaseParameter;
        releaseMissleTimeAfterRay *= 1 - increaseParameter;
    }

    /// <summary>
    /// True only when all three slots are empty and no volley is in progress; HitEye and Update use
    /// it to decide whether the ray phase may start.
    /// </summary>
    bool noRockets()
    {
        if (rockets[0] == null && rockets[1] == null && rockets[2] == null && !beforeRocketsRelease)
        {
            return true;
        }
        return false;
    }

    void EyeGunReturn()
    {
        eyeGunSkeleton.state.ClearTracks();
        LeanTween.rotateZ(eyeGun, 0, 0.2f).setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// Clears the slots and launches healthStage rockets 0.9 s apart. For example, stage 2 fires
    /// point 1 at once and point 2 0.9 s later. Only the last rocket returns the gun, and a
    /// healthStage outside 1 to 3 launches nothing.
    /// </summary>
    IEnumerator ReleaseAllMissles()
    {
        rockets[0] = null;
        rockets[1] = null;
        rockets[2] = null;

        beforeRocketsRelease = true;

        if (healthStage == 1)
        {
            StartCoroutine(ReleaseMissile(1, true));
        }
        else if (healthStage == 2)
        {
            StartCoroutine(ReleaseMissile(1, false));
            yield return new WaitForSeconds(0.9f);
            StartCoroutine(ReleaseMissile(2, true));

        }
        else if (healthStage == 3)
        {
            StartCoroutine(ReleaseMissile(1, false));
            yield return new WaitForSeconds(0.9f);
            StartCoroutine(ReleaseMissile(2, false));
            yield return new WaitForSeconds(0.9f);
            StartCoroutine(ReleaseMissile(3, true));
        }
    }

    /// <summary>
    /// Void wrapper so InvokeRepeating can start the coroutine. Volleys that come due in any state
    /// but rotating are skipped, not queued.
    /// </summary>
    void ReleaseAllMisslesVoid()
    {
        if (attackState == "rotating")
        {
            StartCoroutine(ReleaseAllMissles());
        }
    }

    /// <summary>
    /// Aims the gun over 0.2 s, plays load then fire, and spawns a rocket at the boss's position
    /// aimed at the point. The rocket is given the gun's MoveRocketPosition child and this
    /// component. Any point number other than 1 or 2 uses point 3.
    /// </summary>
    IEnumerator ReleaseMissile(int pointNumber, bool lastRocket)
    {
        if (!bossDead)
        {
            Transform targetPosition;
            if (pointNumber == 1)
            {
                targetPosition = rocketPosition1;
            }
            else if (pointNumber == 2)
            {
                targetPosition = rocketPosition2;
            }
            else
            {
                targetPosition = rocketPosition3;
            }
            
            float targetRotationZ = Utils.RotateToTarget(targetPosition.position, eyeGun.transform.position);
            float rotateTime = 0.2f;
            LeanTween.rotateZ(eyeGun, targetRotationZ, rotateTime).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(rotateTime);

            eyeGunSkeleton.state.SetAnimation(0, "load", false);
            eyeGunSkeleton.state.AddAnimation(0, "fire", false, 0);
            EyeRocket rocket = Instantiate(rocketPrefab);
            rocket.transform.position = transform.position;
            rocket.targetPosition = targetPosition;
            rocket.moveRocketPosition = eyeGun.transform.Find("MoveRocketPosition");
            rocket.transform.eulerAngles = new Vector3(0, 0, Utils.RotateToTarget(rocket.targetPosition.position, rocket.transform.position));
            rocket.ancientEye = gameObject.GetComponent<AncientEye>();
            // Registering the rocket and clearing beforeRocketsRelease in one step keeps noRockets
            // false from volley start until this rocket is gone.
            rockets[pointNumber - 1] = rocket;
            beforeRocketsRelease = false;

            // Wait for the fire animation before the last rocket's gun returns to 0 degrees.
            yield return new WaitForSeconds(0.9f);
            
            if (lastRocket)
            {
                EyeGunReturn();
            }
        }
    }

    /// <summary>
    /// ring2 turns through 180, 360 and 540 in ringTime steps, then eases to finalRotationZ over
    /// 0.3 s. ringTime is then overwritten with 0.25, so ring1 (270, 450, 630) and the eye use
    /// fixed steps. With the callers' 0.2, ring2 settles at 0.9 s, and ring1 and the eye at 3 *
    /// 0.25 + 0.3 = 1.05 s.
    /// </summary>
    void RotateChanges(float ringTime, float finalRotationZ)
    {
        LeanTween.rotateZ(ring2, 180, ringTime).setEase(LeanTweenType.linear);
        LeanTween.rotateZ(ring2, 360, ringTime).setEase(LeanTweenType.linear).setDelay(ringTime);
        LeanTween.rotateZ(ring2, 540, ringTime).setEase(LeanTweenType.linear).setDelay(2 * ringTime);
        LeanTween.rotateZ(ring2, finalRotationZ, 0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(3 * ringTime);
        ringTime = 0.25f;
        LeanTween.rotateZ(ring1, 270, ringTime).setEase(LeanTweenType.linear);
        LeanTween.rotateZ(ring1, 450, ringTime).setEase(LeanTweenType.linear).setDelay(ringTime);
        LeanTween.rotateZ(ring1, 630, ringTime).setEase(LeanTweenType.linear).setDelay(2 * ringTime);
        LeanTween.rotateZ(ring1, finalRotationZ, 0.3f).setEase(LeanTweenType.easeOutQuad).setDelay(3 * ringTime);

        LeanTween.rotateZ(eye, finalRotationZ, 3 * ringTime + 0.3f).setEase(LeanTweenType.easeOutQuad);
    }

    /// <summary>
    /// Shakes the eye and rings: X jumps +30, then -15, then springs back elastically, and Y does
    /// the same 0.1 s later. Targets are absolute world coordinates captured at call time, and each
    /// axis ends on its starting value.
    /// </summary>
    void TiltEye()
    {
        LeanTween.moveY(eye, eye.transform.position.y + 30, 0.2f).setEase(LeanTweenType.easeInExpo).setDelay(0.1f);
        LeanTween.moveY(eye, eye.transform.position.y - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.3f);
        LeanTween.moveY(eye, eye.transform.position.y, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.5f);

        LeanTween.moveY(ring1, ring1.transform.position.y + 30, 0.2f).setEase(LeanTweenType.easeInExpo).setDelay(0.1f);
        LeanTween.moveY(ring1, ring1.transform.position.y - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.3f);
        LeanTween.moveY(ring1, ring1.transform.position.y, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.5f);

        LeanTween.moveY(ring2, ring2.transform.position.y + 30, 0.2f).setEase(LeanTweenType.easeInExpo).setDelay(0.1f);
        LeanTween.moveY(ring2, ring2.transform.position.y - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.3f);
        LeanTween.moveY(ring2, ring2.transform.position.y, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.5f);

        LeanTween.moveX(eye, eye.transform.position.x + 30, 0.2f).setEase(LeanTweenType.easeInExpo);
        LeanTween.moveX(eye, eye.transform.position.x - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.2f);
        LeanTween.moveX(eye, eye.transform.position.x, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.4f);

        LeanTween.moveX(ring1, ring1.transform.position.x + 30, 0.2f).setEase(LeanTweenType.easeInExpo);
        LeanTween.moveX(ring1, ring1.transform.position.x - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.2f);
        LeanTween.moveX(ring1, ring1.transform.position.x, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.4f);

        LeanTween.moveX(ring2, ring2.transform.position.x + 30, 0.2f).setEase(LeanTweenType.easeInExpo);
        LeanTween.moveX(ring2, ring2.transform.position.x - 15, 0.2f).setEase(LeanTweenType.linear).setDelay(0.2f);
        LeanTween.moveX(ring2, ring2.transform.position.x, 1f).setEase(LeanTweenType.easeOutElastic).setDelay(0.4f);
    }

    /// <summary>
    /// A hit during the ray phase counts as a stage hit, not damage: it ends the ray, restarts the
    /// volley timer and raises healthStage. Any other hit costs one healthHits point and one
    /// 1/healthHitsMax step of the life bar.
    /// </summary>
    public void HitEye()
    {
        Utils.FVO("3 boss hitpoint");
        if (attackState == "ray")
        {
            eyeSkeleton.state.SetAnimation(0, "hit eye closed", false);
            TiltEye();
            StartCoroutine(ChangeStateToRotating());
            CancelInvoke("ReleaseAllMisslesVoid");
            // First volley after releaseMissleTimeAfterRay, then one every releaseMissleTime;
            // cancelling first keeps a single schedule running.
            InvokeRepeating("ReleaseAllMisslesVoid", releaseMissleTimeAfterRay, releaseMissleTime);
            healthStage += 1;

            // Speeds rise only while the new stage is below 3. Reaching or passing 3 leaves them
            // as they are, and the cap holds the stage, and so the volley size, at 3.
            if (healthStage < 3)
            {
                IncreaseSpeed();
            }

            if (healthStage > 3)
            {
                healthStage = 3;
            }            
        }
        else
        {            
            eyeSkeleton.state.SetAnimation(0, "hit eye open", false);
            TiltEye();
            HUD.Instance.LifeBarDecrease(1f / healthHitsMax);
            healthHits--;
            if (healthHits > 0)
            {
                // Every changeHealthStageHits hits start a ray phase; with 12 hits and a step of
                // 4, that happens at 8 and at 4 remaining. If rockets are still flying the boss
                // spins instead, and Update starts the ray once they are gone.
                if (healthHits % changeHealthStageHits == 0)
                {
                    if (noRockets())
                    {
                        StartCoroutine(ChangeStateToRay());
                    }
                    else
                    {
                        attackState = "spinning";
                    }
                }
            }
            else
            {                
                // At zero hits the end sequence starts; a healthStage of 0 makes any later volley
                // empty.
                StartCoroutine(HUD.Instance.EndCoroutine(7.5f));
                StartCoroutine(DeathCoroutine());
                healthStage = 0;
            }
        }
    }

    /// <summary>
    /// bossDead stops queued launches, "stop" freezes Update, and the eye and rings unwind to 0
    /// over 0.2 s before the death animation. The rings are then redrawn as skeleton attachments,
    /// and Complete handles the fall when death ends.
    /// </summary>
    IEnumerator DeathCoroutine()
    {
        GM.Instance.startShowoff();
        bossDead = true;
        yield return new WaitForEndOfFrame();
        screen.DoBossShake(20, 0.08f, Vector3.zero);
        float ringTime = 0.2f;

        attackState = "stop";
        LeanTween.rotateZ(eye, 0, ringTime).setEase(LeanTweenType.linear);
        LeanTween.rotateZ(ring1, 0, ringTime).setEase(LeanTweenType.linear);
        LeanTween.rotateZ(ring2, 0, ringTime).setEase(LeanTweenType.linear);

        yield return new WaitForSeconds(ringTime);        
        eyeGun.transform.parent = eye.transform.Find("EyeFollower");
        eyeSkeleton.state.SetAnimation(0, "death", false);

        ring1.SetActive(false);
        ring2.SetActive(false);
        eyeSkeleton.skeleton.SetAttachment("ring1", "ring1");
        eyeSkeleton.skeleton.SetAttachment("ring2", "ring2");
    }

    /// <summary>
    /// Acts only from the ray phase. It hides the beam and its particles, resets the hit marker,
    /// restores the plain colliders and spins to 180, then reopens the eye after 0.9 s. Meanwhile
    /// "changing" blocks rotation, volleys and another transition.
    /// </summary>
    public IEnumerator ChangeStateToRotating()
    {
        if (attackState == "ray")
        {
            ray.SetActive(false);
            laserStartParticles.SetActive(false);
            laserMiddleParticles.SetActive(false);
            laserEndParticles.SetActive(false);
            hit.transform.position = hitStartPosition;
            attackState = "changing";
            eyeColliderBad.enabled = true;
            eyeColliderGood.enabled = true;
            eyeColliderBadRay.enabled = false;
            eyeColliderGoodRay.enabled = false;
            float ringTime = 0.2f;
            RotateChanges(ringTime, 180f);

            yield return new WaitForSeconds(3 * ringTime + 0.3f);
            eyeSkeleton.state.SetAnimation(0, "eye open", false);
            attackState = "rotating";            
        }
    }

    /// <summary>
    /// Acts only from rotating or spinning. Setting "changing" at once means the per-frame calls
    /// from Update's spinning branch start just one transition. Reversing the speeds makes each
    /// rotating phase turn opposite to the one before. The eye spins to 90, closes after 1.1 s and
    /// starts the looping laser 0.5 s later; the sweep begins 0.366 s after that.
    /// </summary>
    IEnumerator ChangeStateToRay()
    {
        if (attackState == "rotating" || attackState == "spinning")
        {
            attackState = "changing";
            eyeColliderBad.enabled = false;
            eyeColliderGood.enabled = false;
            eyeColliderBadRay.enabled = true;
            eyeColliderGoodRay.enabled = true;
            eyeSpeed = eyeSpeed * -1;
            ringSpeed1 = ringSpeed1 * -1;
            ringSpeed2 = ringSpeed2 * -1;
            float ringTime = 0.2f;
            RotateChanges(ringTime, 90f);

            yield return new WaitForSeconds(3 * ringTime + 0.3f + 0.2f);

            eyeSkeleton.state.SetAnimation(0, "eye close", false);

            yield return new WaitForSeconds(0.5f);
            eyeSkeleton.state.SetAnimation(0, "fire laser", true);
            yield return new WaitForSeconds(0.366f);

            attackState = "ray";            
        }
    }

    /// <summary>
    /// Rotation speeds are in degrees per second.
    /// </summary>
    void Update()
    {
        if (attackState == "rotating")
        {
            eye.transform.Rotate(Vector3.forward * Time.deltaTime * eyeSpeed);
            ring1.transform.Rotate(Vector3.forward * Time.deltaTime * ringSpeed1);
            ring2.transform.Rotate(Vector3.forward * Time.deltaTime * ringSpeed2);
        }

        if (attackState == "ray")
        {
            // The sweep runs only while the eye's Z angle, read in 0 to 360, is above 20, and then
            // holds. Example: a raySpeed of -35 takes the eye from 90 to 20 in 2 s.
            if (eye.transform.eulerAngles.z > 20)
            {
                eye.transform.Rotate(Vector3.forward * Time.deltaTime * raySpeed);
                ring1.transform.Rotate(Vector3.forward * Time.deltaTime * raySpeed);
                ring2.transform.Rotate(Vector3.forward * Time.deltaTime * raySpeed);
            }

        }

        if (attackState == "spinning")
        {
            // Spinning lasts until every rocket is gone. The spin is a fixed 420 degrees per
            // second, with ring1 turning against the other two.
            if (noRockets())
            {
                StartCoroutine(ChangeStateToRay());
            }
            else
            {
                eye.transform.Rotate(Vector3.forward * Time.deltaTime * 420);
                ring1.transform.Rotate(Vector3.forward * Time.deltaTime * -420);
                ring2.transform.Rotate(Vector3.forward * Time.deltaTime * 420);
            }            
        }
    }
}
