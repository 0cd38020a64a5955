/*
 * A floor powerup that speeds up enemies passing through it. Start caches its skeleton and
 * particle child, hides the Bones child, registers with the game manager and counts itself as an
 * active obstacle except in stage 3.2_2. StartBoost, called by the spawner once the boost has
 * landed, plays the opening animation and enables the collider. Complete sets boostOn only when
 * that opening animation finishes. BoostHit disables the boost, notifies its source so the source
 * can release another, and destroys the object 2.5 s later.
 */
using UnityEngine;

using Spine.Unity;
using Spine;

public class Boost : Opponent {
	private SkeletonAnimation boostAnimation;
	private PolygonCollider2D boostCollider;
	/// <summary>
	/// Until this is true, OnTriggerEnter2D ignores every enemy, even though the collider is
	/// already enabled.
	/// </summary>
	private bool boostOn = false;
	private GameObject boostParticles;

	public GameObject source;

	public void StartBoost(){
		this.boostAnimation.state.SetAnimation(0, "powerup open", false);
		this.boostAnimation.state.AddAnimation(0, "powerup on", true, 0.0f);
		GetComponent<PolygonCollider2D>().enabled = true;
	}
	// Use this for initialization
	void Start () {
		enemy = this.gameObject;
		this.boostAnimation = GetComponent<SkeletonAnimation>();
		this.boostParticles = this.transform.Find("BoostParticles").gameObject;
		this.transform.Find("Bones").gameObject.SetActive(false);
		this.boostAnimation.state.Complete += Complete;
		GM.Instance.setBoostOnStage();

		// Stage 3.2_2 does not count it as an obstacle, so BoostHit does not decrement the count there.
		if(Utils.CurrentLevelStage() != "3.2_2"){
			GM.Instance.increaseActiveObstacles();
		}

		// OTHER
		SetPoolNumber(1);
		SetSortingOrder();
		SetSkeletonAnimations(false);
		SetSkin();
	}
	void OnDestroy(){
		GM.Instance.unsetBoostOnStage();
	}
	public void BoostHit(bool powerupKill){
		if(powerupKill == false){
			this.boostAnimation.state.SetAnimation(0, "powerup death", false);
		}
		GetComponent<PolygonCollider2D>().enabled = false;

		// IN CASE OF DISCO BALL SOURCE
		if(source != null){
			source.SendMessage("BoostDestroyed");
		}

		// DESTROY AFTER ANIMATION
		Destroy(gameObject, 2.5f);

		// Uses the same stage check as Start, so the active-obstacle count goes up and down in
		// pairs.
		if(Utils.CurrentLevelStage() != "3.2_2"){
			GM.Instance.decreaseActiveObstacles();
		}
	}

	// COMPLETE
	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (state.GetCurrent(trackIndex).ToString() == "powerup open")
		{
			this.boostOn = true;
		}
	}

	// TRIGGERS
	public void OnTriggerEnter2D(Collider2D col){
		if(col.gameObject.tag == "Enemy" || col.gameObject.tag == "EnemyObstacle"){
			GameObject enemyCollider = col.gameObject;
			if(enemyCollider.transform.parent.GetComponent<Enemy>()!=null && this.boostOn == true){
				Enemy enemy = enemyCollider.transform.parent.GetComponent<Enemy>();
				// Enemies whose boosted flag is already set get no sound, particles or second
				// BoostMe call.
				if(enemy.boosted == false){
					Utils.FSound("boost enemy");
					enemy.BoostMe(1.5f);
					this.boostParticles.SetActive(true);
					this.boostParticles.GetComponent<ParticleSystem>().Play();
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
