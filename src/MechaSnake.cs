/*
 * Runs a tank enemy that moves in steps rather than continuously. Each "move" animation event
 * tweens it 60 units against its right vector over walkingTime. OneMove queues a fixed pattern of
 * walks, a stand and a rest. Completing "rest" queues the pattern again, unless the snake is dead
 * or killing. The "open tank" and "close tank" events toggle the explosion collider. Completing
 * "explode" hides the mesh and spawns the explosion prefab at that collider.
 */
using UnityEngine;

public class MechaSnake : Enemy {


	public bool tutorial;
	private Transform explosionCollider;
	public GameObject explosionPrefab;
	private GameObject tankParticles;

	// Use this for initialization
	void Start () {
		enemy = gameObject;

		tweenMovement = true;
		walkingTime = 0.79999995f;

		// Both walking states get 50 and the resting states get 0.
		stateMovement.Add("walking left", 50);
		stateMovement.Add("walking right", 50);
		stateMovement.Add("rest", 0);
		stateMovement.Add("standing", 0);

		SetSkeletonAnimations(true);
        SetSkin();
        DisableBones();
		SpawnEnemyAtPoint();
		
		explosionCollider = transform.Find("ExplosionCollider");
		tankParticles = explosionCollider.Find("TankParticles").gameObject;

		
		enemySkeleton.state.Event += StartMove;
		enemySkeleton.state.Start += StartEvent;
		enemySkeleton.state.Event += OpenTank;
		enemySkeleton.state.Event += CloseTank;
		enemySkeleton.state.Complete += Complete;

		
		// Stores the skeleton's time scale so that StartEvent can restore it at the start of every
		// animation entry.
		currentTimeScale = enemySkeleton.timeScale;
		OneMove();

		// In episode 6 the head collider is switched off, so hits register only on the other
		// colliders.
		if( Utils.CurrentEpisode() == "6" ){
			transform.Find("HeadCollider").GetComponent<PolygonCollider2D>().enabled = false;
		}

	}

	
	public void StartEvent(Spine.AnimationState state, int trackIndex) {

		enemySkeleton.timeScale = currentTimeScale;

	}

	void OneMove(){

		// Queues nothing once dead or killing, which ends the rest-to-OneMove loop.
		if( !isDead && !isKilling ){
			
			enemySkeleton.state.SetAnimation(0, "walking right", false);
			enemySkeleton.state.AddAnimation(0, "walking left", false, 0);
			enemySkeleton.state.AddAnimation(0, "standing", false, 0);
			enemySkeleton.state.AddAnimation(0, "walking right", false, 0);
			enemySkeleton.state.AddAnimation(0, "walking left", false, 0);
			enemySkeleton.state.AddAnimation(0, "rest", false, 0);
		
		}


	}
	public void StartMove(Spine.AnimationState state, int trackIndex, Spine.Event e) {

		if(e.ToString() == "move" ){

			// The destination is computed from the current position when each event fires, so
			// successive steps add up: three events move the snake 180 units.
			LeanTween.move(gameObject, transform.position-transform.right*60, walkingTime).setEase(LeanTweenType.linear);
		}

	}

	public void OpenTank(Spine.AnimationState state, int trackIndex, Spine.Event e) {

		if(e.ToString() == "open tank" ){
			explosionCollider.GetComponent<PolygonCollider2D>().enabled = true;
			// Turning the particle object off and then on restarts it each time the tank opens.
			tankParticles.SetActive(false);
			tankParticles.SetActive(true);
		}
	}

	public void CloseTank(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(e.ToString() == "close tank" ){
			explosionCollider.GetComponent<PolygonCollider2D>().enabled = false;
		}
	}


	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount) {

		string tracki = state.GetCurrent(trackIndex).ToString();
		if ( tracki == "explode" ){

			Utils.BonesParticlesExplosion( this.transform );
			GetComponent<MeshRenderer>().enabled = false;
			GameObject explosion = Instantiate(explosionPrefab, explosionCollider.position, transform.rotation);

		}

		// Completing "rest" restarts the movement pattern through OneMove.
		if (tracki == "rest")
			OneMove ();

	}

	void Walking() {
	
	}

	// Update is called once per frame
	void Update () {


		// Removes the snake once it has fallen below y -1200.
		if( transform.position.y < -1200){
			Destroy(gameObject);
		}


		OnDeathStop();// stop the enemy if it's dying.
	}
	

}
