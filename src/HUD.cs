/*
 * Runs the in-game heads-up display for a single persistent HUD object. Start finds every child
 * widget by hierarchy path and caches it, then Update copies GM's score and PM's power-up
 * cooldowns into them each frame. Update also compares GM's state with the previous frame's state,
 * so that the revenge panel and the cleanup run once when play turns into death or a stage change.
 * Other code calls the public methods to spawn floating score, miss, achievement and headshot
 * labels animated with LeanTween, to refresh the multiplier label and to drive the boss life bar.
 * The revenge action resets GM and PM stage data and reloads the current level.
 */
using UnityEngine;
using InControl;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
	
public class HUD : MonoBehaviour 
{
	//===============VARIABLES========================
	
	private static HUD _instance;
	
	private Text score;
	/// <summary>
	/// Seven-digit, zero-padded total of stage and level score, rebuilt in every Update.
	/// </summary>
	public string currentScore;
	/// <summary>
	/// Score string from the last digit refresh. It starts null, so the first Update always writes
	/// the digits.
	/// </summary>
	private string lastScore;
	
	private Text multi;
	private Vector3 multiStartScale;
	private Quaternion multiStartRotation;
	
	private  Text x;

	private float currentMultiplikatorPercentage;
	private float lastMultiplikatorPercentage;
	
	private GameObject powerup0;
	private GameObject powerup1;
	private GameObject powerup2;
	
	/// <summary>
	/// One Text per digit of currentScore, from score0 as the leftmost character to score6 as the
	/// rightmost.
	/// </summary>
	private Text score0;
	private Text score1;
	private Text score2;
	private Text score3;
	private Text score4;
	private Text score5;
	private Text score6;

	private GameObject missPanel;
	private RectTransform missPanelRect;
	private RectTransform missName;
	private Vector3 missPanelStartScale;
	private Vector2 missPanelStartPosition;
	private Color missNameStartColor;
	/// <summary>
	/// Misses counted since the last RestoreMiss. ShowMiss only reacts to counts 1 through 3.
	/// </summary>
	public int misses;
	private Text missText;

	public Speer speer;
	/// <summary>
	/// Seconds the miss panel stays up before RestoreMiss runs. Start sets it to 2.
	/// </summary>
	public float noLichtTime;
	
	private GameObject bossPanel;
	private Image bossLifeBar;
	public Vector3 bossPanelStartPosition;
	private string bossName;
	
	/// <summary>
	/// Together with lastState, turns GM's state into edges, so the play-to-death and
	/// play-to-moveStage branches in Update fire once per transition instead of every frame.
	/// </summary>
	private GM.States currentState;
	private GM.States lastState;
	
	private GameObject revengePanel;
	/// <summary>
	/// Set by Activate half a second after death. It gates the revenge input in Update, and
	/// OnClickRevenge clears it.
	/// </summary>
	private bool revengeEnabled;
	
	private GameObject endlevelPanel;
	private Button endlevelRestart;
	private Button endlevelQuit;
	
	private RectTransform enemyMultiPrefab;
	private RectTransform enemyScorePrefab;
	private RectTransform missHitPrefab;
	private GameObject achievementPanelPrefab;
	private GameObject headshotPanelPrefab;
	
	/// <summary>
	/// Every spawned label and panel. Each already has a timed Destroy, but the death transition
	/// walks this list to remove them at once.
	/// </summary>
	private List<GameObject> elementsToDestroy = new List<GameObject>();
	
	/// <summary>
	/// False while ShowAchievement is animating. ShowAchievementStart waits on it, so achievements
	/// play one after another. Start sets it true.
	/// </summary>
	private bool coroutineDone;
	private bool coroutineExecuted;
	
	/// <summary>
	/// Icons that SetPowerSprite assigns by equipped power name.
	/// </summary>
	public Sprite multiplikation;
	public Sprite lichtDisk;
	public Sprite lichtHammer;
	public Sprite lichtGun;
	public Sprite lichtRay;
	public Sprite lichtColumn;
	public Sprite lichtRein;
	public Sprite lichtOrb;
	public Sprite lichtPunkte;
	public Sprite superHeiss;
	public Sprite lichtWall;
	
	public bool fixedUpdate;
	
	/// <summary>
	/// Start sets this to LinearMinus, and SetInputType replaces it.
	/// </summary>
	public InputTypes inputType;
	public enum InputTypes
	{
		LinearDelta,
		LinearDeltaTime,
		LinearMinus,
		LinearMinusTime,
		Slowed,
		Accelerated,
		Speed,
		SpeedDiff,
		Mouse,
		WorldDelta
	}
		
	//===============PROPERTIES=======================

	public static HUD Instance
	{
		// If Awake has not run yet, this falls back to a scene search. It needs a HUD in a loaded
		// scene, otherwise reading gameObject throws. DontDestroyOnLoad is reapplied on every
		// access.
		get
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<HUD>();
			}
			
			DontDestroyOnLoad(_instance.gameObject);
			return _instance;
		}
	}
	
	/// <summary>
	/// Used by OnClickRevenge as the stage id to restart from in hardcore mode.
	/// </summary>
	public int BossStageReached {get;set;}
	
	private void Awake() 
	{
      	// The first HUD becomes the instance and survives scene loads. Any HUD created later, for
      	// example by a reloaded scene, falls into the else branch.
      	if (_instance == null) 
		{
			_instance = this;
			DontDestroyOnLoad(this);
		} 
		else 
		{
			BossStageReached = 1;
			
			// A duplicate destroys its own GameObject and stops, leaving the persistent HUD as the
			// only live one.
			if(this != _instance)
			{
				Destroy(gameObject);
				return;
			}
		}
   	}
	
	/// <summary>
	/// Exact, case-sensitive match against eleven power names; the first match sets the sprite and
	/// returns. Anything else, including null or an empty slot, disables the Image so the slot
	/// shows nothing.
	/// </summary>
	private void SetPowerSprite(GameObject powerImage, string name)
	{
		//check for right power
		if(name == "Multiplikation")
		{
			powerImage.GetComponent<Image>().sprite = multiplikation;
			return;
		}
		
		if(name == "LichtDisk")
		{
			powerImage.GetComponent<Image>().sprite = lichtDisk;
			return;
		}
		
		if(name == "LichtHammer")
		{
			powerImage.GetComponent<Image>().sprite = lichtHammer;
			return;
		}
		
		if(name == "LichtGun")
		{
			powerImage.GetComponent<Image>().sprite = lichtGun;
			return;
		}
		
		if(name == "LichtRay")
		{
			powerImage.GetComponent<Image>().sprite = lichtRay;
			return;
		}
		
		if(name == "LichtColumn")
		{
			powerImage.GetComponent<Image>().sprite = lichtColumn;
			return;
		}
		
		if(name == "LichtRein")
		{
			powerImage.GetComponent<Image>().sprite = lichtRein;
			return;
		}
		
		if(name == "LichtOrb")
		{
			powerImage.GetComponent<Image>().sprite = lichtOrb;
			return;
		}
		
		if(name == "LichtPunkte")
		{
			powerImage.GetComponent<Image>().sprite = lichtPunkte;
			return;
		}
		
		if(name == "SuperHeiss")
		{
			powerImage.GetComponent<Image>().sprite = superHeiss;
			return;
		}
		
		if(name == "LichtWall")
		{	
			powerImage.GetComponent<Image>().sprite = lichtWall;
			return;
		}
		
		powerImage.GetComponent<Image>().enabled = false;
	}
	
	
	//===========BEHAVIOUR===========
	
	private void Start() 
	{	
		//powerups
		powerup0 = transform.Find("PlayerBar/SmallBar/Powerup 0").gameObject;
		powerup1 = transform.Find("PlayerBar/SmallBar/Powerup 1").gameObject;
		powerup2 = transform.Find("PlayerBar/SmallBar/Powerup 2").gameObject;
		
		// Slots 0, 1 and 2 are the attack, uber and defence powers. The same indices feed the
		// cooldown overlays in Update and the path in CooldownParticles.
		SetPowerSprite(powerup0, PM.Instance.getEquippedPower("attack"));
		SetPowerSprite(powerup1, PM.Instance.getEquippedPower("uber"));
		SetPowerSprite(powerup2, PM.Instance.getEquippedPower("defence"));
		
		//text
		score0= transform.Find("PlayerBar/BigBar/Points/n0").gameObject.GetComponent<Text>();
		// transform.Find returns null for a missing path and the following call then throws, so
		// the prefab hierarchy must match these path strings exactly.
		score1= transform.Find("PlayerBar/BigBar/Points/n1").gameObject.GetComponent<Text>();
		score2= transform.Find("PlayerBar/BigBar/Points/n2").gameObject.GetComponent<Text>();
		score3= transform.Find("PlayerBar/BigBar/Points/n3").gameObject.GetComponent<Text>();
		score4= transform.Find("PlayerBar/BigBar/Points/n4").gameObject.GetComponent<Text>();
		score5= transform.Find("PlayerBar/BigBar/Points/n5").gameObject.GetComponent<Text>();
		score6= transform.Find("PlayerBar/BigBar/Points/n6").gameObject.GetComponent<Text>();
	
		//multiplikator
		multi = transform.Find("PlayerBar/BigBar/Multi").gameObject.GetComponent<Text>();
		
		// Start scale and rotation of the multiplier label, taken before any animation runs.
		multiStartScale = multi.gameObject.GetComponent<RectTransform>().localScale;
		multiStartRotation = multi.gameObject.GetComponent<RectTransform>().rotation;
		
		x = transform.Find("PlayerBar/BigBar/X").gameObject.GetComponent<Text>();
		
		// Forces the multiplier to 1, then clears the label and plays HudMultiEnd. The second
		// argument true suppresses the multiplier sound on this first call.
		GM.Instance.setMultiplikator(1);
		MultiplikatorUpdate(true, true);
		
		missPanel = transform.Find("Miss").gameObject;
		missPanelRect = missPanel.GetComponent<RectTransform>();
		missName = missPanel.transform.Find("Name").GetComponent<RectTransform>();
		// Scale, position and text colour before any tween, so RestoreMiss can put the panel back
		// exactly.
		missPanelStartScale = missPanelRect.localScale;
		missPanelStartPosition = missPanelRect.anchoredPosition;
		missText = missName.GetComponent<Text>();
		missNameStartColor = missText.color;

		misses = 0;
		noLichtTime = 2.0f;
		
		// Requires a GameObject named Speer in the scene when Start runs.
		speer = GameObject.Find("Speer").GetComponent<Speer>();
		
		//prefabs
		enemyScorePrefab = transform.Find("Prefabs/EnemyScore").GetComponent<RectTransform>();	
		// Templates that are cloned at runtime. Each clone is activated right after Instantiate.
		enemyMultiPrefab = transform.Find("Prefabs/MultiScore").GetComponent<RectTransform>();	
		missHitPrefab = transform.Find("Prefabs/MissScore").GetComponent<RectTransform>();	
		achievementPanelPrefab = transform.Find("Prefabs/Achievement").gameObject;
		headshotPanelPrefab = transform.Find("Prefabs/Headshot").gameObject;	
		
		// BossStuff
		bossPanel = transform.Find("BossBar").gameObject;
		bossLifeBar = transform.Find("BossBar/BarPanel/LifeBar").gameObject.GetComponent<Image>();


				
		// Episode strings "1" through "6" each map to a boss title. Any other value leaves
		// bossName null, and that is what the BossName Text receives.
		if(Utils.CurrentEpisode() == "1")
		{
			bossName = "das viking pirate king";
		}
		else if(Utils.CurrentEpisode () == "2")
		{
			bossName = "das sea serpent";
		}
		else if(Utils.CurrentEpisode () == "3")
		{
			bossName = "das Zoculus";
		}
		else if(Utils.CurrentEpisode () == "4")
		{
			bossName = "das executive Golem";
		}
		else if(Utils.CurrentEpisode () == "5")
		{
			bossName = "das dj dr. Lichtenstein";
		}
		else if(Utils.CurrentEpisode () == "6")
		{
			bossName = "das Lichtgod";
		}

		bossPanel.transform.Find("BossName").GetComponent<Text>().text = bossName;
		
		//revenge
		if(ControllerManager.Instance.getPad())
		{
			// Gamepad players get a separate revenge panel variant.
			revengePanel = transform.Find("RevengeGamePad").gameObject;
		}
		else
		{
			revengePanel = transform.Find("Revenge").gameObject;
		}

		currentState = GM.States.play;
		lastState = GM.States.play;
		
		// Starts true so the first queued achievement does not wait.
		coroutineDone = true;	

		// On a boss stage the boss bar opens as soon as the HUD starts, unless it is already
		// active or the stage is "6.3_7".
		if(GM.Instance.isBossStage() && !bossPanel.activeSelf && Utils.CurrentLevelStage() != "6.3_7")
				ActivateBossPanel();
		
		inputType = InputTypes.LinearMinus;
		
		Button pauseButton = transform.Find("PlayerBar/PauseTouch").GetComponent<Button>();
		
		// The on-screen pause button routes to the Pause component under the end menu.
		pauseButton.onClick.AddListener(()=>{ OnTouchPause();});
	}
	
	private void OnTouchPause() {
		Pause pause = Utils.EndMenu().transform.Find("Pause").GetComponent<Pause>();
		pause.OnPauseEnter();
	}
	
	public void SetInputType(InputTypes newInput)
	{
		inputType = newInput;
	}
	
	public void CooldownParticles(int powerSlot)
	{
		// Builds the path from the slot number, for example "Powerup 1". A slot without a matching
		// child makes Find return null and the call throw.
		transform.Find("PlayerBar/SmallBar/Powerup " + powerSlot + "/CooldownParticles").GetComponent<ParticleSystem>().Play();
	}
	
	public void ActivateBossPanel()
	{
		bossPanel.SetActive(true);
		// Also animates the pause-touch button to make room for the boss bar. DeactivateBossPanel
		// only plays the reverse animations and does not deactivate bossPanel itself.
		bossPanel.GetComponent<Animator>().Play("BossBar start");	
		
		Animator pauseTouchAnimation = transform.Find("PlayerBar/PauseTouch").GetComponent<Animator>();
		
		pauseTouchAnimation.enabled = true;
		pauseTouchAnimation.Play("PuaseTouchAnimator");
	}
	
	public void DeactivateBossPanel()
	{	
		bossPanel.GetComponent<Animator>().Play("BossBar end");
		
		Animator pauseTouchAnimation = transform.Find("PlayerBar/PauseTouch").GetComponent<Animator>();
		
		pauseTouchAnimation.enabled = true;
		pauseTouchAnimation.Play("PuaseTouchAnimatorBack");
	}
	
	public void ShowLichtbossKill()
	{
		RectTransform bossKill = transform.Find("LichtBossKill").GetComponent<RectTransform>();
		bossKill.gameObject.SetActive(true);
		
		// Alpha is zeroed first, so the ping-pong tween pulses between 0 and 1 every half second,
		// starting after 0.5 s, until HideLichtbossKill cancels it.
		bossKill.GetComponent<Text>().color = new Color(bossKill.GetComponent<Text>().color.r, bossKill.GetComponent<Text>().color.g, bossKill.GetComponent<Text>().color.b, 0f);
		LeanTween.textAlpha(bossKill, 1f, 0.5f).setLoopPingPong().setDelay(0.5f).setEase(LeanTweenType.easeInOutSine);
	}
	
	public void HideLichtbossKill()
	{
		RectTransform bossKill = transform.Find("LichtBossKill").GetComponent<RectTransform>();
		bossKill.gameObject.SetActive(false);
		// Stops the looping alpha tween. Otherwise it would keep running on the hidden object.
		LeanTween.cancel(bossKill.gameObject);

	}
	
	public string getCurrentScore()
	{
		return currentScore;
	}
	
	public void OnClickRevenge()
	{
		// The order matters. Running power effects end first, then the multiplier returns to 1
		// (playing "multiplikator 1.0", because firstTimeNoSound is false), then stage score,
		// power-up durations and boss bar reset, all before the scene reload.
		if(GM.Instance.getSuperHeiss())
			StartCoroutine(Utils.Speer().GetComponent<Speer>().EndSuperHeiss(0));
		
		if(GM.Instance.getLichtPunkte() > 1)
			Utils.Speer().GetComponent<Speer>().DeactivateLichtPunkte();
		
		GM.Instance.setMultiplikator(1);
		MultiplikatorUpdate(true, false);
		
		GM.Instance.resetStageScore();
		
		PM.Instance.LoadPowerupDurationStage();
			
		if(GM.Instance.isBossStage())
		{
			ResetBossGUI();
		}
		
		revengePanel.SetActive(false);
		revengeEnabled = false;
		
		// In hardcore mode the restart goes to the boss stage stored in BossStageReached rather
		// than the current stage id.
		if(GM.Instance.getMode() == GM.Modes.hardcore)
			GM.Instance.setStageId(BossStageReached);
		
		if(GM.Instance.isBossStage())
		{
			GM.Instance.setBossRevenge(true);
			PM.Instance.DisableAllPowerups();
		}
		
		GameObject player = Utils.Player();
		
		if(player != null) 
	     {
    	     // MoveGameObjectToScene only accepts root objects, so the player is detached first.
    	     // Moving it into the active scene makes the level reload below unload it with that
    	     // scene.
    	     player.transform.SetParent(null);
        		SceneManager.MoveGameObjectToScene(player, SceneManager.GetActiveScene());
     	}
     
     	//this is the proper reset
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void MultiplikatorSound(float multi)
	{
		// Caps the value at 2 and uses one decimal in invariant culture, so the clip name keeps a
		// '.' in any locale. For example, 1.3 gives "multiplikator 1.3" and 2.7 gives
		// "multiplikator 2.0".
		if(multi > 2f)
			multi = 2f;
		
		Utils.FSound("multiplikator " + multi.ToString ("F1", System.Globalization.CultureInfo.InvariantCulture));
	}
	
	public void MultiplikatorUpdate(bool withResetLabel, bool firstTimeNoSound)
	{
		float cooldownTime = 0.2f;
		float multiplier = GM.Instance.getMultiplikator();
		
		if(multiplier >= 1f && firstTimeNoSound == false)
			MultiplikatorSound(multiplier);
			
		// Exact float comparisons: 1.1f must match GM's stored value bit for bit. A value of 1.5
		// plays HudMultiGrow and shows "+50%". Values below 1, or strictly between 1 and 1.1f,
		// change nothing. When withResetLabel is false, the old text stays visible during
		// HudMultiEnd.
		if(multiplier == 1f)
		{
			if(withResetLabel)
				multi.text = string.Empty;
			
			multi.GetComponent<Animator>().Play("HudMultiEnd");
		}
		else if(multiplier == 1.1f)
		{
			multi.GetComponent<Animator>().Play("HudMultiStart");
			multi.text = "+" + ((multiplier - 1) * 100).ToString("F0") + "%";
		}
		else if(multiplier > 1.1f)
		{
			multi.GetComponent<Animator>().Play("HudMultiGrow");
			multi.text = "+" + ((multiplier - 1) * 100).ToString("F0") + "%";
		}
	}
	

	public void RefillBossHealth()
	{
		// Animates the bar from empty to full over 2 s in a straight line, writing each step
		// through RefillTween.
		LeanTween.value(gameObject, RefillTween, 0f, 1f, 2f).setEase(LeanTweenType.linear);
	}
	
	private void RefillTween(float amount)
	{
		bossLifeBar.fillAmount = amount;
	}
	
	public void LifeBarDecrease(float amount)
	{
		// Image.fillAmount clamps to the 0 to 1 range, so a large hit leaves the bar empty rather
		// than negative.
		bossLifeBar.fillAmount = bossLifeBar.fillAmount - amount;
	}
	
	public void ResetBossGUI()
	{
		bossLifeBar.fillAmount = 1f;
	}
	
	private void OnClickQuit()
	{
		Application.Quit();
	}
	
	IEnumerator Deactivate(GameObject obj)
	{
		yield return new WaitForSeconds(1.5f);
		
		obj.SetActive(false);
	}
	
	IEnumerator Activate(GameObject obj)
	{
		// The panel shows after 0.1 s, but input is accepted only 0.4 s later. Update therefore
		// ignores revenge presses during the first half second after death.
		yield return new WaitForSeconds(0.1f);
		
		obj.SetActive(true);
		
		yield return new WaitForSeconds(0.4f);
		revengeEnabled = true;
	}
	
	//enemies
	
	void InstantiateEnemyScore(RectTransform labelPrefab, string label, float multi, float labelScale, float delay, Vector3 enemyScorePosition, string parentContainer)
	{
		float lifetime = 1.8f;

		//prefab instantiation
		RectTransform instantiatedLabel = Instantiate(labelPrefab);
		instantiatedLabel.gameObject.SetActive(true);
		elementsToDestroy.Add(instantiatedLabel.gameObject);
		// The label destroys itself after 1.8 s even if nothing else removes it.
		Destroy(instantiatedLabel.gameObject, lifetime);
		instantiatedLabel.GetComponent<Text>().text = label;
		RectTransform instantiatedLabelRect = instantiatedLabel.GetComponent<RectTransform>();
		instantiatedLabelRect.anchoredPosition = new Vector3(enemyScorePosition.x, enemyScorePosition.y + 45 * labelScale); // No Z must be 0

		// worldPositionStays is true, so the position set above keeps its on-screen placement
		// under the container.
		instantiatedLabel.transform.SetParent(this.transform.Find(parentContainer), true);
		
		//tweens
		//scale
		float multiPercentage = (multi - 0.9f) * 10;

		// The label shrinks to 60% of the prefab scale and grows with the multiplier. With multi
		// 1.5 and a prefab scale of 1, x and y become 0.6 + 0.2 = 0.8. The rise is 50 × (1 +
		// multiPercentage / 14) × labelScale, so multi 1 gives about 53.6 and multi 1.5 gives
		// about 71.4.
		Vector3 instantiatedLabelRectScale = instantiatedLabelRect.localScale * 0.6f + ((multi - 1) * new Vector3(0.4f, 0.4f, 0));
		float moveDifference = 50f * (1 + multiPercentage / 14) * labelScale;
		
		//for backside rotation of camera
		if(Mathf.Approximately(Camera.main.transform.eulerAngles.z, 180))
		{
			instantiatedLabel.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 180);
			moveDifference *= -1;
		}
		
		instantiatedLabelRect.localScale = new Vector3(0, 0, 0);
		LeanTween.scale(instantiatedLabelRect, instantiatedLabelRectScale, (float)0.3).setEase(LeanTweenType.easeOutBack).setDelay(delay);

			//move
		LeanTween.move(instantiatedLabelRect, instantiatedLabelRect.anchoredPosition + new Vector2(0f,  moveDifference * 0.25f), (float)0.5).setEase(LeanTweenType.easeOutQuint).setDelay(delay);
			//fadeout and additional move
			float moveInterval = 0.5f;
			
			LeanTween.textAlpha(instantiatedLabelRect, 0f, (float)0.3).setDelay(delay + moveInterval);
			LeanTween.move(instantiatedLabelRect, instantiatedLabelRect.anchoredPosition + new Vector2(0f, moveDifference), (float)0.3).setDelay(delay + moveInterval).setEase(LeanTweenType.easeInQuint);
			
			// With Record's scoreActive off, the label still spawns and animates but its text
			// stays invisible.
			if(!Camera.main.GetComponent<Record>().scoreActive)
				instantiatedLabel.GetComponent<Text>().enabled = false;
	}
	
	public void ShowEnemyScore(Vector3 enemyScorePosition, float score, string multiLabel)
	{
		//udate score
		float multi = GM.Instance.getMultiplikator();
		
		// The raw enemy score is multiplied by the current multiplier and truncated when added.
		// For example, 100 at ×1.5 adds 150.
		score *= multi;
		
		GM.Instance.changeStageScore((int)score);
		
		Camera.main.GetComponent<CameraScript>().DoShake(12f, 0.3f);
		
		// A zero score shows no number but still shakes the camera. The multiplier label appears
		// only for a non-empty string, at 70% size and 0.15 s later.
		if(score != 0)
			InstantiateEnemyScore(enemyScorePrefab, score.ToString ("F0"), multi, 1f, 0f, enemyScorePosition, "ScoreContainer");
		
		if(multiLabel != null && multiLabel != string.Empty)
			InstantiateEnemyScore(enemyMultiPrefab, multiLabel, multi, 0.7f, 0.15f, enemyScorePosition, "MultiContainer");
	}
	
	public void ShowMissHit(Vector3 enemyHitPosition)
	{	
		float lifetime = 1.8f;

		//prefab instantiation
		RectTransform instantiatedMissLabel = Instantiate(missHitPrefab);
		instantiatedMissLabel.gameObject.SetActive(true);
		elementsToDestroy.Add(instantiatedMissLabel.gameObject);
		Destroy(instantiatedMissLabel.gameObject, lifetime);	
		
		RectTransform instantiatedLabelRect = instantiatedMissLabel.GetComponent<RectTransform>();
		// The label sits 40 units above the hit point.
		instantiatedLabelRect.anchoredPosition = new Vector3(enemyHitPosition.x, enemyHitPosition.y + 40, enemyHitPosition.z); // No Z must be 0
		// Miss labels go directly under the HUD root, not into a container.
		instantiatedMissLabel.transform.SetParent(this.gameObject.transform, true);
		
		Vector3 scale = instantiatedLabelRect.localScale;
		
		instantiatedLabelRect.localScale = new Vector3(0, 0, 0);
		
		float moveDifference = -10f;
		
		if(Mathf.Approximately(Camera.main.transform.eulerAngles.z, 180))
		{
			instantiatedMissLabel.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 180);
			moveDifference *= -1;
		}
		
		LeanTween.scale(instantiatedLabelRect, scale, (float)0.3).setEase(LeanTweenType.easeOutBack);
		
		//move
		LeanTween.move(instantiatedLabelRect, instantiatedLabelRect.anchoredPosition + new Vector2(0f, moveDifference), 0.5f).setEase(LeanTweenType.easeOutQuint);
		
		// A 4° wobble over 0.1 s, played six times in total (the first run plus five repeats),
		// then the label fades and drops 40 units after 0.75 s.
		LeanTween.rotateAroundLocal(instantiatedLabelRect, Vector3.forward, 4f, 0.1f).setEase(LeanTweenType.easeShake).setRepeat(5);
		
		//fadeout and additional move
		LeanTween.textAlpha(instantiatedLabelRect, 0f, (float)0.3).setDelay(0.75f);
		LeanTween.move(instantiatedLabelRect, instantiatedLabelRect.anchoredPosition + new Vector2(0f, -40), (float)0.3).setDelay(0.75f).setEase(LeanTweenType.easeInQuint);
		
		if(!Camera.main.GetComponent<Record>().scoreActive)
				instantiatedMissLabel.GetComponent<Text>().enabled = false;
	}
	
	void AchievementTweens(Transform tweenTransform)
	{
		tweenTransform.gameObject.SetActive(true);
		RectTransform rectTransform = tweenTransform.GetComponent<RectTransform>();
		
		Vector3 rectTransformScale = rectTransform.localScale;
		float startScaleMultiplier = 6f;
		
		// The element starts at six times its size and snaps back to its original scale in 0.3 s
		// while fading in. It holds for 0.4 s, then fades over 0.3 s and rises 100 units, starting
		// 0.05 s after the fade.
		rectTransform.localScale = new Vector3(startScaleMultiplier, startScaleMultiplier, startScaleMultiplier);
		
		float moveDifference = 15f;
		float moveDifference2 = 100f;
		
		//for backside rotation of camera
		if(Mathf.Approximately(Camera.main.transform.eulerAngles.z, 180))
		{
			rectTransform.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 180);
			moveDifference *= -1;
			moveDifference2 *= -1;
			// When the camera is rolled 180°, the element is flipped, its movement inverted and
			// its world position shifted up by 250.
			rectTransform.transform.position += new Vector3 (0, 250, 0);
		}
		
		float tween1Time = 0.3f;
		float tween2Time = 0.3f;
		
		//start animations
		LeanTween.scale(rectTransform, rectTransformScale, tween1Time).setEase(LeanTweenType.easeOutExpo);
		LeanTween.textAlpha(rectTransform, 1f, tween1Time).setEase(LeanTweenType.easeOutQuart);
		
		float waitInterval = 0.4f;
		
		LeanTween.textAlpha(rectTransform, 0f, tween2Time).setDelay(tween1Time + waitInterval);
		LeanTween.move(rectTransform, rectTransform.anchoredPosition + new Vector2(0f, moveDifference2), tween2Time).
			setEase(LeanTweenType.easeInQuint).setDelay(tween1Time + waitInterval + 0.05f);
	}
	
	public IEnumerator ShowAchievement(string achievementNameTxt, string achievementPointsTxt)
	{			
		//sound
		Utils.FSound("achievement");
		
		//prefab instantiation
		coroutineDone = false;

		GameObject achievementPanel = Instantiate(achievementPanelPrefab);
		
		achievementPanel.SetActive(true);
		elementsToDestroy.Add(achievementPanel.gameObject);
		Destroy(achievementPanel, 4);
		
		// worldPositionStays is false, so the panel keeps its prefab-local layout inside the
		// container.
		achievementPanel.transform.SetParent(transform.Find("AchievementContainer"), false);
	
		achievementNameTxt = Utils.LocalizedCombo(achievementNameTxt);
		Transform achievementName = achievementPanel.transform.Find("Name");
		achievementName.GetComponent<Text>().text = achievementNameTxt;
		Transform achievementPoints = achievementPanel.transform.Find("Points");
		achievementPoints.GetComponent<Text>().text = achievementPointsTxt;
		
		//special font
		if(S_Locals.instance.stiffStaffReplacement != null)
		{
			achievementName.GetComponent<Text>().font = S_Locals.instance.stiffStaffReplacement;
			achievementName.GetComponent<Text>().fontSize = 30;
			achievementPoints.GetComponent<Text>().font = S_Locals.instance.stiffStaffReplacement;
			achievementPoints.GetComponent<Text>().fontSize = 30;
		}
		
		if(!Camera.main.GetComponent<Record>().hudActive)
		{
			achievementName.GetComponent<Text>().enabled = false;
			achievementPoints.GetComponent<Text>().enabled = false;
		}
		
		// Both texts start fully transparent. AchievementTweens fades them in.
		achievementName.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0f);
		achievementPoints.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0f);

		//title
		if(achievementPanel != null)
			AchievementTweens(achievementName);
		
		yield return new WaitForSeconds(0.1f);
		
		//points
		if(achievementPanel != null)
			AchievementTweens(achievementPoints);

		// The flag is released 0.9 s after the start, while the panel lives for 4 s, so the next
		// achievement can begin while this one is still fading.
		yield return new WaitForSeconds(0.8f);
			
		coroutineDone = true;
	}
	
	public IEnumerator ShowAchievementStart(string achievementNameTxt, string achievementPointsTxt, float achievementPointsMultiplied, int deathsNumber)
	{
		while(!coroutineDone)
		{
			// Polls every 0.1 s until no achievement is animating.
			yield return new WaitForSeconds(0.1f);
		}
		
		// The achievement is shown, and its points added (truncated to int), only if play is still
		// running and no death has happened since the caller captured the death count.
		// Achievements queued before a death are dropped.
		if(GM.Instance.getState() == GM.States.play && deathsNumber == AM.Instance.Deaths())
		{
			StartCoroutine(ShowAchievement(achievementNameTxt, achievementPointsTxt));
			GM.Instance.changeStageScore((int)achievementPointsMultiplied);
		}		
	}
	
	public IEnumerator ShowHeadshot(string headshotNameTxt)
	{	
		//prefab instantiation
		GameObject headshotPanel = Instantiate(headshotPanelPrefab);
		
		headshotPanel.SetActive(true);
		elementsToDestroy.Add(headshotPanel);
		// The headshot panel removes itself after 4 s.
		Destroy(headshotPanel, 4);
		
		headshotPanel.transform.SetParent(transform.Find("HeadshotContainer"), false);
		
		headshotPanel.transform.Find("Name").GetComponent<Text>().text = headshotNameTxt;
		
		//special font
		if(S_Locals.instance.stiffStaffReplacement != null)
		{
			headshotPanel.transform.Find("Name").GetComponent<Text>().font = S_Locals.instance.stiffStaffReplacement;
			headshotPanel.transform.Find("Name").GetComponent<Text>().fontSize = 30;
		}
		
		if(!Camera.main.GetComponent<Record>().hudActive)
		{
			headshotPanel.transform.Find("Name").GetComponent<Text>().enabled = false;
		}
		
		headshotPanel.gameObject.SetActive(true);
		
		RectTransform headshotPanelRect = headshotPanel.transform.Find("Name").GetComponent<RectTransform>();
		
		Vector3 headshotPanelRectStartScale = headshotPanelRect.localScale;
		float headshotPanelDifference = 50f;
		
		if(Mathf.Approximately(Camera.main.transform.eulerAngles.z, 180))
		{
			headshotPanel.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 180);
			headshotPanelDifference *= -1;
			headshotPanel.transform.position += new Vector3 (0, 250, 0);
		}
		
		// The label pops in from zero scale over 0.4 s, then fades over 1.6 s while rising 50
		// units, or dropping when the camera is rolled 180°.
		headshotPanelRect.localScale = new Vector3(0, 0, 0);
		
		LeanTween.scale(headshotPanelRect, headshotPanelRectStartScale, (float)0.4).setEase(LeanTweenType.easeOutBack);
		
		LeanTween.textAlpha(headshotPanelRect, 0f, (float)1.6).setDelay(0.4f);
		LeanTween.move(headshotPanelRect, headshotPanelRect.anchoredPosition + new Vector2(0f, headshotPanelDifference), (float)1.6).setDelay(0.4f).setEase(LeanTweenType.easeInQuint);
		
		yield return new WaitForSeconds((float)0.05);
	}
	
	//Miss
	
	private void RestoreMiss()
	{	
		// Called by Invoke after a miss, and by Update on death or a stage change. It hides the
		// panel, restores the cached layout, stops its tweens and resets the count.
		missPanel.SetActive(false);
		
		missPanelRect.localScale = missPanelStartScale;
		missPanelRect.anchoredPosition = missPanelStartPosition;
		missText.color = missNameStartColor;
		
		LeanTween.cancel(missPanelRect.gameObject);
		LeanTween.cancel(missName.gameObject);
		
		misses = 0;
	}
	
	public IEnumerator ShowMiss()
	{
		misses++;

		// Each miss cancels the pending RestoreMiss and schedules it again noLichtTime later. So a
		// third miss, which triggers NoLicht and the voice line, needs each miss to follow the
		// previous one within that window. Counts above 3 change nothing on screen.
		if(misses >= 1 && misses <= 3)
		{	
			Camera.main.GetComponent<CameraScript>().LichtgodFace(misses);
		
			if(misses == 1)
				missText.text = "2 fails left";
		
			if(misses == 2)
				missText.text = "1 fail left";
			else if(misses == 3)
			{
				missText.text = "uber fail!";
				
				Utils.Speer().GetComponent<Speer>().NoLicht("miss");
				
				Utils.FVO("nein");
			}
			
			//animations
			missPanel.SetActive(true);
			
			LeanTween.cancel(missPanelRect.gameObject);
			LeanTween.cancel(missName.gameObject);
			
			//scale
			missPanelRect.localScale = new Vector3(0f, 0f, 0f);
			LeanTween.scale(missPanelRect, missPanelStartScale, (float)0.5).setEase(LeanTweenType.easeOutElastic);
			
			//fade out
			missText.color = missNameStartColor;
			// With noLichtTime at 2, the text fades from 0.5 s to 2 s, and the panel slides down
			// 100 units from 1.8 s to 2 s, ending as RestoreMiss runs.
			LeanTween.textAlpha(missName, 0f, noLichtTime - 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeInExpo);
			
			//movement
			missPanelRect.anchoredPosition = missPanelStartPosition;
			LeanTween.move(missPanelRect, missPanelRect.anchoredPosition - new Vector2(0f, 100), (float)0.2).setEase(LeanTweenType.easeInQuint).setDelay(noLichtTime - 0.2f);
			
			//restore
			CancelInvoke("RestoreMiss");
			Invoke("RestoreMiss", noLichtTime);
		}
		
		yield return new WaitForSeconds((float)0.05);
	}
	
	public IEnumerator EndCoroutine(float time)
	{
		yield return new WaitForSeconds(time);
		
		// After the wait, control passes to the EndMenu component. The HUD hides the multiplier
		// and the X, and turns off its whole Canvas.
		GameObject endMenu = GameObject.Find("EndMenu").gameObject;
		
		endMenu.GetComponent<EndMenu>().enabled = true;
		
		x.gameObject.SetActive(false);
		multi.gameObject.SetActive(false);
		
		GetComponent<Canvas>().enabled = false;
	}
	

	private void Update() 
	{	
		// Each overlay's fill mirrors PM's relative cooldown for the matching slot.
		powerup0.transform.Find("Overlay").GetComponent<Image>().fillAmount = PM.Instance.getRelativeCooldownTime(0);
		powerup1.transform.Find("Overlay").GetComponent<Image>().fillAmount = PM.Instance.getRelativeCooldownTime(1);
		powerup2.transform.Find("Overlay").GetComponent<Image>().fillAmount = PM.Instance.getRelativeCooldownTime(2);

		// The total is zero-padded to seven digits, for example 1234 becomes "0001234". A total
		// above 9999999 produces a longer string, and only its first seven characters are shown.
		currentScore = (GM.Instance.getStageScore() + GM.Instance.getLevelScore()).ToString("D7");
		
		if(lastScore != currentScore)
		{
				score0.text = currentScore[0].ToString();
				score1.text = currentScore[1].ToString();
				score2.text = currentScore[2].ToString();
				score3.text = currentScore[3].ToString();
				score4.text = currentScore[4].ToString();
				score5.text = currentScore[5].ToString();
				score6.text = currentScore[6].ToString();
		
		lastScore = currentScore;
		}
		
		currentState = GM.Instance.getState();
		
		// Runs once on the frame play turns into death. It starts the delayed revenge panel,
		// resets the miss panel and destroys every spawned label that still exists. Destroyed
		// entries compare equal to null and are skipped.
		if(currentState == GM.States.death && lastState == GM.States.play)
		{	
			//Failed Stage
			
			StartCoroutine(Activate(revengePanel));
			
			RestoreMiss();
			
			for (int i = 0; i < elementsToDestroy.Count; i++)
			{
    			if(elementsToDestroy[i] != null)
            		Destroy(elementsToDestroy[i]);
			}
		}
		else if(currentState == GM.States.moveStage && lastState == GM.States.play)
		{
			RestoreMiss();
			Utils.Speer().GetComponent<Speer>().RestoreNoLicht();
		}
		
		if(currentState == GM.States.death)
		{
			// Revenge triggers on release of the Stretch button or InControl's Action1. It needs
			// revengeEnabled and an unpaused game, and in trailer builds also a trailer that has
			// not started.
			if(Input.GetButtonUp("Stretch") || InputManager.ActiveDevice.Action1.WasReleased)
			{
				if(revengeEnabled && GM.Instance.isPaused() == false)
				{
					if(!ControllerManager.Instance.getTrailerBuild())
					{
						OnClickRevenge();
					}
					else
					{
						if(!FullscreenPlayer.Instance.trailerStarted)
						{
							OnClickRevenge();
						}
					}
				}
			}
		}
		
		// Stored last, so the next frame's transition checks compare against this frame's state.
		lastState = currentState;
	}
}
