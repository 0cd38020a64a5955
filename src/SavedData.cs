/*
 * Defines the per-slot save record. A SavedData asset wraps one SlotFields, which holds the
 * player's progress for normal play and a parallel set of Plus fields, together with Power,
 * LevelData and StageData entries. SaveGame moves SlotFields between these assets, the
 * serializable wrapper and the cloud, and SlotReset turns a record into a fresh game for a given
 * slot number.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

//Struktura svih slotova (plus i normal)
[System.SerializableAttribute]
public class SavedData : ScriptableObject
{
    public SlotFields slotFields;

    public void ResetSavedData(int slotNumber)
    {
        slotFields.SlotReset(slotNumber);
    }
}

//Polja jednog slota
[System.SerializableAttribute]
public class SlotFields
{
    /// <summary>
    /// The slot number this record belongs to. SaveGame treats 0 as an empty slot and compares this
    /// value with the slot being saved.
    /// </summary>
    public int slot;
    public long moneyScore;
    public int deaths;

    [Header("Player")]
    public string name;
    public string gender;
	public string lichtgodGender;
    public string mode;
	public int story;
	public bool tutorialCompleted;
    public bool shopTutorialCompleted;

    [Header("Normal Level")]
    public string firstLockedLevel;
    public string levelToUnlock;
    public string lastSelectedLevel;

	[Header("Equipped powers")]
	public string equippedPowerAttack;
    public string equippedPowerUber;
    public string equippedPowerDefence;

    [Header("Magic Shop")]
    public List<Power> powers = new List<Power>();
    public string lastSelectedPower;

    [Header("Level stats")]
    public List<LevelData> levelsData = new List<LevelData>();
    /// <summary>
    /// Replaced as a whole by ResetStageData rather than cleared field by field.
    /// </summary>
    public StageData stageData;

    //--------- PLUS ----------
    [Header("Plus")]
    public bool isPlus;
    public string lichtgodGenderPlus;
    public int storyPlus;

    [Header("Plus Normal Level")]
    public string firstLockedLevelPlus;
    public string levelToUnlockPlus;
    public string lastSelectedLevelPlus;

    [Header("Plus Level stats")]
    public List<LevelData> levelsDataPlus = new List<LevelData>();
    //-------------------------

    public void SlotReset(int slotNumber)
	{
		Debug.LogError("----  RESET  ----");
        slot = slotNumber;
		moneyScore = 0L;
		deaths = 0;
		gender = "Male";
		mode = "normal";
		// Random.Range with ints excludes the upper bound, so it yields 0 or 1 and each god gender
		// has an even chance.
		lichtgodGender = UnityEngine.Random.Range(0, 2) == 0 ? "FemaleGod" : "MaleGod";
		story = 1;
		tutorialCompleted = false;
		shopTutorialCompleted = false;

		firstLockedLevel = "1.2";
		levelToUnlock = string.Empty;
		lastSelectedLevel = "1.1";

		equippedPowerAttack = "Multiplikation";
        equippedPowerUber = null;
        equippedPowerDefence = null;
        lastSelectedPower = "Multiplikation";

        // reseting the powers
        powers.Clear();
        // A new game starts with this one power at level 1, not yet learned, which matches the
        // equipped attack and last selected power set above.
        powers.Add(new Power("Multiplikation", 1));

        // reseting the level stats
        levelsData.Clear();

        //--------- PLUS ----------
        isPlus = false;
	    lichtgodGenderPlus = string.Empty;
        storyPlus = 0;

        firstLockedLevelPlus = "1.2";
        levelToUnlockPlus = string.Empty;
        lastSelectedLevelPlus = "1.1";

        // Recreated if null, because Clear on a null list would throw.
        if (levelsDataPlus == null)
            levelsDataPlus = new List<LevelData>();
        levelsDataPlus.Clear();
        //-------------------------

        ResetStageData();
	}

    public void ResetStageData()
    {
        // Arguments go in the order isPlus, levelName, stageNumber, levelScore, levelTime and the
        // three cooldowns, so every number starts at 0 and each list starts empty.
        stageData = new StageData(false, string.Empty, 0, 0, 0, 0, 0, 0, new List<HitData>(), 
        new List<UsedPowerup>(), new List<ObtainedAchievement>(), new List<Death>());
    }
}

[System.SerializableAttribute]
public class Power
{
    public string powerName;
    public int powerLevel;
    public bool isLearned;

    /// <summary>
    /// isLearned always starts false; only the name and level come from the caller.
    /// </summary>
    public Power(string newPowerName, int newPowerLevel)
    {
        powerName = newPowerName;
        powerLevel = newPowerLevel;
        isLearned = false;
    }
}

[System.SerializableAttribute]
public class LevelData
{
    public string name;
    public int highscore;
    public int maxMedal;

    /// <summary>
    /// The Plus scores are not set by the constructor and start at 0.
    /// </summary>
    [HideInInspector]
    public int highscorePlus;
    [HideInInspector]
    public int maxMedalPlus;

    public LevelData(string newLevelName, int newHighscore, int newMaxMedal)
    {
        name = newLevelName;
        highscore = newHighscore;
        maxMedal = newMaxMedal;
    }
}

[System.SerializableAttribute]
public class StageData
{
    public bool isPlus;
    public string levelName;
    public int levelScore;
    public int stageNumber;
    public float levelTime;
    public float powerCooldownPercentage1;
    public float powerCooldownPercentage2;
    public float powerCooldownPercentage3;
    public List<HitData> hitData = new List<HitData>();
    public List<UsedPowerup> usedPowerups = new List<UsedPowerup>();
    public List<ObtainedAchievement> obtainedAchievements = new List<ObtainedAchievement>();
    public List<Death> deathData = new List<Death>();

    public StageData(bool savedIsPlus, string savedLevelName, int savedStageNumber, int savedLevelScore, float savedLevelTime, float savedpowerCooldownPercentage1,
    float savedpowerCooldownPercentage2, float savedpowerCooldownPercentage3, List<HitData> savedHitData, List<UsedPowerup> savedUsedPowerup,
    List<ObtainedAchievement> savedObtainedAchievement, List<Death> savedDeath)
    {
        isPlus = savedIsPlus;
        levelName = savedLevelName;
        stageNumber = savedStageNumber;
        levelScore = savedLevelScore;
        levelTime = savedLevelTime;
        powerCooldownPercentage1 = savedpowerCooldownPercentage1;
        powerCooldownPercentage2 = savedpowerCooldownPercentage2;
        powerCooldownPercentage3 = savedpowerCooldownPercentage3;
        // The lists are stored by reference, not copied, so the caller's lists and this record
        // share the same objects.
        hitData = savedHitData;
        usedPowerups = savedUsedPowerup;
        obtainedAchievements = savedObtainedAchievement;
        deathData = savedDeath;
    }
}
