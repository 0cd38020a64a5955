/*
 * Runs a boss fight whose starting phase comes from the stage manager's start stage. Phase 1
 * drives a floating head through a fixed attack cycle. Phase 2 drives a walking body that later
 * gains a mirrored clone, and phase 3 hides both. In phase 1, AttackExecutionSystem picks each
 * attack from the attackExecution table, and the cycle continues only because the attack
 * coroutines, or LaserColliderHit and HeadColumnHit, start it again. In phase 2, timed routines
 * run steps, power-ball volleys, laser sweeps and rocket volleys, each guarded by the current
 * part, while the one set of switch, hatch and laser colliders is moved between body and clone.
 * Many tweens are keyed on head or body, so LeanTween.cancel on either stops every move and
 * rotation running on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.SceneManagement;

public class LichtBossOld : MonoBehaviour
{
    /// <summary>
    /// Boss phase, set in Start from the start stage: 6 gives 2, 7 gives 3, anything else 1. It
    /// selects head logic (1) or body logic (2) in LaserEnabled, LaserColliderHit and LichtBossHit.
    /// </summary>
    public int phase;
    /// <summary>
    /// Sub-stage of phase 2, starting at 1 and raised by DecreaseHealth to 2 and 3. In phase 1 it
    /// is never assigned and stays 0, which InstantiatePowerBall treats like any non-1 part.
    /// </summary>
    int part;
    public float attackTime;
    /// <summary>
    /// Hit budget for phase 1. Phase 2 instead uses the sum of the three part budgets below.
    /// </summary>
    public int hitsOverallPhase1;
    /// <summary>
    /// Hits the body takes in part 1 before the clone appears. Together with part 2's count it also
    /// fixes when part 3 begins.
    /// </summary>
    public int hitsOverallPart1;
    public int hitsOverallPart2;
    public int hitsOverallPart3;
    /// <summary>
    /// Starting hit total, copied from hitsOverall at the end of Start. Each hit moves the life bar
    /// by 1/hitsOverallMax, and part boundaries are measured down from it.
    /// </summary>
    int hitsOverallMax;
    /// <summary>
    /// Hits left, counted down by DecreaseHealth. Reaching 1 sets randomAttack.
    /// </summary>
    int hitsOverall;
    GameObject trigger;
    Transform instantiateTriggerPoint;
    public GameObject triggerPrefab;
    public GameObject columnAttackPrefab;
    public EyeRocket rocketPrefab;

    GameObject wall;





    /// <summary>
    /// ray and hit belong to the head or body; rayClone and hitClone are copies made for the clone
    /// when part 2 starts.
    /// </summary>
    GameObject ray;
    GameObject hit;
    GameObject rayClone;
    GameObject hitClone;
    /// <summary>
    /// Hit position, taken in Start and refreshed each time LaserEnabled(false) runs.
    /// </summary>
    Vector3 hitStartPosition;

    GameObject head;
    GameObject body;
    /// <summary>
    /// Whichever of body or clone currently carries the shared colliders. ChangeColliders flips it.
    /// </summary>
    GameObject original;
    GameObject clone;



    /// <summary>
    /// Scene markers under this boss that give the head's target poses for start, laser sweep,
    /// power ball and charge, plus the spawn point of the column attack.
    /// </summary>
    Transform startHeadTransform;
    Transform laserHeadTransform;
    Transform ballHeadTransform;
    Transform chargeHeadTransform;
    Transform columnAttackTransform;
    public PowerBall powerballPrefab;
    Transform instantiatePowerBall;
    /// <summary>
    /// Name of the attack most recently chosen. It is the key AttackExecutionSystem looks up next,
    /// and the value "additionalLaser" also tells ReverseMovement to stand down.
    /// </summary>
    string lastAttack;
    bool randomAttack;
    /// <summary>
    /// True only while ReverseMovement runs. A hit in that window starts AdditionalLaserAttack.
    /// </summary>
    bool isReverseMoving;
    /// <summary>
    /// Count of lasers chosen as last attack. Every even count swaps the next attack to reverse.
    /// </summary>
    int hitPointAttacks;
    /// <summary>
    /// Maps the last attack to the next one. Starting from "powerball", and with reverse replacing
    /// charge after every second laser, the head runs laser, charge, powerball, laser, reverse,
    /// powerball and then repeats.
    /// </summary>
    Dictionary<string, string> attackExecution = new Dictionary<string, string>() { { "reverse", "powerball" }, { "additionalLaser", "powerball" },
    { "powerball", "laser" }, { "laser", "charge" },{ "charge", "powerball" } };

    /// <summary>
    /// The body's single collider set. In parts 2 and 3, ChangeColliders moves it between body and
    /// clone.
    /// </summary>
    GameObject switch1;
    GameObject switch2;
    GameObject hatch;
    GameObject laser;

    /// <summary>
    /// Slots 1 to 3 in which the body and the clone may fire a power ball. PrepareRandom refills
    /// and trims them before each part 2 or part 3 volley.
    /// </summary>
    List<int> randomizerNormal = new List<int> { 1, 2, 3 };
    List<int> randomizerClone = new List<int> { 1, 2, 3 };
    /// <summary>
    /// Set by SwitchHit for each switch. Both true opens the hatch, and DisableAllColliders clears
    /// them.
    /// </summary>
    bool isSwitchHit1;
    bool isSwitchHit2;
    /// <summary>
    /// Last value written by HeadRotation. LaserColliderHit uses it to tween the head bone back to
    /// 0 from wherever a sweep stopped.
    /// </summary>
    float bodyHeadRotation;

    // Use this for initialization
    void Start()
    {
        wall = transform.Find("Wall").gameObject;

        instantiateTriggerPoint = transform.Find("InstantiateTriggerPoint");
        ray = transform.Find("Ray").gameObject;
        hit = transform.Find("Hit").gameObject;
        head = transform.Find("LichtBossHead").gameObject;
        body = transform.Find("LichtBossBody").gameObject;
        hitStartPosition = hit.transform.position;

        startHeadTransform = transform.Find("StartPosition");
        laserHeadTransform = transform.Find("LaserPosition");
        ballHeadTransform = transform.Find("PowerBallPosition");
        chargeHeadTransform = transform.Find("ChargePosition");
        columnAttackTransform = transform.Find("ColumnAttackPosition");

        switch1 = body.transform.Find("SwitchCollider1").gameObject;
        switch2 = body.transform.Find("SwitchCollider2").gameObject;
        hatch = body.transform.Find("HatchCollider").gameObject;
        laser = body.transform.Find("HeadFollower/LaserCollider").gameObject;
        // Turns all three colliders off and clears both switch flags. Through its Invoke, the
        // switches come back 0.1 s later.
        DisableAllColliders();
        phase = 1;
        // A start stage of 6 opens at phase 2 and 7 at phase 3; any other value keeps phase 1.
        if (Utils.StartPointsAtStage().GetComponent<StageManager>().startStage == 6)
        {
            phase = 2;
        }
        else if (Utils.StartPointsAtStage().GetComponent<StageManager>().startStage == 7)
        {
            phase = 3;
        }
            if (phase == 1)
        {
            // Head bob starts after 1 s. With lastAttack preset to "powerball", the first attack
            // chosen 3 s in is the laser.
            RoutineBossMovement(1f);
            lastAttack = "powerball";
            StartCoroutine(AttackExecutionSystem(3f));

            head.SetActive(true);
            body.SetActive(false);
            instantiatePowerBall = head.transform.Find("InstantiatePowerBall");
            hitsOverall = hitsOverallPhase1;
        }
        else if (phase == 2)
        {
            head.SetActive(false);
            body.SetActive(true);
            // The ray endpoints are taken from the head, re-parented to the body's HeadFollower
            // and snapped onto its marker points, so the laser follows the body's head.
            Transform tempRayStart = head.transform.Find("RayStart");
            Transform tempRayDirection = head.transform.Find("RayDirection");
            tempRayStart.transform.parent = body.transform.Find("HeadFollower");
            tempRayDirection.transform.parent = body.transform.Find("HeadFollower");
            tempRayStart.position = body.transform.Find("HeadFollower/RayStartPoint").position;
            tempRayDirection.position = body.transform.Find("HeadFollower/RayDirectionPoint").position;
            instantiatePowerBall = body.transform.Find("HeadFollower/InstantiatePowerBall");
            // HeadRotation needs bodySkeleton, and every body attack tweens through HeadRotation.
            // It is only set on this branch.
            bodySkeleton = body.GetComponent<SkeletonAnimation>();
            StartCoroutine(FirstRoutine());
            // Switches are also enabled at 1 s, on top of the 0.1 s call that DisableAllColliders
            // already queued.
            Invoke("EnableSwitches", 1f);
            // Phase 2 counts all three parts together; for example, budgets 5, 5 and 5 give 15
            // hits, which DecreaseHealth splits by subtraction.
            hitsOverall = hitsOverallPart1 + hitsOverallPart2 + hitsOverallPart3;
            part = 1;
        }
        else if(phase == 3)
        {
            head.SetActive(false);
            body.SetActive(false);
        }
        // Taken after the branch, so it holds whichever total the branch chose.
        hitsOverallMax = hitsOverall;
    }
    /// <summary>
    /// Spawns a rocket at the given boss's HeadFollower/RocketPoint and aims it at that boss's
    /// child named "Target" plus the suffix. The rocket point's rotation is zeroed first, so the
    /// rocket starts unrotated. It looks up children of body or clone, so the clone must exist when
    /// clone is passed.
    /// </summary>
    void InstantiateRocket(GameObject boss, string target)
    {
        EyeRocket tempRocket = Instantiate(rocketPrefab);
        Transform tempRocketPoint = boss.transform.Find("HeadFollower/RocketPoint");
        tempRocket.transform.position = tempRocketPoint.position;
        tempRocketPoint.rotation = Quaternion.Euler(0f, 0f, 0f);
        tempRocket.transform.rotation = tempRocketPoint.rotation;
        tempRocket.targetPosition = boss.transform.Find("Target" + target);
    }
    /// <summary>
    /// Tilts the head bone to -30° over 1 s, then tries six rockets 1.25 s apart. The rockets
    /// alternate between body and clone and walk targets 1, 1, 2, 2, 3, 3. The return tilt starts
    /// 8.5 s in.
    /// </summary>
    IEnumerator RocketAttackBody()
    {
        float rotationTime = 1f;
        float waitTime = 1.25f;
        int rocketRandomNumber = 1;
        LeanTween.value(this.body, HeadRotation, 0f, -30f, rotationTime).setEase(LeanTweenType.linear); //Rotation
        yield return new WaitForSeconds(rotationTime);
        // Range(0, 5) yields 0 to 4 and only 2 to 4 pass, so each rocket has a 3 in 5 chance.
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(body, "1");
        }
        yield return new WaitForSeconds(waitTime);
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(clone, "1");
        }
        yield return new WaitForSeconds(waitTime);
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(body, "2");
        }
        yield return new WaitForSeconds(waitTime);
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(clone, "2");
        }
        yield return new WaitForSeconds(waitTime);
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(body, "3");
        }
        yield return new WaitForSeconds(waitTime);
        if (UnityEngine.Random.Range(0, 5) > rocketRandomNumber)
        {
            InstantiateRocket(clone, "3");
        }
        yield return new WaitForSeconds(waitTime);
        LeanTween.value(this.body, HeadRotation, -30f, 0f, rotationTime).setEase(LeanTweenType.linear); //Rotation
    }
    /// <summary>
    /// Part 1 script: after 2 s it alternates a 100-unit step left with a power-ball volley five
    /// times, then takes four more steps. Every step checks part == 1, so after DecreaseHealth
    /// moves to part 2 the remaining steps do nothing while the waits run out. If part stays 1, the
    /// run lasts 2 + 9×3 + 5×4 = 49 s and moves the body 900 units left.
    /// </summary>
    IEnumerator FirstRoutine()
    {
        yield return new WaitForSeconds(2f);
        float stepTime = 3f;
        float stepLength = 100f;
        float powerballAttackTime = 4f;
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 1) { MoveBoss(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
    }
    /// <summary>
    /// Part 2 script, guarded by part == 2 in the same way: laser sweeps at distances 1, 2 and 3,
    /// interleaved with mirrored steps and power-ball volleys, ending with five extra steps. Its
    /// ten steps move the body 1000 units left and the clone 1000 units right.
    /// </summary>
    IEnumerator SecondRoutine()
    {
        yield return new WaitForSeconds(4f);
        float stepTime = 3f;
        float stepLength = 100f;
        float powerballAttackTime = 6f;
        float laserAttackTime = 5f;
        if (part == 2) { StartCoroutine(LaserAttackBody(1)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { StartCoroutine(LaserAttackBody(2)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { StartCoroutine(LaserAttackBody(3)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 2) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        yield return new WaitForSeconds(stepTime);
    }
    /// <summary>
    /// Part 3 script, guarded by part == 3: three rounds of rocket volley, step, power-ball volley,
    /// laser sweep and step, with sweeps at distances 1, 2 and 2. It runs one pass, and nothing
    /// here restarts it.
    /// </summary>
    IEnumerator ThirdRoutine()
    {
        Debug.Log("thirsd");
        yield return new WaitForSeconds(4f);
        float stepTime = 3f;
        float stepLength = 100f;
        float powerballAttackTime = 6f;
        float laserAttackTime = 5f;
        float rocketAttackTime = 7f;
        if (part == 3) { StartCoroutine(RocketAttackBody()); }
        yield return new WaitForSeconds(rocketAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 3) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 3) { StartCoroutine(LaserAttackBody(1)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 3) { StartCoroutine(RocketAttackBody()); }
        yield return new WaitForSeconds(rocketAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 3) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 3) { StartCoroutine(LaserAttackBody(2)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 3) { StartCoroutine(RocketAttackBody()); }
        yield return new WaitForSeconds(rocketAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
        if (part == 3) { StartCoroutine(PowerBallAttackBody(part)); }
        yield return new WaitForSeconds(powerballAttackTime);
        if (part == 3) { StartCoroutine(LaserAttackBody(2)); }
        yield return new WaitForSeconds(laserAttackTime);
        if (part == 3) { MoveBossPart2(stepTime, stepLength); }
        yield return new WaitForSeconds(stepTime);
    }



    /// <summary>
    /// Retags the collider and hides its "On" child. EnableBodyCollider reverses both.
    /// </summary>
    void DisableBodyCollider(GameObject col)
    {
        col.tag = "GolemHandBad";
        col.transform.Find("On").gameObject.SetActive(false);
    }
    void EnableBodyCollider(GameObject col)
    {
        // The two switches get "LichtBossSwitch"; anything else, such as the hatch, gets
        // "LichtBoss".
        col.tag = col == switch1 || col == switch2 ? "LichtBossSwitch" : "LichtBoss";
        col.transform.Find("On").gameObject.SetActive(true);
    }
    /// <summary>
    /// Re-enables only the two switches. The hatch stays closed until SwitchHit sees both switches
    /// hit.
    /// </summary>
    void EnableSwitches()
    {
        EnableBodyCollider(switch1);
        EnableBodyCollider(switch2);
        float enableTime = 5f;
    }
    /// <summary>
    /// Resets the switch puzzle by turning off both switches and the hatch and clearing the flags.
    /// The switches return 0.1 s later, so in effect this closes the hatch and restarts the puzzle.
    /// </summary>
    void DisableAllColliders()
    {
        DisableBodyCollider(switch1);
        DisableBodyCollider(switch2);
        DisableBodyCollider(hatch);
        isSwitchHit1 = false;
        isSwitchHit2 = false;
        Invoke("EnableSwitches", 0.1f);
    }
    /// <summary>
    /// Records a switch hit and manages the reset timers. The argument is compared with the stored
    /// switch objects, so any other object only reaches the both-hit check.
    /// </summary>
    void SwitchHit(GameObject switchHit)
    {
        if (switchHit == switch1)
        {
            isSwitchHit1 = true;
        }
        else if (switchHit == switch2)
        {
            isSwitchHit2 = true;
        }

        if (switchHit == switch1 || switchHit == switch2)
        {
            // With one switch hit, the player has 4 s to hit the other. Hitting the same switch
            // again restarts that 4 s window rather than counting twice.
            if (!isSwitchHit1 || !isSwitchHit2)
            {
                float disableTime = 4f;
                CancelInvoke("DisableAllColliders");
                Invoke("DisableAllColliders", disableTime);
            }
        }

        // When both switches are hit, the hatch opens for 3 s. Any pending 4 s reset is cancelled
        // first, so only the 3 s reset closes the hatch.
        if (isSwitchHit1 && isSwitchHit2)
        {
            EnableBodyCollider(hatch);
            float disableTime = 3f;
            CancelInvoke("DisableAllColliders");
            Invoke("DisableAllColliders", disableTime);
        }
    }

    /// <summary>
    /// Phase 1 dispatcher: waits, takes the successor of lastAttack from attackExecution, starts
    /// that attack and stores it as lastAttack. Each call dispatches once. PowerBallAttack,
    /// ReverseMovement, HeadReturnMovement and AfterColumnHit each call it again. A lastAttack with
    /// no table entry throws on the lookup.
    /// </summary>
    IEnumerator AttackExecutionSystem(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        string nextAttack = attackExecution[lastAttack];
        // Counting happens only when the laser came last, so the 2nd, 4th and later lasers are
        // followed by reverse instead of charge.
        if (lastAttack == "laser")
        {
            hitPointAttacks++;
            if (hitPointAttacks % 2 == 0)
            {
                nextAttack = "reverse";
            }
        }

        if (nextAttack == "reverse")
        {
            StartCoroutine(ReverseMovement());
        }
        else if (nextAttack == "powerball")
        {
            StartCoroutine(PowerBallAttack());
        }
        else if (nextAttack == "laser")
        {
            StartCoroutine(LaserAttack());
        }
        else if (nextAttack == "charge")
        {
            StartCoroutine(ChargeMovement());
        }

        // Set after StartCoroutine returns. ReverseMovement first reads lastAttack only after its
        // first yield, by which time it already holds "reverse".
        lastAttack = nextAttack;
    }

    /// <summary>
    /// Counts one hit and shrinks the life bar; in phase 2 it also advances the part when the
    /// remaining hits reach a boundary. With budgets 5, 5 and 5 (max 15), each hit takes 1/15 of
    /// the bar, part 2 starts at 10 hits left and part 3 at 5. The equality checks on a count that
    /// drops by one each fire once. If part 2's budget is 0, both targets are equal and only the
    /// part 2 branch runs.
    /// </summary>
    void DecreaseHealth()
    {
        hitsOverall--;
        if (hitsOverall == 1)
        {
            randomAttack = true;
        }
        HUD.Instance.LifeBarDecrease(1f / hitsOverallMax);
        if (phase == 2 && hitsOverall == hitsOverallMax - hitsOverallPart1)
        {
            // Cancels every tween on body, including a running step and any head-bone tilt, before
            // the body is snapped back to its start marker.
            LeanTween.cancel(body);
            part++;
            body.transform.position = transform.Find("StartPositionBody").position;

            StartCoroutine(CameraGlitch(1.5f));
            // STATUS BEFORE CLONE

            clone = Instantiate(body);
            clone.transform.parent = body.transform.parent;
            // Mirrors the clone across the camera's x with x' = 2·camX − x; a camera at 0 and a
            // body at -50 put the clone at 50. The 180° turn about Y then makes the clone face the
            // other way.
            clone.transform.position = new Vector3(Camera.main.transform.position.x - (clone.transform.position.x - Camera.main.transform.position.x), clone.transform.position.y, clone.transform.position.z);
            clone.transform.eulerAngles = new Vector3(clone.transform.eulerAngles.x, clone.transform.eulerAngles.y + 180f, clone.transform.eulerAngles.z);
            cloneSkeleton = clone.GetComponent<SkeletonAnimation>();
            // The clone's copies of hatch, switches and laser collider are destroyed so that only
            // the body's set exists, and ChangeColliders moves that set between the two.
            Destroy(clone.transform.Find("HatchCollider").gameObject);
            Destroy(clone.transform.Find("SwitchCollider1").gameObject);
            Destroy(clone.transform.Find("SwitchCollider2").gameObject);
            Destroy(clone.transform.Find("HeadFollower/LaserCollider").gameObject);

            // The clone gets its own ray and hit objects, wired to its HeadFollower ray points so
            // its laser tracks the clone's head.
            rayClone = Instantiate(ray);
            rayClone.transform.parent = ray.transform.parent;
            hitClone = Instantiate(hit);
            hitClone.transform.parent = hit.transform.parent;

            rayClone.GetComponent<EyeRay>().laserHit = hitClone.transform;
            rayClone.GetComponent<EyeRay>().directionPoint = clone.transform.Find("HeadFollower/RayDirection");
            rayClone.GetComponent<EyeRay>().startPoint = clone.transform.Find("HeadFollower/RayStart");


            // Setting original = body before ChangeColliders moves the shared colliders onto the
            // clone first. RoutineCollliderChange then makes its first swap 14 s in and further
            // swaps every 9 s, unless a laser sweep is running.
            original = body;
            ChangeColliders();
            float waitTime = 5f;
            StartCoroutine(RoutineCollliderChange(waitTime));
            StartCoroutine(SecondRoutine());
        }
        else if (phase == 2 && hitsOverall == hitsOverallMax - hitsOverallPart1 - hitsOverallPart2)
        {
            part++;
            Debug.Log("aaa");
            body.transform.position = transform.Find("StartPositionBody").position;
            // Puts the clone at the body's mirror image across the camera again, so both start
            // part 3 in symmetric positions.
            clone.transform.position = new Vector3(Camera.main.transform.position.x - (body.transform.position.x - Camera.main.transform.position.x), clone.transform.position.y, clone.transform.position.z);
            StartCoroutine(CameraGlitch(1.5f));
            StartCoroutine(ThirdRoutine());
        }
    }
    /// <summary>
    /// True from the start of a body laser sweep until LaserColliderHit. While it is set,
    /// RoutineCollliderChange skips its swap.
    /// </summary>
    bool isLaserBodyAttack;
    /// <summary>
    /// Endless loop for parts 2 and 3. Every 8 s it checks for a laser sweep; if none is running,
    /// it starts a 1.5 s glitch and swaps the colliders 1 s into it. When a sweep blocks a swap,
    /// the next check comes 8 s later rather than 9.
    /// </summary>
    IEnumerator RoutineCollliderChange(float firstDelay)
    {
        yield return new WaitForSeconds(firstDelay);
        float changeTime = 9f;
        float beforeTime = 1f;
        while (true)
        {
            yield return new WaitForSeconds(changeTime - beforeTime);
            if (!isLaserBodyAttack)
            {
                StartCoroutine(CameraGlitch(1.5f));
                yield return new WaitForSeconds(beforeTime);
                ChangeColliders();
            }
        }
    }
    /// <summary>
    /// Re-parents col under boss and restores its old local position and rotation, so it lands on
    /// the same relative spot. Because the clone is turned 180° about Y, that spot is mirrored in
    /// world space.
    /// </summary>
    void ChangeLocalPosition(Transform col, GameObject boss)
    {
        Vector3 oldPosition = col.transform.localPosition;
        Quaternion oldRotation = col.transform.localRotation;
        col.transform.parent = boss.transform;
        col.transform.localPosition = oldPosition;
        col.transform.localRotation = oldRotation;
    }
    /// <summary>
    /// Moves hatch, switches and laser collider from whichever of body and clone holds them to the
    /// other, then records the new holder. The laser collider goes under HeadFollower so it follows
    /// the head.
    /// </summary>
    void ChangeColliders()
    {
        GameObject tempBody = null;
        if (original == body)
        {
            tempBody = clone;
        }
        else if (original == clone)
        {
            tempBody = body;
        }
        ChangeLocalPosition(hatch.transform, tempBody);
        ChangeLocalPosition(switch1.transform, tempBody);
        ChangeLocalPosition(switch2.transform, tempBody);
        ChangeLocalPosition(laser.transform, tempBody.transform.Find("HeadFollower").gameObject);
        original = tempBody;

    }
    /// <summary>
    /// Turns on the TV artefact filter with stronger settings for the given time, then switches it
    /// off and resets both values to 1. All glitches share one component, so when glitches overlap,
    /// the first to end turns the filter off for all of them.
    /// </summary>
    IEnumerator CameraGlitch(float glithTime)
    {
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = true;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 3f;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 5f;
        yield return new WaitForSeconds(glithTime);
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().enabled = false;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Colorisation = 1f;
        Camera.main.GetComponent<CameraFilterPack_TV_Artefact>().Parasite = 1f;
    }

    /// <summary>
    /// Spawns one power ball only if the part has not changed since the volley began (oldPart), so
    /// a volley started in one part stops once the next part begins.
    /// </summary>
    void InstantiatePowerBall(string option, int oldPart)
    {

        int randomNumber = 0;
        if (part == oldPart)
        {
            // In part 1 a ball spawns 4 times in 5, since only a roll of 0 fails. Phase 1 keeps
            // part at 0, so head volleys take the else branch and always spawn.
            if (part == 1)
            {
                if (UnityEngine.Random.Range(0, 5) > randomNumber)
                {
                    Instantiate(powerballPrefab, instantiatePowerBall.position, instantiatePowerBall.rotation);
                }
            }
            else
            {
                // The option "clone" spawns from the clone's head point. Any other value, null
                // included, uses the point set in Start.
                if (option == "clone")
                {
                    Transform tempPoint = clone.transform.Find("HeadFollower/InstantiatePowerBall");
                    Instantiate(powerballPrefab, tempPoint.position, tempPoint.rotation);
                }
                else
                {
                    Instantiate(powerballPrefab, instantiatePowerBall.position, instantiatePowerBall.rotation);
                }

            }
        }
    }
    void InstantiateColumnAttack()
    {
        GameObject tempColumn = Instantiate(columnAttackPrefab, columnAttackTransform.position, columnAttackTransform.rotation);
    }


    /// <summary>
    /// Head bob: after the delay, the head eases toward 30 units below the start marker over 1 s
    /// and back. It repeats without end until LeanTween.cancel(head).
    /// </summary>
    void RoutineBossMovement(float delay)
    {
        LeanTween.moveY(head, startHeadTransform.position.y - 30f, 1f).setEase(LeanTweenType.easeInOutSine).setLoopType
        (LeanTweenType.pingPong).setRepeat(-1).setDelay(delay);
    }
    /// <summary>
    /// Ends a laser attack. Phase 1 returns the head and queues the next attack. Phase 2 cancels
    /// every body tween, which also halts a running step, and tweens the head bone from its last
    /// angle to 0. Clearing isLaserBodyAttack lets collider swaps resume.
    /// </summary>
    void LaserColliderHit()
    {
        if (phase == 1)
        {
            HeadReturnMovement();
        }
        else if (phase == 2)
        {
            LeanTween.cancel(body);
            LeanTween.value(this.body, HeadRotation, bodyHeadRotation, 0f, 0.5f).setEase(LeanTweenType.linear); //Rotation
        }
        LaserEnabled(false);
        isLaserBodyAttack = false;

    }
    /// <summary>
    /// After a charge, the attack cycle resumes only through this call, via AfterColumnHit.
    /// </summary>
    void HeadColumnHit()
    {
        StartCoroutine(AfterColumnHit());
    }
    /// <summary>
    /// Stunned spin: the head goes back to the start x over 1 s while spinning five half turns of
    /// 0.2 s, with the face collider off for the first two. After 1.5 s it turns back 180°, a net
    /// 720°, so the head ends at its starting angle; the next attack is then queued after
    /// attackTime.
    /// </summary>
    IEnumerator AfterColumnHit()
    {
        float rotationTime = 0.2f;
        float movementTimeBack = 1f;
        LeanTween.cancel(head);
        head.transform.Find("FaceCollider").GetComponent<PolygonCollider2D>().enabled = false;
        LeanTween.moveX(head, startHeadTransform.position.x, movementTimeBack).setEase(LeanTweenType.easeOutSine);
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z + 180f, rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(rotationTime);
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z + 180f, rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(rotationTime);
        head.transform.Find("FaceCollider").GetComponent<PolygonCollider2D>().enabled = true;
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z + 180f, rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(rotationTime);
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z + 180f, rotationTime).setEase(LeanTweenType.linear);
        yield return new WaitForSeconds(rotationTime);
        // The bob restarts before the last half turn. It only moves y, so it does not fight the
        // rotation.
        RoutineBossMovement(0f);
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z + 180f, rotationTime).setEase(LeanTweenType.linear);
        float waitTime = 1.5f;
        float rotationTime2 = 0.5f;
        yield return new WaitForSeconds(waitTime);
        LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z - 180f, rotationTime2).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(rotationTime2);
        StartCoroutine(AttackExecutionSystem(attackTime));
    }
    /// <summary>
    /// Counter-attack when the head is hit during a reverse pass. It cancels the head tweens and
    /// sets lastAttack to "additionalLaser" so that ReverseMovement stands down. It returns the
    /// head tilted 40°, and after 1.25 s sweeps the laser to 20° over 2.4 s. LaserColliderHit
    /// resumes the cycle, and powerball comes next.
    /// </summary>
    IEnumerator AdditionalLaserAttack()
    {
        LeanTween.cancel(head);
        lastAttack = "additionalLaser";
        float returnMovementTime = 0.5f;
        LeanTween.move(head, startHeadTransform.position, returnMovementTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.rotateZ(head, startHeadTransform.eulerAngles.z + 40f, returnMovementTime).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(returnMovementTime + 0.5f);
        LaserEnabled(true);
        float waitTime = 0.25f;
        yield return new WaitForSeconds(waitTime);
        float headRotationTime = 2.4f;
        LeanTween.rotateZ(head, startHeadTransform.eulerAngles.z + 20f, headRotationTime).setEase(LeanTweenType.linear);
    }
    void LichtBossHit()
    {
        DecreaseHealth();
        if (phase == 1)
        {
            Debug.Log(lastAttack);
            // Only one additional laser fires per reverse pass, because AdditionalLaserAttack
            // replaces lastAttack.
            if (lastAttack == "reverse" && isReverseMoving)
            {
                StartCoroutine(AdditionalLaserAttack());
            }
        }
        else if (phase == 2)
        {
            // DisableAllColliders closes the hatch and resets the switches. The cancel afterwards
            // drops any pending 3 s or 4 s reset, while the EnableSwitches call it queued still
            // runs because it has another name.
            DisableAllColliders();
            CancelInvoke("DisableAllColliders");
        }
    }
    /// <summary>
    /// Returns the head to its start pose over 1 s and resumes bobbing 0.2 s before it arrives. The
    /// next attack is queued after 1 s plus attackTime.
    /// </summary>
    void HeadReturnMovement()
    {
        LeanTween.cancel(head);
        float returnMovementTime = 1f;
        LeanTween.move(head, startHeadTransform.position, returnMovementTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.rotateZ(head, startHeadTransform.eulerAngles.z, returnMovementTime).setEase(LeanTweenType.easeOutElastic);
        RoutineBossMovement(returnMovementTime - 0.2f);
        StartCoroutine(AttackExecutionSystem(returnMovementTime + attackTime));
    }
    /// <summary>
    /// Tilts the head to 40°, turns the laser on and slides the head to the laser marker's x over
    /// 3.5 s. It queues nothing; LaserColliderHit brings the next attack.
    /// </summary>
    IEnumerator LaserAttack()
    {
        LeanTween.rotateZ(head, 40f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        LaserEnabled(true);
        float laserMovement = 3.5f;
        LeanTween.moveX(head, laserHeadTransform.position.x, laserMovement);
    }
    /// <summary>
    /// Raises the head bone to a start angle over 0.5 s, switches the laser on and sweeps 30° down
    /// over 6 s. distanceModifier 1 gives 55° to 25°, 2 gives 65° to 35° and 3 gives 75° to 45°;
    /// any other value acts like 1. The laser stays on until LaserColliderHit.
    /// </summary>
    IEnumerator LaserAttackBody(int distanceModifier)
    {

        float rotationTime = 0.5f;
        isLaserBodyAttack = true;
        float laserMovement = 6f;
        float startHeadRotation = 55f;
        float endHeadRotation = 25f;
        if (distanceModifier == 2)
        {
            startHeadRotation = 65f;
            endHeadRotation = 35f;
        }
        if (distanceModifier == 3)
        {
            startHeadRotation = 75f;
            endHeadRotation = 45f;
        }
        LeanTween.value(this.body, HeadRotation, 0f, startHeadRotation, rotationTime).setEase(LeanTweenType.linear); //Rotation
        yield return new WaitForSeconds(rotationTime);
        LaserEnabled(true);
        LeanTween.value(this.body, HeadRotation, startHeadRotation, endHeadRotation, laserMovement).setEase(LeanTweenType.linear); //Rotation
    }
    /// <summary>
    /// Phase 1 volley: stops the bob, tilts the head and swings it into the power-ball pose over
    /// 1.5 s. It then glides back over 2.5 s while firing five balls 0.5 s apart. The bob resumes
    /// 2.5 s after the return starts, and the next attack is queued attackTime + 1 s after the last
    /// ball.
    /// </summary>
    IEnumerator PowerBallAttack()
    {
        LeanTween.cancel(head);
        float rotationTime = 0.5f;
        float ballAttackMovement = 0.5f;
        float ballAttackReturn = 2.5f;
        LeanTween.rotateZ(head, -15f, rotationTime).setEase(LeanTweenType.easeInSine); //Pre Move
        yield return new WaitForSeconds(rotationTime);
        LeanTween.move(head, ballHeadTransform.position, ballAttackMovement).setEase(LeanTweenType.easeInOutSine); //Pre Move
        yield return new WaitForSeconds(ballAttackMovement);
        LeanTween.rotateZ(head, ballHeadTransform.rotation.eulerAngles.z, rotationTime).setEase(LeanTweenType.easeInSine); //Pre Move
        yield return new WaitForSeconds(rotationTime);

        LeanTween.move(head, startHeadTransform.position, ballAttackReturn).setEase(LeanTweenType.linear);
        LeanTween.rotateZ(head, startHeadTransform.rotation.eulerAngles.z, ballAttackReturn).setEase(LeanTweenType.easeInCubic);
        RoutineBossMovement(ballAttackReturn);

        InstantiatePowerBall(null, part);
        yield return new WaitForSeconds(0.5f);
        InstantiatePowerBall(null, part);
        yield return new WaitForSeconds(0.5f);
        InstantiatePowerBall(null, part);
        yield return new WaitForSeconds(0.5f);
        InstantiatePowerBall(null, part);
        yield return new WaitForSeconds(0.5f);
        InstantiatePowerBall(null, part);
        yield return new WaitForSeconds(0.5f);
        float additionalDelay = 1f;
        StartCoroutine(AttackExecutionSystem(attackTime + additionalDelay));

    }
    /// <summary>
    /// Refills both slot lists with 1, 2, 3, then removes entries in a loop whose bound shrinks
    /// with the normal list. Integer Range excludes its upper bound, so the normal list's last
    /// entry is never removed. Traced: maxOnSide 2 drops 1 or 2 from the normal list and always 1
    /// from the clone list; maxOnSide 1 leaves both lists holding only 3.
    /// </summary>
    void PrepareRandom(int maxOnSide)
    {
        randomizerNormal = new List<int>() { 1, 2, 3 };
        randomizerClone = new List<int>() { 1, 2, 3 };
        for (int i = 0; i <= randomizerNormal.Count - maxOnSide; i++)
        {
            randomizerNormal.RemoveAt(UnityEngine.Random.Range(0, randomizerNormal.Count - 1));
            randomizerClone.RemoveAt(UnityEngine.Random.Range(0, randomizerNormal.Count - 1));
        }
        return;

    }
    bool CheckRandom(List<int> randomizer, int v)
    {

        return randomizer.Contains(v);
    }
    /// <summary>
    /// Tilts the head bone to 20° over 1 s, fires according to the part, then tilts back. Part 1
    /// fires five times 0.5 s apart. Parts 2 and 3 walk slots 1 to 3 every 0.8 s, alternating body
    /// and clone, and fire only in slots that PrepareRandom kept.
    /// </summary>
    IEnumerator PowerBallAttackBody(int oldPart)
    {

        float rotationTime = 1f;
        float waitTime = 0.5f;
        LeanTween.value(this.body, HeadRotation, 0f, 20f, rotationTime).setEase(LeanTweenType.linear); //Rotation

        yield return new WaitForSeconds(rotationTime);
        // The branch is chosen by the part after the tilt. If the part changed during the tilt,
        // InstantiatePowerBall rejects every ball because oldPart no longer matches.
        if (part == 1)
        {

            InstantiatePowerBall(null, oldPart);
            yield return new WaitForSeconds(waitTime);
            InstantiatePowerBall(null, oldPart);
            yield return new WaitForSeconds(waitTime);
            InstantiatePowerBall(null, oldPart);
            yield return new WaitForSeconds(waitTime);
            InstantiatePowerBall(null, oldPart);
            yield return new WaitForSeconds(waitTime);
            InstantiatePowerBall(null, oldPart);
            yield return new WaitForSeconds(waitTime);

        }
        if (part == 2)
        {
            PrepareRandom(2);
            waitTime = 0.8f;
            if (CheckRandom(randomizerNormal, 1))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 1))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerNormal, 2))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 2))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerNormal, 3))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 3))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);

        }
        if (part == 3)
        {
            PrepareRandom(1);
            waitTime = 0.8f;
            if (CheckRandom(randomizerNormal, 1))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 1))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerNormal, 2))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 2))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerNormal, 3))
            {
                InstantiatePowerBall(null, oldPart);
            }
            yield return new WaitForSeconds(waitTime);
            if (CheckRandom(randomizerClone, 3))
            {
                InstantiatePowerBall("clone", oldPart);
            }
            yield return new WaitForSeconds(waitTime);
        }

        LeanTween.value(this.body, HeadRotation, 20f, 0f, rotationTime).setEase(LeanTweenType.linear); //Rotation
    }

    /// <summary>
    /// LeanTween value callback for every body head tilt. It stores the angle and writes it to the
    /// "head" bone of the body and, once the clone exists, of the clone, so both heads move
    /// together. It relies on bodySkeleton, which only phase 2 sets.
    /// </summary>
    void HeadRotation(float rotation)
    {
        bodyHeadRotation = rotation;
        bodySkeleton.skeleton.FindBone("head").rotation = rotation;
        if (clone)
        {
            cloneSkeleton.skeleton.FindBone("head").rotation = rotation;
        }
    }

    /// <summary>
    /// Over 3.5 s the head slides to the laser x, flips 180°, slides back and turns to the start
    /// angle, then queues the next attack; isReverseMoving covers the whole pass. If
    /// AdditionalLaserAttack takes over, every later step sees "additionalLaser" and does nothing,
    /// and no attack is queued here.
    /// </summary>
    IEnumerator ReverseMovement()
    {


        float movementTime = 1.5f;
        float movementTimeBack = 1.5f;
        float rotationTime = 0.5f;
        isReverseMoving = true;
        LeanTween.moveX(head, laserHeadTransform.position.x, movementTime).setEase(LeanTweenType.easeInOutSine);
        // The flip starts half its length early, so it is centred on the moment the head reaches
        // the laser x.
        yield return new WaitForSeconds(movementTime - 0.5f * rotationTime);

        if (lastAttack != "additionalLaser")
        {
            LeanTween.rotateZ(head, head.transform.rotation.eulerAngles.z - 180f, rotationTime).setEase(LeanTweenType.easeInSine);
        }
        yield return new WaitForSeconds(0.5f * rotationTime);
        if (lastAttack != "additionalLaser")
        {
            LeanTween.moveX(head, startHeadTransform.position.x, movementTimeBack).setEase(LeanTweenType.easeInOutSine);
        }
        yield return new WaitForSeconds(movementTimeBack);
        if (lastAttack != "additionalLaser")
        {
            LeanTween.rotateZ(head, startHeadTransform.eulerAngles.z, rotationTime).setEase(LeanTweenType.easeInSine);
        }
        yield return new WaitForSeconds(rotationTime);
        isReverseMoving = false;
        if (lastAttack != "additionalLaser")
        {
            StartCoroutine(AttackExecutionSystem(attackTime));
        }
    }
    /// <summary>
    /// Spawns the trigger, pauses 2 s, then drives the head to the charge x over 4 s. It queues
    /// nothing; HeadColumnHit resumes the cycle.
    /// </summary>
    IEnumerator ChargeMovement()
    {
        //Angry
        InstantiateTrigger();



        float angryTime = 2f;
        yield return new WaitForSeconds(angryTime);

        float movementTime = 4f;
        LeanTween.moveX(head, chargeHeadTransform.position.x, movementTime).setEase(LeanTweenType.easeInOutSine);

    }
    /// <summary>
    /// Toggles the laser effects for the active form: the head's particles in phase 1, or in phase
    /// 2 the body's particles plus the clone's particles and ray once the clone exists. ray follows
    /// the flag in every phase. Switching off also stores the hit position in hitStartPosition.
    /// </summary>
    void LaserEnabled(bool isEnabled)
    {
        if (phase == 1)
        {
            head.transform.Find("RayStart/LaserStartParticles").gameObject.SetActive(isEnabled);
            head.transform.Find("RayStart/LaserMiddleParticles").gameObject.SetActive(isEnabled);
            hit.transform.Find("LaserEndParticles").gameObject.SetActive(isEnabled);
        }
        else if (phase == 2)
        {
            body.transform.Find("HeadFollower/RayStart/LaserStartParticles").gameObject.SetActive(isEnabled);
            body.transform.Find("HeadFollower/RayStart/LaserMiddleParticles").gameObject.SetActive(isEnabled);
            hit.transform.Find("LaserEndParticles").gameObject.SetActive(isEnabled);
            if (clone)
            {
                clone.transform.Find("HeadFollower/RayStart/LaserStartParticles").gameObject.SetActive(isEnabled);
                clone.transform.Find("HeadFollower/RayStart/LaserMiddleParticles").gameObject.SetActive(isEnabled);
                hitClone.transform.Find("LaserEndParticles").gameObject.SetActive(isEnabled);
                rayClone.SetActive(isEnabled);
            }

        }
        ray.SetActive(isEnabled);
        if (!isEnabled)
        {
            hitStartPosition = hit.transform.position;
        }
    }
    /// <summary>
    /// Spine animation event handler. It turns the laser on when the event's string form equals
    /// "fire laser" and ignores any other event.
    /// </summary>
    public void FireLaserEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (e.ToString() == "fire laser")
        {
            LaserEnabled(true);
        }
    }
    /// <summary>
    /// Spawns the trigger at its marker and records this boss as the trigger's source.
    /// </summary>
    protected void InstantiateTrigger()
    {
        trigger = Instantiate(triggerPrefab, instantiateTriggerPoint.position, instantiateTriggerPoint.rotation);
        trigger.GetComponent<TriggerUniversal>().source = gameObject;
    }
    /// <summary>
    /// Responds to a trigger hit by spawning a column attack at its marker.
    /// </summary>
    public void TriggerHit()
    {
        InstantiateColumnAttack();
    }

    /// <summary>
    /// Steps the body left by stepLength over stepTime from wherever it is at the call, so repeated
    /// steps add up.
    /// </summary>
    void MoveBoss(float stepTime, float stepLength)
    {
        LeanTween.moveX(body, body.transform.position.x - stepLength, stepTime);
    }
    /// <summary>
    /// Moves the body left and the clone right by the same amount, keeping them mirror images about
    /// the camera x that DecreaseHealth set up.
    /// </summary>
    void MoveBossPart2(float stepTime, float stepLength)
    {
        LeanTween.moveX(body, body.transform.position.x - stepLength, stepTime);
        LeanTween.moveX(clone, clone.transform.position.x + stepLength, stepTime);
    }
    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Skeletons whose "head" bone HeadRotation drives. cloneSkeleton is set when the clone is
    /// created.
    /// </summary>
    SkeletonAnimation bodySkeleton;
    SkeletonAnimation cloneSkeleton;
    
}
