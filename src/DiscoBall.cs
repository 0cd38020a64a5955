using UnityEngine;
using System.Collections;

using Spine.Unity;
using Spine;

/// <summary>
/// Stage machine that drops a Boost once per disco cycle while its stage is active.
/// </summary>
public class DiscoBall : MonoBehaviour {

	private SkeletonAnimation ballSkeleton;

	// STAGES
	public string levelStage;

	// BOOST
	public Boost boostPrefab;
	private Boost boost;

	// BOOST RELEASED
	private bool boostReleased;

	// INSTANTIATE POINT
	Transform instantiatePoint;

	// BOOST ANIMATION
	SkeletonAnimation boostAnimation;

	// Use this for initialization
	void Start () {
		this.ballSkeleton = GetComponent<SkeletonAnimation>();

		// LISTENER FOR DROP EVENT
		this.ballSkeleton.state.Event += Drop;

		// LISTENER FOR TRACK ANIMATION FINISH
		this.ballSkeleton.state.Complete += Complete;

		// START DISCO ANIMATION
		this.ballSkeleton.state.SetAnimation(0, "disco ball disco on", true);

		// FIND INSTANTIATE POINT
		this.instantiatePoint = this.transform.Find("BallFollower/InstantiatePoint");
	}
	void BoostDestroyed(){
		this.boostReleased = false;
	}
	// DROP
	public void Drop (Spine.AnimationState state, int trackIndex, Spine.Event e){
		// Drops only on the drop event, on its own stage, during play, and only if the stage is
		// not already moving on.
		if(e.ToString() == "drop" && Utils.CurrentLevelStage() == this.levelStage && GM.Instance.getState() == GM.States.play && !Utils.StartPointsAtStage().GetComponent<StageManager>().moveStageInvoked){
			StartCoroutine(ReleaseBoost());
		}
	}

	// COMPLETE (LOOP SHOULD BE FOR "DISCO"
	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if(Utils.CurrentLevelStage() == this.levelStage){
			// While a boost is out, the plain disco loop keeps playing; otherwise one open cycle
			// is queued.
			if (state.GetCurrent(trackIndex).ToString() == "disco ball disco on")
			{
				// BOOST BE DROPPED IN "DISCO ON PHASE" - THEN IT WILL DROP AT THE END OF THIS ANIMATION CYCLE
				if(this.boostReleased == false){
					DiscoBallOneLoop();
				}else{
					// STAY ON DISCO ON
					this.ballSkeleton.state.SetAnimation(0, "disco ball disco on", false);
				}
			}else if (state.GetCurrent(trackIndex).ToString() == "disco ball before open" && GM.Instance.getState() == GM.States.play && !Utils.StartPointsAtStage().GetComponent<StageManager>().moveStageInvoked)
			{
				// INSTANTIATE
				InstantiateBoost();
			}
		}
	}

	// FUNCTIONS
	void InstantiateBoost(){
		// Parented to the follow point so it moves with the ball until it is released.
		this.boost = Instantiate(boostPrefab, this.instantiatePoint.position, this.instantiatePoint.rotation);
		this.boost.transform.parent = this.instantiatePoint;
		this.boost.source = this.gameObject;
		this.boostAnimation = this.boost.GetComponent<SkeletonAnimation>();
		this.boostAnimation.state.SetAnimation(0, "powerup off", false);
		this.boost.GetComponent<Boost>().enabled = true;
	}
	IEnumerator ReleaseBoost(){
		this.boostReleased = true;
		// Unparented first, so the tween moves it in world space.
		this.boost.transform.parent = null;
		Vector3 floor = Utils.FindFloor();
		float fallingTime = 0.4f;
		// Lands 12 units above the floor in 0.4 s; StartBoost waits for the landing.
		LeanTween.moveY(this.boost.gameObject, floor.y+12.0f, fallingTime).setEase(LeanTweenType.easeInSine);
		yield return new WaitForSeconds(fallingTime);
		this.boost.GetComponent<Boost>().StartBoost();
	}

	// BOOST IN DISCO
	void DiscoBallOneLoop(){
		// All steps run once; the closing disco clip ends the sequence and raises Complete, which
		// starts the next cycle.
		this.ballSkeleton.state.SetAnimation(0, "disco ball before open", false);
		this.ballSkeleton.state.AddAnimation(0, "disco ball open", false, 0.0f);
		this.ballSkeleton.state.AddAnimation(0, "disco ball close", false, 0.0f);
		this.ballSkeleton.state.AddAnimation(0, "disco ball after open", false, 0.0f);
		this.ballSkeleton.state.AddAnimation(0, "disco ball disco on", false, 0.0f);
	}
	// Update is called once per frame
	void Update () {
	
	}
}
