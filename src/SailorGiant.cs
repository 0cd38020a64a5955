/*
 * Sets up a giant enemy with a looping walk and random beard and glasses attachments. Each frame
 * it is destroyed below y -1200. On water stages it sinks at 50 units per second when no animation
 * is playing and it is not killing; otherwise it runs MovementLine.
 */
using UnityEngine;

public class SailorGiant : Enemy {


	// Use this for initialization
	void Start () {

		enemy = gameObject;
		


		stateMovement.Add("walking", speed);
		stateMovement.Add("death", 0);
		stateMovement.Add("body hit", 0);
		stateMovement.Add("hit death", 0);
		stateMovement.Add("body death", 0);
		stateMovement.Add("headshot death", 0);
		stateMovement.Add("kill player 1", 0);
		stateMovement.Add("armor hit 2", 0);
		stateMovement.Add("<none>", 0);

        SetSkeletonAnimations(true);
        SetSkin();

        RandomAttachment("beard", true);
		RandomAttachment("glasses", true);
        
        DisableBones();

		SpawnEnemyAtPoint();
	}

	// Update is called once per frame
	void Update () {

		if( transform.position.y < -1200){
			Destroy(gameObject);
		}

        OnDeathStop();

				// add water support
		if( GM.Instance.isWaterStage() && enemySkeleton.state.ToString() == "<none>" && !isKilling ){
			transform.position += Vector3.down * Time.deltaTime * 50;
			
			
		}else{
			// Unlike the barons, movement here is not gated on the play state.
			MovementLine(); // Run while Play	
		}
	}
}
