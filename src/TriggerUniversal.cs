/*
 * Runs a shootable trigger. Start plays the start sound, a looping sound, and the start-then-pulse
 * animation, then applies a per-stage rotation exception. TriggerHit calls EndTrigger and destroys
 * the trigger after 3 s. EndTrigger stops the loop, sends TriggerHit to source if set, plays
 * "hit", disables the collider, and releases the destroy particles. Subclasses reuse Start and
 * EndTrigger.
 */
using UnityEngine;

public class TriggerUniversal : MonoBehaviour {

    public GameObject source;
    Spine.Unity.SkeletonAnimation triggerSkeleton;
    // Use this for initialization

    protected void Start ()
    {
        Utils.FSound("trigger start");
        Utils.FSoundLoopStart("trigger loop");
        triggerSkeleton = GetComponent<Spine.Unity.SkeletonAnimation>();
        triggerSkeleton.state.SetAnimation(0, "start", false);
        triggerSkeleton.state.AddAnimation(0, "pulse", true,0);
        ExecuteExceptions();
    }
    void ExecuteExceptions ()
    {
        if (source != null)
        {
            // && binds tighter than ||, so this matches any of three turret-name and stage pairs.
            // A match sets the trigger's Y rotation to 0.
            if (source.name == "LaserTurret_L" && Utils.CurrentLevelStage() == "6.1_2" || source.name == "LaserTurret" && Utils.CurrentLevelStage() == "6.3_2" || source.name == "LaserTurretCeiling_R" && Utils.CurrentLevelStage() == "4.2_3")
            {
                transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, 0, transform.rotation.eulerAngles.z);
            }
        }

    }
    protected virtual void TriggerHit()
    {
        EndTrigger();
        Destroy(gameObject, 3f);
    }

    protected void EndTrigger()
    {
        Utils.FSoundLoopStop("trigger loop");
        if (source != null)
            source.SendMessage("TriggerHit");
        triggerSkeleton.state.SetAnimation(0, "hit", false);
        // Disabling the collider stops further hits while the hit animation plays.
        GetComponent<PolygonCollider2D>().enabled = false;
        GameObject destroyParticles = transform.Find("DestroyParticles").gameObject;
        // The particles are detached so they outlive the trigger's own Destroy. They then destroy
        // themselves after 3 s.
        destroyParticles.transform.SetParent(null);
        destroyParticles.GetComponent<ParticleSystem>().Play();
        Destroy(destroyParticles, 3f);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
