/*
 * Resolves what happens when a bullet's front collider touches something. ColliderCollision queues
 * contacts in frameCollisions, ExecuteHitCollision keeps only the highest-ranked one, and
 * ExecuteCollision turns the hit object's tag, its parent's name prefix and the collider's name
 * into one long ResultCollision call. ResultCollision runs the chosen effects in a fixed order:
 * sound, collider and renderer changes, trail release, sorting, score multiplier and score popup,
 * enemy animation and blood, then per-enemy handlers that adjust animation, movement and
 * hierarchy, before SendHitData reports the hit. lichtHammer bullets skip this path and explode
 * instead, and lichtRein bullets skip most visual steps.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ExecuteCollision caches the hit in fields (collisionObject, collisionObjectParent, prefabName,
/// enemySkeleton, enemyLayer, enemyOrder), and ResultCollision and the handlers read them later, so
/// a second hit on the same bullet overwrites them.
/// </summary>
public class BulletCollision : MonoBehaviour {

	protected CameraScript screen;
	protected BulletMovement bulletMovement;
	protected GameObject trail;
	protected GameObject frontCollider;
	protected Spine.Unity.SkeletonAnimation bulletAnimation;
	protected GameObject collisionObjectParent;
	protected GameObject collisionObject;
	protected Spine.Unity.SkeletonAnimation enemySkeleton;
	/// <summary>
	/// enemyLayer and enemyOrder hold the sorting layer and order of the hit object's parent
	/// renderer, cached by ExecuteCollision; blood effects are drawn at enemyOrder + 2 and many
	/// bullet sortings use enemyOrder - 2.
	/// </summary>
	protected string enemyLayer;
	protected string prefabName;
	protected int enemyOrder;
	public GameObject explosionPrefab;
	/// <summary>
	/// Set only by DisableColliders and reported by SendHitData; nothing in this class sets it back
	/// to false.
	/// </summary>
	protected bool killed;
	/// <summary>
	/// Score string of the latest hit, either "miss" or a number such as "150"; written at the
	/// start of HitScoreMiss and read by SendHitData.
	/// </summary>
	private string baseScore;
	/// <summary>
	/// World position for the miss marker. Vector3.zero means no position is known, so HitScoreMiss
	/// shows the marker only when the value differs from zero.
	/// </summary>
	protected Vector3 missPoint;
	protected bool missPointSet;
	/// <summary>
	/// Extra detail sent with the hit data, filled by the MechaSnake explosion branch,
	/// WalrusException and FishException; null until one of them sets it.
	/// </summary>
	private string objectiveInfo;
	/// <summary>
	/// Hits queued by ColliderCollision since the last ExecuteHitCollision; only the one with the
	/// highest rank is acted on.
	/// </summary>
	public List<FrameCollision> frameCollisions = new List<FrameCollision>();
	/// <summary>
	/// Guards Explode so a lichtHammer bullet spawns at most one explosion, even if several
	/// contacts arrive during its 0.1 s destroy delay.
	/// </summary>
	private bool isExploded;
	/// <summary>
	/// Tags the bullet reacts to, each mapped to the name of the bullet child whose contact counts.
	/// Every entry names FrontCollider, so contacts reported by any other child are ignored, and
	/// tags missing here are ignored entirely. A tag handled in ExecuteCollision also needs an
	/// entry here before it can reach that branch.
	/// </summary>
	private Dictionary<string, string> tagCollisionFunctions = new Dictionary<string, string> {
		{ "EnemyObstacle", "FrontCollider" },
		{ "Obstacle", 	   "FrontCollider" },
		{ "Trigger", 	   "FrontCollider" },
		{ "ToForeground",  "FrontCollider" },
		{ "ToBullet", 	   "FrontCollider" },
		{ "Boss", 		   "FrontCollider" },
		{ "SeaSerpent",    "FrontCollider" },
		{ "SeaSerpentMouth","FrontCollider" },
		{ "SeaSerpentBad", "FrontCollider" },
		{ "AncientEye", 	   "FrontCollider" },
		{ "AncientEyeRing",    "FrontCollider" },
		{ "Golem", 	   	   "FrontCollider" },
		{ "VikingKingBad", "FrontCollider" },
		{ "VikingKingBrain", "FrontCollider" },
		{ "VikingKingHelmet", "FrontCollider" },
		{ "Teleport", 	    "FrontCollider" },
		{ "MissPoint",      "FrontCollider" },
		{ "TutorialOffTarget", "FrontCollider" },
		{ "TutorialTarget", "FrontCollider" },
		{ "Ball",    "FrontCollider" },
		{ "DjHitpoint",    "FrontCollider" },
		{ "ConveyorHitpoint",    "FrontCollider" },
		{ "LichtBossLaser", "FrontCollider" },
		{ "LichtBossSwitch", "FrontCollider" },
		{ "LichtBoss", "FrontCollider" },
		{ "DjLaserTrigger", "FrontCollider" },
		{ "DjSwitch", "FrontCollider" },
		{ "GolemHand",    "FrontCollider" },
		{ "GolemHandBad",    "FrontCollider" },
		{ "AncientEyeRocket", 	   "FrontCollider" },
		{ "Enemy", 	   		"FrontCollider" },
		{ "EnemyBullet", 	   		"FrontCollider" },
		{ "Floor",   	   "FrontCollider" },
		{ "FloorMoving",   "FrontCollider" },
		{ "Water",   	   "FrontCollider" },
		{ "Harpoon",   	   "FrontCollider" },
		{ "PowerBall",     "FrontCollider" },
		{ "Boost", 		   "FrontCollider" },
		{ "OffScreen",     "FrontCollider" },
		{ "EnemyObstacleBalloon",     "FrontCollider" },
		{ "EnemyObstacleBoat",     "FrontCollider" },
		{ "LichtBossPlayer",     "FrontCollider" },
		{ "BulletLichtBoss",     "FrontCollider" }
	};
	/// <summary>
	/// Sorts the queued hits by rank, highest first, and executes only the first, provided its
	/// object still exists and has an enabled Collider2D; lower-ranked hits are dropped. For
	/// example, a Floor hit and a HeadCollider hit queued together resolve to whichever carries the
	/// larger rank. The list is cleared whether or not a hit ran, so nothing carries over to the
	/// next call.
	/// </summary>
	public void ExecuteHitCollision() {
		if(frameCollisions.Count > 0){
			frameCollisions = frameCollisions.OrderByDescending(x => x.rank).ToList();
			// A collider that was disabled after it was queued, for example by DisableColliders on
			// an earlier hit, is skipped.
			if(frameCollisions[0].hitCollider != null 
			   && frameCollisions[0].hitCollider.GetComponent<Collider2D>() != null
			   && frameCollisions[0].hitCollider.GetComponent<Collider2D>().enabled){

				this.ExecuteCollision(frameCollisions[0].hitCollider, frameCollisions[0].sourceTrigger);
			}
			frameCollisions.Clear();
		}
	}
	/// <summary>
	/// Tags that a lichtHammer bullet passes through without exploding: the two sorting-only tags,
	/// the tutorial off-target, the miss marker and the off-screen boundary. Every other tag
	/// returns true.
	/// </summary>
	private bool isLichtHammerCollider(string colliderTag) {
		if(colliderTag == "ToForeground" 
		   || colliderTag == "ToBullet"
		   || colliderTag == "TutorialOffTarget"
		   || colliderTag == "MissPoint"
		   || colliderTag == "OffScreen") {
			return false;
		}
		
		return true;
	}
	/// <summary>
	/// Cached in Awake so that Start, which reads the movement flags, can rely on it.
	/// </summary>
	void Awake() {
		bulletMovement = this.GetComponent<BulletMovement>();
	}
	void Start () {	
		screen = Camera.main.GetComponent<CameraScript>();
		bulletAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();
		// Complete runs each time a Spine animation entry on this bullet finishes; it starts the
		// glow loop after a collapse.
		bulletAnimation.state.Complete += new Spine.AnimationState.CompleteDelegate(Complete);
		// trail is looked up only for bullets without lichtRein and stays null for the rest, which
		// is why most later trail access first checks lichtRein.
		if(!bulletMovement.lichtRein){
			trail = gameObject.transform.Find("Trail").gameObject;
		}
		frontCollider = gameObject.transform.Find("FrontCollider").gameObject;
		// Vector3.zero marks missPoint as unset; HitScoreMiss relies on this.
		missPoint = Vector3.zero;
	}
	/// <summary>
	/// Entry point for a bullet child reporting contact with collisionObject. The contact is
	/// accepted only when the object's tag is in tagCollisionFunctions and the reporting child is
	/// named FrontCollider. Normal bullets queue it for ExecuteHitCollision, while lichtHammer
	/// bullets try to explode at once and so never reach ExecuteCollision from here.
	/// </summary>
	public void ColliderCollision(GameObject collisionObject, GameObject collider){
		if(tagCollisionFunctions.ContainsKey(collisionObject.tag) && tagCollisionFunctions[collisionObject.tag] == collider.name){
			if(!bulletMovement.lichtHammer){
				frameCollisions.Add(new FrameCollision(collisionObject, collider));
			} else {
				Explode(collisionObject.tag);
			}
		}
	}
	/// <summary>
	/// Spawns the explosion at FrontCollider/LichtHammerExplosionPoint, releases the trail and
	/// destroys the bullet after 0.1 s. Tags listed in isLichtHammerCollider are ignored, and
	/// isExploded blocks a second explosion during the delay.
	/// </summary>
	private void Explode(string colliderTag) {
		if(this.isLichtHammerCollider(colliderTag) && !this.isExploded){

			int lichtHammerPowerLevel = PM.Instance.getPowerLevel("LichtHammer");
			
			GameObject explosion = Instantiate(explosionPrefab, transform.Find("FrontCollider/LichtHammerExplosionPoint").position, Quaternion.identity);
			// Power level 3 gets full-size particles; every other level gets small ones.
			explosion.GetComponent<Explosion>().smallParticles = lichtHammerPowerLevel == 3 ? false : true;
			
			this.isExploded = true;

			ReleaseTrail();
			
			Destroy (gameObject, 0.1f);
		}
	}
	/// <summary>
	/// Detaches the trail so it outlives the bullet, stops emission so the existing particles fade,
	/// and destroys it after 3 s. trail must have been found in Start.
	/// </summary>
	public void ReleaseTrail() {
		trail.transform.parent = null;
		trail.GetComponent<ParticleSystem>().Stop();
		Destroy(trail, 3);
	}
	/// <summary>
	/// Plays the one-shot disintegrate animation on track 0 and enables the DisintegrateParticles
	/// child.
	/// </summary>
	void Disintegrate() {
		bulletAnimation.state.SetAnimation(0, "disintegrate", false);
		transform.Find ("DisintegrateParticles").gameObject.SetActive(true);
	}
	/// <summary>
	/// Turns off the front collider's BulletCollider script and its BoxCollider2D, so the front
	/// collider stops taking part in collisions; lichtDisk and lichtRein bullets keep both.
	/// </summary>
	void DisableBulletColliders() {
		if(!bulletMovement.lichtDisk && !bulletMovement.lichtRein){
			frontCollider.GetComponent<BulletCollider>().enabled = false;
			frontCollider.GetComponent<BoxCollider2D>().enabled = false;
		}
	}
	/// <summary>
	/// Sets the movement state to "stopped" unless the bullet is a lichtDisk, whose state is left
	/// as it is.
	/// </summary>
	void StopSpeer() {
		if(!bulletMovement.lichtDisk){
			bulletMovement.state = "stopped";
		}
	}
	void ChangeState(string otherState) {
		bulletMovement.state = otherState;
	}
	/// <summary>
	/// Enables ObstacleParticles for "obstacle" or ExplosionParticles for "explosion" under the
	/// given bullet collider; any other value, null included, does nothing.
	/// </summary>
	void AdditonalParticles (GameObject hitBulletCollider, string particleSystemName) {
		if (particleSystemName == "obstacle") {
			hitBulletCollider.transform.Find("ObstacleParticles").gameObject.SetActive(true);
		}
		else if (particleSystemName == "explosion") {
			hitBulletCollider.transform.Find("ExplosionParticles").gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Picks one collapse animation at random on track 0. Random.Range with int arguments excludes
	/// the upper bound, so Range(0, 5) yields 0 to 4, one value for each of collapse50 to
	/// collapse90, and Range(0, 4) yields 0 to 3 for the four lichtGun variants. lichtRein bullets
	/// that are not lichtGun get no collapse.
	/// </summary>
	void CollapseSpeer() {
		if(!bulletMovement.lichtRein && !bulletMovement.lichtGun){
			int randomSpeerAnimation = Random.Range(0, 5);
			if (randomSpeerAnimation == 0) {
				bulletAnimation.state.SetAnimation(0, "collapse50", false);
			}
			if (randomSpeerAnimation == 1) {
				bulletAnimation.state.SetAnimation(0, "collapse60", false);
			}
			if (randomSpeerAnimation == 2) {
				bulletAnimation.state.SetAnimation(0, "collapse70", false);
			}
			if (randomSpeerAnimation == 3) {
				bulletAnimation.state.SetAnimation(0, "collapse80", false);
			}
			if (randomSpeerAnimation == 4) {
				bulletAnimation.state.SetAnimation(0, "collapse90", false);   
			}
		} else if(bulletMovement.lichtGun){
			int randomLiChtGunAnimation = Random.Range(0, 4);
			if (randomLiChtGunAnimation == 0) {
				bulletAnimation.state.SetAnimation(0, "bullet collapse20", false);
			}
			if (randomLiChtGunAnimation == 1) {
				bulletAnimation.state.SetAnimation(0, "bullet collapse30", false);
			}
			if (randomLiChtGunAnimation == 2) {
				bulletAnimation.state.SetAnimation(0, "bullet collapse40", false);   
			}
			if (randomLiChtGunAnimation == 3) {
				bulletAnimation.state.SetAnimation(0, "bullet collapse50", false);
			}
		}
	}
	/// <summary>
	/// Spine callback for a finished entry. When the entry on trackIndex reads as one of the five
	/// spear collapse animations, the matching glow starts looping on track 1 and leaves the
	/// collapse pose on track 0. Any other animation, the lichtGun collapses included, starts no
	/// glow.
	/// </summary>
	public void Complete (Spine.AnimationState state, int trackIndex, int loopCount) {
		if (state.GetCurrent(trackIndex).ToString() == "collapse50") {
			bulletAnimation.state.SetAnimation(1, "collapse50 glow", true);
		}
		else if (state.GetCurrent(trackIndex).ToString() == "collapse60") {
			bulletAnimation.state.SetAnimation(1, "collapse60 glow", true);
		}
		else if (state.GetCurrent(trackIndex).ToString() == "collapse70") {
			bulletAnimation.state.SetAnimation(1, "collapse70 glow", true);
		}
		else if (state.GetCurrent(trackIndex).ToString() == "collapse80") {
			bulletAnimation.state.SetAnimation(1, "collapse80 glow", true);
		}
		else if (state.GetCurrent(trackIndex).ToString() == "collapse90") {
			bulletAnimation.state.SetAnimation(1, "collapse90 glow", true);
		}
	}
	/// <summary>
	/// Moves the bullet and its effects to another sorting layer and order. A null layer leaves
	/// layers alone and an order of 0 leaves orders alone. Particles and the LichtHammerTrail go
	/// one above the bullet and the trail one below: order 2 gives bullet 2, particles 3, trail 1.
	/// Hits tagged ToBullet leave the trail as it is, and lichtRein bullets are not changed at all.
	/// </summary>
	void SortingLayerChange (GameObject collisionObject, string sortingLayer, int sortingOrder) {
		if(!bulletMovement.lichtRein){
			if (sortingLayer != null) {
				GetComponent<Renderer>().sortingLayerName = sortingLayer;
				frontCollider.transform.Find ("ObstacleParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayer;
				transform.Find ("DisintegrateParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayer;
				transform.Find("LichtHammerTrail").GetComponent<TrailRenderer>().sortingLayerName = sortingLayer;
				if(collisionObject.tag != "ToBullet"){
					trail.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayer;
				}
			}
			if (sortingOrder != 0) {
				GetComponent<Renderer>().sortingOrder = sortingOrder;
				frontCollider.transform.Find ("ObstacleParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder + 1;
				transform.Find ("DisintegrateParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder + 1;
				transform.Find("LichtHammerTrail").GetComponent<TrailRenderer>().sortingOrder = sortingOrder + 1;
				if(collisionObject.tag != "ToBullet"){
					trail.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sortingOrder - 1;
				}
			}
		}
	}
	/// <summary>
	/// Treats the hit collider's parent as the enemy, disables every PolygonCollider2D under it so
	/// its polygon colliders take no further hits, sends it IsDead and marks this hit as a kill for
	/// SendHitData. The collider must have a parent.
	/// </summary>
	public void DisableColliders (GameObject collisionObject) {
		GameObject enemy = collisionObject.transform.parent.gameObject;
		PolygonCollider2D[] colliders = enemy.GetComponentsInChildren<PolygonCollider2D>();
		foreach(PolygonCollider2D collider in colliders) {
			collider.enabled = false;
		}
		// SendMessage uses its default option, which logs an error if no component on the enemy
		// has an IsDead method.
		enemy.SendMessage("IsDead");
		killed = true;
	}
	/// <summary>
	/// Hides the bullet mesh unless it is a lichtDisk, but sets rendererDisabled on the movement
	/// component in both cases.
	/// </summary>
	void DisableRenderer() {
		if(!bulletMovement.lichtDisk){
			GetComponent<MeshRenderer>().enabled = false;
		}
		bulletMovement.rendererDisabled = true;
	}
	/// <summary>
	/// Starts the enemy's HeadshotBloodBone/BloodHead particles in the enemy's layer at enemyOrder
	/// + 2, so they draw over it, with particle collision turned off. enemyLayer and enemyOrder
	/// come from the parent renderer that ExecuteCollision cached.
	/// </summary>
	void HeadshotBlood(GameObject collisionObjecParent) {
		ParticleSystem bloodHeadshot = collisionObjecParent.transform.Find("HeadshotBloodBone/BloodHead").GetComponent<ParticleSystem>();
		bloodHeadshot.GetComponent<Renderer>().sortingLayerName = enemyLayer;
		bloodHeadshot.GetComponent<Renderer>().sortingOrder = enemyOrder + 2;
		ParticleSystem.CollisionModule bloodHeadshotCollision = bloodHeadshot.collision;
		bloodHeadshotCollision.enabled = false;
		// The root is activated before its systems are collected because GetComponentsInChildren
		// skips inactive objects by default; the returned array also contains the root itself.
		bloodHeadshot.gameObject.SetActive(true);
		ParticleSystem[] bloodHeadshotsChild = bloodHeadshot.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem part in bloodHeadshotsChild) {
			part.GetComponent<Renderer>().sortingLayerName = enemyLayer;
			part.GetComponent<Renderer>().sortingOrder = enemyOrder + 2;
		}
	}
	/// <summary>
	/// Places the bullet's BloodNew effect on the enemy where the bullet's blood line crosses the
	/// enemy's polygon. The segment from BloodPointStart to BloodPointEnd is cut into 100 steps,
	/// which gives 101 sample points including both ends.
	/// </summary>
	void BodyBlood (GameObject collisionObject) {
		Vector2 point1 = transform.Find("BloodPoints/BloodPointStart").position;
		Vector2 point2 = transform.Find("BloodPoints/BloodPointEnd").position;
		Vector2 linev = (point2 - point1);
		int cuts = 100;
		Vector2 cut = linev / cuts;
		List<Vector2> points = new List<Vector2>();
		for (int i = 0; i < cuts + 1; i++)
		{
	    	points.Add(point1 + cut * i);
		}
		PolygonCollider2D enemyCollider = collisionObject.GetComponent<PolygonCollider2D>();
		// The collider may already have been disabled by DisableColliders earlier in
		// ResultCollision, so it is enabled only for the overlap test and its earlier state is
		// restored afterwards.
		bool colliderWasEnabled = enemyCollider.enabled;
		enemyCollider.enabled = true;
		List<Vector2> pointsInside = new List<Vector2>();
		foreach (Vector2 point in points) {
			if (enemyCollider.OverlapPoint(point)) {
				pointsInside.Add(point);
			}
		}
		Vector2 closestPoint = new Vector2(0, 0);
		// Uses the middle inside point. For an even count it takes the lower of the two middles,
		// so 6 points give index 2; for an odd count it takes the exact middle, so 7 points give
		// index 3 (integer division already floors).
		if (pointsInside.Count > 0) {
			if ((pointsInside.Count % 2) == 0) {
				closestPoint = pointsInside[(pointsInside.Count / 2) - 1];
			}
			else {
				closestPoint = pointsInside[(int)Mathf.Floor((pointsInside.Count / 2))];
			}
		}
		else {
			// When no sample lies inside the polygon, the sample nearest the enemy's transform
			// position is used instead, compared against a best point that starts at (0, 0).
			Vector2 closest = new Vector2(0, 0);
			foreach (Vector2 point in points) {
				if (Vector2.Distance(collisionObject.transform.position, point) < Vector2.Distance(collisionObject.transform.position, closest)) {
					closest = point;
				}
			}
			closestPoint = closest;
		}
		enemyCollider.enabled = colliderWasEnabled;
		GameObject bodyBlood = transform.Find("BloodNew").gameObject;
		bodyBlood.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = enemyLayer;
		bodyBlood.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = enemyOrder + 2;
		// BloodNew is reparented to the enemy so it moves with the enemy and stays when the bullet
		// goes; from then on the bullet no longer has that child.
		bodyBlood.transform.parent = collisionObject.transform;
		bodyBlood.transform.position = closestPoint;
		ParticleSystem.CollisionModule bodyBloodCollision = bodyBlood.GetComponent<ParticleSystem>().collision;
		bodyBloodCollision.enabled = false;
		bodyBlood.SetActive(true);
	}
	/// <summary>
	/// AncientEye hits show MultiBOOMParticles from the front collider; every other tag gets
	/// BloodFront.
	/// </summary>
	void FrontBlood (GameObject collisionObject) {
		if(collisionObject.tag == "AncientEye"){
			frontCollider.transform.Find ("MultiBOOMParticles").gameObject.SetActive(true);
		} else {
			frontCollider.transform.Find ("BloodFront").gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Stops the bullet, parents it to the hit collider so it follows that collider's motion, and
	/// removes its Rigidbody2D so physics no longer moves it. lichtDisk bullets are left alone.
	/// </summary>
	void SpeerInBone (GameObject collisionObject) {
		if(!bulletMovement.lichtDisk){
			StopSpeer();
			this.transform.parent = collisionObject.transform;
			Destroy(GetComponent<Rigidbody2D>());
		}
	}
	/// <summary>
	/// A zombie named WurstZombie_DjTrain notifies its root with DjWurstKilled on any stage. On
	/// stage 2.1_4 the death animation and tilt are then chosen from the zombie's x position,
	/// replacing the hit animation that ResultCollision set just before.
	/// </summary>
	void WurstException(GameObject collisionObject, GameObject collisionObjectParent, Spine.Unity.SkeletonAnimation enemySkeleton) {
		if(collisionObjectParent.name == "WurstZombie_DjTrain"){
			collisionObjectParent.transform.root.SendMessage("DjWurstKilled");
		}
		if (Utils.CurrentLevelStage() == "2.1_4") {
			// Head bands, tested in order: 5330 to 5430 inclusive gives the backward death tilted
			// -30; x below that, up to 5330, plays headshot death upright; above 5775 up to 5975
			// plays it tilted -30; any other x plays it with the rotation unchanged. x = 5330
			// lands in the first band because that band is tested first.
			if (collisionObject.name == "HeadCollider") {
				if (collisionObjectParent.transform.position.x >= 5330f && collisionObjectParent.transform.position.x <= 5430f) {
					enemySkeleton.state.SetAnimation(0, "headshot death backward", false);
					collisionObjectParent.transform.rotation = Quaternion.Euler(0,0,-30);
				}
				else {
					if (collisionObjectParent.transform.position.x <= 5330f) {
						enemySkeleton.state.SetAnimation(0, "headshot death", false);
						collisionObjectParent.transform.rotation = Quaternion.Euler(0,0,0);
					}
					else {
						if (collisionObjectParent.transform.position.x <= 5975f && collisionObjectParent.transform.position.x > 5775f) {
							enemySkeleton.state.SetAnimation(0, "headshot death", false);
							collisionObjectParent.transform.rotation = Quaternion.Euler(0,0,-30);
						}
						else {
							enemySkeleton.state.SetAnimation(0, "headshot death", false);
						}
					}
				}
			}
			else if (collisionObject.name == "TorsoCollider") {
				// && binds tighter than ||, so this reads x < 5330 or 5775 < x <= 5975. Torso hits
				// elsewhere on this stage keep the animation that ResultCollision set.
				if (collisionObjectParent.transform.position.x < 5330f || collisionObjectParent.transform.position.x <= 5975f && collisionObjectParent.transform.position.x > 5775f) {
					if (Utils.CurrentLevelStage () == "2.1_4") {
						enemySkeleton.state.SetAnimation(0, "body death forward", false);
						if (collisionObjectParent.transform.position.x < 5330f) {
							collisionObjectParent.transform.rotation = Quaternion.Euler(0,0,0);
						}
						if (collisionObjectParent.transform.position.x <= 5975f && collisionObjectParent.transform.position.x > 5775f) {
							collisionObjectParent.transform.rotation = Quaternion.Euler(0,0,-30);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Drops the ShepardDragon to the floor and plays hit, falling and landing animations. Example:
	/// 400 units above the floor gives fallingTime 0.5, so the easeInCubic move lasts 0.833 + 0.5 =
	/// 1.333 s; falling loops after the hit animation and falling ground is queued behind it with a
	/// 0.5 s delay.
	/// </summary>
	void ShepardException (GameObject collisionObject, GameObject collisionObjectParent, Spine.Unity.SkeletonAnimation enemySkeleton) {
		Vector3 floor = Utils.FindFloor();
		float fallingTime = Mathf.Abs(floor.y - collisionObjectParent.transform.position.y) / 800;
		LeanTween.moveY(collisionObjectParent, floor.y, 0.833f + fallingTime).setEase(LeanTweenType.easeInCubic);
		if (collisionObject.name == "HeadCollider") {
			enemySkeleton.state.SetAnimation(0, "headshot hit", false);
			enemySkeleton.skeleton.SetAttachment("blood", "headshot blood");
		}
		if (collisionObject.name == "TorsoCollider") {
			enemySkeleton.state.SetAnimation(0, "body hit", false);
			enemySkeleton.skeleton.SetAttachment("blood", "body blood");
		}
		enemySkeleton.state.AddAnimation(0, "falling", true, 0f);
		enemySkeleton.state.AddAnimation(0, "falling ground", false, fallingTime);
	}
	/// <summary>
	/// Giants take two torso hits. The first, recognised by an empty body blood slot, plays body
	/// hit, resumes walking and shows the first blood attachment, which fills the slot; the second
	/// plays body death, swaps in the second blood and disables the colliders. Head hits kill at
	/// once because ExecuteCollision already asked for the colliders to be disabled, and shield
	/// hits only play a reaction and resume walking.
	/// </summary>
	void GiantException (GameObject collisionObject, Spine.Unity.SkeletonAnimation enemySkeleton) {
		if (collisionObject.name == "HeadCollider") {
			enemySkeleton.state.SetAnimation(0, "headshot death", false);
			enemySkeleton.skeleton.SetAttachment("blood", "blood/headshot blood");
		}
		else if (collisionObject.name == "TorsoCollider") {
			if (enemySkeleton.skeleton.FindSlot("body blood").attachment == null) {
				enemySkeleton.state.SetAnimation(0, "body hit", false);
				enemySkeleton.state.AddAnimation(0, "walking", true, 0f);
				enemySkeleton.skeleton.SetAttachment("body blood", "blood/body blood 1");
			}
			else {
				enemySkeleton.state.SetAnimation(0, "body death", false);
				enemySkeleton.skeleton.SetAttachment("body blood", "blood/body blood 2");
				DisableColliders(collisionObject);
			}
		}
		else if (collisionObject.name == "ShieldCollider") {
			enemySkeleton.state.SetAnimation(0, "armor hit 2", false);
			enemySkeleton.state.AddAnimation(0, "walking", true, 0f);
		}
	}
	/// <summary>
	/// After t seconds, puts the enemy's renderer, its optional FishPosition/Fish renderer and this
	/// bullet's effects into the given layer and order. The enemy needs a FishPosition child; only
	/// the Fish under it is optional.
	/// </summary>
	IEnumerator ResetSortingLayer (float t, GameObject enemy, string sortingLayer, int sortingOrder) {
		yield return new WaitForSeconds(t);
		enemy.GetComponent<Renderer>().sortingLayerName = sortingLayer;
		enemy.GetComponent<Renderer>().sortingOrder = sortingOrder;
		if (enemy.transform.Find("FishPosition").Find("Fish") != null) {
			enemy.transform.Find("FishPosition").Find("Fish").GetComponent<Renderer>().sortingLayerName = sortingLayer;
			enemy.transform.Find("FishPosition").Find("Fish").GetComponent<Renderer>().sortingOrder = sortingOrder;
		}
		SortingLayerChange(enemy, sortingLayer, sortingOrder);
		
	}
	/// <summary>
	/// Tells the pinguin's PinguinViking component that it was hit; PinguinException calls this
	/// first for every pinguin hit.
	/// </summary>
	public void PinguinExceptionGeneral(GameObject collisionObject, GameObject collisionObjectParent) {
		PinguinViking pinguinvikingComponent = collisionObjectParent.gameObject.GetComponent<PinguinViking>();
		pinguinvikingComponent.HitPinguin();
	}
	/// <summary>
	/// After unbindTime seconds the pinguin is detached from its parent and no longer moves with
	/// it.
	/// </summary>
	IEnumerator UnbindPinguinRoutine(GameObject pinguin, float unbindTime) {
		yield return new WaitForSeconds(unbindTime);
		pinguin.transform.parent = null;
	}
	/// <summary>
	/// Tweens the pinguin down to 10 units above the floor over 0.5 + fallingTime seconds, starting
	/// after delay, and waits the same total before the landing animation so both end together.
	/// Example head hit: fallingTime 0.7 and delay 1 give a 1.2 s move and the landing at 2.2 s.
	/// </summary>
	IEnumerator PinguinFall(GameObject collisionObjecParent, float fallingTime, float delay, Spine.Unity.SkeletonAnimation pinguinSkeleton) {
		LeanTween.moveY(collisionObjecParent, Utils.FindFloor().y + 10f, 0.5f + fallingTime).setEase(LeanTweenType.easeInCubic).setDelay(delay);
		yield return new WaitForSeconds(delay + 0.5f + fallingTime);
		pinguinSkeleton.state.SetAnimation(0, "falling ground wall", false);
	}
	/// <summary>
	/// Pinguin deaths depend on deathType. "falling" plays a wall death, loops falling and drops
	/// the pinguin, freeing it from a balloon after 1.8 s; "normal" plays a boat death in place.
	/// Any other deathType, or a collider other than head or torso, only marks the pinguin as hit.
	/// </summary>
	protected void PinguinException(GameObject collisionObject, GameObject collisionObjectParent, Spine.Unity.SkeletonAnimation enemySkeleton) {
		PinguinExceptionGeneral(collisionObject, collisionObjectParent);
		PinguinViking pinguinvikingComponent = collisionObjectParent.gameObject.GetComponent<PinguinViking>();
		pinguinvikingComponent.isHit = true;
		if (collisionObject.name == "HeadCollider") {
			if (pinguinvikingComponent.deathType == "falling") {
				float fallingTime = 0.2f;
				enemySkeleton.state.SetAnimation(0, "headshot death wall", false);
				enemySkeleton.state.AddAnimation(0, "falling wall", true, 0f);
				Vector3 floor = Utils.FindFloor();
				// Head hits pass 0.5 + 0.2 as fallingTime with a 1 s delay; the torso branch
				// passes 0.8 with a 0.4 s delay, so torso kills begin dropping sooner.
				StartCoroutine(PinguinFall(collisionObjectParent, 0.5f + fallingTime, 1f, enemySkeleton));
				if (pinguinvikingComponent.inBalloon) { StartCoroutine(UnbindPinguinRoutine(pinguinvikingComponent.gameObject, 1.8f)); }
			}
			else if (pinguinvikingComponent.deathType == "normal") {
				enemySkeleton.state.SetAnimation(0, "headshot death boat", false);
			}
		}
		else if (collisionObject.name == "TorsoCollider") {
			if (pinguinvikingComponent.deathType == "falling") {
				float fallingTime = 0.3f;
				enemySkeleton.state.SetAnimation(0, "body death wall", false);
				enemySkeleton.state.AddAnimation(0, "falling wall", true, 0f);
				Vector3 floor = Utils.FindFloor();
				StartCoroutine(PinguinFall(collisionObjectParent, 0.5f + fallingTime, 0.4f, enemySkeleton));
				if (pinguinvikingComponent.inBalloon) { StartCoroutine(UnbindPinguinRoutine(pinguinvikingComponent.gameObject, 1.8f)); }
			}
			else if (pinguinvikingComponent.deathType == "normal") {
				enemySkeleton.state.SetAnimation(0, "body death boat", false);
			}
		}
	}
	/// <summary>
	/// Continues a torso hit on an airborne walrus, after WalrusException has parented the walrus
	/// and trail to this bullet. For time seconds the bullet carries the walrus 40 to 50 units
	/// along its right axis while tilting 15 degrees; then the walrus's own tweens are cancelled,
	/// the hierarchy is reversed so the bullet hangs on the walrus, and the walrus falls and turns
	/// to -118.
	/// </summary>
	IEnumerator Kickback (float time, GameObject collisionObjectParent, Spine.Unity.SkeletonAnimation enemySkeleton) {
		enemySkeleton.state.SetAnimation(0, "air", false);
		LeanTween.move(gameObject, transform.position + transform.right * Random.Range(40f, 50f), time).setEase(LeanTweenType.easeOutExpo);
		LeanTween.rotateZ(gameObject, transform.localEulerAngles.z - 15, time).setEase(LeanTweenType.easeInExpo);
		yield return new WaitForSeconds(time);
		LeanTween.cancel(collisionObjectParent);
		if(!bulletMovement.lichtRein){
			trail.transform.parent = null;
		}
		collisionObjectParent.transform.parent = null;
		transform.parent = collisionObjectParent.transform;
		Vector3 floor = Utils.FindFloor();
		enemySkeleton.state.SetAnimation(0, "body death air", false);
		float walrusFloorDifference = 33f;
		// Example: 200 units above the floor gives 0.7 + 0.5 = 1.2 s of fall and a 0.84 s
		// rotation, ending 33 units above the floor.
		float fallingTime = 0.7f + (collisionObjectParent.transform.position.y - floor.y) / 400;
		LeanTween.moveY(collisionObjectParent.gameObject, floor.y + walrusFloorDifference, fallingTime).setEase(LeanTweenType.easeInExpo);
		LeanTween.rotateZ(collisionObjectParent.gameObject, -118, 0.7f * fallingTime).setEase(LeanTweenType.easeOutBack);
	}
	 /// <summary>
	 /// Picks the walrus death from its state: "air" falls (head) or is kicked back by the bullet
	 /// (torso), "up" dies in place with a torso hit pinning the bullet, and "slide" falls with a
	 /// steeper -148 turn. Falls end 40 units above the floor and use the same time rule as
	 /// Kickback. The old state goes to objectiveInfo before the state becomes "death", so a later
	 /// hit matches no branch.
	 /// </summary>
	 void WalrusException(string prefabName, GameObject collisionObject, GameObject collisionObjectParent, Spine.Unity.SkeletonAnimation enemySkeleton) {
		DasWalrus dasWalrusComponent = collisionObjectParent.GetComponent<DasWalrus>();
		float kickbackTime = 0.2f;
		Vector3 floor = Utils.FindFloor();
		float walrusFloorDifference = 40f;
		if (collisionObject.name == "HeadCollider") {
			if (dasWalrusComponent.state == "air") {
				enemySkeleton.state.SetAnimation(0, "headshot death air", false);
				float fallingTime = 0.7f + (collisionObjectParent.transform.position.y - floor.y) / 400;
				LeanTween.moveY(collisionObjectParent.gameObject, floor.y + walrusFloorDifference, fallingTime).setEase(LeanTweenType.easeInExpo);
				LeanTween.rotateZ(collisionObjectParent.gameObject, -118, 0.7f * fallingTime).setEase(LeanTweenType.easeOutBack);
			}
			else if (dasWalrusComponent.state == "up") {
				enemySkeleton.state.SetAnimation(0, "headshot death normal", false);
			} else if(dasWalrusComponent.state == "slide") {
				enemySkeleton.state.SetAnimation(0, "headshot death slide", false);
				float fallingTime = 0.7f + (collisionObjectParent.transform.position.y - floor.y) / 400;
				LeanTween.moveY(collisionObjectParent.gameObject, floor.y + walrusFloorDifference, fallingTime).setEase(LeanTweenType.easeInExpo);
				LeanTween.rotateZ(collisionObjectParent.gameObject, -148, 0.7f * fallingTime).setEase(LeanTweenType.easeOutBack);
			}
		}
		else if (collisionObject.name == "TorsoCollider") {
			if (dasWalrusComponent.state == "air") {
				if(!bulletMovement.lichtRein){
					trail.transform.parent = transform;
				}
				collisionObjectParent.transform.parent = transform;
				StartCoroutine(Kickback(kickbackTime, collisionObjectParent, enemySkeleton));
			}
			else if (dasWalrusComponent.state == "up") {
				SpeerInBone(collisionObject);
				enemySkeleton.state.SetAnimation(0, "body death normal", false);
			} else if(dasWalrusComponent.state == "slide") {
				SpeerInBone(collisionObject);
				enemySkeleton.state.SetAnimation(0, "body death slide", false);
				float fallingTime = 0.7f + (collisionObjectParent.transform.position.y - floor.y) / 400;
				LeanTween.moveY(collisionObjectParent.gameObject, floor.y + walrusFloorDifference, fallingTime).setEase(LeanTweenType.easeInExpo);
				LeanTween.rotateZ(collisionObjectParent.gameObject, -148, 0.7f * fallingTime).setEase(LeanTweenType.easeOutBack);
			}
		}
		objectiveInfo = dasWalrusComponent.state;
		dasWalrusComponent.state = "death";
	}
	/// <summary>
	/// Parents the fish, and the trail when there is one, to the bullet so it is carried along, and
	/// records fishBucket or chickenDragonAir in objectiveInfo for SendHitData.
	/// </summary>
	void FishException (GameObject collisionObjectParent) {
		if(!bulletMovement.lichtRein){
			trail.transform.parent = transform;
		}
		collisionObjectParent.transform.parent = transform;
		if (collisionObjectParent.GetComponent<FishAlone>() != null && collisionObjectParent.GetComponent<FishAlone>().type == "bucket") {
			objectiveInfo = "fishBucket";
		}
		if (collisionObjectParent.GetComponent<ChickenDragon>() != null) {
			objectiveInfo = "chickenDragonAir";
		}
	}
	/// <summary>
	/// ResultCollision skips this notification for ShieldCollider hits.
	/// </summary>
	void IceBaronException (GameObject collisionObjectParent) {
		collisionObjectParent.SendMessage("IceBaronHit");
	}
	/// <summary>
	/// Caches the hit object, its parent and the parent's skeleton and sorting, then picks a
	/// ResultCollision set by tag and, for Enemy and EnemyObstacle, by the parent's name prefix and
	/// the collider's name. Some branches also notify the hit object or its root directly. Tags
	/// without a branch here do nothing.
	/// </summary>
	public void ExecuteCollision (GameObject hitObject, GameObject hitBulletCollider) {	
		collisionObject = hitObject;
		// A root object has no parent; collisionObjectParent then keeps whatever it already held,
		// which is null on a first hit.
		if (collisionObject.transform.root != collisionObject.transform) {
			collisionObjectParent = collisionObject.transform.parent.gameObject;
		}
		if (collisionObjectParent != null) {
			// The prefix before the first underscore selects the enemy handling:
			// WurstZombie_DjTrain gives WurstZombie, and a name without underscores is used whole.
			prefabName = collisionObjectParent.name.Split('_')[0];
			if (collisionObjectParent.GetComponent<Spine.Unity.SkeletonAnimation>() != null) {
				enemySkeleton = collisionObjectParent.GetComponent<Spine.Unity.SkeletonAnimation>();
			}
			if (collisionObjectParent.GetComponent<Renderer>() != null) {
				enemyLayer = collisionObjectParent.GetComponent<Renderer>().sortingLayerName;
			}
			if (collisionObjectParent.GetComponent<Renderer>() != null) {
				enemyOrder = collisionObjectParent.GetComponent<Renderer>().sortingOrder;
			}
		}
		// ResultCollision arguments in order: object, sound, disable renderer, release trail,
		// disintegrate, disable bullet colliders, disable enemy colliders, stop, new movement
		// state, collapse, bullet collider for particles, particle type, sorting layer, sorting
		// order, headshot step, score, pin in bone, enemy skeleton, hit animation, headshot blood,
		// body blood, front blood. A headshot step of 1 raises the multiplier and a score of
		// "miss" resets it.
		if (collisionObject.tag == "Floor") {
			StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", null, 0, -6, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "Water") {
			// Water does not stop the bullet: it switches the movement state to inWater and
			// destroys the bullet after 5 s.
			StartCoroutine(ResultCollision(collisionObject, null, false, true, false, true, false, false, "inWater", false, hitBulletCollider, "obstacle", null, 0, -6, "miss", false, null, null, false, false, false));
			Destroy(gameObject, 5f);
		}
		else if (collisionObject.tag == "Obstacle") {
			StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", null, 0, -6, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "EnemyObstacleBoat") {
			// Boat and balloon obstacles draw the bullet two orders above their parent renderer
			// and pin it in the obstacle.
			StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", collisionObject.transform.parent.GetComponent<Renderer>().sortingLayerName, collisionObject.transform.parent.GetComponent<Renderer>().sortingOrder + 2, -6, "miss", true, null, null, false, false, false));
		}
		else if (collisionObject.tag == "EnemyObstacleBalloon") {
			StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", collisionObject.transform.parent.GetComponent<Renderer>().sortingLayerName, collisionObject.transform.parent.GetComponent<Renderer>().sortingOrder + 2, -6, "miss", true, null, null, false, false, false));
		}		
		else if (collisionObject.tag == "ToForeground") {
			// Sorting-only hits: the bullet keeps flying and only moves to the Foreground layer at
			// order 2, or to the Bullet layer with its order untouched because 0 means no change.
			StartCoroutine(ResultCollision(collisionObject, null, false, false, false, false, false, false, null, false, null, null, "Foreground", 2, 0, null, false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "ToBullet") {
			StartCoroutine(ResultCollision(collisionObject, null, false, false, false, false, false, false, null, false, null, null, "Bullet", 0, 0, null, false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "Harpoon") {
			StartCoroutine(ResultCollision(collisionObject, "hit harpoon", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "100", false, null, null, false, false, false));
			collisionObject.SendMessage("HarpoonBulletHit");
		}
		else if (collisionObject.tag == "PowerBall") {
			StartCoroutine(ResultCollision(collisionObject, "hit powerball", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "100", false, null, null, false, false, false));
			collisionObject.GetComponent<PowerBall>().ReleaseParticles(true);
		}
		else if (collisionObject.tag == "Boost") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, collisionObject.GetComponent<Renderer>().sortingLayerName, collisionObject.GetComponent<Renderer>().sortingOrder + 2, 0, "100", false, null, null, false, false, false));
			collisionObject.SendMessage("BoostHit", false);
		}
		else if (collisionObject.tag == "Trigger") {
			StartCoroutine(ResultCollision(collisionObject, "hit trigger", true, true, false, true, false, true, null, false, null, null, collisionObject.GetComponent<Renderer>().sortingLayerName, collisionObject.GetComponent<Renderer>().sortingOrder + 2, 0, "0", false, null, null, false, false, false));
			collisionObject.SendMessage("TriggerHit");
		}
		else if (collisionObject.tag == "OffScreen") {
			StartCoroutine(ResultCollision(collisionObject, null, true, true, false, true, false, true, null, false, null, null, null, 0, -6, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "MissPoint") {
			// MissPoint only records where the bullet crossed it; HitScoreMiss later shows the
			// miss marker there instead of at the explosion particles.
			missPoint = transform.position;
			missPointSet = true;
		}
		else if (collisionObject.tag == "TutorialOffTarget") {
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", null, 0, -6, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "TutorialTarget") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", null, 0, 0, "100", true, null, null, false, false, false));
			collisionObject.GetComponent<TotemTargetTutorial>().TotemTargetHit(bulletMovement.is3speer);
		}
		else if (collisionObject.tag == "Enemy" || collisionObject.tag == "EnemyObstacle") {
			// Resets the cached enemy skeleton to normal playback speed before the hit animation
			// is applied.
			enemySkeleton.timeScale = 1.0f;
			if ((prefabName == "WurstZombie" || prefabName == "FlyingFish") && collisionObject.name == "HeadCollider") {
				// Head hits pass "hit head", which ResultCollision does not play, a headshot step
				// of 1, a score of 150 and order enemyOrder - 2 so the bullet draws behind the
				// enemy; the matching torso branches use a step of -1 and mostly pin the bullet in
				// the body.
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if ((prefabName == "WurstZombie" || prefabName == "FlyingFish") && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, "body death", false, true, false));
			}
			else if (prefabName == "Dwarf" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if (prefabName == "Dwarf" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, "body death", false, true, false));
			}
			else if (prefabName == "Dwarf" && collisionObject.name == "HatCollider") {
				// A Dwarf hat hit scores 300 without disabling the enemy's colliders or playing an
				// enemy animation.
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, false, false, true, false, true, "inFish", false, null, null, enemyLayer, enemyOrder - 2, 1, "300", false, null, null, false, false, false));
			}
			else if (prefabName == "DasWalrusSkater" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death slide", true, false, false));
			}
			else if (prefabName == "DasWalrusSkater" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, "body death slide", false, true, false));
			}
			else if (prefabName == "MechaSnake" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if (prefabName == "MechaSnake" && collisionObject.name == "ShieldCollider" || prefabName == "MechaSnake" && collisionObject.name == "ShieldCollider2" || prefabName == "MechaSnake" && collisionObject.name == "ShieldCollider3") {
				StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", enemyLayer, enemyOrder + 2, -1, "miss", true, null, null, false, false, false));
			}
			else if (prefabName == "MechaSnake" && collisionObject.name == "ExplosionCollider") {
				// Set before ResultCollision so that SendHitData at its end reports mechaExplode.
				objectiveInfo = "mechaExplode";
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "explode", false, false, false));
			}
			else if (prefabName == "ShepardDragon" && collisionObject.name == "HeadCollider") {
				// hitAnimation is null here; ShepardException chooses the animations later.
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, null, true, false, false));
			}
			else if (prefabName == "ShepardDragon" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "HipsterGiant" && collisionObject.name == "HeadCollider" || prefabName == "SailorGiant" && collisionObject.name == "HeadCollider" || prefabName == "ArmorGiant" && collisionObject.name == "HeadCollider" || prefabName == "ArmorSailorGiant" && collisionObject.name == "HeadCollider") {
				// Giant head hits keep the bullet visible and pinned with body blood; the torso
				// branch below leaves the enemy colliders on because GiantException decides on the
				// second hit.
				StartCoroutine(ResultCollision(collisionObject, "hit head", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", true, enemySkeleton, null, true, true, false));
			}
			else if (prefabName == "HipsterGiant" && collisionObject.name == "TorsoCollider" || prefabName == "SailorGiant" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, false, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "ArmorGiant" && collisionObject.name == "ShieldCollider" || prefabName == "ArmorSailorGiant" && collisionObject.name == "ShieldCollider") {
				// Armor shields stop and collapse the bullet, count a miss and reset the
				// multiplier.
				StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", enemyLayer, enemyOrder - 2, -1, "miss", true, enemySkeleton, null, false, false, false));
			}
			else if (prefabName == "PinguinViking" && collisionObject.name == "HeadCollider" || prefabName == "PinguinVikingAlone" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, null, true, false, false));
			}
			else if (prefabName == "PinguinViking" && collisionObject.name == "TorsoCollider" || prefabName == "PinguinVikingAlone" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "RedBaron" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if (prefabName == "RedBaron" && collisionObject.name == "ShieldCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", enemyLayer, enemyOrder + 2, -1, "miss", true, enemySkeleton, "shield hit", false, false, false));
			}
			else if (prefabName == "IceBaron" && collisionObject.name == "HeadCollider" || prefabName == "DiscoBaron" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if (prefabName == "IceBaron" && collisionObject.name == "TorsoCollider" || prefabName == "DiscoBaron" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, "body death", false, true, false));
			}
			else if (prefabName == "DiscoBaron" && collisionObject.name == "ShieldCollider") {
				StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", enemyLayer, enemyOrder + 2, -1, "miss", true, enemySkeleton, "shield hit", false, false, false));
			}
			else if (prefabName == "DasWalrus" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, null, true, false, false));
			}
			else if (prefabName == "DasWalrus" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", false, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "RocketWalrus" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, null, true, false, false));
			}
			else if (prefabName == "RocketWalrus" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", false, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "FishAlone") {
				// Any FishAlone collider puts the bullet in the inFish state without stopping it
				// or releasing its trail; FishException later parents the fish to it.
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, false, false, true, true, false, "inFish", false, null, null, enemyLayer, enemyOrder - 2, 0, "100", false, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "ChickenDragon" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, "headshot death", true, false, false));
			}
			else if (prefabName == "ChickenDragon" && collisionObject.name == "TorsoCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, -1, "100", true, enemySkeleton, "body death", false, true, false));
			}
			else if (prefabName == "ChickenDragon" && collisionObject.name == "FishCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit body", false, false, false, true, true, false, "inFish", false, null, null, enemyLayer, enemyOrder - 2, 1, "100", false, enemySkeleton, null, false, true, false));
			}
			else if (prefabName == "SpinningEye" && collisionObject.name == "ShieldCollider2" || prefabName == "SpinningEye" && collisionObject.name == "ShieldCollider3") {
				// SpinningEye shields read the parent renderer directly instead of the cached
				// enemyLayer and enemyOrder.
				StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 2, 0, "miss", false, null, null, false, false, false));
			}
			else if (prefabName == "SpinningEye" && collisionObject.name == "HeadCollider") {
				StartCoroutine(ResultCollision(collisionObject, "hit head", true, true, false, true, true, true, null, false, null, null, enemyLayer, enemyOrder - 2, 1, "150", false, enemySkeleton, null, true, false, false));
				collisionObject.transform.parent.SendMessage("EyeHit");
			}
		}
		else if (collisionObject.tag == "SeaSerpent") {
			// Sea serpent hits draw the bullet 40 orders above the serpent and show front blood.
			// SerpentHit is started on this component, so it stops if this bullet's GameObject is
			// destroyed or deactivated.
			StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, false, true, null, false, null, null, collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 40, 0, "300", true, null, null, false, false, true));
			StartCoroutine(collisionObjectParent.GetComponent<SeaSerpent>().SerpentHit(collisionObject));
		}
		else if (collisionObject.tag == "SeaSerpentMouth") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "300", false, null, null, false, false, false));
			StartCoroutine(collisionObjectParent.GetComponent<SeaSerpent>().SerpentHit(collisionObject));
		}
		else if (collisionObject.tag == "SeaSerpentBad") {
			StartCoroutine(ResultCollision(collisionObject, "hit ground", false, true, false, true, false, true, null, true, hitBulletCollider, "obstacle", null, 0, -6, "miss", true, null, null, false, false, false));
		}		
		else if (collisionObject.tag == "AncientEye") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 2, 0, "300", true, null, null, false, false, true));
			// The eye's root is notified; for this tag FrontBlood shows MultiBOOMParticles.
			collisionObject.transform.root.gameObject.SendMessage("HitEye");
		}
		else if (collisionObject.tag == "AncientEyeRing") {
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 2, 0, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "AncientEyeRocket") {
			StartCoroutine(ResultCollision(collisionObject, "small explosion", true, true, false, true, false, true, null, false, null, null, collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 2, 0, "100", false, null, null, false, false, false));
			collisionObjectParent.SendMessage("SelfExplode");
		}
		else if (collisionObject.tag == "VikingKingBad") {
			// The particle type is null, so no bullet-collider particles start even though a
			// collider is passed.
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, null, collisionObjectParent.GetComponent<Renderer>().sortingLayerName, collisionObjectParent.GetComponent<Renderer>().sortingOrder + 2, -1, "miss", false, null, null, false, false, false));
			collisionObjectParent.SendMessage("HitBadCollider");
		}
		else if (collisionObject.tag == "VikingKingHelmet") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, false, true, null, true, hitBulletCollider, null, collisionObject.transform.Find("Helmet").GetComponent<Renderer>().sortingLayerName, collisionObject.transform.Find("Helmet").GetComponent<Renderer>().sortingOrder + 2, 0, "300", true, null, null, false, false, false));
			collisionObjectParent.SendMessage("HitGoodColliderHelmet");
		}
		else if (collisionObject.tag == "VikingKingBrain") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", false, true, false, true, false, true, null, true, hitBulletCollider, null, collisionObject.transform.Find("Brain").GetComponent<Renderer>().sortingLayerName, collisionObject.transform.Find("Brain").GetComponent<Renderer>().sortingOrder + 2, 0, "300", true, null, null, false, false, true));
			collisionObjectParent.SendMessage("HitGoodColliderBrain");
		}
		else if (collisionObject.tag == "GolemHand") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "300", false, null, null, false, false, false));
			// Passes the name of the hand's parent and the bullet's TopTransform position to the
			// golem.
			collisionObjectParent.transform.root.GetComponent<Golem>().HitGolem(collisionObject.transform.parent.gameObject.name, transform.Find("TopTransform").position);
		}		
		else if (collisionObject.tag == "GolemHandBad") {
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", null, 0, 0, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "Ball") {
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", null, 0, 0, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "FloorMoving") {
			StartCoroutine(ResultCollision(collisionObject, "disintegrate", false, true, true, true, false, true, null, false, hitBulletCollider, "obstacle", null, 0, 0, "miss", false, null, null, false, false, false));
		}
		else if (collisionObject.tag == "DjHitpoint") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "300", false, null, null, false, false, false));
			collisionObjectParent.transform.root.GetComponent<DjTrain>().HitDj(collisionObject.transform.parent.parent.gameObject);
		}	
		else if (collisionObject.tag == "ConveyorHitpoint") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingLayerName, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingOrder + 2, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("ChangeConveyorDirection");
		}
		else if (collisionObject.tag == "DjLaserTrigger") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingLayerName, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingOrder + 2, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("LaserTriggerHit");
		}				
		else if (collisionObject.tag == "DjSwitch") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingLayerName, collisionObject.transform.parent.parent.GetComponent<Renderer>().sortingOrder + 2, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("SwitchHit", collisionObject.transform.parent.parent.gameObject.name);
		}
		else if (collisionObject.tag == "LichtBossLaser") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("LaserColliderHit");
		}
		else if (collisionObject.tag == "LichtBossSwitch") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("SwitchHit", collisionObject);
		}
		else if (collisionObject.tag == "LichtBoss") {
			StartCoroutine(ResultCollision(collisionObject, "hit body", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "300", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("LichtBossHit");
		}
		else if (collisionObject.tag == "BulletLichtBoss") {
			StartCoroutine(ResultCollision(collisionObject, "small explosion", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "300", false, null, null, false, false, false));
			collisionObject.SendMessage("SelfExplode");
		}		
		else if (collisionObject.tag == "Teleport") {
			StartCoroutine(ResultCollision(collisionObject, "hit teleport", true, true, false, true, false, true, null, false, null, null, null, 0, 0, "0", false, null, null, false, false, false));
			collisionObject.transform.root.SendMessage("HitTeleport", collisionObject);
		}
		else if(collisionObject.tag == "LichtBossPlayer") {
			// Hitting the player object ends the bullet at once without ResultCollision, so there
			// is no score, multiplier change or hit data.
			collisionObject.transform.parent.SendMessage("LichtBossPlayerHit");
			if(!bulletMovement.lichtRein){
				ReleaseTrail();
			}
			Destroy(gameObject);
		}
	}
	/// <summary>
	/// Runs the effects chosen by ExecuteCollision in a fixed order. Most visual steps are skipped
	/// for lichtRein bullets, and only non-clones change the multiplier. Enemy-specific handlers
	/// run after the generic hit animation so they can replace it, and SendHitData comes last so it
	/// sees killed, baseScore and objectiveInfo as set above.
	/// </summary>
	IEnumerator ResultCollision (GameObject collisionObject, 
	                                   string sfx, 
	                                   bool disableRenderer, 
	                                   bool releaseTrail, 
	                                   bool disintegrate, 
	                                   bool disableBulletColliders, 
	                                   bool disableColliders, 
	                                   bool stop, 
	                                   string otherState, 
	                                   bool collapse, 
	                                   GameObject hitBulletCollider, 
	                                   string particleType, 
	                                   string sortingLayer, 
	                                   int sortingOrder, 
	                                   int headshotPointsDifference, 
	                                   string scoreMiss, 
	                                   bool inBone,
	                                   Spine.Unity.SkeletonAnimation enemySkeleton,
	                                   string hitAnimation,
	                                   bool headshotBlood,
	                                   bool bodyBlood,
	                                   bool frontBlood) {
		// "hit head" is never played here, and a null sound stays silent.
		if (sfx != null && sfx != "hit head") {
			Utils.FSound(sfx);
		}
		// Runs before BodyBlood, which re-enables the enemy collider only for its own overlap
		// test.
		if (disableColliders) {
			DisableColliders(collisionObject);
		}
		if(!bulletMovement.lichtRein){
			if (disableRenderer) {
				DisableRenderer();
			}
		}
		if (releaseTrail && !bulletMovement.lichtRein) {
			ReleaseTrail();
		}
		if (disintegrate && !bulletMovement.lichtRein) {
			Disintegrate();
		}
		if (disableBulletColliders && !bulletMovement.lichtRein) {
			DisableBulletColliders();
		}
		// Applied even to lichtRein bullets; a later StopSpeer still overwrites it with "stopped".
		if (otherState != null) {
			ChangeState(otherState);
		}
		if (collapse && !bulletMovement.lichtRein) {
			CollapseSpeer();
		}
		if (hitBulletCollider != null && !bulletMovement.lichtRein) {
			AdditonalParticles(hitBulletCollider, particleType);
		}
		if(!bulletMovement.lichtRein){
			SortingLayerChange(collisionObject, sortingLayer, sortingOrder);
		}
		// Clones never change the multiplier; a step of 0 with a null score changes nothing.
		if (!bulletMovement.isClone) {
			ChangeMultiplier(headshotPointsDifference, scoreMiss);
		}
		if (scoreMiss != null && !bulletMovement.lichtRein) {
			// HitScoreMiss assigns baseScore before its first yield, so the value is already set
			// when SendHitData runs; with a null score baseScore keeps its previous value.
			StartCoroutine(HitScoreMiss(scoreMiss, hitBulletCollider));
		}
		// Plays once on track 0; the handlers below may replace it.
		if (hitAnimation != null && enemySkeleton != null) {
			enemySkeleton.state.SetAnimation(0, hitAnimation, false);
		}
		// Not guarded by lichtRein, unlike most steps; the collider's parent needs a
		// HeadshotBloodBone/BloodHead child.
		if (headshotBlood) {
			HeadshotBlood(collisionObject.transform.parent.gameObject);
		}
		if (frontBlood && !bulletMovement.lichtRein) {
			FrontBlood(collisionObject);
		}		
		// Only these tags on non-lichtRein bullets wait for the end of the frame before stopping,
		// pinning and body blood; every other hit finishes inside the StartCoroutine call.
		if(collisionObject.CompareTag("Enemy") || collisionObject.CompareTag("SeaSerpentMouth")){
			if(!bulletMovement.lichtRein){
				yield return new WaitForEndOfFrame();
			}
		}
		if(!bulletMovement.lichtRein){
			if (stop) {
				StopSpeer();
			}
			if (inBone) {
				SpeerInBone(collisionObject);
			}			
			if (bodyBlood) {
				BodyBlood(collisionObject);
			}
		} 
		if (collisionObject.CompareTag("Enemy") || collisionObject.CompareTag("EnemyObstacle")) {
			// Recomputed from the collider's parent name, the same prefix ExecuteCollision
			// derived.
			prefabName = collisionObject.transform.parent.name.Split('_')[0];
			if (prefabName == "WurstZombie") {
				WurstException(collisionObject, collisionObjectParent, enemySkeleton);
			}
			else if (prefabName == "ShepardDragon") {
				ShepardException(collisionObject, collisionObjectParent, enemySkeleton);
			}
			else if (prefabName == "HipsterGiant" || prefabName == "SailorGiant" || prefabName == "ArmorGiant" || prefabName == "ArmorSailorGiant") {
				GiantException(collisionObject, enemySkeleton);
			}
			else if (prefabName == "PinguinViking" || prefabName == "PinguinVikingAlone") {
				PinguinException(collisionObject, collisionObjectParent, enemySkeleton);
			}
			else if (prefabName == "DasWalrus" || prefabName == "DasWalrusSkater" || prefabName == "RocketWalrus") {
				WalrusException(prefabName, collisionObject, collisionObjectParent, enemySkeleton);
			}
			else if (prefabName == "FishAlone") {
				FishException(collisionObjectParent);
			}
			else if (prefabName == "ChickenDragon" && collisionObject.name == "FishCollider") {
				FishException(collisionObjectParent);
			}
			else if (prefabName == "IceBaron" || prefabName == "DiscoBaron") {
				// Shield hits on a baron do not notify it.
				if (collisionObject.name != "ShieldCollider") {
					IceBaronException(collisionObjectParent);
				}
			}
		}
		// lichtRein bullets send no hit data.
		if(!bulletMovement.lichtRein){
			SendHitData();
		}
	}
	/// <summary>
	/// A headshot step of 1 raises the value from getMultiplikator by 0.1 up to a cap set by
	/// getLichtPunkte: 2 for 1 or less, 4 for 2, 6 for 3; other counts raise nothing. The HUD shows
	/// the bonus as a percentage, replaced by "max" at the cap. Example: 1.5 becomes 1.6 and shows
	/// "+60%"; 1.9 becomes 2.0, reads "+100%" and shows "max".
	/// </summary>
	private void ChangeMultiplier(int headshotPointsDifference, string scoreMiss) {
		if (headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() <= 1 && GM.Instance.getMultiplikator() < 2) {
			GM.Instance.increaseMultiplikator(0.1f);
			HUD.Instance.MultiplikatorUpdate(false, false);
			string multiplikatorString = "+" + ((GM.Instance.getMultiplikator() - 1) * 100).ToString("F0") + "%";
			if (multiplikatorString == "+100%") { multiplikatorString = "max"; }
			HUD.Instance.ShowEnemyScore(transform.position, 0, multiplikatorString);
		}
		else if (headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() == 2 && GM.Instance.getMultiplikator() < 4) {
			GM.Instance.increaseMultiplikator(0.1f);
			HUD.Instance.MultiplikatorUpdate(false, false);
			string multiplikatorString = "+" + ((GM.Instance.getMultiplikator() - 1) * 100).ToString("F0") + "%";
			if (multiplikatorString == "+300%") { multiplikatorString = "max"; }
			HUD.Instance.ShowEnemyScore(transform.position, 0, multiplikatorString);
		}
		else if (headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() == 3 && GM.Instance.getMultiplikator() < 6) {
			GM.Instance.increaseMultiplikator(0.1f);
			HUD.Instance.MultiplikatorUpdate(false, false);
			string multiplikatorString = "+" + ((GM.Instance.getMultiplikator() - 1) * 100).ToString("F0") + "%";
			if (multiplikatorString == "+500%") { multiplikatorString = "max"; }
			HUD.Instance.ShowEnemyScore(transform.position, 0, multiplikatorString);
		}
		// && binds tighter than ||. This is checked after any increase, so the sound plays on the
		// headshot that reaches the cap and on every later headshot while the value stays there.
		if (headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() == 1 && Mathf.Approximately(GM.Instance.getMultiplikator(), 2f) || 
		    headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() == 2 && Mathf.Approximately(GM.Instance.getMultiplikator(), 4f) || 
		    headshotPointsDifference == 1 && GM.Instance.getLichtPunkte() == 3 && Mathf.Approximately(GM.Instance.getMultiplikator(), 6f)) {
			HUD.Instance.MultiplikatorSound(2f);
		}
		// Any miss sets the value back to 1 and refreshes the HUD.
		if (scoreMiss == "miss") {
			GM.Instance.setMultiplikator(1);
			HUD.Instance.MultiplikatorUpdate(false, false);
		}
	}
	/// <summary>
	/// Reports the hit with the start and current positions, the collider's name and tag, the kill
	/// flag, the score string, the lichtRein flag, the enemy's nearDeath flag when the parent has
	/// an Enemy component, and objectiveInfo. Clones report only hits whose baseScore is not
	/// "miss".
	/// </summary>
	void SendHitData() {
		bool nearDeath = false;
		if (collisionObjectParent != null && collisionObjectParent.GetComponent<Enemy>() != null) {
			nearDeath = collisionObjectParent.GetComponent<Enemy>().nearDeath;
		}
		if (!bulletMovement.isClone || (bulletMovement.isClone && baseScore != "miss")){
			AM.Instance.newHitData(false, bulletMovement.startPosition, this.transform.position, collisionObject.name, collisionObject.tag, killed, baseScore, bulletMovement.lichtRein, nearDeath, objectiveInfo);
		}
	}
	/// <summary>
	/// Shows score feedback only while the game state is play and no tutorial runs. Numeric scores
	/// above zero pop up at the bullet and "0" shows nothing; int.Parse throws on any other text,
	/// so scores must be "miss" or an integer string.
	/// </summary>
	protected IEnumerator HitScoreMiss(string enemyBaseScore, GameObject hitBulletCollider) {
		baseScore = enemyBaseScore;
		if (GM.Instance.getState() == GM.States.play && !GM.Instance.getTutorial()) {
			if (enemyBaseScore != "miss") {
				int enemyScore = int.Parse(enemyBaseScore);
				if (enemyScore > 0) {
					HUD.Instance.ShowEnemyScore(transform.position, enemyScore, string.Empty);
				}
				yield return new WaitForSeconds(0f);
			} else if (!bulletMovement.isClone) {
				StartCoroutine(HUD.Instance.ShowMiss());
				if (!missPointSet && hitBulletCollider != null && hitBulletCollider.transform.Find("ExplosionParticles") != null) {
					missPoint = hitBulletCollider.transform.Find("ExplosionParticles").position;
				}
				if (missPoint != Vector3.zero) {
					HUD.Instance.ShowMissHit(missPoint);
				}
			}
		}
	}
}
