/*
 * Loads enemy spawn rows from a CSV file picked by the saved mode and plus flag, and keeps only
 * the rows for the current level. Each stage start builds a pool of hidden enemy instances and
 * switches each one on after its row's delay. PoolStartStageRoutine clears the pool, destroys the
 * previous instances, pools the current stage and starts the spawn coroutines. It then polls once
 * a second, starting at the largest delay, until every pooled Enemy is dead, and then releases the
 * power balls and starts the stage move.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class NewSpawnManager : MonoBehaviour {
	
	public GameObject[] enemiesToSpawn;
	/// <summary>
	/// Running counter that is never reset here, so instance names and pool numbers keep rising
	/// across stages.
	/// </summary>
	int enemyNumber = 0;
	
	SpawnSystem spawnSystem;
	StageManager stageManager;
	
	List<EnemySpawn> enemySpawnData = new List<EnemySpawn>();
	List<PooledEnemy> pooledEnemies = new List<PooledEnemy>();
	
	public List<GameObject> instantiatedPowerballs = new List<GameObject>();
	
	/// <summary>
	/// Single persistent instance; Awake destroys later copies, so a reloaded scene keeps this
	/// object and its parsed spawn data.
	/// </summary>
	public static NewSpawnManager NSM;
	
	[HideInInspector]
	public GameObject enemiesTransform;
	
	void Awake() {
		//DontDestroyOnLoad each time level is reset
		if (NSM == null) {
            DontDestroyOnLoad(gameObject);
            NSM = this;
        } else if (NSM != this) {
			Destroy(gameObject);
		}
	}
	
	void Start() {
		spawnSystem = GetComponent<SpawnSystem>();
		stageManager = GetComponent<StageManager>();
		
		enemiesToSpawn = spawnSystem.enemiesToSpawn;
		
		ReadEnemyData ();
		        
		// Start runs once on the persistent object, so the CSV is read one time; an unfinished
		// tutorial runs instead of normal pooling.
		if (!PM.Instance.isTutorialCompleted()) {
			GM.Instance.startTutorial();
			StartCoroutine(spawnSystem.Tutorial ());
		} else {
			PoolStartStageRoutine();
		}
	}
	
	/// <summary>
	/// Re-pools only when AM reports at least one death; the first stage is pooled from Start.
	/// </summary>
	void OnLevelWasLoaded() {
		if(AM.Instance.Deaths() > 0) {
			PoolStartStageRoutine();
		}
	}
	
	/// <summary>
	/// Maps the plus flag and the mode to a file name, e.g. plus with "hardcore" gives
	/// "ragequitPlus"; any mode other than "normal" or "hardcore" falls back to "normal".
	/// </summary>
	string getCSVName() {
		string csvName = "normal";
		if(PM.Instance.isPlus() && PM.Instance.getMode() == "normal") {
			csvName = "normalPlus";
		} else if(!PM.Instance.isPlus() && PM.Instance.getMode() == "hardcore") {
			csvName = "ragequit";
		} else if (PM.Instance.isPlus() && PM.Instance.getMode() == "hardcore") {
			csvName = "ragequitPlus";
		}
		return csvName;
	}
	
	void ReadEnemyData () {
		List<Dictionary<string,object>> data = CSVReader.Read("CSVSpawns/" + getCSVName());
		
		var headers = data[0].Keys;
		// The last key of the first row must parse as an integer; columns "1" through that number
		// hold per-column delays.
		int headerCount = int.Parse(headers.Last());
		//Only selects the number of columns, so ignores the end
		
		for (int i = 0; i < data.Count; i ++)
		{
			Dictionary<string, object> currentData = data[i];
			
			string name = currentData["Enemy"].ToString();
			// Formats the level with one decimal and invariant culture so it compares as a string
			// with Utils.CurrentLevel(), e.g. 2 becomes "2.0".
			string level = ((float)currentData["Level"]).ToString("F1", CultureInfo.InvariantCulture);
			int stage = int.Parse(currentData["Stage"].ToString());
			
			if(level == Utils.CurrentLevel()) {
				for (int j = 1; j <= headerCount; j++) {
					string currentStageData;
					//Only selects the number of columns, so ignores the end
					if(currentData[j.ToString()] is float) {
						currentStageData = ((float)currentData[j.ToString()]).ToString(CultureInfo.InvariantCulture);
					} else {
						currentStageData = currentData[j.ToString()].ToString();
					}
					
					if(!string.IsNullOrEmpty(currentStageData)) {
						
						// Each non-empty cell adds one spawn whose delay is the cell value plus
						// its column index, e.g. 0.5 in column 3 gives 3.5 seconds.
						float baseDelay = float.Parse(currentStageData, CultureInfo.InvariantCulture);
						float dynamicDelay = baseDelay + float.Parse(j.ToString(), CultureInfo.InvariantCulture);
						
						enemySpawnData.Add(new EnemySpawn(name, level, stage, dynamicDelay));
					}
				}
			}
		}
	}
	
	void PoolEnemies () {
		enemiesTransform = new GameObject("Enemies");
		
		//Instatiate enemies
		foreach(EnemySpawn enemy in enemySpawnData) {
			
			string completeName = enemy.name;
			// A row name can carry a side after '_', e.g. "Name_L" matches prefab "Name" and later
			// sets side "L".
			string name = completeName.Split('_')[0];
			
			foreach(GameObject enemyToSpawn in enemiesToSpawn) {
				if(name == enemyToSpawn.name && enemy.stage == GM.Instance.getStageId()) {
					// Rows whose delay exceeds the stage length are skipped, unless lengthStage is
					// 0, which accepts every row.
					if(enemy.delay <= stageManager.lengthStage || stageManager.lengthStage == 0) {
						enemyNumber++;
						GameObject enemyInstance = Instantiate(enemyToSpawn);
						enemyInstance.name = enemyToSpawn.name + "_" + enemyNumber;
						
						//Default
						enemyInstance.SendMessage("SetSide", "R");
						// The default side "R" is sent first so that a suffix, when present,
						// overrides it.
						enemyInstance.SendMessage("SetPoolNumber", enemyNumber);
						
						//Side
						if(completeName.Split('_').Length > 1) {
							enemyInstance.SendMessage("SetSide", completeName.Split('_')[1]);
						}
						
						pooledEnemies.Add(new PooledEnemy(enemyInstance, enemy.delay, enemy.stage));
						
						// Pooled instances start inactive under the Enemies object; Spawn
						// activates them later.
						enemyInstance.SetActive(false);
						enemyInstance.transform.parent = enemiesTransform.transform;
					}
				}
			}
		}
	}
	
	void DestroyChildren (GameObject parent) {
		if(enemiesTransform) {
			foreach(Transform enemy in parent.transform) {
				Destroy(enemy.gameObject);
			}
		}
	}
	
	void SpawnEnemiesOnStage () {
		foreach(PooledEnemy pe in pooledEnemies) {
			StartCoroutine(Spawn(pe.enemy, pe.delay));
		}
		
		// With an empty pool the delay stays 0 and polling starts at once.
		float maxDelay = 0;
		if(pooledEnemies.Count > 0)
			maxDelay = pooledEnemies.Max(delegate(PooledEnemy e) {
				return e.delay;
			});
		InvokeRepeating("CheckKilledEnemies", maxDelay, 1f);
	}
	
	public void PoolStartStageRoutine () {
		// Boss stages and the tutorial skip pooling, so no kill check is started.
		if(!GM.Instance.isBossStage() && !GM.Instance.getTutorial()) {
			pooledEnemies.Clear();
			DestroyChildren(enemiesTransform);
			PoolEnemies();
			SpawnEnemiesOnStage();
		}
	}
	
	
	void PowerBallRelease () {
		foreach(GameObject powerBall in instantiatedPowerballs) {
			if(powerBall)
				powerBall.GetComponent<PowerBall>().ReleaseParticles(true);
		}
	}
	
    void CheckKilledEnemies() {
		if(GM.Instance.getActiveObstacles() <= 0) {
			if(GM.Instance.getState() == GM.States.play) {
				// Inactive children are included, so enemies not yet spawned count as alive and
				// the stage cannot end early.
				Enemy[] enemies = enemiesTransform.GetComponentsInChildren<Enemy>(true);
				bool allDied = true;
				foreach(Enemy enemy in enemies) {
					if(!enemy.isDead) {
						allDied = false;
						break;
					}
				}
				
				//PROGRESSIVE && FUSION
				if(allDied) {
					Debug.Log(">>>> CHANGE STAGE " + Utils.CurrentLevelStage() + " <<<<");
					PowerBallRelease();
					StartCoroutine(stageManager.MoveStageTrigger(2.1f));
					
					// Stops polling so the stage move is triggered only once.
					CancelInvoke("CheckKilledEnemies");
				}
			}
		}
	}
	
	IEnumerator Spawn (GameObject enemy, float delay) {
		yield return new WaitForSeconds(delay);
		// A stage reset can destroy the instance before the wait ends, so the destroyed-object
		// check avoids activating it.
		if(enemy) {
			enemy.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

/// <summary>
/// One spawn entry per non-empty delay cell of a CSV row, holding the full name with its optional
/// side suffix.
/// </summary>
public class EnemySpawn {
	
	public string name;
	public string level;
	public int stage;
	public float delay;
	public bool isLastEnemyOnStage;
		
	public EnemySpawn(string spawnName, string spawnLevel, int spawnStage, float spawnDelay) {
		name = spawnName;
		level = spawnLevel;
		stage = spawnStage;
		delay = spawnDelay;
	}	
}

/// <summary>
/// Pairs a pooled instance with the delay used both for its spawn and for the start of the kill
/// check.
/// </summary>
public class PooledEnemy {
	
	public GameObject enemy;
	public float delay;
	public int stage;
	
	public PooledEnemy (GameObject newPooledEnemy, float newDelay, int newStage) {
		enemy = newPooledEnemy;
		delay = newDelay;
		stage = newStage;
	}
}
