/*
 * Runs a harpoon gun on a timed cycle instead of through an operator. After delayFirst,
 * HarpoonRoutine opens the gun, starts shooting, spawns a trigger at InstantiateTriggerPoint and
 * counts one active obstacle. TriggerHit stops shooting, closes the gun, releases the obstacle and
 * schedules the next round after delayNext.
 */
using UnityEngine;
using Spine.Unity;

public class HarpoonGunAutomatic : HarpoonGun
{
	Transform instantiateTriggerPoint;
	public GameObject triggerPrefab;
	GameObject trigger;

	bool harpoonGunInitialized;

	[Header("Normal Parameters")]
	public float delayFirst;
	public float delayNext;

	[Header("RQ Parameters")]
	public float delayFirstRQ;
	public float delayNextRQ;

	void TriggerHit()
	{
		ResetShooting();

		harpoongunSkeleton.state.SetAnimation(0, "close", false);
		// Invoke finds HarpoonRoutine by its name, so renaming that method breaks the cycle.
		Invoke("HarpoonRoutine", delayNext);
		GM.Instance.decreaseActiveObstacles();
	}

	void InstantiateTrigger()
	{
		trigger = Instantiate(triggerPrefab, instantiateTriggerPoint.position, instantiateTriggerPoint.rotation);
		trigger.GetComponent<TriggerUniversal>().source = this.gameObject;
	}

    void HarpoonRoutine()
    {
		// If the gun is already shooting, the game is not in play, or a stage move has begun,
		// nothing is scheduled and the cycle ends here.
		if (!isShooting && GM.Instance.getState() == GM.States.play && !Utils.StartPointsAtStage().GetComponent<StageManager>().moveStageInvoked)
		{
			isShooting = true;
			InstantiateTrigger();
			GM.Instance.increaseActiveObstacles();
			harpoongunSkeleton.state.SetAnimation(0, "open", false);
		}
	}

	public void StartSetupAutomatic()
	{
		// Only these stages set up the gun; elsewhere harpoonGunInitialized stays false and Update
		// does nothing.
		if (Utils.CurrentLevelStage() == "3.2_3" || Utils.CurrentLevelStage() == "6.2_1" || Utils.CurrentLevelStage() == "6.3_1")
		{
			AppendParameters();
			StartSetup();
			ResetShooting();
			instantiateTriggerPoint = transform.Find("InstantiateTriggerPoint");

			Invoke("HarpoonRoutine", delayFirst);
			harpoonGunInitialized = true;
			isAutomatic = true;
		}
    }

	void AppendParameters()
    {
		// In hardcore mode the RQ delays replace the normal ones; this runs before the first
		// Invoke reads delayFirst.
		if (GM.Instance.getMode() == GM.Modes.hardcore)
		{
			delayFirst = delayFirstRQ;
			delayNext = delayNextRQ;
		}
	}

    void Start()
    {
		StartSetupAutomatic();
    }

    void Update()
    {
		if (GM.Instance.getState() == GM.States.play && harpoonGunInitialized)
		{
			if (isShooting)
			{
				Shooting();
			}
			else
			{
				harpoongunSkeleton.skeleton.FindBone("bone").rotation = 200f;
			}
		}
		else if (GM.Instance.getState() == GM.States.death || GM.Instance.getState() == GM.States.moveStage)
		{
			ResetShooting();
		}
    }
}
