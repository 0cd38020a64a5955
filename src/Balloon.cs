/*
 * Runs a balloon opponent that drifts sideways and bobs up and down. A drop trigger calls
 * DropPointReached, which opens the hatch after a random delay. When a Spine animation finishes,
 * Complete reacts: the end of the hatch animation spawns a boost or a chicken, and the end of the
 * laser windup switches on the laser objects. HitVehicle counts killed penguins. Below two kills,
 * hatch, laser and spawning still work; at two, the balloon smokes, rises away and is destroyed.
 * Start looks up the skeleton, penguins and laser parts, so it must run before Update, Complete or
 * HitVehicle use them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class Balloon : Opponent {

    public float speed;
    public AnimationCurve upMovementCurve;

    public GameObject chickenPrefab;
    SkeletonAnimation balloonSkeleton;
    /// <summary>
    /// Counts HitVehicle calls. Only the values 1 and 2 change behaviour, and every check below 2
    /// stops hatch, laser and spawning once both penguins are gone.
    /// </summary>
    int killedPinguins;
    /// <summary>
    /// Set once in StartLaserGun and never cleared here, so the laser windup is queued at most once
    /// per balloon.
    /// </summary>
    bool laserStarted;
    GameObject ray;
    GameObject hit;
    /// <summary>
    /// This is a world position captured in Start; StopLaser puts the hit object back here.
    /// </summary>
    Vector3 hitStartPosition;
    GameObject laserEndParticles;
    GameObject laserStartParticles;
    GameObject pinguin1;
    GameObject pinguin2;
    /// <summary>
    /// This is the seat MovePinguin slides the second penguin into when the first one is dead.
    /// </summary>
    Vector3 pinguin1StartLocalPosition;

    public Boost boostPrefab;
    Boost boost;

    #region Balloon

    #region 1.1_1
    /// <summary>
    /// Plays "before hatch open" on track 0 and queues "after hatch open" 2 s later. When the first
    /// animation finishes, Complete spawns the boost or chicken.
    /// </summary>
    void OpenHatch()
    {
        if (killedPinguins < 2)
        {
            balloonSkeleton.state.SetAnimation(0, "before hatch open", false);
            balloonSkeleton.state.AddAnimation(0, "after hatch open", false, 2f);
        }
    }

    void DropPointReached()
    {
        // Invoke looks the method up by its string name, so renaming OpenHatch breaks this delay
        // of 0 to 0.5 s.
        Invoke("OpenHatch", Random.Range(0f, 0.5f));
    }

    void InstantiateChicken()
    {
        // The chicken spawns at a child point, turned 180° about Y. It uses the balloon's sorting
        // layer one order behind it. It is parented to the spawn manager's enemies transform, so
        // it does not move with the balloon.
        Transform instantiatePoint = transform.Find("InstantiatePointChicken");
        GameObject chicken = Instantiate(chickenPrefab, instantiatePoint.position, Quaternion.Euler(0, -180, 0));
        chicken.GetComponent<MeshRenderer>().sortingLayerName = GetComponent<MeshRenderer>().sortingLayerName;
        chicken.GetComponent<MeshRenderer>().sortingOrder = GetComponent<MeshRenderer>().sortingOrder - 1;
        chicken.transform.parent = Utils.StartPointsAtStage().GetComponent<NewSpawnManager>().enemiesTransform.transform;
    }
    #endregion

    /// <summary>
    /// Subscribed in Start to completions on every track; it tells animations apart by the name
    /// string of the current entry. The laser runs on track 1 and the hatch on track 0.
    /// </summary>
    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        //1.1_1
        if (state.GetCurrent(trackIndex).ToString() == "before laser fire")
        {
			// A penguin kill can land during the windup, so the kill count is checked again before
			// the laser turns on.
			if (!ray.activeSelf && killedPinguins < 2)
				StartLaser();
        }
        //1.1_3
        else if (state.GetCurrent(trackIndex).ToString() == "before hatch open" && killedPinguins < 2)
        {
			// A boost is spawned only while GM reports none on stage; otherwise a chicken comes
			// out. For example, the first hatch on an empty stage gives a boost, and later hatches
			// give chickens while that boost remains.
			if (!GM.Instance.isBoostOnStage())
                InstantiateBoost();
            else
                InstantiateChicken();
        }
    }

    void InstantiateBoost()
    {
        // The boost is put at the scene root with a fixed Enemy layer, order 15. It starts in the
        // "powerup off" animation, and ReleaseBoost then drops it.
        Transform instantiatePoint = transform.Find("InstantiatePointBoost");
        boost = Instantiate(boostPrefab, instantiatePoint.position, instantiatePoint.rotation);
        boost.transform.parent = null;
        boost.GetComponent<MeshRenderer>().sortingLayerName = "Enemy";
        boost.GetComponent<MeshRenderer>().sortingOrder = 15;

        SkeletonAnimation boostSkeletonAnimation;
        boostSkeletonAnimation = boost.GetComponent<SkeletonAnimation>();
        boostSkeletonAnimation = boost.GetComponent<SkeletonAnimation>();
        boostSkeletonAnimation.state.SetAnimation(0, "powerup off", false);

        boost.GetComponent<Boost>().enabled = true;
        StartCoroutine(ReleaseBoost());
    }

    IEnumerator ReleaseBoost()
    {
        // Tweens the boost to 9 units above the floor's y over 0.4 s with easeInCirc, waits the
        // same 0.4 s, then starts it.
        Vector3 floor = Utils.FindFloor();
        float fallingTime = 0.4f;
        LeanTween.moveY(boost.gameObject, floor.y + 9, fallingTime).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(fallingTime);
        boost.GetComponent<Boost>().StartBoost();
    }

    void StopLaser()
    {
        // Setting speed to 0 here also stops the sideways drift, so a stage move or a second kill
        // halts the balloon's horizontal motion.
        speed = 0;
        ray.SetActive(false);
        laserEndParticles.SetActive(false);
        laserStartParticles.SetActive(false);
        hit.transform.position = hitStartPosition;
        hit.SetActive(false);
    }

    /// <summary>
    /// After 1 s, a surviving second penguin slides into the first penguin's seat over 1 s. After
    /// another 0.5 s, the bob that HitVehicle cancelled restarts from the current height.
    /// </summary>
    IEnumerator MovePinguin()
    {
        yield return new WaitForSeconds(1f);
        if (pinguin2 != null && !pinguin2.GetComponent<PinguinViking>().isDead)
            LeanTween.moveLocal(pinguin2, pinguin1StartLocalPosition, 1f);
        
        yield return new WaitForSeconds(0.5f);
        LeanTween.moveY(gameObject, transform.position.y - 20, 2f).setEase(LeanTweenType.easeOutSine).setLoopType(LeanTweenType.pingPong);
    }

    void HitVehicle()
    {
        // First kill: speed is cut to 65 % (100 becomes 65) and the balloon lifts 55 units on
        // upMovementCurve. Second kill: it rises 500 units in 6 s, smokes, and is destroyed after
        // 25 s. Later calls only increase the count.
        killedPinguins++;
        if (killedPinguins == 1)
        {
            speed *= 0.65f;

            // Cancelling removes every tween on the balloon, including the bob, so the rise does
            // not fight it. The bob comes back only through MovePinguin.
            LeanTween.cancel(gameObject);

            LeanTween.moveY(gameObject, transform.position.y + 55f, 1.5f).setEase(upMovementCurve);

            // The seat shuffle runs only when the first penguin is the one that died.
            if (pinguin1.GetComponent<PinguinViking>().isDead)
                StartCoroutine(MovePinguin());
        }
        else if(killedPinguins == 2)
        {
            LeanTween.cancel(gameObject);
            LeanTween.moveY(gameObject, transform.position.y + 500, 6f).setEase(LeanTweenType.easeInQuad);
            transform.Find("BalloonSmoke").gameObject.SetActive(true);
            Destroy(gameObject, 25f);

            if (ray.activeSelf)
                StopLaser();
        }
    }

    void StopBalloon()
    {
		// Only the sideways drift in Update stops; the bob tween keeps running.
		speed = 0;
    }

    void StartLaserGun()
    {
        // The windup plays on track 1 so it layers over the hatch on track 0. The looping "laser
        // fire" follows with no gap, and Complete turns on the laser objects when the windup ends.
        if (!ray.activeSelf && !laserStarted && killedPinguins < 2)
        {
			laserStarted = true;
            balloonSkeleton.state.SetAnimation(1, "before laser fire", false);
            balloonSkeleton.state.AddAnimation(1, "laser fire", true, 0f);
        }
    }

    void StartLaser()
    {
        ray.SetActive(true);
        laserEndParticles.SetActive(true);
        laserStartParticles.SetActive(true);
        hit.SetActive(true);
    }
    #endregion

    // Use this for initialization
    void Start ()
    {
        if (side != "L")
        {
            // Start positions are children at StartPoints/<level>/<stageId>. The left side uses
            // the "_L" child and turns the balloon 180° about Y, which reverses the world
            // direction of -transform.right.
            transform.position = transform.Find("StartPoints/" + Utils.CurrentLevel() + "/" + GM.Instance.getStageId().ToString()).position;
        }
        else
        {
            transform.position = transform.Find("StartPoints/" + Utils.CurrentLevel() + "/" + GM.Instance.getStageId().ToString() + "_L").position;
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + 180, transform.eulerAngles.z);
        }
        // A random vertical offset of ±15 keeps balloons from lining up exactly.
        transform.position = transform.position + new Vector3(0f, Random.Range(-15f, 15f), 0f);


        balloonSkeleton = GetComponent<SkeletonAnimation>();
        balloonSkeleton.skeleton.SetSkin(Utils.SkinName(Utils.CurrentEpisode()));
        balloonSkeleton.state.Complete += new Spine.AnimationState.CompleteDelegate(Complete);

        //1.1_2
        pinguin1 = transform.Find("PinguinViking_1").gameObject;
        pinguin2 = transform.Find("PinguinViking_2").gameObject;
        pinguin1.GetComponent<PinguinViking>().inBalloon = true;
        pinguin2.GetComponent<PinguinViking>().inBalloon = true;
        pinguin1StartLocalPosition = pinguin1.transform.localPosition;

        //1.1_1
        ray = transform.Find("Laser/Ray").gameObject;
        hit = transform.Find("Laser/Hit").gameObject;
        hitStartPosition = hit.transform.position;
        laserEndParticles = hit.transform.Find("LaserEndParticles").gameObject;
        laserStartParticles = transform.Find("Laser/LaserHead/RayStart/LaserStartParticles").gameObject;

        // Ping-pong between the current y and y - 20 over 2 s, easeOutSine.
        LeanTween.moveY(gameObject, transform.position.y - 20, 2f).setEase(LeanTweenType.easeOutSine).setLoopType(LeanTweenType.pingPong);

        SetSortingOrder();
    }

	// Update is called once per frame
	void Update ()
    {
        // Moves speed units per second along -transform.right.
        transform.position += -transform.right * Time.deltaTime * speed;

        // The laser shuts off when the stage starts moving, and the death state freezes sideways
        // motion.
        if(ray.activeSelf && GM.Instance.getState() == GM.States.moveStage)
            StopLaser();

        if (GM.Instance.getState() == GM.States.death)
        {
            speed = 0;

        }
    }
}
