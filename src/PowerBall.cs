/*
 * Flies a spawned ball in a straight line toward a point fixed when it starts. It also manages its
 * world-specific particle child, which can outlive the ball.
 */
using UnityEngine;

public class PowerBall : MonoBehaviour {

	private Vector3 playerPosition;
	private Vector3 spawnPosition;
	private Vector3 direction;

	public float speed;

	public GameObject worldParticlesStart;

	void Start () {
		playerPosition = Utils.Player ().transform.position;
		spawnPosition = transform.position;

		// Aimed 100 units above the player's position at spawn and normalized, so speed alone sets
		// units per second. The target is not tracked afterwards.
		direction = new Vector3 (playerPosition.x - spawnPosition.x,playerPosition.y+100 - spawnPosition.y, 0);
		direction = direction.normalized;
		// Grows from zero to 0.2 over 0.5 s, with an overshoot.
		transform.localScale = new Vector3 (0, 0, 1);
		LeanTween.scale (gameObject, new Vector3 (.2f, .2f, 1f), .5f).setEase (LeanTweenType.easeOutBack);
		GetComponent<CircleCollider2D> ().enabled=true;
	}
	
	// Update is called once per frame
	void Update () {

		transform.position += direction * Time.deltaTime * speed;

		// Balls vanish when GM reports the death state, taking their particles with them.
		if (GM.Instance.getState () == GM.States.death) {
			ReleaseParticles (false);


			Destroy (gameObject);
		}
	}

    public void SetWorldParticles(string world) {
        // The particle child is chosen by the current episode's skin name, then activated. Its
        // PowerBallParticles child is kept for ReleaseParticles.
        var particles = transform.Find(Utils.SkinName(Utils.CurrentEpisode())).gameObject;
        particles.SetActive(true);
        this.worldParticlesStart = particles.transform.Find("PowerBallParticles").gameObject;
	}

	public void SetPowerballSortingOrder(int baseOrder) {
		// Adds baseOrder to each child's PowerBallParticles renderer and to that object's direct
		// children. Every child needs that object, each with a ParticleSystem.
		foreach (Transform child in transform) {
			Transform inner = child.Find ("PowerBallParticles");
			inner.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder += baseOrder;
			foreach (Transform innerInner in inner) {
				innerInner.GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder += baseOrder;
			}
		}
	}

	/// <summary>
	/// Stops emission and the collider. When unParent is true the particles are detached and keep
	/// fading for 4 s after the ball is destroyed; otherwise they are destroyed with it.
	/// </summary>
	public void ReleaseParticles (bool unParent) {
		enabled = false;
		if (worldParticlesStart != null) {
			worldParticlesStart.GetComponent<ParticleSystem> ().Stop ();
			GetComponent<CircleCollider2D> ().enabled = false;
			if (unParent) {
				worldParticlesStart.transform.parent = null;
			}
			Destroy (worldParticlesStart.gameObject, 4f);
		}
		Destroy (gameObject);
	}
    
}
