/*
 * Sets up a dragon enemy with a looping walk that enters on MovementCurve, using height 5, or 7 on
 * four listed stages. Each frame it is destroyed below y -1200, and on water stages it sinks at 50
 * units per second when no animation is playing and it is not killing.
 */
using UnityEngine;

public class ShepardDragon : Enemy {

	// Use this for initialization
	void Start () {

		enemy = gameObject;		

		SetSkeletonAnimations(true);
		SetSkin();

		DisableBones();
		SpawnEnemyAtPoint();

		float heigth = 5;

		if( Utils.CurrentLevelStage() == "5.1_3" || Utils.CurrentLevelStage() == "5.1_5" || Utils.CurrentLevelStage() == "6.2_3" || Utils.CurrentLevelStage() == "6.3_2" )
			heigth = 7;


		MovementCurve(heigth, false);
	}

	// Update is called once per frame
	void Update () {

		if( transform.position.y < -1200){
			Destroy(gameObject);
		}

		OnDeathStop();

		if( GM.Instance.isWaterStage() && enemySkeleton.state.ToString() == "<none>" && !isKilling){
			transform.position += Vector3.down * Time.deltaTime * 50;

		}



	}
}
