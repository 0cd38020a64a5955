/*
 * Moves a spear-like projectile along a parabola and handles the spawn, multi-spear, hammer, trail
 * and death cases around that flight. Start places the bullet once and ticks movement from
 * FixedUpdate. InstantiateRoutine, one frame later, switches ticking to Update unless a death
 * state is active. Each tick runs GeneralUpdate, where the string state picks the speed factor for
 * ParabolicMovement and AfterDeath hides the bullet once the game enters its death state. Clones
 * made by Multiplikation copy the curve parameters and start a little earlier on the same path.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

public class BulletMovement : MonoBehaviour
{
	public string state;
	public BulletMovement bulletPrefab;
	public float gravity;
	public float velocity;
	public float angle;
	public float angleTan;
	public float angleCos;
	public float motion_b;
	public float StartPointX;
	public float StartPointY;
	/// <summary>
	/// Curve parameter, advanced every tick; x and y are derived from it.
	/// </summary>
	public float t;
	private float CurveX;
	private float time;
	private float CurveY;
	private float spearDirection;
	public bool leftSide;
	public bool isClone;
	public bool is3speer;
	public bool lichtDisk;
	public bool lichtRein;
	public bool lichtHammer;
	public bool lichtGun;
	private Vector3 startPosition3speer;
	public Vector2 aimDirection;
	public bool rendererDisabled;
	public Vector3 startPosition;
	private SkeletonAnimation bulletAnimation;
	private bool afterDeath = false;
	public bool lichtBossBullet;
	public GameObject source;
	/// <summary>
	/// Picks whether GeneralUpdate runs from FixedUpdate (true) or Update (false), so only one of
	/// them moves the bullet.
	/// </summary>
	private bool fixedUpdate;

	/// <summary>
	/// The factor scales how fast t grows: with 10 and a deltaTime of 0.016, t grows 0.16 per
	/// frame, or 0.48 when the super mode triples it.
	/// </summary>
	private void ParabolicMovement (float movementDifference)
	{
		if (GM.Instance.getSuperHeiss ())
		{
			movementDifference *= 3.0f;
		}

		if (this.fixedUpdate)
		{
			t += Time.fixedDeltaTime * movementDifference;
		} else {
			t += Time.deltaTime * movementDifference;
		}

		CurveX = velocity * t * angleCos;
		// Parabola y = tan·x + b·x², measured from the start point.
		CurveY = angleTan * CurveX + (motion_b) * Mathf.Pow (CurveX, 2);
		// Slope dy/dx = tan + 2·b·x, used to point the sprite along its path.
		spearDirection = 2 * motion_b * CurveX + angleTan;
		transform.position = new Vector3 (StartPointX + CurveX, StartPointY + CurveY, 0f);
		// Left-facing bullets are turned a further 180 degrees so the tip leads.
		float correctionAngle = (leftSide) ? 180f : 0f;
		transform.localEulerAngles = new Vector3 (0, 0, Mathf.Atan (spearDirection) * (180 / Mathf.PI) - correctionAngle);
	}

	/// <summary>
	/// Spawns two extra spears at ±25 in y, and at level 3 two more at ±50, all on the same curve.
	/// </summary>
	public void Multiplikation (int powerLevel)
	{
		Utils.FSound ("trispeer");
		this.isClone = true;
		this.is3speer = true;
		var playerBullets = Utils.Player().GetComponent<Player> ().bullets;
		float deltaT = 0.25f;

		var clone0 = Instantiate (bulletPrefab, this.transform.position, Quaternion.identity);
		clone0.aimDirection = this.aimDirection;
		clone0.velocity = this.velocity;
		clone0.angleCos = this.angleCos;
		clone0.angleTan = this.angleTan;
		clone0.motion_b = this.motion_b;
		clone0.StartPointX = this.StartPointX;
		clone0.StartPointY = this.StartPointY + 25;
		// Starting 0.25 behind in t makes each clone trail the original along its path.
		clone0.t = this.t - deltaT;
		clone0.isClone = true;
		clone0.state = "flight";
		clone0.is3speer = true;
		// Start reads this value because is3speer is set, so the clone keeps the original's start
		// position.
		clone0.startPosition3speer = this.startPosition;
		playerBullets.Add (clone0.gameObject);

		var clone1 = Instantiate (bulletPrefab, this.transform.position, Quaternion.identity);
		clone1.aimDirection = this.aimDirection;
		clone1.velocity = this.velocity;
		clone1.angleCos = this.angleCos;
		clone1.angleTan = this.angleTan;
		clone1.motion_b = this.motion_b;
		clone1.StartPointX = this.StartPointX;
		clone1.StartPointY = this.StartPointY - 25;
		clone1.t = this.t - deltaT;
		clone1.isClone = true;
		clone1.state = "flight";
		clone1.is3speer = true;
		clone1.startPosition3speer = this.startPosition;
		playerBullets.Add (clone1.gameObject);

		if (powerLevel == 3)
		{
			//level 3 spear gets two more spears

			var clone2 = Instantiate (bulletPrefab, this.transform.position, Quaternion.identity);
			clone2.aimDirection = this.aimDirection;
			clone2.velocity = this.velocity;
			clone2.angleCos = this.angleCos;
			clone2.angleTan = this.angleTan;
			clone2.motion_b = this.motion_b;
			clone2.StartPointX = this.StartPointX;
			clone2.StartPointY = this.StartPointY + 50;
			clone2.t = this.t - (2 * deltaT);
			clone2.isClone = true;
			clone2.state = "flight";
			clone2.is3speer = true;
			clone2.startPosition3speer = this.startPosition;
			playerBullets.Add (clone2.gameObject);

			var clone3 = Instantiate (bulletPrefab, this.transform.position, Quaternion.identity);
			clone3.aimDirection = this.aimDirection;
			clone3.velocity = this.velocity;
			clone3.angleCos = this.angleCos;
			clone3.angleTan = this.angleTan;
			clone3.motion_b = this.motion_b;
			clone3.StartPointX = this.StartPointX;
			clone3.StartPointY = this.StartPointY - 50;
			clone3.t = this.t - (2 * deltaT);
			clone3.isClone = true;
			clone3.state = "flight";
			clone3.is3speer = true;
			clone3.startPosition3speer = this.startPosition;
			playerBullets.Add (clone3.gameObject);
		}
	}

	/// <summary>
	/// Relies on bulletAnimation having been assigned in Start.
	/// </summary>
	public void LichtHammer (int level)
	{

		Utils.FSound ("licht hammer");
		this.lichtHammer = true;
		this.isClone = true;

			bulletAnimation.state.SetAnimation (0, "hammer", false);
				var trailHammer = this.transform.Find ("LichtHammerTrail").GetComponent<TrailRenderer>();
				trailHammer.gameObject.SetActive (true);
				trailHammer.sortingLayerName = bulletAnimation.GetComponent<Renderer> ().sortingLayerName;
				// Draws the trail one step behind the bullet's own renderer.
				trailHammer.sortingOrder = bulletAnimation.GetComponent<Renderer> ().sortingOrder - 1;
				// Adds 19 to the collider's y scale to widen the hammer's hit area.
				this.transform.Find ("FrontCollider").localScale += new Vector3 (0, 19, 0);
	}

	private IEnumerator InstantiateRoutine ()
	{
		// Waits one frame so fields set by the spawner are in place before they are read.
		yield return 1;
		if (GM.Instance.getState () != GM.States.death)
		{
			bulletAnimation = GetComponent<SkeletonAnimation>();
			startPosition = (is3speer) ? startPosition3speer : transform.position;

			// Stays hidden if the bullet already registered a collision during its first frame.
			if (state == "flight" && GetComponent <BulletCollision>().frameCollisions.Count == 0 && !rendererDisabled)
			{
				GetComponent<MeshRenderer>().enabled = true;
				if (this.transform.Find ("Trail") != null)
				{
					var trailObject = this.transform.Find ("Trail").gameObject;
					trailObject.SetActive (true);
				}
			}

			if(!this.lichtGun)
			{
				Utils.FSound ("release speer");
			}
			else
			{
				Utils.FSound ("licht gun");
			}

			if (this.lichtGun)
			{
				bulletAnimation.state.SetAnimation (0, "bullet", false);
			}
			// From here on, movement runs per rendered frame in Update.
			this.fixedUpdate = false;

		}else
		{
			AfterDeath ();
		}
	}
	private IEnumerator ChangeUpdateType ()
	{
		yield return new WaitForSeconds(0.1f);
		this.fixedUpdate = false;
	}
	// Use this for initialization
	void Start ()
	{
		// Start also places the bullet with one fixed-step movement tick, before its first frame
		// is drawn.
		bulletAnimation = GetComponent<SkeletonAnimation>();

		startPosition = (is3speer) ? startPosition3speer : transform.position;
		fixedUpdate = true;
		ParabolicMovement (10);
		GetComponent<MeshRenderer>().enabled = true;

		// Boss bullets skip the routine, so they keep moving from FixedUpdate.
		if (!lichtBossBullet) {
		
			StartCoroutine (InstantiateRoutine ());
			}
	}

	void AfterDeath ()
	{
		// The check on state makes the hiding run only once.
		if(state != "afterDeath")
		{
			if (GM.Instance.getState () == GM.States.death && !lichtBossBullet)
			{ 
				state = "afterDeath";
				GameObject frontCollider = transform.Find ("FrontCollider").gameObject;
				frontCollider.GetComponent<BoxCollider2D> ().enabled = false;
				GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	void GeneralUpdate ()
	{
		// Bullets with lichtRein set never move or react to the death state here.
		if (!this.lichtRein)
		{
			if (state == "flight") {
				// Speed factors per state: 10 in flight, 0.5 in water, 8 in a fish.
				ParabolicMovement (10);
			} else if (state == "inWater") {
				ParabolicMovement (0.5f);
			} else if (state == "inFish") {
				ParabolicMovement (8);
			}
			TestPowerups ();
			AfterDeath ();
		}
	}

	// Update is called once per frame
	void Update ()
	{

		if (!this.fixedUpdate)
		{
			GeneralUpdate ();
		}
	}

	void FixedUpdate ()
	{
		if (this.fixedUpdate)
		{
			GeneralUpdate ();
		}
	}

	void Explode ()
	{
	}

	void SelfExplode ()
	{
		// Destroy takes effect at the end of the frame, so the message to source is still sent.
		Destroy (this.gameObject);
		this.source.SendMessage ("BulletHit");
	}

	/// <summary>
	/// Detaches the trail so it outlives the bullet, stops emission and removes it after 3 seconds.
	/// </summary>
	public void ReleaseTrail ()
	{
		GameObject trail = transform.Find ("Trail").gameObject;
		trail.transform.parent = null;
		trail.GetComponent <ParticleSystem> ().Stop ();
		Destroy (trail, 3);
	}

	void TestPowerups ()
	{
	}
}
