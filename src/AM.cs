/*
 * Records hits, deaths, power-up uses and "NoLicht" events for the current level, awards scored
 * achievements as hits arrive, and evaluates level objectives and artifacts from those records.
 * newHitData appends a HitData and runs the achievement checks, which call ObtainAchievement to
 * store the points and start HUD coroutines. Headshot combos wait in the WaitForHeadshotCombo
 * coroutine so that a longer chain can replace a shorter one before it is awarded. SaveStageData
 * writes the records into the story save slot, and LoadStageData restores them. CountPrimaryStats
 * must run before the statistic getters and objective checks, because they read its cached totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UniLinq;
using System.Globalization;

public class AM : MonoBehaviour
{
	/// <summary>
	/// Largest gap between the time fields of consecutive headshots that still extends a combo;
	/// also the delay before a pending combo is awarded.
	/// </summary>
	public float headshotComboTimeDifference;
	/// <summary>
	/// Compared only with the horizontal (x) distance between shot start and hit.
	/// </summary>
	public float longshotDistance;
	public float achievementFadeTime;
	public float fastkillTimeDifference;

	public TextAsset levelObjectivesJSON;
	/// <summary>
	/// Parsed in Awake; DecodeObjective indexes it by level name, then by objective key.
	/// </summary>
	[HideInInspector]public JSONNode levelObjectivesData;
	
	private static AM _instance;
	/// <summary>
	/// True while a combo award is pending, so a following non-head hit can award it at once.
	/// </summary>
	private bool isHeadshotCorourineRunning;
	/// <summary>
	/// Pending combo name such as "3x Headshot Combo"; it must match a key in achievementPoints.
	/// </summary>
	private string lastHeadshotCombo;
	/// <summary>
	/// These cached totals are reset and refilled only by CountPrimaryStats.
	/// </summary>
	private int headshotsCount;
	private int missCount;
	private float sumMultiplikator;
	private float sumAchievementPoints;
	private float sumDistance;
	private DateTime startTime;
	private DateTime startTimeStage;
	/// <summary>
	/// Grows in Update and is carried between stages through the save slot.
	/// </summary>
	private float timeOnLevel;
	List<float> fpsData = new List<float>();
	
	//Objectives
	public int completedObjectives;

	//Artifacts
	public ArtifactsData artifactsData;
	
	//Save
	List<UsedPowerup> usedPowerups = new List<UsedPowerup>();
	List<HitData> hitData = new List<HitData>();
	/// <summary>
	/// Base points per achievement. Any name passed to ObtainAchievement must be a key here, or the
	/// lookup throws KeyNotFoundException. Combo points rise by 50 for each extra headshot, from 50
	/// at 2x to 550 at 12x.
	/// </summary>
	Dictionary<string, int> achievementPoints = new Dictionary<string, int>
	{
		{ "2x Headshot Combo", 50 },
		{ "3x Headshot Combo", 100 },	
		{ "4x Headshot Combo", 150 },
		{ "5x Headshot Combo", 200 },
		{ "6x Headshot Combo", 250 },
		{ "7x Headshot Combo", 300 },
		{ "8x Headshot Combo", 350 },
		{ "9x Headshot Combo", 400 },
		{ "10x Headshot Combo", 450 },
		{ "11x Headshot Combo", 500 },
		{ "12x Headshot Combo", 550 },
		{ "Fast Kill", 100 },
		{ "Longshot", 150 },
		{ "NDE", 300 },
		{ "Harpoon Breaker", 400 },
		{ "FishAir Hit", 300}
	};
	public List<ObtainedAchievement> obtainedAchievements = new List<ObtainedAchievement>();
	List<Death> deathData = new List<Death>();
	List<NoLicht> noLichtData = new List<NoLicht>();	
	/// <summary>
	/// Maps an objective name, with its comparison removed, to the evaluator DecodeObjective uses.
	/// An objective whose name is not listed makes the lookup throw.
	/// </summary>
	Dictionary<string, string> objectiveType = new Dictionary<string, string>
	{
		{"Accuracy", "conditional"},
		{"Boost","conditional"},
		{"ChickenDragonAir", "conditional"},
		{"DeathsStage45", "conditional"},
		{"DeathsStage5", "conditional"},
		{"DeathsStage567", "conditional"},
		{"DeathsStageAll3Each", "oneTime"},
		{"DeathsStageAll5Each", "oneTime"},
		{"FishAir Hit", "achievement"},
		{"Harpoon Breaker", "achievement"},
		{"Headshots", "conditional"},
		{"Killed_FishAlone", "killed"},
		{"Killed_Harpoon", "killed"},
		{"Killed_Laser", "killed"},
		{"MechaExplode", "oneTime"},
		{"Misses", "conditional"},
		{"Multi", "conditional"},
		{"NoLichtAll", "conditional"},
		{"NoPowersAll", "power"},
		{"NoPowersAttack", "power"},
		{"NoPowersDefense", "power"},
		{"NoPowersUber", "power"},
		{"Rocket", "conditional"},
		{"Time", "conditional"},
		{"WalrusRamp", "oneTime"}
	};
	/// <summary>
	/// Filled from artifactsData in Start; CheckArtifacts evaluates every entry.
	/// </summary>
	List<Artifact> artifacts = new List<Artifact>();
	[HideInInspector]public List<Artifact> artifactsFound = new List<Artifact>();
	
	/// <summary>
	/// Falls back to FindObjectOfType when read before Awake has set the instance, and marks the
	/// object persistent on every access.
	/// </summary>
	public static AM Instance{
		get{
			if(_instance == null)
				_instance = GameObject.FindObjectOfType<AM>();
			DontDestroyOnLoad(_instance.gameObject);
			return _instance;
		}
	}

	/// <summary>
	/// The first instance becomes the singleton, parses the objective JSON and restores saved stage
	/// data. Any later instance destroys its own GameObject so that only one survives scene loads.
	/// </summary>
	void Awake()
	{
		if (_instance == null)
		{
			_instance=this;
			DontDestroyOnLoad(this);

			levelObjectivesData = JSON.Parse(levelObjectivesJSON.text);
			LoadStageData();
		}
		else if(this!=_instance){
			Destroy(gameObject);
		}	
	}
	
	/// <summary>
	/// Runs on scene loads and is also called by LoadStageData. In story mode it drops records from
	/// the current stage onward, so a replayed stage starts fresh. For example, with stage id 3,
	/// entries from stages 1 and 2 stay and stage 3 entries go. deathData is not trimmed here.
	/// </summary>
	void OnLevelWasLoaded() {
		//trying to save time and value and objectives data between different Story level stages
		if(GM.Instance.getMode() == GM.Modes.story) {

			hitData.RemoveAll(h  => h.stage >= GM.Instance.getStageId());
			obtainedAchievements.RemoveAll(a => a.stage >= GM.Instance.getStageId());
			usedPowerups.RemoveAll(p => p.stage >= GM.Instance.getStageId());
			noLichtData.RemoveAll(nl => nl.stage >= GM.Instance.getStageId());
		}
		//trying to save time and value and objectives data between different Hardcore level stages
		else if(GM.Instance.getMode() == GM.Modes.hardcore) {
			// Hardcore mode trims back to the boss stage reached instead; a value of 1 or less
			// clears every list.
			int reachedSaveStage = HUD.Instance.BossStageReached;

			if (reachedSaveStage <= 1) {
				hitData.Clear();
				obtainedAchievements.Clear();
				usedPowerups.Clear();
				noLichtData.Clear();
			}
			else {
				hitData.RemoveAll(h  => h.stage >= reachedSaveStage);
				obtainedAchievements.RemoveAll(a => a.stage >= reachedSaveStage);
				usedPowerups.RemoveAll(p => p.stage >= reachedSaveStage);
				noLichtData.RemoveAll(nl => nl.stage >= reachedSaveStage);
			}
		}

		//Kill the running headshot Coroutine
		StopCoroutine("WaitForHeadshotCombo");
		isHeadshotCorourineRunning = false;
		lastHeadshotCombo = null;
	}
	
	/// <summary>
	/// Story mode only: copies score, time and the record lists into the slot, then saves the slot.
	/// noLichtData is not stored.
	/// </summary>
	public void SaveStageData()
	{
		if(GM.Instance.getMode() == GM.Modes.story)
		{
			SlotFields slot = PM.Instance.getAllSlotFields();
			
			slot.stageData.isPlus = PM.Instance.isPlus();
			slot.stageData.levelName = Utils.CurrentLevel();
			slot.stageData.stageNumber = GM.Instance.getStageId();
			slot.stageData.levelScore = GM.Instance.getLevelScore();
			slot.stageData.levelTime = timeOnLevel;
			
			slot.stageData.hitData = hitData;
			slot.stageData.obtainedAchievements = obtainedAchievements;
			slot.stageData.usedPowerups = usedPowerups;
			slot.stageData.deathData = deathData;

			// On stage "1.1_2", sets story progress to 2. In non-plus mode it also marks the
			// tutorial completed and learns "Multiplikation"; in plus mode it sets storyPlus
			// instead.
			if(Utils.CurrentLevelStage() == "1.1_2") {
				if(!PM.Instance.isPlus()) {
					slot.story = 2;
					slot.tutorialCompleted = true;
					PM.Instance.PowerLearned("Multiplikation");
				} else {
					slot.storyPlus = 2;
				}
			}
			
			PM.Instance.appendSlot(slot);
			SaveGame.SlotSave(slot.slot);
		}
	}
	
	/// <summary>
	/// Restores only in story mode past stage 1, and only when Utils.LoadStageDataCondition accepts
	/// the saved level name, stage number and plus flag. The score is reset before the saved score
	/// is added, so it is not counted twice.
	/// </summary>
	public void LoadStageData()
	{
		if(GM.Instance.getMode() == GM.Modes.story && GM.Instance.getStageId() > 1) {
			SlotFields slot = PM.Instance.getAllSlotFields();
			if (Utils.LoadStageDataCondition(slot.stageData.levelName, slot.stageData.stageNumber, slot.stageData.isPlus)) {
				GM.Instance.resetLevelScore();
				GM.Instance.changeLevelScore(slot.stageData.levelScore);

				timeOnLevel = slot.stageData.levelTime;

				hitData = slot.stageData.hitData;
				obtainedAchievements = slot.stageData.obtainedAchievements;
				usedPowerups = slot.stageData.usedPowerups;
				deathData = slot.stageData.deathData;

				if(GM.Instance.isBossStage()) {
					PM.Instance.DisableAllPowerups();
				}
				// Trims the restored lists to stages before the current one.
				OnLevelWasLoaded();
			}
		}
	}

	/// <summary>
	/// CheckPowerGoal reads slot 0 as attack, 1 as uber and 2 as defense.
	/// </summary>
	public void newUsedPowerup(int powerupSlot) {
		usedPowerups.Add(new UsedPowerup(powerupSlot));
	}

	/// <summary>
	/// The entry is added first because Fastkill and HeadshotCombo read it as the last element.
	/// Hits marked lichtRein and explosion hits skip every achievement except NDE.
	/// </summary>
	public void newHitData(bool isExplosionHit, Vector3 startPosition, Vector3 hitPosition, string hitCollider, string hitTag, bool hitKilled, string baseScore, bool lichtRein, bool hitNearDeathExperience, string additionalObjectiveInfo) {
		hitData.Add(new HitData(isExplosionHit, startPosition, hitPosition, hitCollider, hitTag, hitKilled, baseScore, lichtRein, hitNearDeathExperience, additionalObjectiveInfo));

		if(!lichtRein && !isExplosionHit) {
			HeadshotCombo(hitCollider);
			Longshot(startPosition, hitPosition, hitKilled);
			Fastkill();
			Harpoon(hitTag);
			FishAir(additionalObjectiveInfo);
		}
		NearDeathExperience(hitNearDeathExperience, hitKilled);
	}

	/// <summary>
	/// Stores the base points. The displayed score shows the multiplier bonus: with a multiplier of
	/// 1.5, Longshot's 150 shows as "225 (+50%)".
	/// </summary>
	public void ObtainAchievement(string achievementName) {
		obtainedAchievements.Add(new ObtainedAchievement(achievementName, achievementPoints[achievementName]));

		string currentScore = achievementPoints[achievementName].ToString();
		if(GM.Instance.getMultiplikator() != 1f) {
			currentScore = (achievementPoints[achievementName] * GM.Instance.getMultiplikator()).ToString("F0") + " (+"+((GM.Instance.getMultiplikator() - 1f)*100f).ToString("F0") + "%)";
		}
		
		// The HUD coroutine receives the multiplied points and the current death count.
		StartCoroutine(HUD.Instance.ShowAchievementStart(achievementName, currentScore, achievementPoints[achievementName] * GM.Instance.getMultiplikator(), Instance.Deaths()));
	}

	void Longshot(Vector3 startPosition, Vector3 hitPosition, bool hitKilled) {
		
		float distance = Mathf.Abs(hitPosition.x - startPosition.x);

		if(distance > longshotDistance && hitKilled) {
			ObtainAchievement("Longshot");
		}
	}

	/// <summary>
	/// Compares the two newest hits. They must be on the same stage, be less than
	/// fastkillTimeDifference apart, both be kills, and the older one must not already have
	/// completed a Fast Kill. Flagging the newer one stops chaining: with a threshold of 1 and
	/// kills at 0, 0.5 and 1.0, only the kill at 0.5 awards.
	/// </summary>
	void Fastkill() {
		if(hitData.Count > 1) {
			int currentId = hitData.Count - 1;
			if(hitData[currentId].stage == hitData[currentId-1].stage && (hitData[currentId].time - hitData[currentId-1].time < fastkillTimeDifference) && hitData[currentId].killed && hitData[currentId-1].killed && !hitData[currentId-1].fastkillAchieved) {
				ObtainAchievement("Fast Kill");

				hitData[currentId].fastkillAchieved = true;
			}
		}
	}

	void NearDeathExperience(bool nearDeathExperience, bool hitKilled) {
		
		if(nearDeathExperience && hitKilled) {
			ObtainAchievement("NDE");
		}
	}

	void Harpoon(string tag) {
		if(tag == "Harpoon") {
			ObtainAchievement("Harpoon Breaker");
		}
	}

	void FishAir(string collisionInfo) {
		if(collisionInfo == "fishBucket") {
			ObtainAchievement("FishAir Hit");
		}
	}

	/// <summary>
	/// Awards the combo after the delay unless a newer headshot or a non-head hit stops it first.
	/// </summary>
	IEnumerator WaitForHeadshotCombo(string achievementName) {
		isHeadshotCorourineRunning = true;
		yield return new WaitForSeconds(headshotComboTimeDifference);
		ObtainAchievement(achievementName);
		isHeadshotCorourineRunning = false;
	}

	/// <summary>
	/// Counts backwards from the newest hit while earlier entries are headshots within the time
	/// gap, on the same stage, and not flagged as a finished 12x chain. Example: with a gap of 0.5,
	/// headshots at 0.0, 0.4 and 0.7 give a counter of 3 and a pending "3x Headshot Combo".
	/// </summary>
	void HeadshotCombo(string hitCollider) {
		if( hitCollider == "HeadCollider" ) {
			if(hitData.Count > 1) {
				int counter = 1;
				for(int i = hitData.Count-1; i-1 >= 0; i--) {
					if(hitData[i-1].collider == "HeadCollider" && hitData[i].time - hitData[i-1].time < headshotComboTimeDifference && !hitData[i-1].headshotComboMaxAchieved && hitData[i].stage == hitData[i-1].stage) {
						counter++;
					}
					else {
						break;
					}
				}

				if(counter >= 2) {
					lastHeadshotCombo = counter +"x Headshot Combo";

					StartCoroutine(HUD.Instance.ShowHeadshot(counter+"x "+ S_Locals.instance.GetCurrentLanguageString("cmb_headshot")));
					// Restarting the wait means only the longest chain is awarded, not every step
					// along the way.
					StopCoroutine("WaitForHeadshotCombo");
					isHeadshotCorourineRunning = false;

					if(counter < 12) {
						StartCoroutine("WaitForHeadshotCombo", lastHeadshotCombo);
					}
					else if(counter == 12) {
						ObtainAchievement(lastHeadshotCombo);
						lastHeadshotCombo = null;
						hitData[hitData.Count-1].headshotComboMaxAchieved = true;
					}

					// Counts of 8 and above share the x8 sound.
					if(counter < 8) {
						Utils.FSound("headshot combo x"+counter);
					} else {
						Utils.FSound("headshot combo x8");
					}
				}
				else {
					Utils.FSound("hit head");
				}
			}
			else {
				Utils.FSound("hit head");
			}
		}
		else if(isHeadshotCorourineRunning) {
			StopCoroutine("WaitForHeadshotCombo");
			isHeadshotCorourineRunning = false;

			if(lastHeadshotCombo != null) {
				ObtainAchievement(lastHeadshotCombo);
			}
			lastHeadshotCombo = null;
		}
	}

	/// <summary>
	/// Recomputes every cached total from scratch; entries whose score is "miss" count as misses.
	/// </summary>
	public void CountPrimaryStats() 
	{
		headshotsCount = 0;
		missCount = 0;
		sumMultiplikator = 0f;
		sumDistance = 0f;
		for(int i=0; i<hitData.Count; i++) {
			if(hitData[i].collider == "HeadCollider") {
				headshotsCount++;
			}
			if(hitData[i].score == "miss") {
				missCount++;
			}
			sumMultiplikator += hitData[i].multiplikator;

			float distance = Mathf.Abs(hitData[i].positionX - hitData[i].startPositionX);
			sumDistance += distance;
		}

		sumAchievementPoints = 0f;
		for(int i=0; i<obtainedAchievements.Count; i++) {
			sumAchievementPoints += obtainedAchievements[i].multipliedPoints;
		}
	}

	/// <summary>
	/// Counts hits with the given tag, whether or not they killed.
	/// </summary>
	int CountEnemyTypeKilled(string enemyType) {
		return hitData.Where(h => h.tag == enemyType).Count();
	}

	public void IncreaseDeathCount(string causeName) {
		deathData.Add(new Death(causeName));
	}

	int DeathsPerStage(int conditionStage) {
		return deathData.Where(d => d.stage == conditionStage).Count();
	}

	int DeathsPerCause(string cause) {
		return deathData.Where(d => d.causeName == cause).Count();
	}

	public void IncreaseNoLichtData(string type) {
		noLichtData.Add(new NoLicht(type));
	}

	int NoLichtPowerballCount() {
		return noLichtData.Where(l => l.type == "powerball").Count();
	}

	int NoLichtMissCount() {
		return noLichtData.Where(l => l.type == "miss").Count();
	}

	/// <summary>
	/// Converts a fraction to a percentage with two decimals, for example 0.4567 to 45.67.
	/// </summary>
	float PercentageRatio(float normalizedValue) {
		return (float)Math.Round(normalizedValue * 100f, 2);
	}

	public int TotalKills() {
		return hitData.Where(h => h.killed == true).Count();
	}

	/// <summary>
	/// Example: 20 hits with 5 misses gives 75. Uses the missCount set by CountPrimaryStats.
	/// </summary>
	public float Accruacy()
	{
		return (float)Math.Round((double)(hitData.Count - missCount) / hitData.Count * 100, 2);
	}
	
	public int Headshots() {
		return headshotsCount;
	}

	public float HeadshotRatio()
	{
		return PercentageRatio((float)headshotsCount / hitData.Count);
	}
	
	public int Misses() {
		return missCount;
	}

	public float AverageDistance() {
		return sumDistance / hitData.Count;
	}
	
	public float AvgMulti() {
		return (float)Math.Round(sumMultiplikator / hitData.Count, 2);
	}
	
	public int Deaths() {
		return deathData.Count();
	}

	/// <summary>
	/// Achievement points as a whole-number percentage of the level score, for example 450 out of
	/// 3000 gives 15.
	/// </summary>
	public float StyleRatio()
	{
		return (float)Math.Round(sumAchievementPoints / (float)GM.Instance.getLevelScore() * 100f);
	}

	TimeSpan TimeOnLevelSpan() {
		return TimeSpan.FromSeconds(timeOnLevel);
	}
	
	public string LevelTime() 
	{
		return Utils.TimeToString(TimeOnLevelSpan());
	}

	public float LevelTimeHours() {
		return (float)TimeOnLevelSpan().TotalHours;
	}

	public float LevelTimeSeconds() {
		return (float)TimeOnLevelSpan().TotalSeconds;
	}

	/// <summary>
	/// Splits a goal such as "Accuracy&gt;80" into a name and a threshold. "&gt;" means at least
	/// and "&lt;" means at most, so this example passes at exactly 80. Signs are checked in the
	/// order &gt;, &lt;, =. The value is parsed with the invariant culture, so "2.5" works in any
	/// locale. An unknown name compares 0, and a goal with no sign returns false.
	/// </summary>
	bool CheckConditionGoal(string objectiveName) 
	{
		float currentVariable = 0f;
		bool goalAchieved = false;
		string sign = string.Empty;
		string signValue = string.Empty;

		if(objectiveName.Contains(">")) {
			sign = ">";
			signValue = objectiveName.Split('>')[1];
			objectiveName = objectiveName.Split('>')[0];
		}
		else if(objectiveName.Contains("<")) {
			sign = "<";
			signValue = objectiveName.Split('<')[1];
			objectiveName = objectiveName.Split('<')[0];
		}
		else if(objectiveName.Contains("=")) {
			sign = "=";
			signValue = objectiveName.Split('=')[1];
			objectiveName = objectiveName.Split('=')[0];
		}

		if(objectiveName == "Accuracy") {
			currentVariable = Accruacy();
		}
		else if(objectiveName == "Deaths") {
			currentVariable = Deaths();
		}
		else if(objectiveName == "Headshots") {
			currentVariable = Headshots();
		}
		else if(objectiveName == "NoLichtAll") {
			currentVariable = NoLichtMissCount() + NoLichtPowerballCount();
		}
		else if(objectiveName == "NoLichtPowerball") {
			currentVariable = NoLichtPowerballCount();
		}
		else if(objectiveName == "NoLichtMiss") {
			currentVariable = NoLichtMissCount();
		}
		else if(objectiveName == "DeathsStage5") {
			currentVariable = DeathsPerStage(5);
		}
		else if(objectiveName == "DeathsStage45") {
			currentVariable = DeathsPerStage(4) + DeathsPerStage(5);
		}
		else if(objectiveName == "DeathsStage567") {
			currentVariable = DeathsPerStage(5) + DeathsPerStage(6) + DeathsPerStage(7);
		}
		else if(objectiveName == "HeadshotRatio") {
			currentVariable = HeadshotRatio();
		}
		else if(objectiveName == "Misses") {
			currentVariable = Misses();
		}
		else if(objectiveName == "Multi") {
			currentVariable = AvgMulti();
		}
		else if(objectiveName == "AverageDistance") {
			currentVariable = AverageDistance();
		}	
		else if(objectiveName == "Boost") {
			currentVariable = CountEnemyTypeKilled("Boost");
		}	
		else if(objectiveName == "Rocket") {
			currentVariable = CountEnemyTypeKilled("AncientEyeRocket");
		}	
		else if(objectiveName == "Time") {
			currentVariable = LevelTimeSeconds();
		}
		else if(objectiveName == "ChickenDragonAir") {
			currentVariable = hitData.Where(h => h.objectiveInfo == "chickenDragonAir").Count();
		}

		if(sign == "=") {
			if(currentVariable == float.Parse(signValue,CultureInfo.InvariantCulture)) {
				goalAchieved = true;
			}
		}
		else if(sign == ">") {
			if(currentVariable >= float.Parse(signValue,CultureInfo.InvariantCulture)) {
				goalAchieved = true;
			}
		}
		else if(sign == "<") {
			if(currentVariable <= float.Parse(signValue,CultureInfo.InvariantCulture)) {
				goalAchieved = true;
			}
		}
		return goalAchieved;		
	}
	
	/// <summary>
	/// Counts obtained achievements whose name matches exactly and compares the count with the
	/// integer after the sign, using the same &gt;=, &lt;= and == rules as CheckConditionGoal.
	/// </summary>
	bool CheckConditionAchievementGoal(string objectiveName) 
	{
		int currentAchievements = 0;
		bool goalAchieved = false;
		string sign = string.Empty;
		string signValue = string.Empty;

		if(objectiveName.Contains(">")) {
			sign = ">";
			signValue = objectiveName.Split('>')[1];
			objectiveName = objectiveName.Split('>')[0];
		}
		else if(objectiveName.Contains("<")) {
			sign = "<";
			signValue = objectiveName.Split('<')[1];
			objectiveName = objectiveName.Split('<')[0];
		}
		else if(objectiveName.Contains("=")) {
			sign = "=";
			signValue = objectiveName.Split('=')[1];
			objectiveName = objectiveName.Split('=')[0];
		}

		foreach(ObtainedAchievement achievement in obtainedAchievements) {
			
			if(achievement.name == objectiveName) {
				currentAchievements++;
			}
		}

		if(sign == "=") {
			if(currentAchievements == int.Parse(signValue)) {
				goalAchieved = true;
			}
		}
		else if(sign == ">") {
			if(currentAchievements >= int.Parse(signValue)) {
				goalAchieved = true;
			}
		}
		else if(sign == "<") {
			if(currentAchievements <= int.Parse(signValue)) {
				goalAchieved = true;
			}
		}

		return goalAchieved;		
	}

	/// <summary>
	/// Tallies power-up uses per slot. Each NoPowers goal passes only when its count is zero;
	/// unknown names return false.
	/// </summary>
	bool CheckPowerGoal(string objectiveName) 
	{
		int attack = 0;
		int uber = 0;
		int defense = 0;
		bool goalAchieved = false;

		foreach(UsedPowerup power in usedPowerups) {
			if(power.powerSlot == 0) {
				attack++;	
			} 
			if(power.powerSlot == 1){
				uber++;
			}
			if(power.powerSlot == 2) {
				defense++;
			}
		}
		
		//Checks if special power tutorial goal gets achieved
		if(objectiveName == "NoPowersAll") {
			if(attack == 0 && uber == 0 && defense == 0) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "NoPowersAttack") {
			if(attack == 0) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "NoPowersUber") {
			if(uber == 0) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "NoPowersDefense") {
			if(defense == 0) {
				goalAchieved = true;
			}
		}

		return goalAchieved;
	}

	/// <summary>
	/// The text after the underscore is the death cause, so "Killed_Laser" passes when no recorded
	/// death has cause "Laser".
	/// </summary>
	bool CheckKilledGoal(string objectiveName) {
		bool goalAchieved = false;
		string cause = objectiveName.Split('_')[1];
		

		if(DeathsPerCause(cause) == 0) {
			goalAchieved = true;
		}

		return goalAchieved;
	}

	/// <summary>
	/// The DeathsStageAll goals cap deaths in each of stages 1 to 5 separately.
	/// </summary>
	bool CheckOneTimeGoal(string objectiveName) {
		bool goalAchieved = false;

		if(objectiveName == "WalrusRamp") {
			if(hitData.Where(h => h.objectiveInfo == "up").Count() > 0) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "DeathsStageAll5Each") {
			int maxDeath = 5;
			if(DeathsPerStage(1) <= maxDeath && DeathsPerStage(2) <= maxDeath && DeathsPerStage(3) <= maxDeath && DeathsPerStage(4) <= maxDeath && DeathsPerStage(5) <= maxDeath) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "DeathsStageAll3Each") {
			int maxDeath = 3;
			if(DeathsPerStage(1) <= maxDeath && DeathsPerStage(2) <= maxDeath && DeathsPerStage(3) <= maxDeath && DeathsPerStage(4) <= maxDeath && DeathsPerStage(5) <= maxDeath) {
				goalAchieved = true;
			}
		}
		else if(objectiveName == "MechaExplode") {
			if(hitData.Where(h => h.objectiveInfo == "mechaExplode").Count() > 0) {
				goalAchieved = true;
			}
		}

		return goalAchieved;
	}

	/// <summary>
	/// Reads the objective string for the current level from the JSON under the key that
	/// Utils.GetObjectiveType gives, strips any comparison to choose the evaluator, then passes the
	/// full string on. A met goal adds one to completedObjectives.
	/// </summary>
	void DecodeObjective(int objectiveNumber) {

		bool isHardcore = false;
		if(PM.Instance.getMode() == "hardcore") {
			isHardcore = true;
		}

		string objectiveName = levelObjectivesData[Utils.CurrentLevel()][Utils.GetObjectiveType(objectiveNumber.ToString(), isHardcore, PM.Instance.isPlus())].Value;
	
		string nameToCompare = objectiveName;
		bool goalAchieved = false;

		//Remove ">","<","=" signs from string with comparisons to get the name of the objective
		if(nameToCompare.Contains(">")) {
			nameToCompare = nameToCompare.Split('>')[0];
		}
		else if(nameToCompare.Contains("<")) {
			nameToCompare = nameToCompare.Split('<')[0];
		}
		else if(nameToCompare.Contains("=")) {
			nameToCompare = nameToCompare.Split('=')[0];
		}
		
		if(objectiveType[nameToCompare] == "conditional")	{
			goalAchieved = CheckConditionGoal(objectiveName);
		}
		else if(objectiveType[nameToCompare] == "power") {
			goalAchieved = CheckPowerGoal(objectiveName);
		}
		else if(objectiveType[nameToCompare] == "killed") {
			goalAchieved = CheckKilledGoal(objectiveName);
		}
		else if(objectiveType[nameToCompare] == "oneTime") {
			goalAchieved = CheckOneTimeGoal(objectiveName);	
		}
		else if(objectiveType[nameToCompare] == "achievement") {
			goalAchieved = CheckConditionAchievementGoal(objectiveName);
		}

		if(goalAchieved) {
			completedObjectives++;
		}
	}
	
	/// <summary>
	/// DecodeObjective adds at most one per call, so the result is 1, 2 or 3.
	/// </summary>
	public void CountCompletedObjectives() {
		completedObjectives = 1; //always first objective
		
		DecodeObjective(2);
		
		if(completedObjectives == 2) { //only if second succeeded you also get the third
			DecodeObjective(3);	
		}
	}
	

	/// <summary>
	/// AdjustRank runs for every artifact, including ones not found. Only conditional, power and
	/// achievement types can be added.
	/// </summary>
	void CheckArtifact (Artifact artifact) {
		artifact.AdjustRank();
		if(artifact.type == Artifact.types.conditional) {
			if (CheckConditionGoal (artifact.goal)) {
				artifactsFound.Add (artifact);
			}
		} else if(artifact.type == Artifact.types.power) {
			if (CheckPowerGoal (artifact.goal)) {
				artifactsFound.Add (artifact);
			}
		} else if(artifact.type == Artifact.types.achievement) {
			if (CheckConditionAchievementGoal (artifact.goal)) {
				artifactsFound.Add (artifact);
			}
		}
	}

	public void CheckArtifacts () {
		artifactsFound.Clear();
		foreach(Artifact artifact in artifacts) {
			CheckArtifact (artifact);
		}

		// Sorted by adjusted rank; the list is rebuilt on each call.
		artifactsFound = artifactsFound.OrderBy(x=>x.rankAdjusted).ToList();
	}

	/// <summary>
	/// Samples every 1 to 3 seconds of scaled time, so sampling stops while timeScale is 0.
	/// Dividing timeScale by the scaled deltaTime gives the real frame rate: at a timeScale of 0.5
	/// and a 60 fps frame, deltaTime is about 0.0083 and the sample is about 60.
	/// </summary>
	IEnumerator AddFPSData() {
		while(true) {
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f,3f));
			fpsData.Add(Time.timeScale / Time.deltaTime);
		}
	}
	
	void Start()
	{
		startTime = DateTime.Now;
		startTimeStage = DateTime.Now;
		artifacts = artifactsData.artifacts;
		StartCoroutine(AddFPSData());
	}
	
	void DebugArtifacts() {
		string topString = string.Empty;
		foreach(Artifact artifact in artifacts) {
			topString += artifact.name+"\n";
		}
		Debug.Log(topString);
	}
	
	void DebugObjectives() {
	    string topString = string.Empty;	    
		Debug.Log(topString);
	}
	
	/// <summary>
	/// Level time leaves out time spent paused and time in the death state.
	/// </summary>
	void Update()
	{
		if(!GM.Instance.isPaused() && GM.Instance.getState() != GM.States.death) {
			timeOnLevel += Time.deltaTime;
		}
	}
}
