/*
 * Sets up a chicken enemy and, on a few listed level stages, drops it from above before it starts
 * walking. Start registers animation names, applies skin and bones, and may begin the fall.
 * OnFloor ends the fall after the tween time. Update moves the chicken only while state is
 * "walking".
 */
using UnityEngine;
using System.Collections;

public class ChickenDragon : Enemy
{
	public string state;

	void Start()
	{
		enemy = this.gameObject;

		//Управление анимациями и скинами
		stateMovement.Add("headshot death", 0);
		stateMovement.Add("body death", 0);
		stateMovement.Add("<none>", 0);
		stateMovement.Add("kill player 1", 0);
		stateMovement.Add("walking", -speed);
		stateMovement.Add("landing", 0);
		SetSkeletonAnimations(true);
		SetSkin();
		DisableBones();

		if (Utils.CurrentLevelStage() == "2.2_5" ||
			Utils.CurrentLevelStage() == "4.1_1" ||
			Utils.CurrentLevelStage() == "4.1_5" ||
			Utils.CurrentLevelStage() == "4.2_1" ||
			Utils.CurrentLevelStage() == "6.1_1")
		{
			// Falls for 1 second and stops 2 units above the floor found by Utils.FindFloor.
			ChickenFalling(1f, 2f);
		}

		if (Utils.CurrentLevelStage() == "4.1_5")
		{
			// On this stage the chicken is also turned 180 degrees around Y.
			transform.eulerAngles = new Vector3(transform.eulerAngles.x,
												transform.eulerAngles.y + 180,
												transform.eulerAngles.z);
		}
	}

	void ChickenFalling(float fallingTime, float floorDifference)
	{
		state = "air";
		Vector3 floor = Utils.FindFloor();

		// easeInCubic makes the drop start slow and speed up, like a fall.
		LeanTween.moveY(gameObject, floor.y + floorDifference, fallingTime).setEase(LeanTweenType.easeInCubic);

		enemySkeleton.state.SetAnimation(0, "before air", false);
		enemySkeleton.state.AddAnimation(0, "air", true, 0);
		StartCoroutine(OnFloor(fallingTime));

		// While airborne only FishCollider is active; OnFloor turns the head and torso colliders
		// back on.
		transform.Find("FishCollider").gameObject.SetActive(true);
		transform.Find("HeadCollider").gameObject.SetActive(false);
		transform.Find("TorsoCollider").gameObject.SetActive(false);
	}

	IEnumerator OnFloor(float time)
	{
		yield return new WaitForSeconds(time);
		// A chicken killed mid-air keeps its air colliders and never switches to walking.
		if (!isDead)
		{
			Utils.FSound("chicken ground hit");
			state = "walking";
			enemySkeleton.state.SetAnimation(0, "landing", false);
			enemySkeleton.state.AddAnimation(0, "walking", true, 0);

			transform.Find("FishCollider").gameObject.SetActive(false);
			transform.Find("HeadCollider").gameObject.SetActive(true);
			transform.Find("TorsoCollider").gameObject.SetActive(true);
		}
	}

	void Update()
	{
		//Если убегает, то уничтожить
		if (transform.position.y < -1200)
		{
			Destroy(gameObject);
		}

		// state stays "air" during the fall, so the chicken does not move sideways until OnFloor
		// sets "walking".
		if (state == "walking")
		{
			MovementLine();
		}

		OnDeathStop();
	}
}
