/*
 * Start chooses one of three flight coroutines by the current level stage, caches four child
 * effect objects and counts the missile as an active obstacle. Each flight tweens the rocket out
 * to a launch point. If the rocket is still visible, the flight then turns it toward a point 100
 * units above the player and tweens it there. Explode and SelfExplode detach the effects, destroy
 * the rocket and lower the obstacle count. Update calls SelfExplode on game over, or on stage
 * 3.2_5 once the boss is dead.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class EyeRocket : MonoBehaviour
{
    public Transform targetPosition;
    public Transform moveRocketPosition;

    private CameraScript screen;
    private GameObject explosionEmitter;
    private GameObject selfExplosionEmitter;
    private GameObject rocketSmokeEmitter;
    private GameObject rocketFireEmitter;
    public AncientEye ancientEye;

    // Use this for initialization
    void Start()
    {
        // Modified for other missiles of Licht Boss
        if (Utils.CurrentLevelStage() == "3.2_5")
        {
            StartCoroutine(MissileMovementEye());
        }
        else if (Utils.CurrentLevelStage() == "6.3_6")
        {
            StartCoroutine(MissileMovementLichtBoss());
        }
        else
        {
            StartCoroutine(MissileMovementWalrus());
        }

        // By now the chosen coroutine has already run up to its first yield. That code never
        // touches these emitters, so finding them afterwards works.
        explosionEmitter = transform.Find("Explosion").gameObject;
        selfExplosionEmitter = transform.Find("SelfExplosion").gameObject;
        rocketSmokeEmitter = transform.Find("RocketSmoke").gameObject;
        rocketFireEmitter = transform.Find("RocketFire").gameObject;

        // Every rocket raises the active obstacle count. Explode and SelfExplode lower it again.
        GM.Instance.increaseActiveObstacles();
    }

    private void SetRocketSkin()
    {
        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        // Only the Walrus and Licht Boss flights call this. The Eye flight keeps the default skin.
        skeletonAnimation.skeleton.SetSkin(Utils.SkinName(Utils.CurrentEpisode()));
    }

    void Explode()
    {
        explosionEmitter.SetActive(true);
        // Unparenting lets the explosion keep playing after Destroy removes the rocket and its
        // remaining children.
        explosionEmitter.transform.parent = null;

        GetComponent<MeshRenderer>().enabled = false;
        // Emission stops before the trails are unparented, so particles already emitted can fade
        // out instead of vanishing with the rocket.
        rocketFireEmitter.GetComponent<ParticleSystem>().Stop();
        rocketSmokeEmitter.GetComponent<ParticleSystem>().Stop();
        rocketFireEmitter.transform.parent = null;
        rocketSmokeEmitter.transform.parent = null;
        Destroy(gameObject);

        GM.Instance.decreaseActiveObstacles();
    }

    //Explosion in place if missile leave screen
    public void SelfExplode()
    {
        selfExplosionEmitter.SetActive(true);
        selfExplosionEmitter.transform.parent = null;

        GetComponent<MeshRenderer>().enabled = false;
        rocketFireEmitter.GetComponent<ParticleSystem>().Stop();
        rocketSmokeEmitter.GetComponent<ParticleSystem>().Stop();
        rocketFireEmitter.transform.parent = null;
        rocketSmokeEmitter.transform.parent = null;

        // Cancels any move or rotate tween still running on the rocket before it is destroyed.
        LeanTween.cancel(gameObject);
        Destroy(gameObject);

        GM.Instance.decreaseActiveObstacles();
    }

    private IEnumerator MissileMovementLichtBoss()
    {
        SetRocketSkin();
        Utils.FSound("release rocket");
        // The move waits 0.333 s and then lasts 1 s, so the 1.333 s wait below ends as the rocket
        // arrives.
        LeanTween.move(this.gameObject, targetPosition.position, 1f).setEase(LeanTweenType.easeOutCubic).setDelay(0.333f);
        yield return new WaitForSeconds(1.333f);
        // A hidden renderer means the rocket already exploded during the launch move, so steering
        // is skipped.
        if (GetComponent<MeshRenderer>().enabled)
        {
            Vector3 enemyCoordinates = Utils.Player().transform.position + new Vector3(0, 100, 0);
            // Adds 90 degrees to the RotateToTarget angle. The Walrus flight does the same, but
            // the Eye flight does not.
            float rotateToEnemy = Utils.RotateToTarget(enemyCoordinates, this.transform.position) + 90;
            LeanTween.rotateZ(this.gameObject, rotateToEnemy, 1f).setEase(LeanTweenType.easeOutBack);
            // The 2 s delay starts the dive after the 1 s turn finishes, with a further 1 s pause.
            LeanTween.move(this.gameObject, enemyCoordinates, 1.5f).setEase(LeanTweenType.easeInCubic).setDelay(2f);
        }
    }

    private IEnumerator MissileMovementEye()
    {
        // A quick 0.333 s hop to moveRocketPosition comes first. The launch sound and the 1 s move
        // to targetPosition follow.
        LeanTween.move(this.gameObject, moveRocketPosition.position, 0.333f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.333f);
        Utils.FSound("release rocket");
        LeanTween.move(this.gameObject, targetPosition.position, 1f).setEase(LeanTweenType.easeOutCubic);


        yield return new WaitForSeconds(1f);
        if (GetComponent<MeshRenderer>().enabled)
        {
            Vector3 enemyCoordinates = Utils.Player().transform.position + new Vector3(0, 100, 0);
            float rotateToEnemy = Utils.RotateToTarget(enemyCoordinates, this.transform.position);
            LeanTween.rotateZ(this.gameObject, rotateToEnemy, 1f).setEase(LeanTweenType.easeOutBack);
            LeanTween.move(this.gameObject, enemyCoordinates, 1.5f).setEase(LeanTweenType.easeInCubic).setDelay(2f);
        }
    }

    private IEnumerator MissileMovementWalrus()
    {
        Utils.FSound("release rocket");
        GetComponent<SkeletonAnimation>().state.SetAnimation(0, "missile expand", false);
        SetRocketSkin();

        //Missile movement to random point from spawner
        Vector3 randomHeigth = new Vector3(0, Random.Range(-20f, 20f), 0);
        // Offsets the launch point vertically by a random amount between -20 and 20.
        LeanTween.move(this.gameObject, targetPosition.position + randomHeigth, 1f).setEase(LeanTweenType.easeOutCubic);


        yield return new WaitForSeconds(1f);

        if (GetComponent<MeshRenderer>().enabled)
        {
            /*
			 * 1. Get enemy coordinates
			 * 2. Get correct angle
			 * 3. Rotate to angle
			 * 4. Move to this coordinates
			 * */
            Vector3 enemyCoordinates = Utils.Player().transform.position + new Vector3(0, 100, 0);

            float rotateToEnemy = Utils.RotateToTarget(enemyCoordinates, this.transform.position) + 90;

            float missileSpeed = 1150;
            float missileAutoDistroyTimeout = 1.5f;
            // Duration is 1.5 s per 1150 units of 2D distance, so z is ignored. For example, 575
            // units gives 1.5 / 1150 × 575 = 0.75 s.
            float missileMovementTime = (missileAutoDistroyTimeout/missileSpeed)*Vector2.Distance((Vector2) this.transform.position, enemyCoordinates);

            LeanTween.rotateZ(this.gameObject, rotateToEnemy, 1f).setEase(LeanTweenType.easeOutBack);
            LeanTween.move(this.gameObject, enemyCoordinates, missileMovementTime).setEase(LeanTweenType.easeInCubic).setDelay(2f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        //Explode if gameover
        if ((GM.Instance.getState() == GM.States.death) && GetComponent<MeshRenderer>().enabled)
        {
            SelfExplode();
        }

        //Explode if boss dead
        if ((Utils.CurrentLevelStage() == "3.2_5") && ancientEye.bossDead)
        {
            // ancientEye is read only on stage 3.2_5, because the && stops evaluation first on
            // other stages.
            SelfExplode();
        }
    }
}
