/*
 * Runs a two-phase boss whose head and two fists attack the teleport the player occupies. A
 * repeating GolemRoutine tick drives phase 1, and Spine animation-complete callbacks drive phase
 * 2. Phase 1 mixes fist slams and mouth shots with sweeping head lasers, counting hits on fists
 * and exposed head colliders until hitsOverall reaches zero; that sets phase2Triggered, so the
 * next tick runs ShowoffPhase2. Phase 2 cycles eye-laser patterns through attackExecution,
 * dropping the shield during the inside and outside sweeps so ColliderPhase2 can be hit until
 * hitsOverallPhase2 runs out. The busy flags leftHandAttack, rightHandAttack and headAttack are
 * set and cleared by the attack coroutines and gate every new attack through CheckCurrentAttack,
 * while many steps read the first animation name from the head's Spine state to tell what is
 * playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

/// <summary>
/// Expects child objects named Head, HandLeft, HandRight, FistLeftHit and FistLeftUp, and under
/// Head the objects LaserLeft, LaserRight, HitPosition, LaserEyeLeft, LaserEyeRight and
/// ColliderPhase2. All are looked up by path with transform.Find, so renaming any of them makes the
/// lookups fail with a null reference at run time.
/// </summary>
public class Golem : MonoBehaviour
{
    SkeletonAnimation headSkeleton;
    GameObject head;
    GameObject handLeft;
    GameObject handRight;
    GameObject laserLeft;
    GameObject laserRight;
    /// <summary>
    /// Fist start positions, read in Start before any tween moves them. DestroyedHandReturn snaps a
    /// fist back here, and the y of the left one is the resting height that both fists return to
    /// after a slam.
    /// </summary>
    Vector3 fistLeftStartPostition;
    Vector3 fistRightStartPostition;
    /// <summary>
    /// Only the y of these two markers is used, and HandDown and OneFistShow use them for both
    /// fists alike.
    /// </summary>
    Vector3 fistLeftHit;
    Vector3 fistLeftUp;
    /// <summary>
    /// Last angles written by the laser tween callbacks, so BoostLaserRotation can continue a sweep
    /// from where it currently is.
    /// </summary>
    float laserRotationLeft;
    float laserRotationRight;
    /// <summary>
    /// World position of Head/HitPosition taken in Start; LaserWorking moves a laser's Hit object
    /// back here when switching it off.
    /// </summary>
    Vector3 hitStartPosition;
    /// <summary>
    /// The Destroying flags are true while DestroyedHandReturn brings a destroyed fist back;
    /// SetHandAttack keeps that fist marked busy meanwhile and HandDown leaves its position to that
    /// routine. The Destroyed flags stay set so ShowoffPhase2 knows which fists to slide away.
    /// </summary>
    bool rightHandDestroyingAnimation;
    bool rightHandDestroyed;
    bool leftHandDestroyingAnimation;
    bool leftHandDestroyed;

    /// <summary>
    /// Phase 2 delay before each eye-laser attack; PhaseExecutionSystem shrinks it by the fraction
    /// attackTimeDecreasePhase2 on every cycle, e.g. 2 with 0.1 gives 1.8, then 1.62.
    /// </summary>
    public float attackTimePhase2;
    public float attackTimeDecreasePhase2;
    /// <summary>
    /// Number of standard attacks (fist slams and mouth shots) GolemRoutine allows before it
    /// switches to a head laser; each destroyed fist lowers it by one.
    /// </summary>
    public float changeRatio;

    /// <summary>
    /// Head hits landed during the current laser attack, reset whenever a laser starts; the second
    /// such hit ends that laser early.
    /// </summary>
    int hitsOneAttackHead;
    /// <summary>
    /// Remaining phase 1 hits over both fists and the head together; every phase 1 hit lowers it
    /// and reaching zero leads to phase 2. The two Max fields keep the starting counts so HitGolem
    /// can size one life bar step.
    /// </summary>
    int hitsOverall;
    int hitsOverallMax;
    int hitsOverallMaxPhase2;
    /// <summary>
    /// Standard attacks since the last head laser, compared against changeRatio in GolemRoutine;
    /// each laser resets it to zero.
    /// </summary>
    int sumHandAttacks;

    public Teleports teleports;
    public GameObject mouthShotPrefab;
    /// <summary>
    /// Set from the inspector or forced to 1 in Awake; a nonzero value is written into the stored
    /// boss phase before Start reads it.
    /// </summary>
    public int phase;
    /// <summary>
    /// Key into attackExecution naming the phase 2 attack most recently started; it has to hold a
    /// valid key before PhaseExecutionSystem runs.
    /// </summary>
    string lastAttack;
    /// <summary>
    /// While true, Update spins both eye bones every frame.
    /// </summary>
    bool discoRotation;
    public GameObject explosionParticlesPrefab;
    /// <summary>
    /// Set when phase 2 hits run out; it keeps the shield from coming back and lets Complete play
    /// the death animation instead of starting another attack.
    /// </summary>
    bool isDead;

    /// <summary>
    /// Set once phase 1 hits are used up; the next GolemRoutine tick that finds the head idle
    /// starts ShowoffPhase2.
    /// </summary>
    bool phase2Triggered;
    /// <summary>
    /// Busy flags per body part, set when an attack on that part starts and cleared when it ends;
    /// CheckCurrentAttack reads them before any new attack.
    /// </summary>
    bool leftHandAttack;
    bool rightHandAttack;
    bool headAttack;

    /// <summary>
    /// The Normal group is used as it is; AppendParameters copies one of the other three groups
    /// over these fields depending on the mode and the plus setting.
    /// </summary>
    [Header("Normal")]
    public bool allowSimultaneousAttack;
    public float attackTime;
    public float attackTimeDecrease;
    public int hitsFistLeft;
    public int hitsFistRight;
    public int hitsHead;
    public int hitsOverallPhase2;
    public float discoRotationSpeed;
    public float discoRotationSpeedIncrease;
    public float discoRotationTime;
    [Header("Normal Plus")]
    public bool allowSimultaneousAttackPlus;
    public float attackTimePlus;
    public float attackTimeDecreasePlus;
    public int hitsFistLeftPlus;
    public int hitsFistRightPlus;
    public int hitsHeadPlus;
    public int hitsOverallPhase2Plus;
    public float discoRotationSpeedPlus;
    public float discoRotationSpeedIncreasePlus;
    public float discoRotationTimePlus;
    [Header("RQ")]
    public bool allowSimultaneousAttackRQ;
    public float attackTimeRQ;
    public float attackTimeDecreaseRQ;
    public int hitsFistLeftRQ;
    public int hitsFistRightRQ;
    public int hitsHeadRQ;
    public int hitsOverallPhase2RQ;
    public float discoRotationSpeedRQ;
    public float discoRotationSpeedIncreaseRQ;
    public float discoRotationTimeRQ;
    [Header("RQ Plus")]
    public bool allowSimultaneousAttackRQPlus;
    public float attackTimeRQPlus;
    public float attackTimeDecreaseRQPlus;
    public int hitsFistLeftRQPlus;
    public int hitsFistRightRQPlus;
    public int hitsHeadRQPlus;
    public int hitsOverallPhase2RQPlus;
    public float discoRotationSpeedRQPlus;
    public float discoRotationSpeedIncreaseRQPlus;
    public float discoRotationTimeRQPlus;

    /// <summary>
    /// Fixed cycle of phase 2 attacks where each key maps to the attack that follows it: starting
    /// from inside the order is rotation1, outside, rotation2, then inside again. rotation1 and
    /// rotation2 both run TwoDirectionsRotation.
    /// </summary>
    Dictionary<string, string>
    attackExecution = new Dictionary<string, string>() {
        { "inside", "rotation1" },
        { "rotation1", "outside" },
        { "outside", "rotation2" },
        { "rotation2", "inside" },
    };



    /// <summary>
    /// When getStageId() returns 5 the boss starts in phase 1 rather than with the intro. Any
    /// nonzero phase is stored with setBossPhase before Start runs, so Start's phase checks see it.
    /// </summary>
    void Awake()
    {
        if (GM.Instance.getStageId() == 5)
        {
            phase = 1;
        }
        if (phase != 0)
        {
            GM.Instance.setBossPhase(phase);
        }
        // The component is switched on here when a nonzero boss phase is stored; with phase 0 its
        // enabled state is left as it was.
        if (GM.Instance.getBossPhase() != 0)
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Overwrites the Normal fields with the Plus, RQ or RQ Plus group. The three checks exclude
    /// each other, and normal mode without plus matches none of them and keeps the Normal values.
    /// This must run before Start sums the hit totals and passes attackTime to InvokeRepeating.
    /// </summary>
    void AppendParameters()
    {
        if (GM.Instance.getMode() == GM.Modes.normal && PM.Instance.isPlus() == true)
        {
            allowSimultaneousAttack = allowSimultaneousAttackPlus;
            attackTime = attackTimePlus;
            attackTimeDecrease = attackTimeDecreasePlus;
            hitsFistLeft = hitsFistLeftPlus;
            hitsFistRight = hitsFistRightPlus;
            hitsHead = hitsHeadPlus;
            hitsOverallPhase2 = hitsOverallPhase2Plus;
            discoRotationSpeed = discoRotationSpeedPlus;
            discoRotationSpeedIncrease = discoRotationSpeedIncreasePlus;
            discoRotationTime = discoRotationTimePlus;
        }
        if (GM.Instance.getMode() == GM.Modes.hardcore && PM.Instance.isPlus() == false)
        {
            allowSimultaneousAttack = allowSimultaneousAttackRQ;
            attackTime = attackTimeRQ;
            attackTimeDecrease = attackTimeDecreaseRQ;
            hitsFistLeft = hitsFistLeftRQ;
            hitsFistRight = hitsFistRightRQ;
            hitsHead = hitsHeadRQ;
            hitsOverallPhase2 = hitsOverallPhase2RQ;
            discoRotationSpeed = discoRotationSpeedRQ;
            discoRotationSpeedIncrease = discoRotationSpeedIncreaseRQ;
            discoRotationTime = discoRotationTimeRQ;
        }
        if (GM.Instance.getMode() == GM.Modes.hardcore && PM.Instance.isPlus() == true)
        {
            allowSimultaneousAttack = allowSimultaneousAttackRQPlus;
            attackTime = attackTimeRQPlus;
            attackTimeDecrease = attackTimeDecreaseRQPlus;
            hitsFistLeft = hitsFistLeftRQPlus;
            hitsFistRight = hitsFistRightRQPlus;
            hitsHead = hitsHeadRQPlus;
            hitsOverallPhase2 = hitsOverallPhase2RQPlus;
            discoRotationSpeed = discoRotationSpeedRQPlus;
            discoRotationSpeedIncrease = discoRotationSpeedIncreaseRQPlus;
            discoRotationTime = discoRotationTimeRQPlus;
        }
    }

    /// <summary>
    /// Order matters: parameters are chosen before the hit totals are summed, and the child objects
    /// are found before any coroutine or Spine handler can use them.
    /// </summary>
    void Start()
    {
        HUD.Instance.BossStageReached = 5;
        AppendParameters();

        head = transform.Find("Head").gameObject;
        headSkeleton = head.GetComponent<SkeletonAnimation>();
        handLeft = transform.Find("HandLeft").gameObject;
        handRight = transform.Find("HandRight").gameObject;
        laserLeft = head.transform.Find("LaserLeft").gameObject;
        laserRight = head.transform.Find("LaserRight").gameObject;
        hitStartPosition = head.transform.Find("HitPosition").position;
        // Spine handlers: the hand events toggle each fist's hit collider, ColliderActivation
        // switches the head laser collider tags, and Complete drives the phase changes and the
        // phase 2 attack cycle.
        handLeft.GetComponent<SkeletonAnimation>().state.Event += HandEventLeft;
        handRight.GetComponent<SkeletonAnimation>().state.Event += HandEventRight;
        headSkeleton.state.Complete += Complete;
        headSkeleton.state.Event += ColliderActivation;

        fistLeftStartPostition = handLeft.transform.position;
        fistRightStartPostition = handRight.transform.position;
        fistLeftHit = transform.Find("FistLeftHit").position;
        fistLeftUp = transform.Find("FistLeftUp").position;

        // Example: 3 left, 3 right and 4 head hits give hitsOverall 10, so each phase 1 hit takes
        // 0.1 off the life bar in HitGolem.
        hitsOverall = hitsFistLeft + hitsFistRight + hitsHead;
        hitsOverallMax = hitsOverall;
        hitsOverallMaxPhase2 = hitsOverallPhase2;

        StartCoroutine(BossRendererActive());

        // Phase 0 plays the intro. Complete catches the end of showoff start, then starts
        // GolemRoutine and sets phase 1.
        if (GM.Instance.getBossPhase() == 0)
        {
            Utils.FSound("golem showoff");
            headSkeleton.state.SetAnimation(0, "showoff start", false);
            Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position);
            StartCoroutine(HandsShowoffRoutine());
        }

        // Starting directly in phase 1 skips the intro and ticks GolemRoutine every attackTime
        // seconds, beginning after 2 seconds.
        if (GM.Instance.getBossPhase() == 1)
        {
            AudioManager.Instance.GetComponent<MusicManager>().LevelStartBossTransition();
            InvokeRepeating("GolemRoutine", 2f, attackTime);
            teleports.ShowTeleports();
        }

        // Starting directly in phase 2 hides the fists, enables the head collider and begins the
        // cycle at inside, so PhaseExecutionSystem picks rotation1 next.
        if (GM.Instance.getBossPhase() == 2)
        {
            SetHeadSlots();
            handLeft.SetActive(false);
            handRight.SetActive(false);
            head.transform.Find("ColliderPhase2").GetComponent<PolygonCollider2D>().enabled = true;
            lastAttack = "inside";
            StartCoroutine(TwoDirectionsInside());
            teleports.ShowTeleports();
        }
    }

    /// <summary>
    /// Intro slam for one fist after the given delay: rise to fistLeftUp.y in 0.5 s, drop to
    /// fistLeftHit.y in 0.3 s, sound and shake on landing, rest 1 s, then rise back to the resting
    /// y in 0.5 s.
    /// </summary>
    IEnumerator OneFistShow(GameObject fist, float delay)
    {
        yield return new WaitForSeconds(delay);

        float beforeTime = 0.5f;
        LeanTween.moveY(fist, fistLeftUp.y, beforeTime).setEase(LeanTweenType.easeOutExpo);
        yield return new WaitForSeconds(beforeTime);

        float hitTime = 0.3f;
        LeanTween.moveY(fist, fistLeftHit.y, hitTime).setEase(LeanTweenType.easeInExpo);

        float waitTimeLand = 1f;
        yield return new WaitForSeconds(hitTime);
        Utils.FSound("outro ground blocks");
        Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.3f, Camera.main.transform.position);
        yield return new WaitForSeconds(waitTimeLand);

        float backTime = 0.5f;
        LeanTween.moveY(fist, fistLeftStartPostition.y, backTime).setEase(LeanTweenType.easeOutExpo);
    }

    /// <summary>
    /// The fists start 400 units outside their places. After the teleports appear they slide back
    /// in over 1 s each, at 1 s and 2 s, and slam alternately at 2.5, 3.5, 4.5 and 5.5 s. These
    /// coroutines run in parallel, so all delays count from the same moment, and play begins 7.5 s
    /// after it, 11 s after the intro starts.
    /// </summary>
    IEnumerator HandsShowoffRoutine()
    {
        float differenceX = 400;

        handLeft.transform.position += new Vector3(-differenceX, 0, 0);
        handRight.transform.position += new Vector3(differenceX, 0, 0);

        float generalDelay = 3.5f;
        yield return new WaitForSeconds(generalDelay);
        teleports.ShowTeleports();
        LeanTween.moveX(handLeft, handLeft.transform.position.x + differenceX, 1f).setDelay(1f).setEase(LeanTweenType.easeInQuart);
        LeanTween.moveX(handRight, handRight.transform.position.x - differenceX, 1f).setDelay(2f).setEase(LeanTweenType.easeInQuart);
        StartCoroutine(OneFistShow(handLeft, 2.5f));
        StartCoroutine(OneFistShow(handRight, 3.5f));
        StartCoroutine(OneFistShow(handLeft, 4.5f));
        StartCoroutine(OneFistShow(handRight, 5.5f));

        float playerDelay = 7.5f;
        yield return new WaitForSeconds(playerDelay);
        GM.Instance.setState("play");
        Utils.Player().GetComponent<SkeletonAnimation>().state.SetAnimation(0, "idle 2", false);
    }

    /// <summary>
    /// Turns the three mesh renderers on after the next physics step rather than during Start
    /// itself.
    /// </summary>
    IEnumerator BossRendererActive()
    {
        yield return new WaitForFixedUpdate();
        head.GetComponent<MeshRenderer>().enabled = true;
        handLeft.GetComponent<MeshRenderer>().enabled = true;
        handRight.GetComponent<MeshRenderer>().enabled = true;
    }

    /// <summary>
    /// Resets every head slot to the setup pose; only while the stored boss phase is 2 does it also
    /// hide the face, jaw and brow attachments and show the back shield.
    /// </summary>
    void SetHeadSlots()
    {
        headSkeleton.skeleton.SetSlotsToSetupPose();

        if (GM.Instance.getBossPhase() == 2)
        {
            headSkeleton.skeleton.SetAttachment("Face_Front_L", null);
            headSkeleton.skeleton.SetAttachment("Face_Front_R", null);
            headSkeleton.skeleton.SetAttachment("Jaw", null);
            headSkeleton.skeleton.SetAttachment("L_Brow", null);
            headSkeleton.skeleton.SetAttachment("R_Brow", null);
            headSkeleton.skeleton.SetAttachment("Shield_Back", "Shield_Back");
        }
    }

    /// <summary>
    /// With allowSimultaneousAttack only the named part must be idle, so a fist can slam while the
    /// head fires; otherwise every part must be idle. An unknown type gives true in the first mode.
    /// </summary>
    bool CheckCurrentAttack(string type)
    {
        bool result = true;
        if (allowSimultaneousAttack == true)
        {
            if (type == "left")
            {
                result = !leftHandAttack;
            }
            else if (type == "right")
            {
                result = !rightHandAttack;
            }
            else if (type == "head")
            {
                result = !headAttack;
            }
        }
        else
        {
            result = !leftHandAttack && !rightHandAttack && !headAttack;
        }
        return result;
    }

    /// <summary>
    /// Picks the attack for the teleport the player stands on: 1 is the left fist, 3 the right fist
    /// and 2 the mouth shot. Any other value or a busy part starts nothing.
    /// </summary>
    void StandardAttack(int currentTeleport)
    {
        if (currentTeleport == 1 && CheckCurrentAttack("left"))
        {
            StartCoroutine(HandDown(handLeft));
        }
        if (currentTeleport == 3 && CheckCurrentAttack("right"))
        {
            StartCoroutine(HandDown(handRight));
        }
        if (currentTeleport == 2 && CheckCurrentAttack("head"))
        {
            StartCoroutine(MouthAttack());
        }
    }

    /// <summary>
    /// Repeating tick. While sumHandAttacks is below changeRatio it runs standard attacks; after
    /// that it fires the laser matching the teleport as long as head hits remain. Once the head is
    /// spent it falls back to mouth shots and fist slams. Example: a changeRatio of 3 gives three
    /// standard attacks, then a laser, which resets the count.
    /// </summary>
    void GolemRoutine()
    {
        if (GM.Instance.getState() == GM.States.play && phase2Triggered == false)
        {
            int currentTeleport = teleports.currentTeleport;

            if (sumHandAttacks < changeRatio)
            {
                StandardAttack(currentTeleport);
            }
            else if (currentTeleport == 1 && hitsHead > 0 && CheckCurrentAttack("head"))
            {
                StartCoroutine(LaserAttackLeft());
            }
            else if (currentTeleport == 3 && hitsHead > 0 && CheckCurrentAttack("head"))
            {
                StartCoroutine(LaserAttackRight());
            }
            else if (currentTeleport == 2 && hitsHead > 0 && CheckCurrentAttack("head"))
            {
                StartCoroutine(BeforeLaser());
            }
            else if (currentTeleport == 2 && hitsHead == 0 && CheckCurrentAttack("head"))
            {
                StartCoroutine(MouthAttack());
            }
            else
            if (hitsHead == 0)
            {
                StandardAttack(currentTeleport);
            }
        }
        else if (phase2Triggered == true && headAttack == false)
        {
            StartCoroutine(ShowoffPhase2());
        }
    }

    /// <summary>
    /// Ends a head laser early, acting only while a laser loop is the first animation in the head
    /// state. It cancels every LeanTween on this object, including the running sweep, and turns the
    /// laser off. It then swings the profile bone from its last angle to 90 (left) or 0 (right) in
    /// 0.2 s and plays the matching after-fire animation, whose event and completion handle the
    /// cleanup.
    /// </summary>
    IEnumerator BoostLaserRotation()
    {
        if (headSkeleton.state.ToString().Split(',')[0] == "before fire left phase 1 loop" || headSkeleton.state.ToString().Split(',')[0] == "before fire right phase 1 loop")
        {
            LeanTween.cancel(gameObject);
            float boostRotationTime = 0.2f;
            if (headSkeleton.state.ToString().Split(',')[0] == "before fire left phase 1 loop")
            {
                LaserWorking(laserLeft, false);
                LeanTween.value(gameObject, LaserHeadRotationLeft, laserRotationLeft, 90, boostRotationTime).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(boostRotationTime);
                headSkeleton.state.SetAnimation(0, "after fire left phase 1", false);
            }
            else if (headSkeleton.state.ToString().Split(',')[0] == "before fire right phase 1 loop")
            {
                LaserWorking(laserRight, false);
                LeanTween.value(gameObject, LaserHeadRotationRight, laserRotationRight, 0, boostRotationTime).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(boostRotationTime);
                headSkeleton.state.SetAnimation(0, "after fire right phase 1", false);
            }
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Spawns the hit particles for 3 s and plays the hit reaction on track 2, so the attack
    /// animation on track 0 keeps running.
    /// </summary>
    public void ExplosionParticles(Vector3 particlePosition, string hitAnimation)
    {
        GameObject explosionParticles = Instantiate(explosionParticlesPrefab, particlePosition, explosionParticlesPrefab.transform.rotation);
        Destroy(explosionParticles, 3);
        headSkeleton.state.SetAnimation(2, hitAnimation, false);
    }

    /// <summary>
    /// Brings a destroyed fist back on screen, and lowering changeRatio makes lasers come after
    /// fewer standard attacks. After 1.5 s the fist is marked busy so no new slam picks it, placed
    /// 400 units outside its start position on its own side, reset and slid in over 1 s. It is then
    /// freed, and later slams skip the hitpoint animations because its hit count is no longer
    /// positive.
    /// </summary>
    IEnumerator DestroyedHandReturn(string handName)
    {
        changeRatio -= 1;

        if (handName == "HandRight")
        {
            rightHandDestroyed = true;
            rightHandDestroyingAnimation = true;
            yield return new WaitForSeconds(1.5f);
            rightHandAttack = true;

            float differenceX = 400;
            handRight.transform.position = fistRightStartPostition;
            handRight.transform.position += new Vector3(differenceX, 0, 0);
            handRight.GetComponent<SkeletonAnimation>().skeleton.SetSlotsToSetupPose();
            handRight.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "hand destroyed", false);
            LeanTween.moveX(handRight, handRight.transform.position.x - differenceX, 1f).setEase(LeanTweenType.easeInQuart);
            yield return new WaitForSeconds(1f);
            rightHandAttack = false;
            rightHandDestroyingAnimation = false;
        }
        else
        {
            leftHandDestroyed = true;
            leftHandDestroyingAnimation = true;
            yield return new WaitForSeconds(1.5f);
            leftHandAttack = true;

            // The left side uses -400, so subtracting it in moveX slides the fist 400 units right,
            // back to its start position.
            float differenceX = -400;
            handLeft.transform.position = fistLeftStartPostition;
            handLeft.transform.position += new Vector3(differenceX, 0, 0);
            handLeft.GetComponent<SkeletonAnimation>().skeleton.SetSlotsToSetupPose();
            handLeft.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "hand destroyed", false);
            LeanTween.moveX(handLeft, handLeft.transform.position.x - differenceX, 1f).setEase(LeanTweenType.easeInQuart);
            yield return new WaitForSeconds(1f);
            leftHandAttack = false;
            leftHandDestroyingAnimation = false;
        }
    }

    /// <summary>
    /// Phase 1 damage. Every call lowers hitsOverall, whichever part was hit. A fist whose own
    /// count reaches zero explodes and loses all three of its colliders, then either triggers phase
    /// 2 when nothing is left overall or starts DestroyedHandReturn.
    /// </summary>
    public void DecreaseHealth(string colliderName, Vector3 particlePosition)
    {
        hitsOverall -= 1;

        if (colliderName == "HandRight")
        {
            hitsFistRight -= 1;
            // The explosion child is switched on for every fist hit, not only the last one.
            handRight.transform.Find("HandCollider/SelfExplosion").gameObject.SetActive(true);
            if (hitsFistRight <= 0)
            {
                handRight.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "hand explosion", false);
                handRight.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = false;
                HandColliders(handRight, false);
                if (hitsOverall <= 0)
                {
                    phase2Triggered = true;
                }
                else
                {
                    StartCoroutine(DestroyedHandReturn(colliderName));
                }
            }
        }

        else if (colliderName == "HandLeft")
        {
            hitsFistLeft -= 1;
            handLeft.transform.Find("HandCollider/SelfExplosion").gameObject.SetActive(true);
            if (hitsFistLeft <= 0)
            {
                handLeft.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "hand explosion", false);
                handLeft.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = false;
                HandColliders(handLeft, false);
                if (hitsOverall <= 0)
                {
                    phase2Triggered = true;
                }
                else
                {
                    StartCoroutine(DestroyedHandReturn(colliderName));
                }
            }
        }

        else if (colliderName == "LaserHead")
        {
            hitsHead -= 1;
            attackTime *= 1f - attackTimeDecrease;
            hitsOneAttackHead += 1;

            // A second hit in one laser, the last head hit or the last overall hit stops the
            // current laser through BoostLaserRotation.
            if (hitsOneAttackHead == 2 || hitsHead <= 0 || hitsOverall <= 0)
            {
                StartCoroutine(BoostLaserRotation());
            }

            // Particles and the hit reaction appear only while a laser loop is the first animation
            // in the head state.
            if (headSkeleton.state.ToString().Split(',')[0] == "before fire right phase 1 loop")
            {
                ExplosionParticles(particlePosition, "hitpoint hit r profile");
            }
            else if (headSkeleton.state.ToString().Split(',')[0] == "before fire left phase 1 loop")
            {
                ExplosionParticles(particlePosition, "hitpoint hit l profile");
            }
        }
    }

    /// <summary>
    /// Phase 2 damage: each hit shows particles and the front hit reaction. At zero the boss is
    /// marked dead, the hitpoint track is cleared and both eye lasers are turned off. Because
    /// isDead is already set, that switch-off disables ColliderPhase2 rather than restoring the
    /// shield, and the back art changes to its broken version. The death animation waits for
    /// Complete.
    /// </summary>
    public void DecreaseHealthPhase2(string colliderName, Vector3 particlePosition)
    {
        ExplosionParticles(particlePosition, "hitpoint hit front");
        hitsOverallPhase2 -= 1;
        if (hitsOverallPhase2 <= 0)
        {
            Camera.main.GetComponent<CameraScript>().DoBossShake(15f, 0.1f, Camera.main.transform.position);
            headSkeleton.state.ClearTrack(1);
            isDead = true;
            StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), false, false));
            StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), false, false));
            GM.Instance.setState("moveStage");
            headSkeleton.skeleton.SetAttachment("Back", "Broken_Back");
            headSkeleton.skeleton.SetAttachment("Top_Hitpoint_Overlay", null);
        }
    }

    /// <summary>
    /// Entry point for hits: routes to the handler for the current boss phase and takes one hit's
    /// share off the life bar. The cast makes the division floating point, e.g. a maximum of 20
    /// removes 0.05 per hit.
    /// </summary>
    public void HitGolem(string colliderName, Vector3 particlePosition)
    {
        Utils.FVO("4 boss hitpoint");
        if (GM.Instance.getBossPhase() == 1)
        {
            DecreaseHealth(colliderName, particlePosition);
            HUD.Instance.LifeBarDecrease((float)1 / hitsOverallMax);
        }
        if (GM.Instance.getBossPhase() == 2)
        {
            DecreaseHealthPhase2(colliderName, particlePosition);
            HUD.Instance.LifeBarDecrease((float)1 / hitsOverallMaxPhase2);
        }
    }

    /// <summary>
    /// Called from Complete after each phase 2 attack ends. It first shortens the phase 2 delay,
    /// then starts the attack that follows lastAttack in attackExecution and advances lastAttack to
    /// it. A lastAttack that is not a key makes the dictionary lookup throw.
    /// </summary>
    void PhaseExecutionSystem()
    {
        attackTimePhase2 *= 1f - attackTimeDecreasePhase2;
        if (attackExecution[lastAttack] == "rotation1")
        {
            StartCoroutine(TwoDirectionsRotation());
        }
        else if (attackExecution[lastAttack] == "outside")
        {
            StartCoroutine(TwoDirectionsOutside());
        }
        else if (attackExecution[lastAttack] == "rotation2")
        {
            StartCoroutine(TwoDirectionsRotation());
        }
        else if (attackExecution[lastAttack] == "inside")
        {
            StartCoroutine(TwoDirectionsInside());
        }
        lastAttack = attackExecution[lastAttack];
    }

    /// <summary>
    /// Eye lasers sweep from the sides inward: the left eye from -45 to 15 and the right eye
    /// mirrored from 45 to -15, over 2 s after a 0.5 s delay. Because these LaserEyeWorking calls
    /// pass isRotationAttack false, the shield drops while the lasers are on and returns when they
    /// stop.
    /// </summary>
    IEnumerator TwoDirectionsOutside()
    {
        yield return new WaitForSeconds(attackTimePhase2);
        headSkeleton.state.SetAnimation(0, "before fire two outside", false);
        headSkeleton.state.AddAnimation(0, "fire two directions loop", true, 0f);

        float startTime = 3.5f;
        yield return new WaitForSeconds(startTime);

        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), true, false));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), true, false));

        float delayTime = 0.5f;
        float rotationTime = 2f;
        float startRotation = -45;
        float endRotation = 15;
        headSkeleton.skeleton.FindBone("l eye").rotation = startRotation;
        LeanTween.value(gameObject, LaserEyeRotationLeft, startRotation, endRotation, rotationTime).setEase(LeanTweenType.linear).setDelay(delayTime);
        headSkeleton.skeleton.FindBone("r eye").rotation = -startRotation;
        LeanTween.value(gameObject, LaserEyeRotationRight, -startRotation, -endRotation, rotationTime).setEase(LeanTweenType.linear).setDelay(delayTime);

        // Waiting 4.1 s holds the lasers at their end angles for 1.6 s after the 2.5 s sweep
        // finishes.
        float waitTime = 2.1f;
        yield return new WaitForSeconds(rotationTime + waitTime);
        // When this animation completes, Complete calls PhaseExecutionSystem for the next attack.
        headSkeleton.state.SetAnimation(0, "after fire two outside", false);
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), false, false));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), false, false));
    }

    /// <summary>
    /// The speed grows in size by discoRotationSpeedIncrease each time and gets a random sign,
    /// since Random.Range with ints returns 0 or 1; e.g. 90 plus 10 gives 100 or -100. The lasers
    /// start with isRotationAttack true, so the shield stays on. The eyes start 270 degrees apart
    /// and Update turns both by the same amount, keeping that gap for discoRotationTime seconds.
    /// </summary>
    IEnumerator TwoDirectionsRotation()
    {
        yield return new WaitForSeconds(attackTimePhase2);
        discoRotationSpeed = Mathf.Abs(discoRotationSpeed) + discoRotationSpeedIncrease;
        if (Random.Range(0, 2) == 0)
        {
            discoRotationSpeed *= -1;
        }
        headSkeleton.state.SetAnimation(0, "before fire two rotation", false);

        float startTime = 2.1f;
        yield return new WaitForSeconds(startTime);

        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), true, true));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), true, true));

        float startAdjustment = 45f;
        float startRotationLeft = startAdjustment;
        float startRotationRight = 270 + startAdjustment;
        headSkeleton.skeleton.FindBone("l eye").rotation = startRotationLeft;
        headSkeleton.skeleton.FindBone("r eye").rotation = startRotationRight;

        float beforeRotationTime = 1f;
        yield return new WaitForSeconds(beforeRotationTime);
        discoRotation = true;
        yield return new WaitForSeconds(discoRotationTime);
        discoRotation = false;
        headSkeleton.state.SetAnimation(0, "after fire two rotation", false);
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), false, true));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), false, true));
    }

    /// <summary>
    /// Sweep from inside outward: the left eye from 220 to 158 and the right eye mirrored from -220
    /// to -158. Timing and shield handling match TwoDirectionsOutside, but no loop animation is
    /// queued.
    /// </summary>
    IEnumerator TwoDirectionsInside()
    {
        yield return new WaitForSeconds(attackTimePhase2);
        headSkeleton.state.SetAnimation(0, "before fire two inside", false);

        float startTime = 3.5f;
        yield return new WaitForSeconds(startTime);

        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), true, false));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), true, false));

        float delayTime = 0.5f;
        float rotationTime = 2f;
        float startRotation = 220;
        float endRotation = 158;
        headSkeleton.skeleton.FindBone("l eye").rotation = startRotation;
        LeanTween.value(gameObject, LaserEyeRotationLeft, startRotation, endRotation, rotationTime).setEase(LeanTweenType.linear).setDelay(delayTime);
        headSkeleton.skeleton.FindBone("r eye").rotation = -startRotation;
        LeanTween.value(gameObject, LaserEyeRotationRight, -startRotation, -endRotation, rotationTime).setEase(LeanTweenType.linear).setDelay(delayTime);

        float waitTime = 2.1f;
        yield return new WaitForSeconds(rotationTime + waitTime);
        headSkeleton.state.SetAnimation(0, "after fire two inside", false);
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), false, false));
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), false, false));
    }

    /// <summary>
    /// Laser with a warning: after 2.25 s of the angry animation it reads the teleport again, so
    /// the laser targets where the player stands at that moment.
    /// </summary>
    IEnumerator BeforeLaser()
    {
        headAttack = true;

        float angryTime = 2.25f;
        headSkeleton.state.SetAnimation(0, "before fire angry", false);
        yield return new WaitForSeconds(angryTime);

        int currentTeleport = teleports.currentTeleport;

        if (currentTeleport == 1)
        {
            StartCoroutine(LaserAttackLeft());
        }
        else if (currentTeleport == 2)
        {
            LaserAttackMiddle();
        }
        else if (currentTeleport == 3)
        {
            StartCoroutine(LaserAttackRight());
        }
    }

    /// <summary>
    /// Calls the player's DeathCollider at KillColliders/15_M directly with the left eye's hit
    /// collider, then turns both eye lasers on at the mirrored angles 135 and -135.
    /// </summary>
    void LaserAttackMiddle()
    {
        Utils.Player().transform.Find("KillColliders/15_M").GetComponent<DeathCollider>().AdditionalTriggerEnter2D(head.transform.Find("LaserEyeLeft/Hit/HitCollider").GetComponent<BoxCollider2D>());
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeLeft"), true, false));
        headSkeleton.skeleton.FindBone("l eye").rotation = 135;
        StartCoroutine(LaserEyeWorking(head.transform.Find("LaserEyeRight"), true, false));
        headSkeleton.skeleton.FindBone("r eye").rotation = -135;
    }

    /// <summary>
    /// Shield control for phase 2. Opening hides the shield art, tags ColliderPhase2 GolemHand, and
    /// on track 1 plays shield off and then loops hitpoint front. Closing tags it GolemHandBad and
    /// plays shield on; once isDead is set the collider is disabled instead.
    /// </summary>
    void WorkingColliderPhase2(bool isWorking)
    {
        if (isWorking == true)
        {
            headSkeleton.skeleton.SetAttachment("Shield_Back", null);
            head.transform.Find("ColliderPhase2").GetComponent<PolygonCollider2D>().gameObject.tag = "GolemHand";
            headSkeleton.state.SetAnimation(1, "shield off", false);
            headSkeleton.state.AddAnimation(1, "hitpoint front", true, 0f);
        }
        else
        {
            if (isDead == false)
            {
                headSkeleton.skeleton.SetAttachment("Shield_Back", "Shield_Back");
                head.transform.Find("ColliderPhase2").GetComponent<PolygonCollider2D>().gameObject.tag = "GolemHandBad";
                headSkeleton.state.SetAnimation(1, "shield on", false);
            }
            else
            {
                head.transform.Find("ColliderPhase2").GetComponent<PolygonCollider2D>().enabled = false;
            }
        }
    }


    /// <summary>
    /// Switches an eye laser in two steps: Ray and Hit after the next physics step, then the
    /// particle objects at the end of that frame. Only calls in boss phase 2 with isRotationAttack
    /// false also change the shield.
    /// </summary>
    IEnumerator LaserEyeWorking(Transform eye, bool isWorking, bool isRotationAttack)
    {
        yield return new WaitForFixedUpdate();
        eye.transform.Find("Ray").gameObject.SetActive(isWorking);
        eye.transform.Find("Hit").gameObject.SetActive(isWorking);

        yield return new WaitForEndOfFrame();
        eye.transform.Find("LaserEye/RayStart/LaserStartParticles").gameObject.SetActive(isWorking);
        eye.transform.Find("Hit/LaserEndParticles").gameObject.SetActive(isWorking);
        if (GM.Instance.getBossPhase() == 2 && isRotationAttack == false)
        {
            WorkingColliderPhase2(isWorking);
        }
    }

    /// <summary>
    /// Switches a head laser at once; switching off also moves its Hit object back to
    /// hitStartPosition so the next use starts from there.
    /// </summary>
    void LaserWorking(GameObject laserHead, bool isWorking)
    {
        laserHead.transform.Find("Ray").gameObject.SetActive(isWorking);
        laserHead.transform.Find("LaserHead/RayStart/LaserStartParticles").gameObject.SetActive(isWorking);
        laserHead.transform.Find("Hit/LaserEndParticles").gameObject.SetActive(isWorking);
        laserHead.transform.Find("Hit").gameObject.SetActive(isWorking);

        if (isWorking == false)
        {
            laserHead.transform.Find("Hit").position = hitStartPosition;
        }
    }

    /// <summary>
    /// Enables or disables both profile colliders of a head laser; a laser attack turns them on,
    /// and Complete turns both sides off after an after-fire animation.
    /// </summary>
    void HeadColliders(GameObject laserHead, bool areEnabled)
    {
        laserHead.transform.Find("LaserHead/HeadColliderGood").GetComponent<PolygonCollider2D>().enabled = areEnabled;
        laserHead.transform.Find("LaserHead/HeadColliderBad").GetComponent<PolygonCollider2D>().enabled = areEnabled;
    }

    /// <summary>
    /// Toggles the two harmful colliders of a fist for the length of a slam.
    /// </summary>
    void HandColliders(GameObject fist, bool areEnabled)
    {
        fist.transform.Find("HandColliderBadDown").GetComponent<PolygonCollider2D>().enabled = areEnabled;
        fist.transform.Find("HandColliderBadUp").GetComponent<PolygonCollider2D>().enabled = areEnabled;
    }

    /// <summary>
    /// LeanTween value callbacks: they set the bone angle each frame and keep the last value for
    /// BoostLaserRotation.
    /// </summary>
    void LaserHeadRotationLeft(float rotation)
    {
        headSkeleton.skeleton.FindBone("Profile L").rotation = rotation;
        laserRotationLeft = rotation;
    }

    void LaserHeadRotationRight(float rotation)
    {
        headSkeleton.skeleton.FindBone("Profile R").rotation = rotation;
        laserRotationRight = rotation;
    }

    /// <summary>
    /// Eye bone callbacks used by the sweeping phase 2 lasers.
    /// </summary>
    void LaserEyeRotationLeft(float rotation)
    {
        headSkeleton.skeleton.FindBone("l eye").rotation = rotation;
    }

    void LaserEyeRotationRight(float rotation)
    {
        headSkeleton.skeleton.FindBone("r eye").rotation = rotation;
    }

    /// <summary>
    /// Spine event handler on the head. hitpoint activate during a before-fire animation retags
    /// that side's good collider GolemHand and loops its hitpoint animation on track 1. hitpoint
    /// deactivate during after-fire tags it back, clears track 1 and turns the laser off. The
    /// activate check compares the whole state string, while the deactivate check compares only its
    /// first entry.
    /// </summary>
    public void ColliderActivation(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "hitpoint activate")
        {
            if (state.ToString() == "before fire right phase 1")
            {
                laserRight.transform.Find("LaserHead/HeadColliderGood").gameObject.tag = "GolemHand";
                headSkeleton.state.SetAnimation(1, "hitpoint r profile", true);
            }
            else if (state.ToString() == "before fire left phase 1")
            {
                laserLeft.transform.Find("LaserHead/HeadColliderGood").gameObject.tag = "GolemHand";
                headSkeleton.state.SetAnimation(1, "hitpoint l profile", true);
            }
        }
        else if (e.ToString() == "hitpoint deactivate")
        {
            if (state.ToString().Split(',')[0] == "after fire right phase 1")
            {
                laserRight.transform.Find("LaserHead/HeadColliderGood").gameObject.tag = "GolemHandBad";
                headSkeleton.state.ClearTrack(1);
                LaserWorking(laserRight, false);
            }
            else if (state.ToString().Split(',')[0] == "after fire left phase 1")
            {
                laserLeft.transform.Find("LaserHead/HeadColliderGood").gameObject.tag = "GolemHandBad";
                headSkeleton.state.ClearTrack(1);
                LaserWorking(laserLeft, false);
            }
        }

        // Voice event, checked separately from the collider events.
        if (e.ToString() == "4 boss showoff vo")
        {
            Utils.FVO("4 boss showoff");
        }
    }

    /// <summary>
    /// Transition to phase 2. Running tweens on destroyed fists are cancelled first so no return
    /// slide fights the 400 unit move outward. The repeating tick is then stopped, ColliderPhase2
    /// enabled and the phase set to 2. After 2.5 s the life bar is refilled and the head freed.
    /// After another 2.5 s, normal mode advances the stage id, passes the stage score to
    /// changeLevelScore and resets it, and the cycle starts at inside.
    /// </summary>
    IEnumerator ShowoffPhase2()
    {
        if (leftHandDestroyed == true)
        {
            LeanTween.cancel(handLeft);
            LeanTween.moveX(handLeft, handLeft.transform.position.x - 400f, 1f).setEase(LeanTweenType.easeInQuart);
        }
        if (rightHandDestroyed == true)
        {
            LeanTween.cancel(handRight);
            LeanTween.moveX(handRight, handRight.transform.position.x + 400f, 1f).setEase(LeanTweenType.easeInQuart);
        }

        Camera.main.GetComponent<CameraScript>().DoShake(20f, 0.1f);

        SetHeadSlots();
        headSkeleton.state.SetAnimation(0, "showoff phase 2", false);
        CancelInvoke("GolemRoutine");

        head.transform.Find("ColliderPhase2").GetComponent<PolygonCollider2D>().enabled = true;
        GM.Instance.setBossPhase(2);
        yield return new WaitForSeconds(2.5f);
        HUD.Instance.RefillBossHealth();
        headAttack = false;

        yield return new WaitForSeconds(2.5f);

        if (GM.Instance.getMode() == GM.Modes.normal)
        {
            GM.Instance.increaseStageId();
            GM.Instance.changeLevelScore(GM.Instance.getStageScore());
            GM.Instance.resetStageScore();
        }
        lastAttack = "inside";
        StartCoroutine(TwoDirectionsInside());
    }

    /// <summary>
    /// Spine completion handler for the head, where animation endings drive the fight: the intro
    /// ending starts phase 1, laser endings decide what the head does next, and phase 2 attack
    /// endings chain the next attack or the death.
    /// </summary>
    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (state.GetCurrent(trackIndex).ToString() == "showoff start")
        {
            InvokeRepeating("GolemRoutine", 8f, attackTime);
            GM.Instance.setBossPhase(1);
        }

        if (GM.Instance.getBossPhase() == 1)
        {
            if (state.GetCurrent(trackIndex).ToString() == "after fire left phase 1" || state.GetCurrent(trackIndex).ToString() == "after fire right phase 1")
            {
                SetHeadSlots();
                headSkeleton.state.ClearTracks();
                HeadColliders(laserLeft, false);
                HeadColliders(laserRight, false);
                // Head hits left: the head is free for its next attack. Head spent with fist hits
                // left: the eyes close and the head stays busy until close eyes completes. Nothing
                // left: the head is freed and phase 2 is triggered for the next tick.
                if (hitsHead > 0)
                {
                    headAttack = false;
                }
                else if (hitsHead == 0 && hitsOverall > 0)
                {
                    Camera.main.GetComponent<CameraScript>().DoShake(15f, 0.3f);
                    headSkeleton.state.SetAnimation(0, "close eyes", false);
                }
                else if (hitsOverall <= 0)
                {
                    headAttack = false;
                    phase2Triggered = true;
                }
            }
            else if (state.GetCurrent(trackIndex).ToString() == "close eyes")
            {
                headAttack = false;
            }
        }

        else if (GM.Instance.getBossPhase() == 2)
        {
            if (state.GetCurrent(trackIndex).ToString() == "after fire two inside" ||
            state.GetCurrent(trackIndex).ToString() == "after fire two outside" ||
            state.GetCurrent(trackIndex).ToString() == "after fire two rotation")
            {
                // The cycle continues only while phase 2 hits remain, the player is not dead and
                // the boss is not dead; otherwise no further attack is started.
                if (hitsOverallPhase2 > 0 && GM.Instance.getState() != GM.States.death && isDead == false)
                {
                    PhaseExecutionSystem();
                }

                // When isDead is set during an attack, that attack finishes first, and then the
                // death animation plays and HUD.Instance.EndCoroutine starts with 5.5.
                if (isDead == true)
                {
                    headSkeleton.state.SetAnimation(0, "golem death", false);
                    StartCoroutine(HUD.Instance.EndCoroutine(5.5f));
                }
            }
        }
    }

    /// <summary>
    /// The head becomes busy, the standard-attack count and the per-attack hit count reset, and the
    /// profile colliders turn on. After 2.5 s the beam turns on and sweeps Profile R from -90 to 0
    /// over 4 s. If two hits or the last head hit came in, BoostLaserRotation has already played
    /// after-fire, so it is not played again here.
    /// </summary>
    IEnumerator LaserAttackRight()
    {
        headAttack = true;
        sumHandAttacks = 0;
        hitsOneAttackHead = 0;

        HeadColliders(laserRight, true);

        headSkeleton.state.SetAnimation(0, "before fire right phase 1", false);
        headSkeleton.state.AddAnimation(0, "before fire right phase 1 loop", true, 0f);
        float startLaserTime = 2.5f;
        float rotationTime = 2f;
        yield return new WaitForSeconds(startLaserTime);
        LaserWorking(laserRight, true);
        LeanTween.value(gameObject, LaserHeadRotationRight, -90, 0, 2f * rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(2f * rotationTime);
        if (hitsOneAttackHead < 2 && hitsHead > 0)
        {
            headSkeleton.state.SetAnimation(0, "after fire right phase 1", false);
        }
    }

    /// <summary>
    /// Mirror of LaserAttackRight, sweeping Profile L from 90 to 0.
    /// </summary>
    IEnumerator LaserAttackLeft()
    {
        headAttack = true;
        sumHandAttacks = 0;
        hitsOneAttackHead = 0;

        HeadColliders(laserLeft, true);

        headSkeleton.state.SetAnimation(0, "before fire left phase 1", false);
        headSkeleton.state.AddAnimation(0, "before fire left phase 1 loop", true, 0f);
        float startLaserTime = 2.5f;
        float rotationTime = 2f;
        yield return new WaitForSeconds(startLaserTime);
        LaserWorking(laserLeft, true);
        LeanTween.value(gameObject, LaserHeadRotationLeft, 90, 0, 2f * rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(2f * rotationTime);
        if (hitsOneAttackHead < 2 && hitsHead > 0)
        {
            headSkeleton.state.SetAnimation(0, "after fire left phase 1", false);
        }
    }

    /// <summary>
    /// Mouth shot, counted as a standard attack. The shot appears at the prefab's position; firing
    /// starts at 2.5 s and drops it 400 units in 0.3 s after a 0.2 s delay. It is destroyed 1 s
    /// later, and the head is free 0.7 s after that, about 4.2 s from the start.
    /// </summary>
    IEnumerator MouthAttack()
    {
        sumHandAttacks += 1;
        headAttack = true;
        headSkeleton.state.SetAnimation(0, "before fire down", false);
        headSkeleton.state.AddAnimation(0, "fire down loop", true, 0f);

        GameObject mouthShot = Instantiate(mouthShotPrefab);

        yield return new WaitForSeconds(2.5f);
        Utils.FSound("laser start");
        Utils.FSoundLoopStart("laser loop");
        headSkeleton.state.SetAnimation(0, "fire down final", false);
        headSkeleton.state.AddAnimation(0, "after fire down", false, 0f);
        LeanTween.moveY(mouthShot, mouthShot.transform.position.y - 400, 0.3f).setEase(LeanTweenType.easeOutExpo).setDelay(0.2f);

        yield return new WaitForSeconds(1f);
        Utils.FSound("laser end");
        Utils.FSoundLoopStop("laser loop");
        Destroy(mouthShot);
        yield return new WaitForSeconds(0.7f);
        headAttack = false;
    }

    /// <summary>
    /// Sets a fist's busy flag; while that fist is in its destroyed return animation the flag stays
    /// true whatever isActive says.
    /// </summary>
    void SetHandAttack(GameObject fist, bool isActive)
    {
        if (fist == handRight)
        {
            rightHandAttack = isActive;
            if (rightHandDestroyingAnimation == true)
            {
                rightHandAttack = true;
            }
        }
        else
        {
            leftHandAttack = isActive;
            if (leftHandDestroyingAnimation == true)
            {
                leftHandAttack = true;
            }
        }
    }

    /// <summary>
    /// Fist slam on the player's side: the teleport under the fist is hidden on landing and
    /// restarted once the fist is back up. If the player is dead when the short landing pause ends,
    /// everything after it is skipped.
    /// </summary>
    IEnumerator HandDown(GameObject fist)
    {
        sumHandAttacks += 1;
        SetHandAttack(fist, true);
        float beforeTime = 2.25f;
        HandColliders(fist, true);
        LeanTween.moveY(fist, fistLeftUp.y, beforeTime).setEase(LeanTweenType.easeOutExpo);
        yield return new WaitForSeconds(beforeTime);

        float hitTime = 0.3f;
        float waitTimeLand = 0.1f;
        float waitTime = 1.5f;
        LeanTween.moveY(fist, fistLeftHit.y, hitTime).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(hitTime);
        Utils.FSound("outro ground blocks");
        GameObject deactivatedTeleport = null;
        if (fist == handLeft)
        {
            deactivatedTeleport = teleports.teleport1;
        }
        else if (fist == handRight)
        {
            deactivatedTeleport = teleports.teleport3;
        }
        teleports.HideTeleport(deactivatedTeleport);
        yield return new WaitForSeconds(waitTimeLand);

        if (GM.Instance.getState() != GM.States.death)
        {
            Camera.main.GetComponent<CameraScript>().DoShake(15f, 0.3f);
            SkeletonAnimation handSkeleton = fist.GetComponent<SkeletonAnimation>();
            // Only a fist with hits left plays the hitpoint animations, whose events enable and
            // disable its hit collider through HandEventLeft or HandEventRight.
            if ((fist == handLeft && hitsFistLeft > 0) || (fist == handRight && hitsFistRight > 0))
            {
                handSkeleton.state.SetAnimation(0, "before hitpoint", false);
                handSkeleton.state.AddAnimation(0, "hitpoint loop", true, 0f);
            }
            yield return new WaitForSeconds(waitTime);
            float backTime = 0.5f;
            if ((fist == handLeft && hitsFistLeft > 0) || (fist == handRight && hitsFistRight > 0))
            {
                handSkeleton.state.SetAnimation(0, "after hitpoint", false);
            }
            HandColliders(fist, false);

            // A fist being brought back by DestroyedHandReturn is positioned by that routine, so
            // it is not lifted here.
            if ((fist == handRight && rightHandDestroyingAnimation == false) || (fist == handLeft && leftHandDestroyingAnimation == false))
            {
                LeanTween.moveY(fist, fistLeftStartPostition.y, backTime).setEase(LeanTweenType.easeOutExpo);
            }
            yield return new WaitForSeconds(backTime);
            SetHandAttack(fist, false);
            teleports.StartTeleportShort(deactivatedTeleport);
        }
    }

    /// <summary>
    /// Spine events on the left fist open and close the window in which its HandCollider is
    /// enabled; HandEventRight does the same for the right fist.
    /// </summary>
    public void HandEventLeft(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "hand hitpoint start")
        {
            handLeft.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = true;
        }
        else if (e.ToString() == "hand hitpoint end")
        {
            handLeft.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = false;
        }
    }

    public void HandEventRight(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "hand hitpoint start")
        {
            handRight.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = true;
        }
        else if (e.ToString() == "hand hitpoint end")
        {
            handRight.transform.Find("HandCollider").GetComponent<PolygonCollider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Turns both eye bones by discoRotationSpeed degrees per second while discoRotation is set,
    /// e.g. a speed of 100 turns each eye 100 degrees per second; a negative speed turns them the
    /// other way.
    /// </summary>
    void Update()
    {
        if (discoRotation == true)
        {
            headSkeleton.skeleton.FindBone("l eye").rotation += discoRotationSpeed * Time.deltaTime;
            headSkeleton.skeleton.FindBone("r eye").rotation += discoRotationSpeed * Time.deltaTime;
        }
    }
}
