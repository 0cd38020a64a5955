/*
 * Drives a harpoon gun that sways its aim bone and fires a harpoon every 4 seconds while shooting
 * is enabled. Update allows firing only in play state, and only when the operator flag matching
 * the gun's facing is set. Shooting advances a timer and sways the bone. When the timer passes 4,
 * it spawns a HarpoonBullet and sets its start point, angle and velocity. ChooseVelocity picks
 * that velocity from the current stage and harpoonsShot; ResetShooting clears harpoonsShot along
 * with isShooting.
 */
using System;
using UnityEngine;
using Spine.Unity;

public class HarpoonGun : MonoBehaviour
{
	protected SkeletonAnimation harpoongunSkeleton;
	protected float aimAngle;
	protected float time;
	public HarpoonBullet harpoonbulletPrefab;
	
	float angleInHand;
	float aimDirection;

	/// <summary>
	/// Counts shots since the last ResetShooting; ChooseVelocity uses it to tell the first, second
	/// and later shots apart.
	/// </summary>
	public int harpoonsShot;
	public bool isShooting;

	protected bool isAutomatic;

	/// <summary>
	/// Selects one of three velocity tables when the stage is 6.3_1.
	/// </summary>
	public int numberOn6_3;
	
	/// <summary>
	/// Each stage table gives the first and second shot a base speed jittered by up to 3 either
	/// way, and every later shot a fixed speed; for example, on 1.2_3 the third and later shots fly
	/// at 123.5. Stages that match no table get 70.
	/// </summary>
	float ChooseVelocity()
	{
		if (Utils.CurrentLevelStage() == "1.2_3")
		{
			if (harpoonsShot == 0)
			{
				return 70f + UnityEngine.Random.Range(-3f, 3f);
			}
			else if (harpoonsShot == 1)
			{
				return 95f + UnityEngine.Random.Range(-3f, 3f);
			}
			else if (harpoonsShot > 1)
			{
				return 123.5f;
			}
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "3.2_1" && !isAutomatic)
		{
        	if (harpoonsShot == 0)
        	{
        		return 75f + UnityEngine.Random.Range(-3f, 3f);
        	}
		    if (harpoonsShot == 1)
		    {
		    	return 95f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 133.5f;
		    }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "3.2_3" && !isAutomatic)
		{
		    if (harpoonsShot == 0)
		    {
		    	return 90f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot == 1)
		    {
		    	return 115f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 163.5f;
		    }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "3.2_3" && isAutomatic)
        {
            if (harpoonsShot == 0)
            {
            	return 190f + UnityEngine.Random.Range(-3f, 3f);
            }
            if (harpoonsShot == 1)
            {
            	return 160f + UnityEngine.Random.Range(-3f, 3f);
            }
            if (harpoonsShot > 1)
            {
            	return 120f;
            }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "4.1_2" && !isAutomatic)
		{
		    if (harpoonsShot == 0) 
		    {
		    	return 55f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot == 1)
		    {
		    	return 72f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 95f;
		    }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "4.1_4" && !isAutomatic)
		{
			// transform.rotation is a quaternion, so a y of 0 means the gun is unturned and a y of
			// 1 means it is turned 180 degrees about Y; the two facings get slightly different
			// tables.
			if (transform.rotation.y == 0.0f)
			{
		    	if (harpoonsShot == 0)
		    	{
		    		return 55f + UnityEngine.Random.Range(-3f, 3f);
		    	}
		    	if (harpoonsShot == 1)
		    	{
		    		return 72f + UnityEngine.Random.Range(-3f, 3f);
		    	}
		    	if (harpoonsShot > 1)
		    	{
		    		return 90f;
		    	}
				return 70f;
			}
		}

	    // When the stage is 4.1_4 and neither facing matches, this branch falls through to the
	    // final return of 70.
	    if (Utils.CurrentLevelStage() == "4.1_4" && !isAutomatic)
	    {
			if (transform.rotation.y == 1.0f)
	    	{
		    	if (harpoonsShot == 0)
		    	{
		    		return 55f + UnityEngine.Random.Range(-3f, 3f);
		    	}
		    	if (harpoonsShot == 1)
		    	{
		    		return 70f + UnityEngine.Random.Range(-3f, 3f);
		    	}
		    	if (harpoonsShot > 1)
		    	{
		    		return 93f;
		    	}
				return 70f;
			}    		
	    }
		else if (Utils.CurrentLevelStage() == "6.2_1" && isAutomatic)
		{
        	if (harpoonsShot == 0)
        	{
        		return 140f + UnityEngine.Random.Range(-3f, 3f);
        	}
		    if (harpoonsShot == 1)
		    {
		    	return 110f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 85f;
		    }
			return 70f;
		}

		else if (Utils.CurrentLevelStage() == "6.3_1" && numberOn6_3 == 1)
		{
        	if (harpoonsShot == 0)
        	{
        		return 40f + UnityEngine.Random.Range(-3f, 3f);
        	}
		    if (harpoonsShot == 1)
		    {
		    	return 60f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 90f;
		    }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "6.3_1" && numberOn6_3 == 2)
		{
        	if (harpoonsShot == 0)
        	{
        		return 50f + UnityEngine.Random.Range(-3f, 3f);
        	}
		    if (harpoonsShot == 1)
		    {
		    	return 70f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 97f;
		    }
			return 70f;
		}
		else if (Utils.CurrentLevelStage() == "6.3_1" && numberOn6_3 == 3)
		{
        	if (harpoonsShot == 0)
        	{
        		return 140f + UnityEngine.Random.Range(-3f, 3f);
        	}
		    if (harpoonsShot == 1)
		    {
		    	return 120f + UnityEngine.Random.Range(-3f, 3f);
		    }
		    if (harpoonsShot > 1)
		    {
		    	return 104f;
		    }
			return 70f;
		}
		else
		{
			return 70f;
		}

		return 70f;
    }

	protected void StartSetup()
    {
        harpoongunSkeleton = GetComponent<SkeletonAnimation>();

        harpoongunSkeleton.skeleton.FindBone("bone").rotation = aimAngle;

        aimAngle = 180f;
    }

    void Start()
    {
		StartSetup();
    }

    public void ResetShooting()
	{
		isShooting = false;
		harpoonsShot = 0;
	}

    protected void Shooting()
    {
        time += Time.deltaTime;

        // For 4 seconds the bone swings around aimAngle with an amplitude of 3*(4-time) that
        // shrinks to zero; at time 1 the offset is sin(3)*9, about 1.27.
        if (time < 4f)
        {
        	harpoongunSkeleton.skeleton.FindBone("bone").rotation = Mathf.Sin(time * 3f) * 3f * (4f - time) + aimAngle;
        }
        else
        {
            // Resetting time restarts the sway for the next shot.
            time = 0;

            harpoongunSkeleton.state.SetAnimation(0, "shoot", false);

            HarpoonBullet harpoonbullet = Instantiate(harpoonbulletPrefab, Utils.BonePosition(this.gameObject, "bone"), Quaternion.Euler(harpoonbulletPrefab.transform.rotation.x, harpoonbulletPrefab.transform.rotation.y, harpoonbulletPrefab.transform.rotation.z));

			// A gun turned 180 degrees about Y marks its harpoon as flying from the left side.
			if (transform.rotation.y == 1.0f)
			{
				harpoonbullet.leftSide = true;
			}

			harpoonbullet.StartPointX = Utils.BonePosition(this.gameObject, "bone").x;
			harpoonbullet.StartPointY = Utils.BonePosition(this.gameObject, "bone").y;
			// 57.29578 is the number of degrees per radian.
			harpoonbullet.angle = aimAngle * 57.29578f;
			harpoonbullet.state = "flight";
			harpoonbullet.velocity = ChooseVelocity();
			
			// The count goes up after ChooseVelocity runs, so the first shot sees harpoonsShot as
			// 0.
			harpoonsShot++;
        }
    }

    void Update()
    {
		if (GM.Instance.getState() == GM.States.play)
		{
			// The first operator flag controls the unturned gun and the second the turned one, so
			// a gun fires only when its own operator is set.
			if (isShooting && (GM.Instance.getHarpoonGunOperator() && transform.rotation.y == 0f ||
					GM.Instance.getHarpoonGunOperator2() && transform.rotation.y == 1f))
			{
				Shooting();
			}
			else
			{
				// When not firing, the aim bone is parked at 200.
				harpoongunSkeleton.skeleton.FindBone("bone").rotation = 200f;
			}
		}
		else if (GM.Instance.getState() == GM.States.death || GM.Instance.getState() == GM.States.moveStage)
		{
			// Death or a stage move clears both operators and the shot count, so the next round
			// starts again from the first-shot velocity.
			GM.Instance.unsetHarpoonGunOperator();
			GM.Instance.unsetHarpoonGunOperator2();
			ResetShooting();
		}
    }
}
