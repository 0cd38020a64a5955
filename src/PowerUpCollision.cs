/*
 * Decides what a power-up's trigger collider does to whatever it touches. OnTriggerEnter2D hands
 * each active collider to CollisionExplosion, which filters by tag, shows a 100 score and starts
 * the camera shader. It then runs that tag's own reaction, passes the hit object's parent to
 * BonesExplosion and records the hit through SendExplosionHitData. The class extends
 * BulletCollision and works on the inherited fields screen, enemySkeleton and
 * collisionObjectParent.
 */
using UnityEngine;
using Spine.Unity;

public class PowerUpCollision : BulletCollision
{
	void Start()
	{
		screen = Camera.main.GetComponent<CameraScript>();
	}

	public void ActivateCameraShader()
	{
		Camera.main.GetComponent<CameraScript>().PowerKillShader();
	}

	/// <summary>
	/// Returns an angle in radians for the direction from base to object; Atan2 takes x first, so
	/// the angle is measured from the +y axis. Example: direction (1,0) gives π/2 − π/2 = 0 and
	/// direction (0,1) gives −π/2, before angleModifier and a random offset in
	/// [−baseAngleVariation, baseAngleVariation] are added.
	/// </summary>
	float CalculatedHitAngle(Vector3 collisionObjectPosition, Vector3 basePosition, float angleModifier, float baseAngleVariation, bool withAlwaysPositiveY)
	{
		Vector2 dirPosition = collisionObjectPosition - basePosition;
		dirPosition = dirPosition.normalized;
		if(withAlwaysPositiveY && dirPosition.y < 0)
		{
			dirPosition = new Vector2(dirPosition.x, (-dirPosition.y));
		}
		float angle = Mathf.Atan2(dirPosition.x, dirPosition.y) - (90.0f * Mathf.Deg2Rad);
		if(dirPosition.x < 0)
		{
			angle = (270 * Mathf.Deg2Rad) - Mathf.Atan2(dirPosition.x, dirPosition.y);
		}

		return angle + angleModifier + Random.Range((-baseAngleVariation), (baseAngleVariation));
	}

	public void BonesExplosion(GameObject collisionObjectParent, GameObject collisionObject)
	{
		// Only the part before the first underscore is compared, so "PinguinViking_3" matches
		// "PinguinViking".
		string[] parentName = collisionObjectParent.name.Split('_');
		enemySkeleton = collisionObjectParent.gameObject.GetComponent<SkeletonAnimation>();
		if(collisionObjectParent.transform.Find("Bones") != null)
		{
			Utils.BonesParticlesExplosion(collisionObjectParent.transform);
			collisionObjectParent.GetComponent<MeshRenderer>().enabled = false;
			// Bone particles spawn only for objects that have a child named Bones; the mesh is
			// hidden at once and the object is removed 0.2 s later.
			Destroy(collisionObjectParent, 0.2f);
		}
		if(parentName[0] == "PinguinViking" || parentName[0] == "PinguinVikingAlone")
		{
			PinguinExceptionGeneral(collisionObject, collisionObjectParent);
		}	
	}

	void CollisionExplosion(GameObject collisionObject)
	{
		if(collisionObject.tag == "Enemy" || collisionObject.tag == "EnemyObstacle" || collisionObject.tag == "Boost" || collisionObject.tag == "Harpoon" || collisionObject.tag == "Trigger" || 
		collisionObject.tag == "PowerBall" || collisionObject.tag == "AncientEyeRocket")
		{
			HUD.Instance.ShowEnemyScore(collisionObject.transform.position, 100.0f, string.Empty);
			ActivateCameraShader();

			if(collisionObject.tag == "Boost")
			{
				collisionObjectParent = collisionObject.transform.root.gameObject;
				collisionObject.SendMessage("BoostHit", true);
			}
			else if(collisionObject.tag == "PowerBall")
			{
				collisionObjectParent = collisionObject.transform.root.gameObject;
				collisionObject.GetComponent<PowerBall>().ReleaseParticles(true);
				Destroy(collisionObject);
			}
			else if(collisionObject.tag == "AncientEyeRocket")
			{
				collisionObjectParent = collisionObject.transform.root.gameObject;
				collisionObjectParent.SendMessage("SelfExplode");
			}
			else if(collisionObject.tag == "Harpoon")
			{
				Destroy(collisionObject);
				// Destroy takes effect at the end of the frame, so this message still reaches the
				// harpoon.
				collisionObject.SendMessage("HarpoonBulletHit");
			}
			else if(collisionObject.tag == "Trigger")
			{
				collisionObject.SendMessage("TriggerHit");
			}
			else
			{
				collisionObjectParent = collisionObject.transform.parent.gameObject;
				DisableColliders(collisionObject);
			}
			Utils.FSound("hit body");

			// Unity's bool test is false for a null or destroyed object, so a parent that is
			// already gone is skipped.
			if(collisionObjectParent)
			{ 
				BonesExplosion(collisionObjectParent, collisionObject);
			}

			SendExplosionHitData(collisionObject);
		}
	}

	public void SendExplosionHitData(GameObject collisionObject)
	{
		AM.Instance.newHitData(true, Utils.Player().transform.position, collisionObject.transform.position, "explosion", "explosion", true, "100", false, false, null);
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if(col.isActiveAndEnabled)
		{
			CollisionExplosion(col.gameObject);

			if(col.gameObject.transform.root.name == "LichtBoss" && col.gameObject.name == "FaceCollider")
			{
				// The coroutine runs on this component, so it stops if this power-up object is
				// destroyed or disabled.
				StartCoroutine(col.gameObject.transform.parent.GetComponent<LichtBossHead>().AfterColumnHit());
			}
		}
	}
}
