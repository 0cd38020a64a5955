/*
 * Drives a rain of Licht particles and turns their collisions into hits. OnParticleCollision
 * collects each hit object once, using an enemy collider's parent in place of the collider.
 * LateUpdate hands that list to ChooseCollidersForExecution, which picks the collider to hit for
 * each object, runs the hit through BulletCollision and PowerUpCollision, and then clears the
 * list. Start rescales both particle systems to the camera size, starts the main one and schedules
 * the parent's destruction after 5 seconds. Update advances the particles with unscaled time.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class LichtReinCollisionSystem : MonoBehaviour {

    ParticleSystem lichtReinParticles;
    ParticleSystem lichtReinParticlesSub;

    /// <summary>
    /// Makes the floor-hit sound play only once per instance.
    /// </summary>
    bool hitFloorSoundReleased;

    List<GameObject> collidedObjects = new List<GameObject>();

    void ChooseCollidersForExecution() {

        collidedObjects = collidedObjects.Distinct().ToList(); //very performance expensive

        foreach (GameObject collidedObject in collidedObjects) {

            // ChickenDragon is always hit on its HeadCollider with a bones explosion. Other
            // enemies with a HeadCollider go through the full bullet collision, and FishAlone is
            // hit on its TorsoCollider. Any other enemy is left alone.
            if (collidedObject.CompareTag("Enemy")) {

                if (collidedObject.name.Split('_')[0] == "ChickenDragon") {

                    GameObject collider = collidedObject.transform.Find("HeadCollider").gameObject;

                    GeneralCollisionExecution(collider);

                    GetComponent<BulletCollision>().DisableColliders(collider);
                    GetComponent<PowerUpCollision>().BonesExplosion(collidedObject, collider);

                } else if (collidedObject.transform.Find("HeadCollider") != null){

                    RequestCollisionExecution(collidedObject.transform.Find("HeadCollider").gameObject);

                } else if (collidedObject.name.Split('_')[0] == "FishAlone") {

					GameObject collider = collidedObject.transform.Find("TorsoCollider").gameObject;

					GeneralCollisionExecution(collider);

					GetComponent<BulletCollision>().DisableColliders(collider);
					GetComponent<PowerUpCollision>().BonesExplosion(collidedObject, collider);
                }

            } else if (collidedObject.tag == "Harpoon" || collidedObject.tag == "Trigger" || collidedObject.tag == "PowerBall" || collidedObject.tag == "AncientEyeRocket") {

                // These objects go straight into the bullet collision path.
                RequestCollisionExecution(collidedObject);

            } else if (collidedObject.tag == "Boost") {
                
                // A boost receives BoostHit(true), score and sound, and a bones explosion with
                // itself passed as both arguments.
                collidedObject.SendMessage("BoostHit", true);

                GeneralCollisionExecution(collidedObject);
                GetComponent<PowerUpCollision>().BonesExplosion(collidedObject, collidedObject);

            }
        }

        collidedObjects.Clear(); //very important - get colliders only for one time

    }

    void AddColliderToList(GameObject newCollidedObject) {
        
        if (!collidedObjects.Contains(newCollidedObject)) {

            collidedObjects.Add(newCollidedObject);
        }
    }

    void OnParticleCollision(GameObject other) {

        if (other.tag == "Enemy" || other.tag == "EnemyObstacle") {

			// Enemy parts are stored by their parent, so several parts of one enemy hit in the
			// same frame count once.
			AddColliderToList(other.transform.parent.gameObject);
		
		} else if (other.tag == "Boost" || other.tag == "Harpoon" || other.tag == "Trigger" || other.tag == "PowerBall" || other.tag == "AncientEyeRocket") {

			AddColliderToList(other);
		}


        if (!hitFloorSoundReleased && other.tag == "ParticleCollider") {

            hitFloorSoundReleased = true;
            Utils.FSound("licht rain floor hit");
        }
    }

    void GeneralCollisionExecution(GameObject other) {

		// Every hit shows a score of 100 at the hit object's position, plays the body-hit sound
		// and passes the object to PowerUpCollision.
		HUD.Instance.ShowEnemyScore(other.transform.position, (float)100, string.Empty);

		Utils.FSound("hit body");
        GetComponent<PowerUpCollision>().SendExplosionHitData(other);   

    }


    void RequestCollisionExecution(GameObject other) {

		GeneralCollisionExecution(other);

        // Marks the BulletMovement as lichtRein and isClone before ExecuteCollision runs with this
        // object as the bullet.
        GetComponent<BulletMovement>().lichtRein = true;
        GetComponent<BulletMovement>().isClone = true;
        GetComponent<BulletCollision>().ExecuteCollision(other.gameObject, gameObject);
	}

	System.Collections.IEnumerator DestroyParticles(){

		yield return new WaitForSeconds(5f);
		// Destroys the parent rather than this object, so the whole effect goes after 5 seconds.
		Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// Scales the shape radius, particle cap and emission rate by one ratio. For example, ratio 1.5
    /// turns radius 100, 200 particles and rate 40 into 150, 300 and 60, with the count truncated
    /// to an int. On aspect-X screens the ratio is orthographicSize / 295.5, so size 591 gives 2.
    /// </summary>
    void ChangeParticleRadius(ParticleSystem ps) {

        ParticleSystem.ShapeModule newShape = ps.shape;

        float myRadius = ps.shape.radius;

        float newScaleRatio = Camera.main.GetComponent<CameraScript>().GetCameraSizeMultiplier(Utils.CurrentLevelStage());

        if (GM.Instance.IsAspectX) {

            newScaleRatio = Camera.main.orthographicSize / 295.5f;

        }

        float newRadius = newScaleRatio * myRadius;

        newShape.radius = newRadius;

        int particlesCount = ps.maxParticles;

        ps.maxParticles = (int)(newScaleRatio * particlesCount);

        float emitRate = ps.emissionRate;
        ps.emissionRate = emitRate * newScaleRatio;
    }

	void Start () {

        lichtReinParticles = GetComponent<ParticleSystem>();
        lichtReinParticlesSub = transform.Find("LichtReinParticlesSub").GetComponent<ParticleSystem>();

        ChangeParticleRadius(lichtReinParticles);
        ChangeParticleRadius(lichtReinParticlesSub);

        lichtReinParticles.Play();
		StartCoroutine(DestroyParticles());
    }

	
	void Update () {

        if (lichtReinParticles.IsAlive()) {
            
            // Advances the system and its children from their current state, since restart is
            // false.
            lichtReinParticles.Simulate(Time.unscaledDeltaTime, true, false);
           
        }
	}

    void LateUpdate() {

        if (collidedObjects.Count > 0) {

            ChooseCollidersForExecution();
        }

    }
}
