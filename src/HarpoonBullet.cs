/*
 * Moves a harpoon projectile along a parabola while its state is "flight", and stops it when it
 * touches an object tagged "Floor". Start sets the visible skin from the current episode and sets
 * the dust particles' sorting. It also derives the curve coefficient motion_b from gravity and
 * velocity. Update then advances ParabolicMovement2 every frame, so velocity and leftSide must be
 * set before Start runs. HarpoonBulletHit detaches both particle children before destroying the
 * bullet, so their effects outlive it.
 */
using UnityEngine;

public class HarpoonBullet : MonoBehaviour
{
	private float gravity = 10.0f;

	public float aimDirection;
	public float angle;
	public float angleCos;
	public float angleTan;
	public float motion_b;
	public float StartPointX;
	public float StartPointY;
	public float velocity;
	public bool leftSide;

	private float t;
	private float CurveX;
	private float CurveY;
	private float spearDirection;

	public string state;

	private GameObject skinSand;
	private GameObject skinForest;
	private GameObject skinVolcano;
	private GameObject skinLichtPlanet;

	void ParabolicMovement(float movementDifference)
	{
		t += Time.deltaTime * movementDifference;
		CurveX = velocity * t * angleCos;
		// With motion_b set as in Start, this is the projectile path y = x·tanθ − g·x²/(2v²cos²θ).
		CurveY = angleTan * CurveX + motion_b * Mathf.Pow (CurveX, 2);
	
		// Slope dy/dx of the curve, with x negated because the position is mirrored as StartPointX
		// - CurveX; its arctangent tilts the spear along its path.
		spearDirection = 2 * motion_b * -CurveX + angleTan;
	
		transform.position = new Vector3 (StartPointX - CurveX, StartPointY + CurveY, 0f);
	
		transform.localEulerAngles = new Vector3 (0, 0, Mathf.Atan (spearDirection) * Mathf.Rad2Deg);
	}

	void ParabolicMovement2 (float movementDifference)
	{
		t += Time.deltaTime * movementDifference;
		CurveX = velocity * t * angleCos;

		// Negating x sends the bullet toward negative x; the x² drop term is unchanged, so it
		// falls equally on either side.
		if (!leftSide)
			CurveX *= -1;

		CurveY = angleTan * CurveX + motion_b * Mathf.Pow (CurveX, 2);

		spearDirection = 2 * motion_b * CurveX + angleTan;

		transform.position = new Vector3 (StartPointX + CurveX, StartPointY + CurveY, 0f);

		// On the left side the same slope angle is turned a further 180 degrees so the sprite
		// points the other way.
		float leftRotation = leftSide ? 180 : 0;

		transform.localEulerAngles = new Vector3 (0, 0, Mathf.Atan (spearDirection) * Mathf.Rad2Deg - leftRotation);
	}

	void OnTriggerEnter2D (Collider2D col)
	{
		// A floor hit leaves the "flight" state, so Update stops moving the bullet, and disabling
		// the collider keeps this trigger from firing again.
		if (col.gameObject.tag == "Floor") {
			Utils.FSound ("harpoon ground hit");
			state = "floor";

			transform.Find ("HarpoonDustParticles").gameObject.GetComponent<ParticleSystem> ().Stop ();
			GetComponent<BoxCollider2D> ().enabled = false;
		}
	}
		
	/// <summary>
	/// Both particle objects are unparented first so Destroy(gameObject) does not take them along;
	/// each is removed 7 seconds later.
	/// </summary>
	private void HarpoonBulletHit()
	{
		GameObject dustPart = transform.Find("HarpoonDustParticles").gameObject;
		dustPart.transform.SetParent(null);
		dustPart.GetComponent<ParticleSystem>().Stop();
		Destroy(dustPart, 7.0f);

		GameObject destroyPart = transform.Find("DestroyParticles").gameObject;
		destroyPart.transform.SetParent(null);
		destroyPart.GetComponent<ParticleSystem>().Play();
		Destroy(destroyPart, 7.0f);

		Destroy(gameObject); 
	}


	// Use this for initialization
	void Start ()
	{
		skinSand = transform.Find ("Sand").gameObject;
		skinForest = transform.Find ("VikingMountains").gameObject;
		skinVolcano = transform.Find ("VolcanoLand").gameObject;
		skinLichtPlanet = transform.Find ("LichtPlanet").gameObject;

		skinSand.SetActive (false);
		skinForest.SetActive (false);
		skinVolcano.SetActive (false);

		// Episode "3" shows sand, "4" volcano, "6" LichtPlanet; any other value shows the forest
		// skin.
		if (Utils.CurrentEpisode () == "3") {
			skinSand.SetActive (true);
		} 
		else if (Utils.CurrentEpisode () == "4") {
			skinVolcano.SetActive (true);
		} 
		else if (Utils.CurrentEpisode () == "6") {
			skinLichtPlanet.SetActive (true);
		}
		else {skinForest.SetActive (true);}

		angle = 0;
		angleCos = Mathf.Cos (angle);
		angleTan = Mathf.Tan (angle);
		// With angle 0, cos is 1 and tan is 0, so motion_b = -g/(2v²); for velocity 10 that is
		// -0.05, a drop of 5 units after 10 units of travel. Velocity must be nonzero here.
		motion_b = -1.0f * gravity / (2.0f * Mathf.Pow (velocity, 2) * Mathf.Pow (angleCos, 2));

		//set layers
		transform.Find ("HarpoonDustParticles").GetComponent<Renderer> ().sortingOrder = 69;
		transform.Find ("HarpoonDustParticles").GetComponent<Renderer> ().sortingLayerName = "Background";
		// Both branches override the Background/69 setting just made: stage "4.1_2" keeps the dust
		// on Background at order 67, and every other stage moves it to Player at 100.
		if (Utils.CurrentLevelStage () != "4.1_2") {
			transform.Find ("HarpoonDustParticles").GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "Player";
			transform.Find ("HarpoonDustParticles").GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 100;
		} else {
			transform.Find ("HarpoonDustParticles").GetComponent<Renderer> ().sortingOrder = 67;
			transform.Find ("HarpoonDustParticles").GetComponent<Renderer> ().sortingLayerName = "Background";
		}

		Utils.FSound ("release harpoon");
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The factor 8 makes t grow 8 units per real second.
		if (state == "flight") {
			ParabolicMovement2 (8);
		}
	}
}
