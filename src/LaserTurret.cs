/*
 * Runs a laser turret that sweeps a beam until its trigger is hit, then resets and restarts.
 * StartTurret waits, plays the before-fire animation, turns the head to startRotation, counts an
 * active obstacle and spawns a trigger. When before fire completes, Complete calls StartLaser,
 * which shows the ray and sweeps the head to endRotation. TriggerHit hides the ray, turns the head
 * back to beginRotation, releases the obstacle and schedules StartTurret after delayNext. On
 * stages 5.2_5 and 5.2_6 a DjTrain on the root object is started instead, and in episode 5 neon
 * attachments change on each beat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class LaserTurret : MonoBehaviour {

	/// <summary>
	/// The turret only fires while the current stage equals this value.
	/// </summary>
	public string levelStage;

	SkeletonAnimation turretAniamtion;
	GameObject ray;
	GameObject hit;
	Vector3 hitStartPosition;
	GameObject laserEndParticles;
	GameObject laserStartParticles;
	/// <summary>
	/// Holds the last angle set by LaserHeadRotation, so TriggerHit can rotate back from wherever
	/// the sweep was cut off.
	/// </summary>
	float laserHeadRotationZ;

	GameObject trigger;
	Transform instantiateTriggerPoint;

	public GameObject triggerPrefab;

	public float beginRotation;
	public float startRotation;
	public float endRotation;
	public float rotationTime;

	SkeletonAnimation laserTurretTriggerPlatform;
	BackgroundManager5 background;
	/// <summary>
	/// Holds the beat count seen last, compared against Utils.beatCount each frame to detect a new
	/// beat.
	/// </summary>
	int beatCountLast;

	[Header("Normal Parameters")]
	public float delayFirst;
	public float delayNext;

	[Header("RQ Parameters")]
	public float delayFirstRQ;
	public float delayNextRQ;

	void InstantiateTrigger()
	{
		trigger = Instantiate(triggerPrefab, instantiateTriggerPoint.position, instantiateTriggerPoint.rotation);
		trigger.GetComponent<TriggerUniversal>().source = this.gameObject;
	}

	/// <summary>
	/// Plays the same start animations as StartTurret; the Complete handler then starts the laser
	/// once before fire ends.
	/// </summary>
	public void StartLaserWithAnimations()
    {
    	turretAniamtion.state.SetAnimation(0, "before fire", false);
    	turretAniamtion.state.AddAnimation(0, "fire", true, 0);
    }

	public void TriggerHit()
	{
		turretAniamtion.state.SetAnimation(0, "after fire", false);
		// Cancelling all tweens on this object stops the sweep before the return tween starts.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, LaserHeadRotation, laserHeadRotationZ, beginRotation, 0.5f).setEase(LeanTweenType.linear);
		ray.SetActive(false);
		laserEndParticles.SetActive(false);
		laserStartParticles.SetActive(false);
		// Returns the hit marker to the position cached in Start.
		hit.transform.position = hitStartPosition;

		GM.Instance.decreaseActiveObstacles();

		if (Utils.CurrentLevelStage() != "5.2_5" && Utils.CurrentLevelStage() != "5.2_6")
		{
			StartCoroutine(StartTurret(delayNext, false));
		}
	}

	IEnumerator StartLaser()
    {
		ray.SetActive(true);
		laserEndParticles.SetActive(true);
		laserStartParticles.SetActive(true);
		// The ray appears half a second before the sweep, while the head is still at
		// startRotation.
		yield return new WaitForSeconds(0.5f);
		LeanTween.value(gameObject, LaserHeadRotation, startRotation, endRotation, rotationTime).setEase(LeanTweenType.linear);
    }

    public IEnumerator StartTurret(float delay, bool withHandOn)
    {
    	if (withHandOn)
        {
        	HandOn();
        }

		yield return new WaitForSeconds(delay);

		// These are checked again after the delay, since the stage, the game state or a stage move
		// may have changed while waiting.
		if (!Utils.StartPointsAtStage().GetComponent<StageManager>().moveStageInvoked && GM.Instance.getState() == GM.States.play && Utils.CurrentLevelStage() == levelStage)
		{
			turretAniamtion.state.SetAnimation(0, "before fire", false);
			turretAniamtion.state.AddAnimation(0, "fire", true, 0);
			// Turns the head from its rest angle to the start of the sweep.
			LeanTween.value(gameObject, LaserHeadRotation, beginRotation, startRotation, 0.5f).setEase(LeanTweenType.linear);

			GM.Instance.increaseActiveObstacles();

			if (Utils.CurrentLevelStage() != "5.2_5" && Utils.CurrentLevelStage() != "5.2_6")
			{
				InstantiateTrigger();
			}
			else
			{
			    // Only the turret named LaserTurret_R starts DjTrain.LaserTriggerEnable, so other
			    // turrets on these stages do not start it.
			    if (gameObject.name == "LaserTurret_R")
                {
					StartCoroutine(transform.root.GetComponent<DjTrain>().LaserTriggerEnable());
                }
			}
		}
	}

	public void Complete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Runs for every completed animation on any track; only the end of before fire starts the
		// laser.
		if (state.GetCurrent(trackIndex).ToString() == "before fire")
		{
			StartCoroutine(StartLaser());
		}
	}

	void LaserHeadRotation(float rotation)
	{
		laserHeadRotationZ = rotation;
		turretAniamtion.skeleton.FindBone("bone2").rotation = rotation;
	}

	/// <summary>
	/// Collects the slot's attachment names from the current skin, or from the default skin for the
	/// trigger platform. It then drops the one now shown and sets a random one of the rest, so each
	/// call changes the slot.
	/// </summary>
	void RandomLaserAttachmentNotThisOne(SkeletonAnimation neonSkeleton, string slotName, bool isTriggerPlatform)
    {
		List<string> data = new List<string>();

		if (!isTriggerPlatform)
		{
			neonSkeleton.skeleton.skin.FindNamesForSlot(neonSkeleton.skeleton.FindSlotIndex(slotName), data);
		}
		else
		{
			neonSkeleton.skeleton.Data.DefaultSkin.FindNamesForSlot(neonSkeleton.skeleton.FindSlotIndex(slotName), data);
		}

		string currentAttachment = neonSkeleton.skeleton.FindSlot(slotName).attachment.ToString();
		int currentIndex = Utils.FindObjectInStringList(currentAttachment, data);
		data.RemoveAt(currentIndex);

		int newIndex = UnityEngine.Random.Range(0, data.Count);

		neonSkeleton.skeleton.SetAttachment(slotName, data[newIndex]);
	}

	void RandomAttachmentsLaser()
	{
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon2", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon3", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon4", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon5", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon6", false);
		RandomLaserAttachmentNotThisOne(turretAniamtion, "Turret_Neon7", false);

		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon", true);
		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon2", true);
		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon3", true);
		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon4", true);
		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon5", true);
		RandomLaserAttachmentNotThisOne(laserTurretTriggerPlatform, "Trigger_Neon6", true);

    }


    void BeatChange()
    {
    	if (beatCountLast != Utils.beatCount())
    	{
    		RandomAttachmentsLaser();
    		beatCountLast = Utils.beatCount();
    	}
    }

	void HandOn()
	{
		turretAniamtion.state.SetAnimation(1, "hand on", false);
	}

	void AppendParameters()
    {
		if (GM.Instance.getMode() == GM.Modes.hardcore)
		{
			delayFirst = delayFirstRQ;
			delayNext = delayNextRQ;
		}
	}
	
    void Start()
    {
		AppendParameters();

        turretAniamtion = GetComponent<SkeletonAnimation>();
        // The handler is attached before any animation plays, so the first end of before fire is
        // not missed.
        turretAniamtion.state.Complete += Complete;
		turretAniamtion.skeleton.FindBone("bone2").rotation = beginRotation;
		ray = transform.Find("Ray").gameObject;
		hit = transform.Find("Hit").gameObject;
		hitStartPosition = hit.transform.position;
		laserEndParticles = hit.transform.Find("LaserEndParticles").gameObject;
		laserStartParticles = transform.Find("LaserHead/RayStart/LaserStartParticles").gameObject;
		instantiateTriggerPoint = transform.Find("InstantiateTriggerPoint");

		//Для больших лазеров
		if (Utils.CurrentLevelStage() == levelStage && levelStage != "5.2_5" && levelStage != "5.2_6")
		{
			// The first start waits delayFirst; turrets on 5.2_5 and 5.2_6 are not started here.
			StartCoroutine(StartTurret(delayFirst, false));
		}

		//Для больших лазеров в эпизоде 5
		if (Utils.CurrentEpisode() == "5" && levelStage != "5.2_5" && levelStage != "5.2_6")
		{
			// These are found only under the same condition Update uses for BeatChange, which
			// needs laserTurretTriggerPlatform.
			laserTurretTriggerPlatform = transform.Find("LaserTurretTriggerPlatform").GetComponent<SkeletonAnimation>();
			background = Utils.Background().GetComponent<BackgroundManager5>();
		}

		//На уровне большого лазера с Руфусом RQ
		if (Utils.CurrentLevelStage() == "6.1_2")
		{
			// Plays hand on on track 1, so it overlays the fire animations on track 0.
			HandOn();
		}
	}

    void Update()
    {
    	//Для больших лазеров в эпизоде 5
		if (Utils.CurrentEpisode() == "5" && levelStage != "5.2_5" && levelStage != "5.2_6")
		{
			BeatChange();
		}
    }
}
