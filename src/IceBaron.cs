/*
 * Runs an enemy whose Spine animation queue alternates walking with shooting, and which throws a
 * power ball from its staff. Start fills the animation-speed table, sets up the skeleton, hooks
 * the event and completion handlers, and queues the first walk and shot. A "power create" event
 * spawns a ball held at the staff point, and a "power shot" event releases it. Complete re-queues
 * the next cycle after each shot or shield hit, so the loop keeps going. The disco variant also
 * swaps its shield and torso colliders on shield events.
 */
using UnityEngine;

public class IceBaron : Enemy {

	public GameObject iceballPrefab;
	public GameObject iceball;
	private Transform powerballPoint;
	public bool discoBaron;
	private PolygonCollider2D shieldCollider;
	private PolygonCollider2D bodyCollider;

	// Use this for initialization
	void Start () {

		enemy = gameObject;

		// Maps animation names to a movement value. Only "walking" gets speed; every other listed
		// state gets 0.
		stateMovement.Add("death headshot", 0);
		stateMovement.Add("death headshot alt", 0);
		stateMovement.Add("shooting", 0);
		stateMovement.Add("standing 2", 0);
		stateMovement.Add("shield hit", 0);
		stateMovement.Add("<none>", 0);
		stateMovement.Add("kill player 1", 0);
		stateMovement.Add("idle", 0);		
		stateMovement.Add("walking", speed);

        SetSkeletonAnimations(false);
        SetSkin();

        RandomAttachment("beard", true);
		RandomAttachment("hair_hat", false);
		RandomAttachment("brow", false);
		RandomAttachment("mustache", true);
        
        DisableBones();
		SpawnEnemyAtPoint();

        
		enemySkeleton.state.Event += IceBallEvent;		
		enemySkeleton.state.Complete += Complete;


		// On these two stages each baron is moved sideways by up to 25 units and starts its walk
		// at a random time from 0 to 0.8, so a group does not move in step.
		if( Utils.CurrentLevelStage() == "1.1_5" || Utils.CurrentLevelStage() == "2.1_4" ){
			transform.position += new Vector3( Random.Range(-25f,25f),0,0);
			enemySkeleton.state.SetAnimation(0, "walking", false).Time = Random.Range(0f, 0.8f);

			int randomQuantityMax = Utils.CurrentLevelStage() == "1.1_5" ? 4 : 6 ; // change "shooting" quantity

			// Random.Range with ints excludes its maximum. On "1.1_5" this gives 2 or 3 walk/shoot
			// pairs, and on "2.1_4" it gives 2 to 5.
			int randomQuantity = Random.Range(2, randomQuantityMax);
			for(int i=0; i<randomQuantity; i++){
				enemySkeleton.state.AddAnimation(0, "walking", false, 0);
				enemySkeleton.state.AddAnimation(0, "shooting", false, 0);
			}
		}else{
			enemySkeleton.state.SetAnimation(0, "walking", false);
			enemySkeleton.state.AddAnimation(0, "walking", false, 0);
			enemySkeleton.state.AddAnimation(0, "shooting", false, 0);
		}


		powerballPoint = transform.Find("StaffFollower/PowerballPosition");


		// The disco baron starts shielded: the shield collider takes hits and the torso collider
		// is off until a "shield off" event.
		if( discoBaron ){
			shieldCollider = transform.Find("ShieldCollider").GetComponent<PolygonCollider2D>();
			bodyCollider = transform.Find("TorsoCollider").GetComponent<PolygonCollider2D>();
			shieldCollider.enabled = true;
			bodyCollider.enabled = false;
			enemySkeleton.state.Event += ShieldColliderActivation;
		}
	}

	public void ShieldColliderActivation(Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(discoBaron){
			if( e.ToString() == "shield on" ){
				shieldCollider.enabled = true;
				bodyCollider.enabled = false;
			}else	if( e.ToString() == "shield off" ){
				shieldCollider.enabled = false;
				bodyCollider.enabled = true;
			}
		}
	}

	/// <summary>
	/// Acts only while the ball is still parented to the staff point, meaning it has been created
	/// but not yet fired.
	/// </summary>
	public void IceBaronHit(){

		if( iceball && iceball.transform.parent == powerballPoint ){
			iceball.GetComponent<PowerBall>().ReleaseParticles(false);
		}

	}


	public void IceBallEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {

		// Without a prior "power create" there is no ball, so the shot does nothing. The fired
		// ball is enabled, registered with the spawn manager and detached, so it no longer follows
		// the staff.
		if( e.ToString() == "power shot" ){ // shot the power ball
			if( iceball != null ){
				iceball.GetComponent<PowerBall>().enabled = true;
				Utils.StartPointsAtStage().GetComponent<NewSpawnManager>().instantiatedPowerballs.Add( iceball );
				iceball.transform.parent = null;
			}
			
		}else if( e.ToString() == "power create" ){ // create the power ball
			// Each create replaces the held reference. The ball copies this mesh's sorting order
			// and stays disabled while it is carried.
			iceball = Instantiate(iceballPrefab, powerballPoint.position, powerballPoint.rotation);
			iceball.transform.parent = powerballPoint;
			iceball.GetComponent<PowerBall>().SetWorldParticles( Utils.CurrentEpisode() );
			iceball.GetComponent<PowerBall>().SetPowerballSortingOrder( GetComponent<MeshRenderer>().sortingOrder );
			iceball.GetComponent<PowerBall>().enabled = false;
		}

	}

    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount) {

		// The name of the finished track entry decides what comes next. On the two scattered
		// stages the baron stands on "idle", which has 0 in the table, between shots; elsewhere it
		// walks again.
		string tracki = state.GetCurrent(trackIndex).ToString();
		if ( tracki == "shooting" || tracki == "shield hit" ){

			if( Utils.CurrentLevelStage() == "1.1_5" || Utils.CurrentLevelStage() == "2.1_4" ){
				enemySkeleton.state.AddAnimation(0, "idle", false, 0);
				enemySkeleton.state.AddAnimation(0, "shooting", false, 0);
			}else{
				enemySkeleton.state.AddAnimation(0, "walking", false, 0);
				enemySkeleton.state.AddAnimation(0, "shooting", false, 0);
			}


		}

	}

	// Update is called once per frame
	void Update () {

        if (!isDead)
        {

            // Movement runs only in the play state, while OnDeathStop runs every frame the baron
            // is alive.
            if (GM.Instance.getState() == GM.States.play)
                MovementLine();
            OnDeathStop(); // stop the enemy if it's dying.
        }
	}
}
