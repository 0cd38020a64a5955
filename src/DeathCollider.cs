/*
 * Decides how the player dies when one of its numbered body colliders touches something. Trigger
 * contacts are only queued in lateColliders. ExecuteDeathCollision, called from outside, later
 * runs each queued collider that is still enabled through ExecuteLateCollision and then empties
 * the queue. That method matches the other object's tag against this collider's number, and for
 * enemies also the name prefix looked up in collisionInfo. On a match it calls SetDeath to enter
 * the death state and move the camera, then starts the death animations. Spine events raised by
 * those animations reach EmitterEvent or EmitterBossEvent, which switch on blood emitters.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class DeathCollider : MonoBehaviour {

	
	/// <summary>
	/// Grandparent of this collider's object, set in Start; every player lookup below starts from
	/// it.
	/// </summary>
	GameObject player;
	/// <summary>
	/// The enemy object of the current collision, kept in fields so the later steps of the same
	/// collision reuse it.
	/// </summary>
	GameObject collisionObjectParent;
	Enemy enemy;
	Spine.Unity.SkeletonAnimation playerSkeleton;
	Spine.Unity.SkeletonAnimation enemySkeleton;
	/// <summary>
	/// Only assigned in the VikingKingBad branch; EmitterBossEvent reads it.
	/// </summary>
	Spine.Unity.SkeletonAnimation playerSkeletonAlternate;
	CameraScript cam;
	Vector3 deathCameraPosition;
	/// <summary>
	/// When true, an enemy hit only sets the enemy's nearDeath flag and the player survives.
	/// </summary>
	public bool nearDeathCollider = false;
	/// <summary>
	/// Filled by the trigger callbacks and drained by ExecuteDeathCollision; nothing stops the same
	/// object being added more than once.
	/// </summary>
	public List<GameObject> lateColliders = new List<GameObject>();
	/// <summary>
	/// Leading number of this object's name, e.g. a name "4_x" gives 4; each branch below fires
	/// only for its matching number.
	/// </summary>
	private int colliderNumber;

	/// <summary>
	/// Keyed by the enemy object's name prefix before '_'. Each entry gives the only collider
	/// number that kills, the enemy animation (null leaves the enemy's animation untouched),
	/// whether the player first plays "before death", and the player death animations, one of which
	/// is picked at random. A prefix missing from this table makes the lookup throw
	/// KeyNotFoundException.
	/// </summary>
	Dictionary<string, AnimationInfo> collisionInfo = new Dictionary<string, AnimationInfo>() {		//colliderNumberName, enemyAnimationName, withBeforeBool, playerAnimationName
 
		{"WurstZombie",			new AnimationInfo(1, "kill player 1", true,		new List<string>() {"die wurst 1"})},
		{"Dwarf",				new AnimationInfo(1, "kill player 1", true,		new List<string>() {"die wurst 1"})},
		{"HipsterGiant",		new AnimationInfo(2, "kill player 1", true,		new List<string>() {"die giant 1", "die giant 2"})},
		{"ArmorGiant",			new AnimationInfo(2, "kill player 1", true,		new List<string>() {"die giant 1", "die giant 2"})},
		{"ShepardDragon",		new AnimationInfo(7, "kill player 1", true,		new List<string>() {"die shepard 1", "die shepard 2"})},
		{"PinguinViking",		new AnimationInfo(1, "kill player 1", true,		new List<string>() {"die ground 1"})},
		{"PinguinVikingAlone",	new AnimationInfo(1, "kill player 1", true,		new List<string>() {"die ground 1"})},
		{"SailorGiant",			new AnimationInfo(5, "kill player 1", true,		new List<string>() {"die sailor 1"})},
		{"ArmorSailorGiant",	new AnimationInfo(5, "kill player 1", true,		new List<string>() {"die sailor 1"})},
		{"RedBaron",			new AnimationInfo(5, "kill player 1", true,		new List<string>() {"die ground 1"})},
		{"IceBaron",			new AnimationInfo(5, "kill player 1", true,		new List<string>() {"die ground 1"})},
		{"DiscoBaron",			new AnimationInfo(5, "kill player 1", true,		new List<string>() {"die ground 1"})},
		{"FishAlone",			new AnimationInfo(9, null, 				false,		new List<string>() {"die fish 1"})},
		{"FlyingFish",			new AnimationInfo(1, "kill player 1", true,		new List<string>() {"die wurst 1"})},
		{"DasWalrus",			new AnimationInfo(3, null, 				true,		new List<string>() {"die shepard 1", "die shepard 2"})},
		{"DasWalrusSkater",		new AnimationInfo(1, "kill player", 	false,		new List<string>() {"die sand walrus 1"})},
		{"RocketWalrus",		new AnimationInfo(1, "kill player", 	false, 		new List<string>() {"die sand walrus 1"})},
		{"ChickenDragon",		new AnimationInfo(6, "kill player", 	true, 		new List<string>() {"die shepard 1"})},
		{"MechaSnake",			new AnimationInfo(2, "kill player", 	true, 		new List<string>() {"die harpoon 1", "die harpoon 2"})},
		{"SpinningEye",			new AnimationInfo(9, "kill player", 	true, 		new List<string>() {"die shepard 1", "die shepard 2"})}
	};
	
	/// <summary>
	/// Assumes this collider sits two levels below the player object. int.Parse throws
	/// FormatException if the text before the first '_' is not a number.
	/// </summary>
	void Start () {

		player = transform.parent.parent.gameObject;
		playerSkeleton = player.GetComponent<Spine.Unity.SkeletonAnimation>();
		cam = Camera.main.GetComponent<CameraScript>();
		colliderNumber = int.Parse(gameObject.name.Split('_')[0]);
	}

	/// <summary>
	/// Spine event handler for the player skeleton: an event whose string form is "emitter on"
	/// activates the children of the BloodEmitters child named by the event's integer, e.g. Int 3
	/// activates BloodEmitters/3.
	/// </summary>
	public void EmitterEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {

		if (e.ToString() == "emitter on"){
		
			Utils.ActivateChildren(player.transform.Find("BloodEmitters/" + e.Int.ToString()));
		}
			
	}

	/// <summary>
	/// Same as EmitterEvent, but it looks up the emitters on playerSkeletonAlternate, which only
	/// the VikingKingBad branch assigns.
	/// </summary>
	public void EmitterBossEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		
		if (e.ToString() == "emitter on"){

			Utils.ActivateChildren(playerSkeletonAlternate.transform.Find("BloodEmitters/" + e.Int.ToString()));
		}
		
	}

	/// <summary>
	/// Moves the player and the enemy, with all their children, to the DeathCamera layer. For a
	/// steersman PinguinViking the object two levels up is moved instead.
	/// </summary>
	void ChangeLayersCamera(GameObject enemyToLayer, string enemyName) {

        Utils.ChangeLayersRecursively(player.transform, "DeathCamera");

        if (enemyName == "PinguinViking" && enemyToLayer.GetComponent<PinguinViking>().type == "steersman"){

            enemyToLayer = enemyToLayer.transform.parent.parent.gameObject;
        }
       
        Utils.ChangeLayersRecursively(enemyToLayer.transform, "DeathCamera");
    }

    void MoveDeathCamera(Vector3 cameraPosition) {

        cam.DeathCameraMove(cameraPosition);
    }

	/// <summary>
	/// Handles one queued collision and does nothing while the game is already in the death state.
	/// The branches are tried in order and at most one runs. Each branch needs both a tag and this
	/// collider's number, so a projectile only kills when it meets its matching body collider.
	/// </summary>
	void ExecuteLateCollision(Collider2D col){

		if (GM.Instance.getState() != GM.States.death) { 

			if (col.gameObject.tag == "Enemy" || col.gameObject.tag == "EnemyObstacle") {

				// Enemy colliders are children of the object that carries Enemy, its skeleton and
				// the name whose prefix keys collisionInfo. For example, "HipsterGiant_3" gives
				// "HipsterGiant", which kills only through collider 2.
				collisionObjectParent = col.gameObject.transform.parent.gameObject;
                enemy = collisionObjectParent.GetComponent<Enemy>();
                enemySkeleton = collisionObjectParent.GetComponent<Spine.Unity.SkeletonAnimation>();
                string enemyName = collisionObjectParent.name.Split('_')[0];
                if (!enemy.isDead && collisionInfo[enemyName].properCollider == colliderNumber) {
                    
                    if (nearDeathCollider) {
                        enemy.nearDeath = true;

                    } else {

                        // SetDeath runs first, so the state, camera and sound change before the
                        // enemy's colliders are turned off and it gets IsKilling.
                        SetDeath("DeathCamera", enemyName);

                        Utils.DisableAllColliders(collisionObjectParent);
                        collisionObjectParent.SendMessage("IsKilling");

                        // Puts the enemy skeleton back to normal speed so its kill animation plays
                        // at full rate.
                        enemySkeleton.timeScale = 1f;

                        // Enemy on the left: the player is turned to -180 degrees, gets the "Back"
                        // skin for its gender, and the Speer renderer is sorted at -11. Otherwise
                        // the player faces 0 degrees with the front skin and the Speer at 11.
                        if (enemy.side == "L") {

                            player.transform.eulerAngles = new Vector3(player.transform.eulerAngles.x, -180, player.transform.eulerAngles.z);
                            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender() + " Back");
                            Utils.Speer().GetComponent<Renderer>().sortingOrder = -11;

                        } else {

                            player.transform.eulerAngles = new Vector3(player.transform.eulerAngles.x, 0, player.transform.eulerAngles.z);
                            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender());
                            Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;
                        }
                            
                        if (collisionInfo[enemyName].enemyAnimation != null) {

                            // Clears track 1 before the kill animation starts on track 0.
                            enemySkeleton.state.ClearTrack(1);
                            enemySkeleton.state.SetAnimation(0, collisionInfo[enemyName].enemyAnimation, false);
                        }
						
						List<string> anim = collisionInfo[enemyName].playerAnimation;
                        // With withBefore, "before death" plays first and a random death animation
                        // is queued after it with no delay. Random.Range with ints excludes its
                        // upper bound, so a two-entry list yields index 0 or 1.
                        if (collisionInfo[enemyName].withBefore) {

                            playerSkeleton.state.SetAnimation(0, "before death", false);
                            playerSkeleton.state.AddAnimation(0, anim[Random.Range(0, anim.Count)], false, 0f);

                        } else {

                            playerSkeleton.state.SetAnimation(0, anim[Random.Range(0, anim.Count)], false);
                        }

						// Lets events in the death animation switch on blood emitters.
						playerSkeleton.state.Event += EmitterEvent;

                        // A fish kill removes the enemy and instead shows the Fish object on the
                        // player's head, skinned for the current episode.
                        if (enemyName == "FishAlone") {

							Destroy(enemy.gameObject);

							GameObject redHead = player.transform.Find("Head/Fish").gameObject;

							redHead.SetActive(true);
							redHead.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.SetSkin(Utils.SkinName(Utils.CurrentEpisode()));

                        } 
		            }

				}

			} else if ((((col.gameObject.tag == "EnemyBullet" || col.gameObject.tag == "Fist" || col.gameObject.tag == "Ball" || col.gameObject.tag == "AncientEyeRocket") && colliderNumber == 4) ||
				((col.gameObject.tag == "Harpoon" || col.gameObject.tag == "BulletLichtBoss") && colliderNumber == 6) ||
				(col.gameObject.tag == "Laser" && colliderNumber == 15))) { //if player collides with an enemy or a (harpoon or quad damage) bullet



				// The rocket is told to explode through its root object before the player dies.
				if (col.gameObject.tag == "AncientEyeRocket"){
					
					col.transform.root.SendMessage("Explode");
				}

				// The projectile's tag is recorded as the death cause.
				SetDeath("DeathCamera", col.gameObject.tag);

				// Turning off the projectile's colliders keeps it from hitting again while it
				// stays in the scene.
				if (col.gameObject.GetComponent<BoxCollider2D>() != null) {
					col.gameObject.GetComponent<BoxCollider2D>().enabled = false;
				}

				if (col.gameObject.GetComponent<PolygonCollider2D>() != null) {
					col.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
				}

				// Anything but a laser plays "die harpoon 1" or "die harpoon 2" and starts blood
				// emitters 2, 3 and 4. A laser plays "die powerball 1" instead.
				if (col.gameObject.tag != "Laser") {
	            
					playerSkeleton.state.SetAnimation(0, "die harpoon " + Random.Range(1, 3), false);
					Utils.ActivateChildren(player.transform.Find("BloodEmitters/2"));
					Utils.ActivateChildren(player.transform.Find("BloodEmitters/3"));
					Utils.ActivateChildren(player.transform.Find("BloodEmitters/4"));

				} else {

					playerSkeleton.state.SetAnimation(0, "die powerball 1", false);
				}

				//stuck harpoon to bone
				if (col.gameObject.GetComponent<HarpoonBullet>() != null) {
					
					// The harpoon is reparented to the player's UpperTorso and set to "inBone",
					// and its dust particles stop.
					col.gameObject.transform.parent = player.transform.Find("UpperTorso");
					HarpoonBullet harpoon = col.gameObject.GetComponent<HarpoonBullet>();
					harpoon.state = "inBone";
	            
					col.gameObject.transform.Find("HarpoonDustParticles").gameObject.GetComponent<ParticleSystem>().Stop();
				
				} else if (col.gameObject.tag == "EnemyBullet"){

					// Unity defers Destroy to the end of the frame, so the tag check that follows
					// can still read this object.
					Destroy(col.gameObject);
				}


				// A Licht boss bullet also sticks to the torso, is stopped and releases its trail.
				// The object that fired it then receives PlayerHit.
				if (col.gameObject.tag == "BulletLichtBoss") {

					col.gameObject.transform.parent = player.transform.Find("UpperTorso");
					col.gameObject.GetComponent<BulletMovement>().state = "stopped";
					col.gameObject.GetComponent<BulletMovement>().ReleaseTrail();

					col.gameObject.GetComponent<BulletMovement>().source.SendMessage("PlayerHit"); //play animation
				}


			} else if ((col.gameObject.tag == "SeaSerpentBad" && colliderNumber == 7) || (col.gameObject.tag == "SeaSerpent" && colliderNumber == 7)) {

                // Either sea serpent tag kills, but only through collider 7.
                SetDeath("DeathCamera", col.gameObject.tag);
                playerSkeleton.state.Event += EmitterEvent;
				playerSkeleton.state.SetAnimation(0, "die serpent 1", false);
              
            } else if ((col.gameObject.tag == "VikingKingBad") && colliderNumber == 8) {

				// The boss kill uses the DeathCameraBoss point, and both the player and the king
				// switch to separate kill animation objects.
				SetDeath("DeathCameraBoss", col.gameObject.tag);
				collisionObjectParent = col.gameObject.transform.parent.gameObject;
                PinguinVikingKing enemyScript = collisionObjectParent.GetComponent<PinguinVikingKing>();
                enemyScript.isKilling = true;

                // The normal player renderer is hidden. The AlternateAnimation child is shown and
                // plays "die boss 1", starting from its setup pose at normal speed.
                player.GetComponent<Renderer>().enabled = false;

				playerSkeletonAlternate = player.transform.Find("AlternateAnimation").gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
				playerSkeletonAlternate.gameObject.SetActive(true);

				playerSkeletonAlternate.skeleton.SetSlotsToSetupPose();
				playerSkeletonAlternate.timeScale = 1f;
				playerSkeletonAlternate.state.SetAnimation(0, "die boss 1", false);

				player.transform.Find("SpeerFollower/Speer").gameObject.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "collapse", false);

                //Enemy Part
                enemyScript.GetComponent<Renderer>().enabled = false;
                enemyScript.transform.Find("ArmAnimation").GetComponent<Renderer>().enabled = false;

                GameObject bodyKill = enemyScript.transform.Find("BodyKillAnimation").gameObject;
                GameObject armKill = enemyScript.transform.Find("ArmKillAnimation").gameObject;

                bodyKill.SetActive(true);
                armKill.SetActive(true);

                // All colliders are disabled first. Each named collider is then passed to
                // TransformColliders along with the body kill object, and HelmetCollider is
                // handled only when it exists.
                Utils.DisableAllColliders(enemyScript.gameObject);

                if (enemyScript.transform.Find("HelmetCollider")) {

					enemyScript.TransformColliders("HelmetCollider", bodyKill);
                }

				enemyScript.TransformColliders("TorsoCollider", bodyKill);
				enemyScript.TransformColliders("BrainCollider", bodyKill);
				enemyScript.TransformColliders("GlassCollider1", bodyKill);
				enemyScript.TransformColliders("GlassCollider2", bodyKill);
				enemyScript.TransformColliders("NoseCollider", bodyKill);
				enemyScript.TransformColliders("FaceCollider", bodyKill);
				enemyScript.TransformColliders("ForeheadCollider", bodyKill);
				enemyScript.TransformColliders("ForeheadCollider0", bodyKill);

                Spine.Unity.SkeletonAnimation enemySkeletonBody = bodyKill.GetComponent<Spine.Unity.SkeletonAnimation>();
                Spine.Unity.SkeletonAnimation enemySkeletonArm = armKill.GetComponent<Spine.Unity.SkeletonAnimation>();

                enemySkeletonBody.state.SetAnimation(0, "kill player 1", false);
                enemySkeletonArm.state.SetAnimation(0, "kill player 1", false);

				// Blood emitters for this death are driven by the alternate skeleton's events.
				playerSkeletonAlternate.state.Event += EmitterBossEvent;


           } else if (col.gameObject.tag == "GolemHandBad" && colliderNumber == 1) {

                SetDeath("DeathCamera", col.gameObject.tag);
                playerSkeleton.state.SetAnimation(0, "die harpoon 2", false);

            } else if (col.gameObject.tag == "LichtBossBody" && colliderNumber == 1) {

                SetDeath("DeathCameraLichtBoss", col.gameObject.tag); //esktra camera positiono

				// Plays the Licht boss lead-in, then queues "die harpoon 1" or "die harpoon 2";
				// the boss body is then told through KillPlayer.
				playerSkeleton.state.SetAnimation(0, "before death lichtboss", false);
				playerSkeleton.state.AddAnimation(0, "die harpoon " + Random.Range(1, 3), false, 0f);

                col.gameObject.transform.parent.GetComponent<LichtBossBody>().KillPlayer();

            } else if (col.gameObject.tag == "PowerBall" && colliderNumber == 4) {

                // On collider 4, a powerball kills only in hardcore mode. In other modes the
                // camera shows MissShader(0.75), the Speer's NoLicht is called and the player
                // lives.
                Utils.FSound("powerball impact");

                col.GetComponent<PowerBall>().ReleaseParticles(true);
                if (GM.Instance.getMode() == GM.Modes.hardcore) {

                    SetDeath("DeathCamera", col.gameObject.tag);
                    Utils.FSound("player death");
                    playerSkeleton.state.SetAnimation(0, "die powerball 1", false);

                } else {

                    Camera.main.GetComponent<CameraScript>().MissShader(0.75f);
                    Utils.Speer().GetComponent<Speer>().NoLicht("powerball");
                }

            } else if (col.gameObject.tag == "EnemyObstacleBalloon" && colliderNumber == 10) {

				// The balloon tags on colliders 10 and 11 never kill. They only send StartLaserGun
				// or StopBalloon to the balloon's parent.
				col.gameObject.transform.parent.gameObject.SendMessage("StartLaserGun");

            } else if (col.gameObject.tag == "EnemyObstacleBalloonStop" && colliderNumber == 11) {

				col.gameObject.transform.parent.gameObject.SendMessage("StopBalloon");
			}
		}
	}

	/// <summary>
	/// Drains everything queued since the last call. Entries that were destroyed, or whose
	/// Collider2D has since been disabled, are skipped, so a projectile already disabled by an
	/// earlier entry is not handled twice. The list is cleared even when it was empty.
	/// </summary>
	public void ExecuteDeathCollision() {

		if (lateColliders.Count > 0) {

			foreach (GameObject lateCollider in lateColliders) {

				if (lateCollider != null) {

					if (lateCollider.GetComponent<Collider2D>().enabled == true){

						ExecuteLateCollision(lateCollider.GetComponent<Collider2D>());
					}
				}
			}
			
		}

		lateColliders.Clear();
	}

	/// <summary>
	/// A trigger contact only queues the object; nothing is decided until ExecuteDeathCollision.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col){

		lateColliders.Add(col.gameObject);
	}

    /// <summary>
    /// Lets another script feed a contact into the same queue.
    /// </summary>
    public void AdditionalTriggerEnter2D(Collider2D col) {

		lateColliders.Add(col.gameObject);
	}

	/// <summary>
	/// Shared start of every death. It sets the death state, turns off the player's kill colliders,
	/// plays the death sound and stops screen shake. It then moves the camera to the player's child
	/// named cameraPositionName, resets the player skeleton speed and counts the death under
	/// deathCause, which is either an enemy name prefix or a tag.
	/// </summary>
	void SetDeath(string cameraPositionName, string deathCause){

		GM.Instance.setState("death");
		player.GetComponent<Player>().ActivateKillColliders(false);
		
		Utils.FSound("player death");
		
		Camera.main.GetComponent<CameraScript>().ShakeIntensity = 0f;
		Camera.main.GetComponent<CameraScript>().screenShakeOn = false;


		MoveDeathCamera(player.transform.Find(cameraPositionName).position);
		playerSkeleton.timeScale = 1f;

		AM.Instance.IncreaseDeathCount(deathCause);
	}
}

/// <summary>
/// Record for one collisionInfo entry. The constructor takes the collider number, the enemy
/// animation (which may be null), the withBefore flag and the player animation list in that order.
/// It stores the list reference as given.
/// </summary>
public class AnimationInfo{
	
	public int properCollider;
	public string enemyAnimation;
	public List<string> playerAnimation = new List<string>();
	public bool withBefore;

	public AnimationInfo(int colliderNumberName, string enemyAnimationName, bool withBeforeBool, List<string> playerAnimationName){
		
		properCollider = colliderNumberName;
		enemyAnimation = enemyAnimationName;
		playerAnimation = playerAnimationName;
		withBefore = withBeforeBool;
	}
}
