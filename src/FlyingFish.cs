using UnityEngine;
using Spine.Unity;

/// <summary>
/// Fish that moves in a straight line. It hides Enemy.SetSkeletonAnimations with its own version.
/// </summary>
public class FlyingFish : Enemy {
    public void SetSkeletonAnimations (bool startLoopAnimation) {
		//skeleton data
		enemySkeleton = enemy.GetComponent<SkeletonAnimation>();
		if (startLoopAnimation){
			// A random start time of up to 0.5 s keeps fish from walking in step.
			enemySkeleton.state.SetAnimation(0, "walking", true).Time = Random.Range(0, 0.5f);
		}
	}

	// Use this for initialization
	private void Start () {
		enemy = gameObject;
		stateMovement.Add ( "headshot death", 0);
		stateMovement.Add ( "body death", 0);
		stateMovement.Add ( "<none>", 0);
		stateMovement.Add ( "kill player 1", 0);
		stateMovement.Add ( "walking", speed);
		SetSkeletonAnimations (true);
		enemySkeleton.skeleton.SetAttachment ("bucket", null); // leave bucket only for bucket fish
		// The skin is never set here, unlike for the other enemies.
		SpawnEnemyAtPoint ();
	}

	// Update is called once per frame
	private void Update () {
		if (transform.position.y < -1200f) {
			Destroy (gameObject);
		}
		MovementLine ();
        OnDeathStop();
    }
}
