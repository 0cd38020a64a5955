/*
 * Runs the in-game tutorial from a persistent singleton and, on each scene load, resets per-level
 * state, including the player's start position chosen from the stage code. Tutorial shows the
 * first panel, and StartTotem raises a totem whose targets are hit in the order Target1, Target2,
 * Target3 through TotemTargetHit, which TotemTargetTutorial forwards from each target. The third
 * hit opens a trispeer phase in which all targets light up at once. A trispeer hit then leads,
 * through DisableTrispeerTotem and the sensitivity steps, to EndScreenEnd, which stops the
 * tutorial and starts the real stage. Update lets space, a touch or Action3 call EndScreenEnd
 * early once skipEnabled is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;
using Noodle;

public class SpawnSystem : MonoBehaviour {
	/// <summary>
	/// The one instance kept across scene loads, set in Awake.
	/// </summary>
	public static SpawnSystem SS;
	public GameObject[] enemiesToSpawn;
	private int stageLength;
	public GameObject hudFPSPrefab;
	private List<string> spawnData = new List<string>();
	bool bossInstantiated;
	public bool skipEnabled;
	public bool inputDisabled;
	bool phaseSpawned;
	bool activeTutorialChildren;
	bool phaseShown;
	bool bulletInstantiated;
	string tutorialPhase;
	public Transform tutorial;
	public Transform tutorialPad;
	public Transform tutorialPS4;
	RectTransform hudObject;
	RectTransform textObject;
	Vector3 hudObjectStartScale;
	Vector3 textObjectStartScale;
	/// <summary>
	/// The totem and its skeleton are cached in Start; the tutorial coroutines below rely on Start
	/// having run.
	/// </summary>
	GameObject trispeerTotem;
	SkeletonAnimation trispeerTotemSkeleton;
	bool trispeerPhase;
	bool endPanelShown;
	public TutorialTouch tutorialTouch;
	public TutorialGamePad tutorialGamePad;
	public bool lichtWall;

	void SpawnDataScene (string spawnLevel)
	{	
	}

	void CountSpawnData()
	{
		foreach(string spawnLevel in Utils.levels) {
			SpawnDataScene (spawnLevel);
		}

		string spawnData2 = String.Empty;

		foreach (var entry in spawnData) {
			spawnData2 += entry + "\n";
		}
	}
		
	void Awake () {
		// The first instance survives scene loads and warms all shaders once; any later copy
		// destroys itself, so the references cached in Start remain those of the first instance.
		if (SS == null)
		{
			DontDestroyOnLoad(gameObject);
			SS = this;
            Shader.WarmupAllShaders();
		}
		else if (SS != this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clears the per-level flags on every load; trispeerPhase, endPanelShown and skipEnabled are
	/// not among them and keep their values across loads.
	/// </summary>
	void OnLevelWasLoaded () {
		bossInstantiated = false;
		bulletInstantiated = false;
		phaseSpawned = false;
		phaseShown = false;
		lichtWall = false;

		SetDefaultPlayerPlace ();
	}

	public void SetDefaultPlayerPlace(){
		// Stage codes in this list start in the middle. For example, "4.2_5" gives Middle, "4.1_5"
		// falls through to the next list and gives Right, and a code in neither list, such as
		// "1.1_1", gives Left.
		if (Utils.CurrentLevelStage () == "2.2_5" || Utils.CurrentLevelStage () == "3.1_3" || Utils.CurrentLevelStage () == "4.1_4" || Utils.CurrentLevelStage () == "4.2_2" || Utils.CurrentLevelStage () == "4.2_5" || Utils.CurrentLevelStage () == "4.2_6" || Utils.CurrentLevelStage () == "5.1_4" || Utils.CurrentLevelStage () == "5.2_2" || Utils.CurrentLevelStage () == "5.2_5" || Utils.CurrentLevelStage () == "5.2_6" || Utils.CurrentLevelStage () == "6.1_2" || Utils.CurrentLevelStage () == "6.1_5" || Utils.CurrentLevelStage () == "6.2_2" || Utils.CurrentLevelStage () == "6.2_5" || Utils.CurrentLevelStage () == "6.3_6") {
			GM.Instance.setPlayerPlace (GM.PlayerPlaces.Middle);
		} else if (Utils.CurrentLevelStage () == "4.1_5" || Utils.CurrentLevelStage () == "4.2_4" || Utils.CurrentLevelStage () == "5.1_3" || Utils.CurrentLevelStage () == "5.1_5" || Utils.CurrentLevelStage () == "5.2_1" || Utils.CurrentLevelStage () == "6.3_2") {
			GM.Instance.setPlayerPlace (GM.PlayerPlaces.Right);
		} else {
			GM.Instance.setPlayerPlace (GM.PlayerPlaces.Left);
		}
	}

	/// <summary>
	/// Deactivates an object only after its scale-out tween has had time to finish.
	/// </summary>
	IEnumerator DisableObject(GameObject obj, float time) {
		yield return new WaitForSeconds (time);
		obj.SetActive (false);
	}

	void TweenDisable () {
		// Stops the looping press-space pulse and snaps its text alpha back to 1, so the prompt is
		// fully visible the next time it is shown.
		GameObject pressSpace = tutorial.transform.Find ("Press space/Text").gameObject;
        LeanTween.cancel(pressSpace);
		LeanTween.textAlpha (pressSpace.GetComponent<RectTransform> (), 1f, 0.01f);

		foreach (Transform child in tutorial) {
			// Only active panels are collapsed; each is squashed to zero height and switched off
			// after the same delay as the tween, both scaled by Time.timeScale, so at a timeScale
			// of 0.5 both take 0.4.
			if(child.gameObject.activeInHierarchy) {
				iTween.ScaleTo (child.gameObject, iTween.Hash ("scale", new Vector3 (1f, 0f, 1f), "time", 0.8f * Time.timeScale, "easetype", "easeInElastic"));
				StartCoroutine (DisableObject (child.gameObject, 0.8f * Time.timeScale));
			}
		}
	}

	IEnumerator DisableTrispeerTotem () {
		// skipEnabled is set here, 0.3 seconds after the trispeer hit, as the end sequence begins.
		yield return new WaitForSeconds (0.3f);

		skipEnabled = true;
		Utils.EndMenu ().transform.Find ("Pause").GetComponent<Pause> ().controlsPanel.GetComponent<ControlsMobile> ().InitializeControlsMobileTutorial();
		CancelHighlightPowerup ();

		// Pad and TV players go straight to the end sequence; touch players first see the
		// Sensitivity panel, whose Next button later leads to EndSensitivityTutorial.
		if ((ControllerManager.Instance.getPad() || Noodle.NoodleSingleton<Noodle.NoodleNewsManager>.Instance.IsTV())) {
			StartCoroutine (tutorialGamePad.StopTrispeerTutorial ());
			StartCoroutine (EndSensitivityTutorial ());
		} else {
			ActivateTutorialChild ("Sensitivity", true, false, null);
			StartCoroutine (tutorialTouch.CloseFingers (false));
			tutorialTouch.MultiplikationIsLearned ();
		}
	}

	IEnumerator EndSensitivityTutorial() {
		GameObject sensitivitDone = tutorial.Find ("SensitivityDone").gameObject;
		// The Next button is disabled first, so a second click cannot start the end sequence again
		// while it runs.
		sensitivitDone.transform.Find ("Next").GetComponent<Button> ().interactable = false;
		SpeerReleaseFingers ();

		yield return new WaitForSeconds (1f);
		// The end message offers the skip option, which re-enables input after three seconds.
		ActivateTutorialChild ("End msg", true, true, null);

		trispeerTotemSkeleton.state.ClearTracks ();
		// Track 0 plays the totem's start and end animations, separate from the target tracks 1 to
		// 3 that are cleared first.
		trispeerTotemSkeleton.state.SetAnimation (0, "end", false);
		yield return new WaitForSeconds (2f);

		trispeerTotem.SetActive (false);
		// If the player skips before these three seconds pass, EndScreenEnd cancels this pending
		// call.
		Invoke ("EndScreenEnd", 3f);
	}

	public void TotemTargetHit(string name, bool isTrispeer) {
		// Before the trispeer phase, targets are hit one at a time. Every hit first switches off
		// all three tags and the target animation, then lights only the next target, so a name
		// other than Target1 to Target3 leaves none lit.
		if (!trispeerPhase) {
			trispeerTotemSkeleton.state.ClearTrack (1);
			trispeerTotem.transform.Find ("TotemFollower/Target1").tag = "TutorialOffTarget";
			trispeerTotem.transform.Find ("TotemFollower/Target2").tag = "TutorialOffTarget";
			trispeerTotem.transform.Find ("TotemFollower/Target3").tag = "TutorialOffTarget";
			trispeerTotemSkeleton.skeleton.SetSlotsToSetupPose ();

			if (name == "Target1") {
				trispeerTotemSkeleton.state.SetAnimation (1, "target2", true);
				trispeerTotem.transform.Find ("TotemFollower/Target2").tag = "TutorialTarget";
			} else if (name == "Target2") {
				trispeerTotemSkeleton.state.SetAnimation (1, "target3", true);
				trispeerTotem.transform.Find ("TotemFollower/Target3").tag = "TutorialTarget";
				// On the second hit, the throw tutorial for the current input type is closed.
				if (ControllerManager.Instance.getPad ()) {
                    StartCoroutine (tutorialGamePad.StopThrowSpeerTutorial ());
                } else {
                    StartCoroutine (tutorialTouch.CloseFingers (true));
                }
			} else if (name == "Target3") {
				if (ControllerManager.Instance.getPad ()) {
					StartCoroutine (tutorialGamePad.ShowTrispeerTutorial ());
				} else {				
					ActivateTutorialChild("TrispeerNew", true, false, "trispeer");
				}

				// Target3 opens the trispeer phase: it shows the matching tutorial, lights all
				// three targets after a second, highlights the first powerup and resets its
				// cooldown, and sets trispeerPhase so later hits take the branch below.
				StartCoroutine (StartTotemTrispeer ());

				HighlightPowerup ("HUD/PlayerBar/SmallBar/Powerup 0");
				PM.Instance.ResetCooldown (0);
				trispeerPhase = true;
			}
		} else if(isTrispeer && !endPanelShown) {
			inputDisabled = true;
			endPanelShown = true;
			StartCoroutine (DisableTrispeerTotem ());
			UnlockHandler.UnlockAchievement (UnlockHandler.SteamNames.FIRST_POWER_USED);
		}
	}

	IEnumerator StartTotemTrispeer () {
		yield return new WaitForSeconds (1f);

		// The three targets run on tracks 1 to 3 at the same time, so one trispeer shot can cover
		// all of them.
		trispeerTotemSkeleton.state.SetAnimation (1, "target1", true);
		trispeerTotemSkeleton.state.SetAnimation (2, "target2", true);
		trispeerTotemSkeleton.state.SetAnimation (3, "target3", true);

		trispeerTotem.transform.Find ("TotemFollower/Target1").tag = "TutorialTarget";
		trispeerTotem.transform.Find ("TotemFollower/Target2").tag = "TutorialTarget";
		trispeerTotem.transform.Find ("TotemFollower/Target3").tag = "TutorialTarget";
	}

	IEnumerator StartTotem () {
		// The totem appears three seconds after the tutorial starts and lights Target1 one second
		// after its start animation.
		yield return new WaitForSeconds (3f);

		trispeerTotem.SetActive (true);
		trispeerTotemSkeleton.state.SetAnimation (0, "start", false);
		yield return new WaitForSeconds (1f);

		trispeerTotemSkeleton.state.SetAnimation (1, "target1", true);
		trispeerTotem.transform.Find ("TotemFollower/Target1").tag = "TutorialTarget";
	}

	void ActivateTutorialChild(string child, bool withDisable, bool withSpaceOption, string totemAnimation) {
		// The pad and TV path passes a null child: no panel is shown, but the totem animation
		// handling below still runs.
		if (child != null) {
			GameObject completeChild = tutorial.Find (child).gameObject;
			float scaleNoDisabled = 0.8f * Time.timeScale;
			float scaleStart;

			if(withDisable) {
				TweenDisable ();
			}

			activeTutorialChildren = true;
			completeChild.SetActive (true);
			// When a panel is being closed, the new one waits 0.5 seconds so that it grows after
			// the old one has started shrinking.
			scaleStart = (withDisable) ? 0.5f : 0f;

			completeChild.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 0f, 1f);
			iTween.ScaleTo (completeChild, iTween.Hash ("scale", new Vector3 (1f, 1f, 1f), "time", scaleNoDisabled, "easetype", "easeInOutElastic", "delay", scaleStart * Time.timeScale));

			foreach (Transform child2 in completeChild.transform) {
				scaleStart = (withDisable) ? 1f + float.Parse (child2.name.Split (' ') [1], CultureInfo.InvariantCulture) : float.Parse (child2.name.Split (' ') [1], CultureInfo.InvariantCulture);

				child2.gameObject.SetActive (true);
				child2.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 0f, 1f);
				iTween.ScaleTo (child2.gameObject, iTween.Hash ("scale", new Vector3 (1f, 1f, 1f), "time", scaleNoDisabled, "easetype", "easeInOutElastic", "delay", scaleStart * Time.timeScale));
			}

			// scaleStart still holds the last child's delay here, so the prompt follows the panel:
			// with a last delay of 1.5, the box grows at 2.5, its text at 3.5, the fade starts at
			// 4, and the endless alpha pulse starts at 4.5.
			if (withSpaceOption) {
				// Input is re-enabled after three seconds for every input type; the visual prompt
				// is built only for non-pad players.
				Invoke ("EnableInput", 3f);
				
				if (!ControllerManager.Instance.getPad()) {
					GameObject pressSpace = tutorial.Find ("Press space").gameObject;
					pressSpace.SetActive (true);
					pressSpace.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 0f, 1f);
					GameObject pressSpaceText = pressSpace.transform.Find ("Text").gameObject;
					pressSpaceText.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 0f, 1f);

					iTween.ScaleTo (pressSpace, iTween.Hash ("scale", new Vector3 (1f, 1f, 1f), "time", scaleNoDisabled, "easetype", "easeInOutElastic", "delay", (scaleStart + 1f) * Time.timeScale));
					iTween.ScaleTo (pressSpaceText, iTween.Hash ("scale", new Vector3 (1f, 1f, 1f), "time", scaleNoDisabled, "easetype", "easeInOutElastic", "delay", (scaleStart + 2f) * Time.timeScale));
					iTween.FadeTo (pressSpaceText, iTween.Hash ("alpha", 0f, "time", 0.5f * Time.timeScale, "easetype", "easeInOutBack", "delay", (scaleStart + 2.5f) * Time.timeScale, "looptype", "pingPong"));
					LeanTween.textAlpha (pressSpaceText.GetComponent<RectTransform> (), 0f, scaleNoDisabled).setEase (LeanTweenType.easeInOutBack).setRepeat (-1).setLoopPingPong ().setDelay ((scaleStart + 3f) * Time.timeScale);
				}
			}
		}

		if (totemAnimation == "start") {
			StartCoroutine (StartTotem ());
			if (ControllerManager.Instance.getPad ()) {
				StartCoroutine (tutorialGamePad.ShowThrowSpeerTutorial ());
			} else {
				StartCoroutine (tutorialTouch.TutorialAim (2f));
			}
		} else if(totemAnimation == "trispeer") {
			StartCoroutine (tutorialTouch.ShowFingers ("Multiplikation", 2f));
		}

		// Touch players get the Sensitivity Done button 4.5 seconds after the Sensitivity panel
		// opens.
		if (child == "Sensitivity" && !ControllerManager.Instance.getPad ()) {
			Invoke ("ActivateSensitivityDoneButton", 4.5f);
		}
	}

	void SpeerReleaseFingers () {
		Speer moveSpeer = Utils.Speer ().GetComponent<Speer> ();
		moveSpeer.ReleaseFingers (true);
	}

	void ActivateSensitivityDoneButton() {
		GameObject sensitivitDone = tutorial.Find ("SensitivityDone").gameObject;
		sensitivitDone.SetActive (true);

		// Clicking Next starts the end sequence.
		sensitivitDone.transform.Find ("Next").GetComponent<Button>().onClick.AddListener(delegate() {
			StartCoroutine(EndSensitivityTutorial());
		});
	}

	void EnableInput () {
		inputDisabled = false;
	}

	void HighlightPowerup (string hudObjectLocation) {
		hudObject = GameObject.Find (hudObjectLocation).GetComponent<RectTransform> ();
		// The starting scale is kept so CancelHighlightPowerup can restore it;
		// CancelHighlightPowerup must run only after this method has set hudObject.
		hudObjectStartScale = hudObject.localScale;
		// Both tweens loop ping-pong until cancelled: the scale swings between 1 and 1.5 times the
		// start, and the rotation rocks by 5 degrees.
		LeanTween.scale(hudObject, hudObjectStartScale * 1.5f, 1f).setLoopType(LeanTweenType.pingPong);
		LeanTween.rotateAround(hudObject, new Vector3(0f, 0f, 1f), 5f, 0.5f * Time.timeScale).setFrom(new Vector3(-5f, 0f, 0f)).setEase(LeanTweenType.easeInOutQuad).setLoopType(LeanTweenType.pingPong);
	}

	void CancelHighlightPowerup () {
		LeanTween.cancel (hudObject.gameObject);
		hudObject.localScale = hudObjectStartScale;
		hudObject.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
	}

	public void EndScreenEnd() {
		CancelInvoke ("EndScreenEnd");		// a skip ends the end message early: the pending call must not start the stage again
		// Time.timeScale is restored before TweenDisable, so its 0.8-second collapse is computed
		// at normal speed.
		Time.timeScale = 1f;
		TweenDisable ();
		tutorialPhase = "ended";
		// The tutorial flag is cleared, and the score and first cooldown are reset, before
		// spawning and the stage number start.
		GM.Instance.stopTutorial ();
		PM.Instance.ResetCooldown (0);
		GM.Instance.resetStageScore ();
		GetComponent<NewSpawnManager>().PoolStartStageRoutine ();
		GetComponent<StageManager> ().InstantiateStageNumber (GM.Instance.getStageId ());
		PM.Instance.InitializePowerups ();
		SpeerReleaseFingers ();
	}

	void DisableLichtWall () {
		lichtWall = false;
	}

	public IEnumerator Tutorial() {
		PM.Instance.InitializePowerupsTutorial ();
		yield return new WaitForSeconds (1f);

		if ( (ControllerManager.Instance.getPad() || Noodle.NoodleSingleton<Noodle.NoodleNewsManager>.Instance.IsTV()) ) {
			ActivateTutorialChild (null, false, false, "start");
		} else {
			tutorialTouch.gameObject.SetActive (true);
			ActivateTutorialChild ("Aim + Shooting", false, false, "start");
		}
	}

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start () {
		// Child paths are fixed: TrispeerTotem, TutorialTouch and Tutorial/TutorialGamePad must
		// exist under this object, and the two tutorial fields are overwritten with what is found.
		trispeerTotem = transform.Find ("TrispeerTotem").gameObject;
		trispeerTotemSkeleton = trispeerTotem.GetComponent<SkeletonAnimation> ();
		tutorialTouch = transform.Find ("TutorialTouch").GetComponent<TutorialTouch>();
		tutorialGamePad = transform.Find ("Tutorial/TutorialGamePad").GetComponent<TutorialGamePad>();
	}

	void ActivateLichtWall () {
		lichtWall = true;
	}

	void Update () {
		// Skipping needs an active tutorial in the play state with input enabled; skipEnabled is
		// checked last, so earlier presses are read but ignored.
		if(GM.Instance.getTutorial () && GM.Instance.getState() == GM.States.play && !inputDisabled) {
			// Space is taken on key release, touch only on the first finger's Began phase, and
			// Action3 on the frame it is pressed.
			if (Input.GetKeyUp ("space") || (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) || InControl.InputManager.ActiveDevice.Action3.WasPressed) {
				if (skipEnabled) {
					EndScreenEnd ();
				}
			}
		}
	}
}
