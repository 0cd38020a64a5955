/*
 * Sets up an Enemy facing back with only walking moving, then each frame destroys it below y
 * -1200, moves it except in stages 2.1_4 and 3.1_2, and runs the death stop.
 */
using UnityEngine;

public class DjWurst : Enemy
{
	public DjWurst ()
	{
	}

	private void Start()
	{
		enemy = gameObject;
		//possible states
		stateMovement.Add ("headshot death",0f);
		stateMovement.Add ("body death",0f);
		stateMovement.Add ("<none>",0f);
		stateMovement.Add("kill player 1",0f);
		stateMovement.Add ("walking",speed);
		
		transform.eulerAngles = new Vector3 (0, 180, 0);
		SetSkeletonAnimations (true);
		transform.Find("HeadCollider").gameObject.SetActive (true);
		transform.Find("TorsoCollider").gameObject.SetActive (true);
		
		name = "WurstZombie_DjTrain";
		side = "R";
	}
	private void Update()
	{
		if (transform.position.y < -1200) {
			Destroy (gameObject);
		}

		if (Utils.CurrentLevelStage () != "2.1_4" && Utils.CurrentLevelStage () != "3.1_2") {
			MovementLine ();
		}
		OnDeathStop ();  
	}
}
