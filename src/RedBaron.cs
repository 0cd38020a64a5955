/*
 * Runs an enemy that walks and stands in a repeating cycle. MoveRoutine queues walking, "standing
 * 1", walking and "standing 2". Completing "standing 2" or "shield hit" restarts the cycle through
 * Complete. Update moves the baron only in the play state, and freezes its animation in the death
 * state unless it is the one killing.
 */
using UnityEngine;

public class RedBaron : Enemy {

	// Use this for initialization
	void Start () {

		enemy = gameObject;

		stateMovement.Add("death headshot", 0);
		stateMovement.Add("death headshot alt", 0);
		stateMovement.Add("standing 1", 0);
		stateMovement.Add("standing 2", 0);
		stateMovement.Add("shield hit", 0);
		stateMovement.Add("<none>", 0);
		stateMovement.Add("kill player 1", 0);

        stateMovement.Add("walking", speed);

        SetSkeletonAnimations(false);
        SetSkin();

        RandomAttachment("hair", true);
		RandomAttachment("brow", false);
		RandomAttachment("mustache", true);
		RandomAttachment("beard", true);
        
        DisableBones();
		SpawnEnemyAtPoint();
		
		enemySkeleton.state.Complete += Complete;

		MoveRoutine();


	}

	void MoveRoutine(){


		enemySkeleton.state.SetAnimation(0, "walking", false);
		enemySkeleton.state.AddAnimation(0, "standing 1", false, 0);
		enemySkeleton.state.AddAnimation(0, "walking", false, 0);
		enemySkeleton.state.AddAnimation(0, "standing 2", false, 0);

	}

    public void Complete(Spine.AnimationState state, int trackIndex, int loopCount) {
		string tracki = state.GetCurrent(trackIndex).ToString();
		if (tracki == "standing 2" || tracki == "shield hit")// run walking again
			MoveRoutine ();
        
	}

	// Update is called once per frame
	void Update () {

        if (!isDead)
        {

            if (GM.Instance.getState() == GM.States.play)
                MovementLine();

            if (GM.Instance.getState() == GM.States.death && !isKilling)
            {
                // A time scale of 0 holds the current frame; nothing in this class sets it back.
                enemySkeleton.timeScale = 0;
            }

        }
	
	}
}
