/*
 * A mech that hands out a boost and a trigger on a repeating cycle, and only in stage 3.2_2.
 * StartSetup finds the spawn points, hooks the skeleton's Event and Complete handlers, and queues
 * start followed by a looping working animation. Complete counts working loops: on the second it
 * spawns a boost at the jaws and a trigger if no boost exists. On the fourth it resets the count,
 * plays shooting if the boost is still held, and ends the trigger. A "drop" event releases the
 * boost to the floor, BoostDestroyed from the boost clears boostReleased, and TriggerHit stops
 * both skeletons.
 */
using UnityEngine;
using System.Collections;

using Spine.Unity;
using Spine;

public class SnakeMech : MonoBehaviour {
	public Boost boostPrefab;
	private Boost boost;
	private SkeletonAnimation mechAnimation;
	private SkeletonAnimation boostAnimation;
	private Transform instantiatePoint;
	private Transform instantiateTriggerPoint;
	private bool boostReleased;
	public GameObject triggerPrefab;
	private GameObject trigger;
	public SkeletonAnimation triggerMechSkeleton;
	private int workingCycles;

	void InstantiateBoost(){
		this.boost = Instantiate(boostPrefab, this.instantiatePoint.position, this.instantiatePoint.rotation);
		this.boost.transform.parent = this.instantiatePoint;
		this.boost.source = this.gameObject;
		this.boostAnimation = this.boost.GetComponent<SkeletonAnimation>();
		this.boostAnimation.state.SetAnimation(0, "powerup off", false);
		this.boost.GetComponent<Boost>().enabled = true;
	}
	IEnumerator ReleaseBoost(){
		// The collider is enabled before the fall; boostOn in the boost still blocks its effect
		// until its opening animation finishes.
		this.boost.GetComponent<PolygonCollider2D>().enabled = true;
		this.boostReleased = true;
		// Queues working again after the current animation, so the cycle count resumes.
		this.mechAnimation.state.AddAnimation(0, "working", true, 0.0f);
		this.boost.transform.parent = null;
		Vector3 floor = Utils.FindFloor();
		float fallingTime = 0.4f;
		LeanTween.moveY(this.boost.gameObject, floor.y+12.0f, fallingTime).setEase(LeanTweenType.easeInSine);
		yield return new WaitForSeconds(fallingTime);
		this.boost.GetComponent<Boost>().StartBoost();
	}
	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (state.GetCurrent(trackIndex).ToString() == "working")
		{

			this.workingCycles++;

			// Unity's == treats a destroyed boost as null, so a new boost appears only once the
			// previous one is gone and its release flag has been cleared.
			if(this.workingCycles == 2 && this.boostReleased == false && this.boost == null){
				InstantiateBoost();
				InstantiateTrigger();
			}else if(this.workingCycles == 4){
				this.workingCycles = 0;

				if(this.boostReleased == false && this.boost != null){
					// Replaces the looping working animation with a single shooting play; working
					// is queued again in ReleaseBoost.
					this.mechAnimation.state.SetAnimation(0, "shooting", false);
				}

				// TRIGGER END
				if(this.trigger != null){
					// Destruction waits 0.5 s so the end animation can play, while the collider is
					// switched off at once.
					Destroy(trigger, 0.5f);
					this.trigger.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "end", false);
					this.trigger.GetComponent<PolygonCollider2D>().enabled = false;
					Utils.FSoundLoopStop("trigger loop");
				}
			}

		}
	}
	void InstantiateTrigger(){
		this.trigger = Instantiate(triggerPrefab, this.instantiateTriggerPoint.position, this.instantiateTriggerPoint.rotation);
		this.trigger.GetComponent<TriggerUniversal>().source = this.gameObject;
	}
	public void Drop (Spine.AnimationState state, int trackIndex, Spine.Event e){
		if(e.ToString() == "drop"){
			StartCoroutine(ReleaseBoost());
		}
	}
	void BoostDestroyed(){
		this.boostReleased = false;
	}
	void TriggerHit(){
		// A stop animation ends the working loop, so Complete stops counting cycles.
		this.mechAnimation.state.SetAnimation(0, "stop", false);
		this.triggerMechSkeleton.state.SetAnimation(0, "stop", false);
	}
	public void StartSetup(){
		// In any other stage no handlers are registered and nothing is spawned.
		if(Utils.CurrentLevelStage() == "3.2_2"){
			this.instantiatePoint = this.transform.Find("JawsFollower/InstantiatePoint");
			this.instantiateTriggerPoint = this.transform.Find("InstantiateTriggerPoint");

			this.mechAnimation = GetComponent<SkeletonAnimation>();
			this.mechAnimation.state.Event += Drop;
			this.mechAnimation.state.Complete += Complete;
			this.mechAnimation.state.SetAnimation(0, "start", false);
			this.mechAnimation.state.AddAnimation(0, "working", true, 0.0f);
			this.triggerMechSkeleton.state.SetAnimation(0, "work", true);
			this.workingCycles = 0;

			this.boostReleased = false;
		}
	}
	// Use this for initialization
	void Start () {
		StartSetup();
	}
	
	// Update is called once per frame
	void Update () {
	}
}
