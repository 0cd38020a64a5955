/*
 * Runs a three-phase boss fight. Start picks tuning values for the game mode and the plus state,
 * finds the head, body and player children, and maps stage id 5, 6 or 7 to phase 1, 2 or 3 to
 * start the matching part. The phase field then routes laser hits and damage to the head in phase
 * 1 or the body in phase 2. Each hit lowers a counter and shrinks the HUD life bar by
 * 1/hitsOverallMax. The showoff coroutines set the phase themselves. Powerballs are tracked in a
 * list so they can be destroyed together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class LichtBoss : MonoBehaviour {
	private LichtBossHead head;
	private LichtBossBody body;
	private LichtBossPlayer lichtPlayer;
	/// <summary>
	/// Phase 1 is the head, 2 the body and 3 the player. It stays 0 when the stage id is not 5 to
	/// 7, and then Start starts no part.
	/// </summary>
	private int phase;

	public int hitsOverallHead;
	public int hitsOverallBody;
	/// <summary>
	/// Denominator for every life bar step. It is set to the starting total of the current phase.
	/// </summary>
	public int hitsOverallMax;

	public GameObject powerballPrefab;

	[Header("Normal")]
	public int hitsOverallPhase1;
	public int hitsOverallPart1;
	public int hitsOverallPart2;
	public int hitsOverallPart3;
	public float headLaserMovementTime;
	public float headAdditionalLaserMovementTime;
	public float timeBetweenSpeers;
	public float timeShieldActivation;

	[Header("Normal Plus")]
	public int hitsOverallPhase1Plus;
	public int hitsOverallPart1Plus;
	public int hitsOverallPart2Plus;
	public int hitsOverallPart3Plus;
	public float headLaserMovementTimePlus;
	public float headAdditionalLaserMovementTimePlus;
	public float timeBetweenSpeersPlus;
	public float timeShieldActivationPlus;

	[Header("RQ")]
	public int hitsOverallPhase1RQ;
	public int hitsOverallPart1RQ;
	public int hitsOverallPart2RQ;
	public int hitsOverallPart3RQ;
	public float headLaserMovementTimeRQ;
	public float headAdditionalLaserMovementTimeRQ;
	/// <summary>
	/// The RQ powerball speeds are overwritten with the RQ Plus values in the hardcore plus branch.
	/// Code reading these fields then gets the plus values.
	/// </summary>
	public float powerballHeadSpeedRQ;
	public float powerballBodySpeedRQ;
	public float timeBetweenSpeersRQ;
	public float timeShieldActivationRQ;

	[Header("RQ Plus")]
	public int hitsOverallPhase1RQPlus;
	public int hitsOverallPart1RQPlus;
	public int hitsOverallPart2RQPlus;
	public int hitsOverallPart3RQPlus;
	public float headLaserMovementTimeRQPlus;
	public float headAdditionalLaserMovementTimeRQPlus;
	public float powerballHeadSpeedRQPlus;
	public float powerballBodySpeedRQPlus;
	public float timeBetweenSpeersRQPlus;
	public float timeShieldActivationRQPlus;

	/// <summary>
	/// Entries stay in the list after DestroyPowerballs. A destroyed Unity object compares equal to
	/// null, which the null check there relies on.
	/// </summary>
	private List<GameObject> powerballs = new List<GameObject>();

	/// <summary>
	/// Copies one variant set into the Normal fields. Normal mode without plus keeps the inspector
	/// values. The powerball speeds only change for hardcore plus, because the RQ speed fields
	/// already hold the hardcore values.
	/// </summary>
	void AppendParameters () {
		if (GM.Instance.getMode () == GM.Modes.normal && PM.Instance.isPlus()) {
			hitsOverallPhase1 = hitsOverallPhase1Plus;
			hitsOverallPart1 = hitsOverallPart1Plus;
			hitsOverallPart2 = hitsOverallPart2Plus;
			hitsOverallPart3 = hitsOverallPart3Plus;
			headLaserMovementTime = headLaserMovementTimePlus;
			headAdditionalLaserMovementTime =  headAdditionalLaserMovementTimePlus;
			timeBetweenSpeers = timeBetweenSpeersPlus;
			timeShieldActivation = timeShieldActivationPlus;
		} else if (GM.Instance.getMode () == GM.Modes.hardcore && !PM.Instance.isPlus()) {
			hitsOverallPhase1 = hitsOverallPhase1RQ;
			hitsOverallPart1 = hitsOverallPart1RQ;
			hitsOverallPart2 = hitsOverallPart2RQ;
			hitsOverallPart3 = hitsOverallPart3RQ;
			headLaserMovementTime = headLaserMovementTimeRQ;
			headAdditionalLaserMovementTime =  headAdditionalLaserMovementTimeRQ;
			timeBetweenSpeers = timeBetweenSpeersRQ;
			timeShieldActivation = timeShieldActivationRQ;
		} else if (GM.Instance.getMode () == GM.Modes.hardcore && PM.Instance.isPlus()) {
			hitsOverallPhase1 = hitsOverallPhase1RQPlus;
			hitsOverallPart1 = hitsOverallPart1RQPlus;
			hitsOverallPart2 = hitsOverallPart2RQPlus;
			hitsOverallPart3 = hitsOverallPart3RQPlus;
			headLaserMovementTime = headLaserMovementTimeRQPlus;
			headAdditionalLaserMovementTime =  headAdditionalLaserMovementTimeRQPlus;
			timeBetweenSpeers = timeBetweenSpeersRQPlus;
			timeShieldActivation = timeShieldActivationRQPlus;
			powerballHeadSpeedRQ = powerballHeadSpeedRQPlus;
			powerballBodySpeedRQ = powerballBodySpeedRQPlus;
		}
	}

	void Start () {
		// Must run first so the phase start methods read the chosen hit totals.
		AppendParameters();

		head = transform.Find ("LichtBossHead").GetComponent<LichtBossHead>();
		body = transform.Find ("LichtBossBody").GetComponent<LichtBossBody>();
		lichtPlayer = transform.Find ("LichtBossPlayer").GetComponent<LichtBossPlayer>();

		// The body and player skeletons get the same skin name. The head is not reskinned here.
		string gender = PM.Instance.getLichtGodGender ();
		body.GetComponent<SkeletonAnimation>().skeleton.SetSkin (gender);
		lichtPlayer.GetComponent<SkeletonAnimation>().skeleton.SetSkin(gender);

		if (GM.Instance.getStageId () == 5) {
			phase = 1;
			HUD.Instance.BossStageReached = 5;
			AudioManager.Instance.GetComponent<MusicManager> ().LevelStartBossTransition();
		} else if (GM.Instance.getStageId () == 6) {
			phase = 2;
		} else if (GM.Instance.getStageId () == 7) {
			phase = 3;
			HUD.Instance.BossStageReached = 7;
		}

		if (phase == 1) {
			PhaseStartGeneral1 ();
			head.GeneralHeadStart ();
		} else if (phase == 2) {
			PhaseStartGeneral2 ();
			StartCoroutine (body.GeneralBodyStart ());
		} else if (phase == 3) {
			// Phase 3 sets no hit counters. It only activates the player's shield.
			lichtPlayer.ActivateShield (true);
		}

		// Resets the TV artefact filter to the values CameraGlitch restores after a glitch, in
		// case it is still enabled when the scene starts.
		if (Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().enabled == true) {
			Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().enabled = false;
			Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Colorisation = 1;
			Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Parasite = 1;
		}
	}

	void PhaseStartGeneral1 () {
		head.gameObject.SetActive (true);
		// Example: hitsOverallPhase1 = 20 makes each head hit take 1/20 of the bar.
		hitsOverallHead = hitsOverallPhase1;
		hitsOverallMax = hitsOverallHead;
	}

	void PhaseStartGeneral2 () {
		body.gameObject.SetActive (true);
		// The three body part totals add up to one pool, e.g. 5 + 5 + 5 = 15, so each hit takes
		// 1/15 of the bar.
		hitsOverallBody = hitsOverallPart1 + hitsOverallPart2 + hitsOverallPart3;
		hitsOverallMax = hitsOverallBody;
	}

	public IEnumerator HeadShowoff(float delay) {
		// The phase is set before the delay, so hits during the wait already go to the head. The
		// counters are only reset after the wait.
		phase = 1;

		yield return new WaitForSeconds (delay);
		PhaseStartGeneral1 ();
		StartCoroutine (head.Showoff ());
	}

	public IEnumerator BodyShowoff(float delay) {
		// The phase and counters are set at once, then a fixed 1 second wait runs. Passing delay -
		// 1 keeps the overall wait near the requested delay, e.g. 4 becomes 1 + 3.
		phase = 2;
		PhaseStartGeneral2 ();

		// short now, in order not to get confused
		yield return new WaitForSeconds (1f);

		StartCoroutine (body.Showoff (delay - 1));
	}

	public IEnumerator LichtPlayerShowoff(float delay) {
		// Phase 3 is set immediately, while the player's showoff waits for the delay.
		phase = 3;
		yield return new WaitForSeconds (delay);
		StartCoroutine (lichtPlayer.ShowOff ());
	}
		
	/** STATE METHODS **/

	/// <summary>
	/// destroys all instantiated powerballs
	/// </summary>
	protected void DestroyPowerballs () {
		for (int i = 0; i < powerballs.Count; i++) {
			// Skips entries already destroyed elsewhere.
			if (powerballs [i] != null) {
				Destroy (powerballs[i]);
			}
		}
	}

	/// <summary>
	/// Calls a method, depending on which phase we are in, notifying about a hit (without dealing damage!)
	/// </summary>
	void LaserColliderHit () {
		// Any phase other than 1, including 3 or 0, is sent to the body.
		if (phase == 1) {
			head.LaserColliderHitHead ();
		} else {
			body.LaserColliderHitBody ();
		}
	}

	/// <summary>
	/// Different decreases for the 2 phases, calls a health has been decreased method
	/// </summary>
	void DecreaseHealth () {
		// Example in phase 1 with 20 hits: the counter goes 20 to 19, the bar drops by 0.05, and
		// the head receives 19. No clamping is done here, and phases other than 1 or 2 change
		// nothing.
		if (phase == 1) {
			hitsOverallHead -= 1;
			HUD.Instance.LifeBarDecrease (1f / hitsOverallMax);
			head.HeadHit (hitsOverallHead);
		} else if (phase == 2) {
			hitsOverallBody -= 1;
			HUD.Instance.LifeBarDecrease (1f / hitsOverallMax);
			body.HatchHit (hitsOverallBody);
		}
	}

	void LichtBossHit () {
		DecreaseHealth ();
	}

	/** UTILITY METHODS **/

	/// <summary>
	/// removes a certain amout of entries in the given list
	/// </summary>
	/// <param name="listToRandom">List to random.</param>
	/// <param name="maxElements">Max elements that should be in the list.</param>
	protected void PrepareRandomList (List<int> listToRandom, int maxElements) {
		// Count is re-read on every pass because each RemoveAt shrinks the list. The int overload
		// of Random.Range excludes its upper bound, so the removed index falls in 0 to Count - 2.
		for (int i = 0; i <= listToRandom.Count - maxElements; i++) {
			listToRandom.RemoveAt(UnityEngine.Random.Range(0, listToRandom.Count-1));
		}
	}

	/// <summary>
	/// checks if a certain value is in the given array
	/// </summary>
	/// <returns><c>true</c>, if random was checked, <c>false</c> otherwise.</returns>
	/// <param name="randomizer">Randomizer.</param>
	/// <param name="v">V.</param>
	protected bool CheckRandom (List<int> randomizer, int v) {
		return randomizer.Contains (v);
	}

	/// <summary>
	/// creates a powerball and carries the given speed over
	/// </summary>
	/// <param name="instantiatePowerBall">Instantiate power ball.</param>
	/// <param name="powerballPrefab">Powerball prefab.</param>
	/// <param name="powerballSpeed">Powerball speed.</param>
	protected void InstantiatePowerBall (Transform instantiatePowerBall, GameObject powerballPrefab, float powerballSpeed) {
		// Spawns at the given transform's position and rotation. The ball is recorded so
		// DestroyPowerballs can remove it later.
		GameObject powerball = Instantiate (powerballPrefab, instantiatePowerBall.position, instantiatePowerBall.rotation);
		powerball.GetComponent<PowerBall> ().enabled = true;
		powerball.GetComponent<PowerBall> ().SetWorldParticles ("1");

		powerballs.Add (powerball.gameObject);

		// The passed speed applies only in hardcore mode. Otherwise the prefab's own speed is
		// kept.
		if (GM.Instance.getMode () == GM.Modes.hardcore) {
			powerball.GetComponent<PowerBall> ().speed = powerballSpeed;
		}
	}

	/// <summary>
	/// glitches the camera shortly
	/// </summary>
	/// <returns>The glitch.</returns>
	protected IEnumerator CameraGlitch (float glithTime) {
		// Colorisation 2 and Parasite 4 are held for glithTime seconds, then the filter is turned
		// off and reset to 1 and 1.
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().enabled = true;
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Colorisation = 2;
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Parasite = 4;
		yield return new WaitForSeconds (glithTime);
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().enabled = false;
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Colorisation = 1;
		Camera.main.GetComponent<CameraFilterPack_TV_Artefact> ().Parasite = 1;
	}

	/// <summary>
	/// collider on body switch has been hit, handle it accordingly
	/// </summary>
	/// <param name="switchHit">Switch hit.</param>
	void SwitchHit (GameObject switchHit) {
		body.SwitchBodyHit (switchHit);
	}
}
