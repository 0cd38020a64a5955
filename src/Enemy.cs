/*
 * Shared base for enemies: it places each one at a stage-specific start point, supplies two
 * movement styles and handles death and boosts. Straight-line movers call MovementLine every
 * frame, which reads speed from stateMovement keyed by the current animation name. Tweened movers,
 * marked by tweenMovement, use LeanTween and currentTimeScale instead. OnDeathStop, IsDead and
 * Death halt tweens and animation as the game state or the enemy's own flags change, and BoostMe
 * scales whichever movement style is in use.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using System.Collections.Generic;

public class Enemy : Opponent {
    public float speed;
    public Dictionary<string, float> stateMovement = new Dictionary<string, float>();
    public bool isKilling;
    public bool isDead;
    public bool farCollision;
    public bool nearDeath;
    public Transform startStageTransform;
	public bool tweenMovement;
	public float walkingTime;
	/// <summary>
	/// Filled from start-point children "0" to "3" for MovementCurve; an entry without a matching
	/// child keeps its earlier value.
	/// </summary>
	protected Vector3[] movementPath = new Vector3[4];
    private List<string> attachmentsForSlots = new List<string>();
	public bool boosted;
	public float boostParameter;
    public float currentTimeScale;

    #region Movement functions
    /// <summary>
    /// With nullAttachment true, the draw includes one extra value meaning empty: three attachment
    /// names give values 0 to 3, where 3 clears the slot, so each outcome is 1 in 4. Otherwise the
    /// slot's skin must list at least one name. The same choice is applied to the bones skeleton so
    /// both match.
    /// </summary>
    protected void RandomAttachment (string slotName, bool nullAttachment) {
        // FindNamesForSlot adds to the list, so it is emptied first.
        attachmentsForSlots.Clear();
		if (nullAttachment) {
			enemySkeleton.skeleton.skin.FindNamesForSlot (enemySkeleton.skeleton.FindSlotIndex (slotName), attachmentsForSlots); // find all attachments for one slot
			int randAttachment = Random.Range (0, attachmentsForSlots.Count + 1);
			if (randAttachment == attachmentsForSlots.Count) {
				enemySkeleton.skeleton.SetAttachment (slotName, null);
				enemyBonesSkeleton.skeleton.SetAttachment (slotName, null);
			} else {
				enemySkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [randAttachment]);
				enemyBonesSkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [randAttachment]);
			}
		} else {
			enemySkeleton.skeleton.skin.FindNamesForSlot (enemySkeleton.skeleton.FindSlotIndex (slotName), attachmentsForSlots);
			int randAttachment = Random.Range (0, attachmentsForSlots.Count);
			enemySkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [randAttachment]); // set attachment for enemy
			enemyBonesSkeleton.skeleton.SetAttachment (slotName, attachmentsForSlots [randAttachment]); // set attachment for bones
		}
    }

    protected void DisableBones () {
        enemy.transform.Find("Bones").gameObject.SetActive(false);
    }

    protected void SpawnEnemyAtPoint () {
		// Start points are found as StartPoints/<level>/<stage id>, with an "_L" suffix for
		// left-side enemies; that child must exist or the lookups below throw.
		if (side != "L") {
			startStageTransform = enemy.transform.Find ("StartPoints/" + Utils.CurrentLevel () + "/" + GM.Instance.getStageId ());
		} else {
			startStageTransform = enemy.transform.Find ("StartPoints/" + Utils.CurrentLevel () + "/" + GM.Instance.getStageId () + "_L");
		}
		if (startStageTransform.Find ("0") != null) {
			movementPath [0] = startStageTransform.Find ("0").position;
		}
		if (startStageTransform.Find ("1") != null) {
			movementPath [1] = startStageTransform.Find ("1").position;
		}
		if (startStageTransform.Find ("2") != null) {
			movementPath [2] = startStageTransform.Find ("2").position;
		}
		if (startStageTransform.Find ("3") != null) {
			movementPath [3] = startStageTransform.Find ("3").position;
		}
		enemy.transform.position = startStageTransform.position;
		enemy.transform.rotation = startStageTransform.rotation;
		// A left-side enemy is turned 180 degrees about y, which mirrors it and reverses its
		// transform.right.
		if (side == "L") {
			enemy.transform.eulerAngles = new Vector3 (enemy.transform.eulerAngles.x, enemy.transform.eulerAngles.y + 180f, enemy.transform.eulerAngles.z);
		}
        // A wrong sorting layer or an order above 30 logs an error and pauses the editor.
        if (GetComponent<MeshRenderer>().sortingLayerName != "Enemy") {
            Debug.LogError("Wrong sorting layer: " + GetComponent<MeshRenderer>().sortingLayerName);
            Debug.Break();
        }
        if (GetComponent<MeshRenderer>().sortingOrder > 30) {
            Debug.LogError("Wrong sorting order: " + GetComponent<MeshRenderer>().sortingOrder);
            Debug.Break();
        }
        SetSortingOrder();
    }

    public void ChangeSpeed(Spine.AnimationState state, int trackIndex) {
        // Uses the first comma-separated part of the skeleton state text as the key; the cast
        // drops any fraction, so 150.7 becomes 150.
        speed = (int) stateMovement[enemySkeleton.state.ToString().Split(',')[0]];
    }
    
    protected void MovementLine () {
        if (GM.Instance.getState() != GM.States.death && GM.Instance.getState() != GM.States.beforeDeath) {
            speed = (int) stateMovement[enemySkeleton.state.ToString().Split(',')[0]];
            // Moves along negative transform.right at speed units per second; because speed is
            // reassigned from stateMovement every frame, it follows the current animation.
            enemy.transform.position += (-transform.right) * Time.deltaTime * speed;
        }
    }

	protected void MovementCurve (float movementTime, bool orientToPath) {
		if (GM.Instance.getState() != GM.States.death) {
			LeanTween.move(enemy, movementPath, movementTime).setOrientToPath2d(orientToPath);
		}
	}


    public void OnDeathStop () {
        if (GM.Instance.getState() == GM.States.beforeDeath) {
            speed = 0;
            enemySkeleton.timeScale = 0;
        }
        // A killing enemy keeps animating in the death state so its kill animation can finish,
        // though its tweens are still cancelled.
        if (GM.Instance.getState() == GM.States.death) {
            if (LeanTween.isTweening(gameObject)) {
                LeanTween.cancel(gameObject);
            }
            if (!isKilling) {
                speed = 0;
                enemySkeleton.timeScale = 0;
            }
        }
    }

    public void IsKilling () {
			isKilling = true;
    }
    #endregion

    #region Death

    public void ResetSlotColor () {
		// Resets red, green and blue to white on every slot and leaves alpha untouched.
		Spine.ExposedList<Spine.Slot> slots = enemySkeleton.skeleton.drawOrder;
		foreach (Spine.Slot slot in slots) {
			slot.r = 1;
			slot.g = 1;
			slot.b = 1;
		}
	}

    /// <summary>
    /// After the delay, disables whichever of the listed components are present, deactivates the
    /// object if it is off screen, then deactivates every child and this script.
    /// </summary>
    private IEnumerator AfterDeathDisable (float delay) {
        yield return new WaitForSeconds(delay);
        if (GetComponent<SkeletonAnimation>() != null) { 
		  GetComponent<SkeletonAnimation>().enabled = false;
        }
        if (GetComponent<PowerupKill>() != null) { 
            GetComponent<PowerupKill>().enabled = false;
        }
        if (GetComponent<SkeletonUtility>() != null) { 
            GetComponent<SkeletonUtility>().enabled = false;
        }
		if (!GetComponent<Renderer>().isVisible) {
			gameObject.SetActive (false);
		}
        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }
        this.enabled = false;
    }

    public void IsDead () {
        isDead = true;
        if (LeanTween.isTweening(gameObject)) {
            LeanTween.cancel(gameObject);
        }
        // Takes the name before the first underscore, so "FishAlone_3" gives "FishAlone". Those
        // two types lose every track; others lose only track 1, where BoostMe's overlay plays.
        string opponentName = gameObject.name.Split('_')[0];
        if (opponentName == "FishAlone" || opponentName == "ChickenDragon") {
            enemySkeleton.state.ClearTracks();
        } 
        enemySkeleton.state.ClearTrack(1);
        ResetSlotColor();
    }

    public void Death () {
        LeanTween.cancel(gameObject);
        isDead = true;
    }

    #endregion
	public void BoostMe (float boostParameterNew) {
		boosted = true;
		boostParameter = boostParameterNew;
		// Enemies that move in a straight line scale their speed, time scale and walking entry (if
		// they have one) right away. Tweened movers scale currentTimeScale, which takes effect on the next step.
		if (!tweenMovement) {
			speed *= boostParameter;
			enemySkeleton.timeScale *= boostParameter;
			// MovementLine's next lookup would overwrite speed alone, so the walking entry is
			// scaled too: 100 with a boost of 1.5 becomes 150.
			if (stateMovement.ContainsKey("walking")) stateMovement["walking"] *= boostParameter;
		} else {
			currentTimeScale *= boostParameter;
		}
		// Loops on track 1 so it layers over track 0; IsDead clears that track.
		enemySkeleton.state.SetAnimation(1, "boost overlay", true);
	}

    private void Start () {
    }

	// Update is called once per frame
	private void Update () {
	}


}
