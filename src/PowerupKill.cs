using UnityEngine;
using Spine;
using Spine.Unity;

/* 	Der Power Up Kill nimmt den Enemy aus der Szene und versetzt ihn, falls nötig, in einen Todeszustand mit einer
	zusätzlichen Animation. Der Shepard Drache fällt dabei erst noch zu Boden, bevor er aufschlägt.
*/
public class PowerupKill : MonoBehaviour
{
	#region SpineComponents
	SkeletonAnimation enemySkeleton;
	#endregion
	CameraScript screen;

	void HitScore(int enemyBaseScore)
	{
		HUD.Instance.ShowEnemyScore(this.transform.position, 100.0f, string.Empty);
	}

	void Start()
	{
		screen = GameObject.Find("Main Camera").GetComponent<CameraScript>();
		enemySkeleton = gameObject.GetComponent<SkeletonAnimation>();
	}

	void Update()
	{
		
	}

	public void Explode()
	{
		HitScore(100);
		Utils.FSound("hit body");
		// Colliders go off first so the dying object takes no further hits while its death
		// animation plays.
		Utils.DisableAllColliders(gameObject);
		// IsDead goes only to non-bullet objects that carry an Enemy component.
		if(this.gameObject.tag != "EnemyBullet" && GetComponent<Enemy>() != null)
		{
			gameObject.SendMessage("IsDead");
		}
		// Für den Wurstzombie, Hipster und den Sailor kommt der selbe todeszustand.
		if((gameObject.name.Split('_')[0] == "WurstZombie") || (gameObject.name.Split('_')[0] == "HipsterGiant") || (gameObject.name.Split('_')[0] == "SailorGiant"))
		{
			enemySkeleton.state.SetAnimation(0, "body death", false);
			if(GM.Instance.getTutorial())
			{
				gameObject.SendMessage("IsDead");
			}
			// Clearing track 1 stops the second animation layer so only the death animation shows.
			enemySkeleton.state.ClearTrack(1);
			enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
		}

		// Der Shepard Drache fällt zu Boden nach einiger Zeit.
		else if(gameObject.name.Split('_')[0] == "ShepardDragon")
		{ 
			// Running tweens are cancelled so they don't fight the fall.
			LeanTween.cancel(gameObject);
			Vector3 basePosition = Utils.FindFloor();
			// Fall time assumes 800 units per second. At 400 units above the floor it is 0.5 s, so
			// the move lasts 24.99/30 ≈ 0.83 s plus 0.5 s ≈ 1.33 s.
			float timeToFall = Mathf.Abs(basePosition.y - gameObject.transform.position.y)/800.0f;
			LeanTween.moveY(gameObject, basePosition.y, 24.99f/30 + timeToFall).setEase(LeanTweenType.easeInCubic);
			enemySkeleton.state.SetAnimation(0, "body hit", false);
			enemySkeleton.skeleton.SetAttachment("blood", "body blood");
			enemySkeleton.state.AddAnimation(0, "falling", true, 0.0f);
			// The ground impact is queued timeToFall seconds after falling starts.
			enemySkeleton.state.AddAnimation(0, "falling ground", false, timeToFall);
			enemySkeleton.state.ClearTrack(1);
			enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
		}

		// Der Pinguin Viking tötet man wenn man das Drachenboot trifft. Er kann gezielt am Kopf ein Powerup abbekommen und muss somit 
		// mit einer extra Animation sterben wobei man dort unterscheiden muss ob es ein Fischerpinguin bzw Steuermann vorliegt.
		else if((gameObject.name.Split('_')[0] == "PinguinViking") || (gameObject.name.Split('_')[0] == "PinguinVikingAlone"))
		{ 
			if(gameObject.GetComponent<PinguinViking>().type == "steersman")
			{
				enemySkeleton.state.SetAnimation(0, "body death boat", false);
				// The boat sits two levels above the pinguin, and its killedPinguins counter
				// counts this kill.
				Boat boat = gameObject.transform.parent.parent.gameObject.GetComponent<Boat>();
				boat.killedPinguins++;
				enemySkeleton.state.ClearTrack(1);
				enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
			}
			else if(gameObject.GetComponent<PinguinViking>().type == "fisherPinguin")
			{
				enemySkeleton.state.SetAnimation(0, "headshot death boat", false);
				LeanTween.cancel(gameObject);
				enemySkeleton.state.ClearTrack(1);
				enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
			}
		}

		// Der Rote Baron wird als fest ausgewiesener Feind mit einem Kopfschuss getötet.
		else if(gameObject.name.Split('_')[0] == "RedBaron")
		{
			enemySkeleton.state.SetAnimation(0, "headshot death", false);
			gameObject.GetComponent<RedBaron>().isDead = true;
			Debug.Log("aaaaaaaaaaafdsfdsfdsafasdfs");
			enemySkeleton.state.ClearTrack(1);
			enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
		}

		// Auch der Eisbaron wird wie der Rote Baron getötet. 
		else if(gameObject.name.Split('_')[0] == "IceBaron")
		{
			enemySkeleton.state.SetAnimation(0, "body death", false);
			gameObject.GetComponent<IceBaron>().isDead = true;	
			enemySkeleton.state.ClearTrack(1);
			enemySkeleton.GetComponent<Enemy>().ResetSlotColor();
		}
		// Der Walross und Skater-walross sterben am Boden mit einer besonderen Explosionssequenz. Abhängig vom Level Ort spawnen die entsprechende Knochen vom Gegner.
		else if ((gameObject.name.Split('_')[0] == "DasWalrus") || gameObject.name.Split('_')[0] == "DasWalrusSkater" || gameObject.name.Split('_')[0] == "FishAlone" || gameObject.name.Split('_')[0] == "SpinningEye")
		{
			Utils.DisableAllColliders(gameObject);
			Utils.BonesParticlesExplosion(this.transform);
			Destroy(gameObject);
		}

		if(gameObject.tag == "EnemyBullet" || gameObject.tag == "Harpoon")
		{
			// Dust particles are detached so they outlive this object; they are stopped and
			// cleared 3 s later.
			if(transform.Find("HarpoonDustParticles") != null)
			{
				Transform particles = transform.Find("HarpoonDustParticles");
				particles.parent = null;
				particles.GetComponent<ParticleSystem>().Stop();
				Destroy(particles.gameObject, 3.0f);
			}
			Destroy(this.gameObject);
		}
	}
}
