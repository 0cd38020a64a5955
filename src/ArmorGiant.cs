/*
 * Sets up an armored enemy: it registers a movement value for each named animation state, picks
 * its animations, skin and random cosmetic attachments, then places itself at a spawn point. Each
 * frame it destroys itself once below y -1200 and otherwise runs the inherited movement and
 * death-stop steps.
 */
using UnityEngine;

public class ArmorGiant : Enemy {

	// Use this for initialization
	void Start () {

		enemy = this.gameObject;

		// Walking takes the inherited speed; every other state listed below gets 0.0.
		stateMovement.Add("walking", speed);

		stateMovement.Add("death", 0.0f);
		stateMovement.Add("body hit", 0.0f);
		stateMovement.Add("hit death", 0.0f);
		stateMovement.Add("body death", 0.0f);
		stateMovement.Add("headshot death", 0.0f);

		stateMovement.Add("kill player 1", 0.0f);

		stateMovement.Add("armor hit 1", 0.0f);
		stateMovement.Add("armor hit 2", 0.0f);

		stateMovement.Add("<none>", 0.0f);

		SetSkeletonAnimations(startLoopAnimation: true);
		SetSkin();

		// ATTACHMENTS
		RandomAttachment("beard", nullAttachment: true);
		RandomAttachment("glasses", nullAttachment: true);
		// Only hair always gets an attachment.
		RandomAttachment("hair", nullAttachment: false);

		DisableBones();
		SpawnEnemyAtPoint();
	}

	// Update is called once per frame
	void Update () {

		// DESTROY OFF-SCREEN
		if(this.transform.position.y < -1200.0f){
			Destroy(this.gameObject);
		}

		MovementLine();
		OnDeathStop();
	}
}
