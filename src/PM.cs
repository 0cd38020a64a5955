/*
 * Holds the save data and the powerup state for three slots: 0 for attack, 1 for uber and 2 for
 * defence. Both are loaded in Awake from a SavedData resource and a JSON shop table. Each slot's
 * Powerup moves through string states: usePowerup sets "cooldown", or "usage" in duration mode,
 * and Update counts the active timer down each frame until CooldownFinished or
 * ResetDurationPowerup moves it on, with LeanTween animating the slot's HUD object. The save, load
 * and percentage methods carry cooldowns across deaths and stage changes through the Scene fields.
 * Methods that index powerupData directly need the slot to exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Security.Cryptography;
using SimpleJSON;

public class PM : MonoBehaviour {
	
	private static PM _instance;
	private SavedData savedData;
	
	public TextAsset powerupShopJSON;
	public JSONNode powerupShop;
	public Dictionary<int, Powerup> powerupData = new Dictionary<int, Powerup>();
	
	public enum UberPowers { None, LichtRay, LichtColumn, LichtRein };
	
	/// <summary>
	/// Finds a PM in the scene when none is set and marks it persistent on every access.
	/// </summary>
	public static PM Instance { get { 
       if(_instance == null) {
            _instance = FindObjectOfType<PM>();
       }
		DontDestroyOnLoad(_instance.gameObject);
		return _instance;
	}}
	
	void Awake() {
		if(_instance == null) {
			_instance = this;
			//Keep between scenes & levels
			DontDestroyOnLoad(this);
			
			// Save data and the shop JSON must be loaded before InitializePowerups, because
			// PowerSetup reads both.
			savedData = (SavedData)Resources.Load("SavedData/NewSavedData");
			powerupShop = JSON.Parse(powerupShopJSON.text);
			InitializePowerups();
			
			GM.Instance.setMode(getMode());
		} else if(this != _instance) {
			Destroy(gameObject);
		}
	}
	
	void PowerSetup (string powerName, int powerSlot) {
		int powerLevel = Utils.GetPowerLevel(powerName, savedData.slotFields.powers);
		// Duration comes from the shop entry for the owned level, keyed by the level as a string,
		// and only in "duration" mode; any other mode gets 0.
		float powerDuration = powerupShop[powerName]["mode"].Value == "duration" ? powerupShop[powerName]["level"][powerLevel.ToString()]["duration"].AsFloat : 0;

		if(powerName == "SuperHeiss")
			powerDuration = powerDuration*0.33f;
		
		// Level 0 means not owned, so that slot stays empty and later calls must check
		// ContainsKey. The ResetCooldown calls in InitializePowerups check the slot first.
		if(powerLevel > 0)
			powerupData.Add(powerSlot, new Powerup(
				powerName,
				powerupShop[powerName]["level"][powerLevel.ToString()]["cooldown"].AsInt,
				powerupShop[powerName]["mode"].Value,
				powerSlot,
				powerDuration
			));
	}
	
	public void InitializePowerups () {
		powerupData.Clear();
		
		if(!string.IsNullOrEmpty(savedData.slotFields.equippedPowerAttack)) {
			PowerSetup(savedData.slotFields.equippedPowerAttack, 0);
			if(powerupData.ContainsKey(0))
				ResetCooldown(0);
		}
		
		if(!string.IsNullOrEmpty(savedData.slotFields.equippedPowerUber)) {
			PowerSetup(savedData.slotFields.equippedPowerUber, 1);
			if(powerupData.ContainsKey(1))
				ResetCooldown(1);
		}
		
		if(!string.IsNullOrEmpty(savedData.slotFields.equippedPowerDefence)){
			PowerSetup(savedData.slotFields.equippedPowerDefence, 2);
			if(powerupData.ContainsKey(2))
				ResetCooldown(2);
		}
	}
	
	/// <summary>
	/// Tutorial setup: only slot 0, with a fixed 2-second cooldown and no duration; the name must
	/// match a shop key.
	/// </summary>
	public void InitializePowerupsTutorial () {
		powerupData.Clear();
		powerupData.Add(0, new Powerup(
			"Multipliation",
			2,
			powerupShop["Multipliation"]["mode"].Value,
			0,
			0
		));
	}
	
	/// <summary>
	/// Update ignores "disabled", so the slot stays idle until something resets its state; a full
	/// cooldownTime makes the relative cooldown read 1. The HUD object shrinks to 0.9 and returns
	/// after 0.1 s.
	/// </summary>
	void DisablePowerup (int powerSlot) {
		if(powerupData.ContainsKey(powerSlot)) {
			powerupData[powerSlot].state = "disabled";
			
			powerupData[powerSlot].cooldownTime = powerupData[powerSlot].cooldown;
			
			LeanTween.scale(powerupData[powerSlot].associatedHudObject, new Vector3(0.9F, 0.9F, 0.9F), 0.1F).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(powerupData[powerSlot].associatedHudObject, new Vector3(1, 1, 1), 0.1F).setDelay(0.1F).setEase(LeanTweenType.easeInOutSine);
		}
	}
	
	public void DisableAllPowerups () {
		DisablePowerup(0);
		DisablePowerup(1);
		DisablePowerup(2);
	}
	
	/// <summary>
	/// Only "ready" counts as enabled; a missing slot returns false.
	/// </summary>
	public bool isPowerupEnabled (int powerupNumber) {
		if(powerupData.ContainsKey(powerupNumber)) {
			if(powerupData[powerupNumber].state == "ready") {
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Fades the overlay out and back in over one second, and sets the flag for that second so
	/// PowerUpdate blinks once per window.
	/// </summary>
	void DurationPowerupBlink (Powerup powerupInUse, int blinkedTime) {	
		//Blink
		LeanTween.alpha(powerupInUse.associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 0, 0.5F).setEase(LeanTweenType.easeInOutSine);
		LeanTween.alpha(powerupInUse.associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 1, 0.5F).setEase(LeanTweenType.easeInOutSine).setDelay(0.5F);
		
		//Set Flag
		if(blinkedTime == 1) {
			powerupInUse.blinkedDuration1 = true;
		} else if(blinkedTime == 2) {
			powerupInUse.blinkedDuration2 = true;
		} else if(blinkedTime == 3) {
			powerupInUse.blinkedDuration3 = true;
		}
	}
	
	/// <summary>
	/// Clearing the blink flags lets the next cooldown end and the duration windows blink again.
	/// Duration mode shows the overlay and keeps the durationTime already filled by the constructor
	/// or ResetDurationPowerup.
	/// </summary>
	public void usePowerup (int powerupNumber) {
		powerupData[powerupNumber].blinked = false;
		powerupData[powerupNumber].blinkedDuration1 = false;
		powerupData[powerupNumber].blinkedDuration2 = false;
		powerupData[powerupNumber].blinkedDuration3 = false;
		
		if(powerupData[powerupNumber].mode == "duration") {
			powerupData[powerupNumber].state = "usage";
			
			/* Show permanent overlay */
			LeanTween.alpha(powerupData[powerupNumber].associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 1, 0.1F).setEase(LeanTweenType.easeInOutSine);
			
		} else {
			powerupData[powerupNumber].state = "cooldown";
			
			powerupData[powerupNumber].cooldownTime = powerupData[powerupNumber].cooldown;
		}
		
		AM.Instance.newUsedPowerup(powerupNumber);
	}
	
	/// <summary>
	/// Goes from 1 at the start of a cooldown to 0 when ready, e.g. 3 of 12 seconds left gives
	/// 0.25.
	/// </summary>
	public float getRelativeCooldownTime (int powerupNumber) {
		if(powerupData.ContainsKey(powerupNumber)) {
			return powerupData[powerupNumber].cooldownTime / powerupData[powerupNumber].cooldown;
		}
		return 0;
	}
	
	public void ResetCooldown (int powerupNumber) {
		powerupData[powerupNumber].cooldownTime = 0;
		powerupData[powerupNumber].state = "ready";
	}
	
	
	/* Save and Load current power status during death and stage change */
	public void SavePowerupDurationStage () {
		// Snapshots the live timer and state of each existing slot into its Scene fields.
		for(int i = 0; i < 3; i++) {
			if(powerupData.ContainsKey(i)) {
				powerupData[i].cooldownTimeScene = powerupData[i].cooldownTime;
				powerupData[i].stateScene = powerupData[i].state;
			}
		}
	}
	
	/// <summary>
	/// The reset refills durationTime and hides the overlay, then the saved cooldown and state
	/// overwrite what the reset set.
	/// </summary>
	public void LoadPowerupDurationStage () {
		for(int i = 0; i < 3; i++) {
			if(powerupData.ContainsKey(i)) {
				if(powerupData[i].mode == "duration") {
					ResetDurationPowerup(i);
				}
				powerupData[i].cooldownTime = powerupData[i].cooldownTimeScene;
				powerupData[i].state = powerupData[i].stateScene;
			}
		}
	}
	
	void Start() {
	}
	
	/// <summary>
	/// Refills the duration for the next use and starts a full cooldown; pending blink tweens are
	/// cancelled before the overlay fades out.
	/// </summary>
	public void ResetDurationPowerup (int powerupNumber) {
		powerupData[powerupNumber].state = "cooldown";
		powerupData[powerupNumber].durationTime = powerupData[powerupNumber].duration;
		powerupData[powerupNumber].cooldownTime = powerupData[powerupNumber].cooldown;
		
		/* Hide permanent overlay */
		LeanTween.cancel(powerupData[powerupNumber].associatedHudObject.transform.Find("OverlayBlink").gameObject); //In case its blinking now
		LeanTween.alpha(powerupData[powerupNumber].associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 0, 0.1F).setEase(LeanTweenType.easeInOutSine);
	}
	
	/// <summary>
	/// The scale and overlay pulse plays once per use, because usePowerup clears blinked.
	/// </summary>
	void CooldownFinished (int powerSlot) {
		Utils.FSound("cooldown finished");
		HUD.Instance.CooldownParticles(powerSlot);
		
		//Reset Values
		powerupData[powerSlot].cooldownTime = 0;
		powerupData[powerSlot].state = "ready";
		
		if(!powerupData[powerSlot].blinked) {
			//UI Blink
			powerupData[powerSlot].blinked = true;
			LeanTween.scale(powerupData[powerSlot].associatedHudObject, new Vector3(1.5F, 1.5F, 1.5F), 0.1F).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(powerupData[powerSlot].associatedHudObject, new Vector3(1, 1, 1), 0.1F).setDelay(0.1F).setEase(LeanTweenType.easeInOutSine);

			LeanTween.alpha(powerupData[powerSlot].associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 1, 0.1F).setEase(LeanTweenType.easeInOutSine);
			LeanTween.alpha(powerupData[powerSlot].associatedHudObject.transform.Find("OverlayBlink").GetComponent<RectTransform>(), 0, 0.1F).setEase(LeanTweenType.easeInOutSine).setDelay(0.1F);
		}
	}
	
	/// <summary>
	/// Only slots still cooling down are finished early; ready or in-use slots are left as they
	/// are.
	/// </summary>
	void ResetPowerAfterStage (int powerSlot) {
		if(powerupData.ContainsKey(powerSlot)) {
			if(powerupData[powerSlot].state == "cooldown")
				CooldownFinished(powerSlot);
		}
	}
	
	/// <summary>
	/// Must run as a coroutine; the 0.3 s gaps play each slot's sound and particles in turn.
	/// </summary>
	public IEnumerator ResetAllPowersAfterStage () {
		ResetPowerAfterStage(0);
		yield return new WaitForSeconds(0.3F);
		ResetPowerAfterStage(1);
		yield return new WaitForSeconds(0.3F);
		ResetPowerAfterStage(2);
	}
	
	void PowerUpdate(int powerSlot) {
		// Timers freeze during the death state.
		if(GM.Instance.getState() != GM.States.death) {
			if(powerupData[powerSlot].state == "cooldown") {
				// When cooldownTime reaches 0 or below, the next frame calls CooldownFinished.
				if(powerupData[powerSlot].cooldownTime > 0) {
					powerupData[powerSlot].cooldownTime -= Time.deltaTime;
	
				} else {
					CooldownFinished(powerSlot);
				}
			}
			else if(powerupData[powerSlot].state == "usage") {
				if(powerupData[powerSlot].durationTime > 0) {
					powerupData[powerSlot].durationTime -= Time.deltaTime;
					
					// Remaining time in (2,3), (1,2) and (0,1) seconds each gives one blink, e.g.
					// 2.5 s left triggers blink 1.
					if(powerupData[powerSlot].durationTime > 0 && powerupData[powerSlot].durationTime < 1 && !powerupData[powerSlot].blinkedDuration3) {
						DurationPowerupBlink(powerupData[powerSlot], 3);
						
					} else if(powerupData[powerSlot].durationTime > 1 && powerupData[powerSlot].durationTime < 2 && !powerupData[powerSlot].blinkedDuration2) {
						DurationPowerupBlink(powerupData[powerSlot], 2);
						
					} else if(powerupData[powerSlot].durationTime > 2 && powerupData[powerSlot].durationTime < 3 && !powerupData[powerSlot].blinkedDuration1) {
						DurationPowerupBlink(powerupData[powerSlot], 1);
						
					}
				} else {
					ResetDurationPowerup(powerSlot);
				}
			}
		}
	}
	
	public bool IsSlotEquipped(int slot) {
		return powerupData.ContainsKey(slot);
	}

	/// <summary>
	/// Only equipped slots are ticked, because PowerUpdate indexes powerupData directly.
	/// </summary>
	void Update () {
		/* POWER UPDATE */
		if(powerupData.ContainsKey(0))
			PowerUpdate(0);
		if(powerupData.ContainsKey(1))
			PowerUpdate(1);
		if(powerupData.ContainsKey(2))
			PowerUpdate(2);
	}


    #region Getters
    public string getPlayerGender() {
        return savedData.slotFields.gender;
    }

    public string getLichtGodGender() {
        if(savedData.slotFields.isPlus)
            return savedData.slotFields.lichtgodGenderPlus;
        return savedData.slotFields.lichtgodGender;
    }

    public int getPowerLevel(string powerName) {
        int powerIndex = savedData.slotFields.powers.FindIndex( delegate(Power p) {
            return p.powerName == powerName;
        });
        
        // Defaults to 1 when the name is not in the saved powers.
        int powerLevel = 1;
        if(powerIndex >= 0)
            powerLevel = savedData.slotFields.powers[powerIndex].powerLevel;
            
        return powerLevel;
    }

    public SlotFields getAllSlotFields() {
        return savedData.slotFields;
    }

    public string getEquippedPower(string type) {
        string equippedPower;
        if(type == "attack") {
            equippedPower = savedData.slotFields.equippedPowerAttack;
        } else if(type == "uber") {
            equippedPower = savedData.slotFields.equippedPowerUber;
        } else {
            equippedPower = savedData.slotFields.equippedPowerDefence;
        }

        return equippedPower;
    }

    public UberPowers getEquippedUberPower() {
        string uberPowerName = savedData.slotFields.equippedPowerUber;

        switch(uberPowerName) {
            case ("LichtRein"):
                return UberPowers.LichtRein;

            case ("LichtColumn"):
                return UberPowers.LichtColumn;
				
            case ("LichtRay"):
                return UberPowers.LichtRay;

            default:
                return UberPowers.None;
        }
    }

    /// <summary>
    /// Returns null with a pad controller; otherwise the first equipped, unlearned power in saved
    /// list order.
    /// </summary>
    public string getPowerToLearn() {
		if(ControllerManager.Instance.getPad()) {
			return null;
		}
		List<string> powersLearning = new List<string>();
		foreach(Power p in savedData.slotFields.powers) {
			if(!p.isLearned && isPowerEquipped(p.powerName)) {
				powersLearning.Add(p.powerName);
			}
		}
		if(powersLearning.Count > 0)
			return powersLearning.ElementAt(0);
        return null;
    }

    public bool isPowerEquipped(string powerName) {
        if(savedData.slotFields.equippedPowerAttack == powerName || savedData.slotFields.equippedPowerUber == powerName || savedData.slotFields.equippedPowerDefence == powerName)
            return true;
        return false;
    }

    public void PowerLearned(string powerLearned) {
        // The name must be in the saved powers; otherwise the index is -1 and ElementAt throws.
        int powerIndex = savedData.slotFields.powers.FindIndex( delegate(Power p) {
            return p.powerName == powerLearned;
        });
        
        savedData.slotFields.powers.ElementAt(powerIndex).isLearned = true;
    }

    public bool isTutorialCompleted() {
        return savedData.slotFields.tutorialCompleted;
    }

    public bool isPlus() {
        return savedData.slotFields.isPlus;
    }
	
    public void appendSlot(SlotFields newData) {
        // Replaces the whole slot record; powerupData is not rebuilt here.
        savedData.slotFields = newData;
    }

    public string getMode() {
        return savedData.slotFields.mode;
    }
	
	/// <summary>
	/// Reads the snapshot, not the live timer, so it reflects the last SavePowerupDurationStage or
	/// SetCooldownPercentage.
	/// </summary>
	public float GetCooldownPercentage (int powerSlot) {
		if(powerupData.ContainsKey(powerSlot)) {
			return powerupData[powerSlot].cooldownTimeScene / powerupData[powerSlot].cooldown;
		}
		return 0;
	}
	
	/// <summary>
	/// Only a positive percentage applies. It writes both the live and snapshot fields so a later
	/// load keeps it, e.g. 0.5 of a 20-second cooldown gives 10 seconds.
	/// </summary>
	public void SetCooldownPercentage (int powerSlot, float powerPercentage) {
		if(powerupData.ContainsKey(powerSlot)) {
			if(powerPercentage > 0) {
				powerupData[powerSlot].state = "cooldown";
				powerupData[powerSlot].stateScene = "cooldown";
				float cooldownValue = powerPercentage * powerupData[powerSlot].cooldown;
				powerupData[powerSlot].cooldownTime = cooldownValue;
				powerupData[powerSlot].cooldownTimeScene = cooldownValue;
			}
		}
	}
    #endregion

}

/// <summary>
/// The constructor needs HUD.Instance and finds the HUD element "Powerup N" by slot number; a new
/// powerup starts ready with a full duration.
/// </summary>
public class Powerup {
	public string name;
	public float cooldown; //in seconds
	public float cooldownTime;
	public float cooldownTimeScene;
	public float duration; //in seconds, 0 = Not use actions
	public float durationTime;
	public string mode; //Actions:Duration
	
	public bool blinked;
	public bool blinkedDuration1;
	public bool blinkedDuration2;
	public bool blinkedDuration3;
	
	public GameObject associatedHudObject;
	
	/// <summary>
	/// Live state is one of "ready", "cooldown", "usage" or "disabled"; stateScene is its snapshot
	/// for reloads.
	/// </summary>
	public string state;
	public string stateScene;
	
	public Powerup(string powerupName, int powerupCooldown, string powerupMode, int powerupNumberAssociatedObject, float powerupDuration) {
		name = powerupName;
		cooldown = powerupCooldown*1.0F;
		cooldownTime = 0;
		cooldownTimeScene = 0;
		blinked = false;
		blinkedDuration1 = false;
		blinkedDuration2 = false;
		blinkedDuration3 = false;
		associatedHudObject = HUD.Instance.transform.Find("PlayerBar/SmallBar/Powerup " + powerupNumberAssociatedObject).gameObject;
		mode = powerupMode;
		duration = powerupDuration;
		durationTime = duration;
		
		state = "ready";
		stateScene = "ready";
	}
}
