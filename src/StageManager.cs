/*
 * Runs stage flow for a level as a singleton that persists across scene loads. Awake picks the
 * start stage from the saved slot when Utils.LoadStageDataCondition allows it. On each scene start
 * or load, SetupStageGeneral places the camera and sends StartStageSetup to the background.
 * MoveStageTrigger waits, switches to the "moveStage" state and sends ChangeStageN to the
 * background. AfterMoveStage advances the stage id, settles scores, restarts spawning, restores
 * the player and saves. The moveStageInvoked flag links these: the trigger sets it, and setup or
 * AfterMoveStage clears it, which cancels a pending move.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageManager : MonoBehaviour
{
    /// <summary>
    /// For stage 5 or 6, a ChangeStage message is sent only when the current level is in the
    /// matching list. For example, stage 6 moves on only in "5.1" and "6.3". Stages 1 to 4 move on
    /// in every level.
    /// </summary>
    List<string> changeStageTo5 = new List<string> { "1.1", "2.1", "3.1", "4.1", "5.1", "6.1", "6.2", "6.3" };
    List<string> changeStageTo6 = new List<string> { "5.1", "6.3" };
    public int startStage;
    public int lengthStage;
    public Transform startPointsAtStage;
    GameObject bossNameDescription;
    GameObject speer;
    GameObject player;
    public GameObject stageNumberPrefab;

    public GameObject bossNamePrefab;

    public bool moveStageInvoked;

    bool levelEnded;

    public TutorialTouch tutorialTouch;

    /// <summary>
    /// Set on a second copy destroyed in Awake, so its OnLevelWasLoaded skips setup.
    /// </summary>
    bool duplicated;
    /// <summary>
    /// Marks that a power tutorial is running, so the next ShowLearnPowerLogic call with no power
    /// left resumes play.
    /// </summary>
    bool learningPowers;

    private static StageManager _instance;
    /// <summary>
    /// Finds the manager lazily and marks it to persist across loads on every access.
    /// </summary>
    public static StageManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<StageManager>();
            DontDestroyOnLoad(_instance.gameObject);
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
            // The saved stage number is used only when LoadStageDataCondition accepts it for the
            // saved level and plus flag; otherwise the run starts at stage 1.
            lengthStage = 0;
            startStage = 1;
            if (startStage <= 1)
            {
                int stage = PM.Instance.getAllSlotFields().stageData.stageNumber;
                if (Utils.LoadStageDataCondition(PM.Instance.getAllSlotFields().stageData.levelName, stage, PM.Instance.getAllSlotFields().stageData.isPlus))
                {
                    startStage = stage;
                }
                else
                {
                    startStage = 1;
                }
            }
            GM.Instance.setStageId(startStage);
            //Call this if we want player placed to procentural place.
            GetComponent<SpawnSystem>().SetDefaultPlayerPlace();

            // The main-object table is initialized if needed, and this object is registered as
            // "StartPointsAtStage" only when that slot is empty.
            if (!GM.Instance.ContainsKeyMainObject("StartPointsAtStage"))
            {
                GM.Instance.InitializeMainObjects();
            }
            if (GM.Instance.getMainObject("StartPointsAtStage") == null)
            {
                GM.Instance.setMainObject("StartPointsAtStage", this.gameObject);
            }
        }
        else if (this != _instance)
        {
            Destroy(this.gameObject);
            duplicated = true;
        }
        // This runs for duplicates too, before they are destroyed at frame end.
        GM.Instance.setState("play");
    }

    private void SetupStageGeneral()
    {
        moveStageInvoked = false;

        GM.Instance.resetActiveObstacles();

        GameObject cam = Camera.main.gameObject;
        // The camera point name is built from the level and stage id. For example, level "6.3" at
        // stage 2 gives "6.3/Camera2".
        cam.transform.position = startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera" + GM.Instance.getStageId().ToString()).position;

        // The background receives the stage id as StartStageSetup's int argument.
        Utils.Background().SendMessage("StartStageSetup", (GM.Instance.getStageId()));

        tutorialTouch = transform.Find("TutorialTouch").GetComponent<TutorialTouch>();
    }
    private void OnLevelWasLoaded() //Call after scene loads
    {
        moveStageInvoked = false;

        if (!duplicated)
        {
            SetupStageGeneral();
        }
    }
    void Start()
    {
        SetupStageGeneral();
        ShowLearnPowerLogic();
    }
    /// <summary>
    /// Shows power learning tutorial.
    /// </summary>
    public void ShowLearnPowerLogic()
    {
        // This runs only on non-boss stages once the main tutorial is done.
        if (!GM.Instance.isBossStage() && PM.Instance.isTutorialCompleted())
        {
            var powerToLearn = PM.Instance.getPowerToLearn();
            if (powerToLearn == null)
            {
                InstantiateStageNumber(GM.Instance.getStageId());
                if (learningPowers)
                {
                    GM.Instance.setState("play");
                    GetComponent<NewSpawnManager>().PoolStartStageRoutine();

                    if (tutorialTouch.gameObject.activeSelf)
                    {
                        tutorialTouch.gameObject.SetActive(false);
                    }

                    learningPowers = false;
                }

            }
            else
            {
                learningPowers = true;

                // The "moveStage" state holds play while the power tutorial runs; the branch above
                // restores "play" and restarts spawning when no power remains.
                GM.Instance.setState("moveStage");
                GM.Instance.startTutorial();
                tutorialTouch.gameObject.SetActive(true);
                StartCoroutine(tutorialTouch.LearnNewPower(powerToLearn));
            }
        }
    }
    public IEnumerator MoveStageTrigger(float delay)
    {
        // The flag is set before waiting, so anything that clears it during the delay cancels the
        // move.
        moveStageInvoked = true;
        yield return new WaitForSeconds(delay);
        if (moveStageInvoked && GM.Instance.getState() != GM.States.death)
        {
            GM.Instance.setState("moveStage");

            // The player and spear move to the "PlayerMoveStage" layer, with the spear at order 11
            // so it draws over the player at 10. SetPlayer restores the "Player" layer afterwards.
            Utils.Player().GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
            Utils.Player().GetComponent<Renderer>().sortingOrder = 10;
            Utils.Speer().GetComponent<Renderer>().sortingLayerName = "PlayerMoveStage";
            Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;

            Utils.Player().GetComponent<SkeletonAnimation>().skeleton.SetSlotsToSetupPose();

            // Only stage ids 1 to 6 send a message, and 5 and 6 only for the listed levels. Any
            // other stage enters "moveStage" with no ChangeStage message sent.
            if (GM.Instance.getStageId() == 1)
            {
                Utils.Background().SendMessage("ChangeStage1");
            }
            else if (GM.Instance.getStageId() == 2)
            {
                Utils.Background().SendMessage("ChangeStage2");
            }
            else if (GM.Instance.getStageId() == 3)
            {
                Utils.Background().SendMessage("ChangeStage3");
            }
            else if (GM.Instance.getStageId() == 4)
            {
                Utils.Background().SendMessage("ChangeStage4");
            }
            else if (GM.Instance.getStageId() == 5 && changeStageTo5.Contains(Utils.CurrentLevel()))
            {
                Utils.Background().SendMessage("ChangeStage5");
            }
            else if (GM.Instance.getStageId() == 6 && changeStageTo6.Contains(Utils.CurrentLevel()))
            {
                Utils.Background().SendMessage("ChangeStage6");
            }
        }
    }

    void Update()
    {
    }
    //Extra logic needed to triggers of the levels
    public void AfterMoveStageExceptions()
    {
        // Only stage "3.1_3" gets an extra camera shake after a stage move.
        if (Utils.CurrentLevelStage() == "3.1_3")
        {
            //Put shake to camera here
            Camera.main.GetComponent<CameraScript>().DoBossShake(12.0f, 0.08f, Vector3.zero);
        }
    }

    void SetPlayer(bool bossStart)
    {
        // The player is unparented first. Its skeleton is reset to setup pose unless a boss start
        // keeps the current pose.
        Utils.Player().transform.parent = null;
        if (!bossStart)
        {
            Utils.Player().GetComponent<SkeletonAnimation>().skeleton.SetToSetupPose();
        }
        startPointsAtStage.GetComponent<SpawnSystem>().SetDefaultPlayerPlace();

        Utils.Player().GetComponent<Renderer>().sortingLayerName = "Player";
        Utils.Player().GetComponent<Renderer>().sortingOrder = 10;
        Utils.Speer().GetComponent<Renderer>().sortingLayerName = "Player";
        Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;

        Utils.Speer().GetComponent<Speer>().ScaleTrajectory();
        AfterMoveStageExceptions();
        Camera.main.GetComponent<CameraScript>().OffColliderDistance();
    }

    public void InstantiateStageNumber(int stage)
    {
        GameObject stageNumber = Instantiate(stageNumberPrefab);
        stageNumber.transform.SetParent(Camera.main.transform);

        // If the camera is rolled to 180 degrees, the label is turned to match, so it reads
        // upright on screen.
        if (Mathf.Approximately(Camera.main.transform.eulerAngles.z, 180f))
        {
            stageNumber.transform.eulerAngles = new Vector3(stageNumber.transform.eulerAngles.x, stageNumber.transform.eulerAngles.y, 180f);
        }
        
        // z = 1 puts the label just in front of the camera. Scaling x and y by the camera size
        // multiplier keeps it the same size on screen.
        stageNumber.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
        float cameraSizeMultiplier = Camera.main.GetComponent<CameraScript>().GetCameraSizeMultiplier(Utils.CurrentLevelStage());
        stageNumber.transform.localScale = new Vector3(cameraSizeMultiplier, cameraSizeMultiplier, 1.0f);

        SkeletonAnimation stageNumberSkeleton = stageNumber.GetComponent<SkeletonAnimation>();
        stageNumberSkeleton.state.SetAnimation(0, "number on", false);
        // The attachments are named after the number. Stage 3, for example, uses "3" and "3o" for
        // the overlay.
        stageNumberSkeleton.skeleton.SetAttachment("stage_number", stage.ToString());
        stageNumberSkeleton.skeleton.SetAttachment("stage_number_overlay", stage.ToString() + "o");

        Destroy(stageNumber, 7.0f);
    }
    public IEnumerator InstantiateBossName(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        GameObject bossName = Instantiate(bossNamePrefab);
        Vector3 bossNameLocalStartScale = bossName.transform.localScale;
        bossName.transform.SetParent(Camera.main.transform);
        bossName.transform.localPosition = Camera.main.transform.Find("BossNamePosition").localPosition;
        float cameraSizeMultiplier = Camera.main.GetComponent<CameraScript>().GetCameraSizeMultiplier(Utils.CurrentLevelStage());
        // The prefab's own scale is kept and multiplied by the camera multiplier. For example, a
        // start scale of (2, 2, 1) with multiplier 1.5 gives (3, 3, 1).
        bossName.transform.localScale = Vector3.Scale(new Vector3(cameraSizeMultiplier, cameraSizeMultiplier, 1.0f), bossNameLocalStartScale);

        SkeletonAnimation bossNameSkeleton = bossName.GetComponent<SkeletonAnimation>();

        bossNameSkeleton.state.SetAnimation(0, Utils.CurrentEpisode() + " boss name", false);
        bossNameSkeleton.state.Event += BossNameEvent;

        bossNameDescription = bossName.transform.Find("BossDescription").gameObject;

        // The description text is set from localized strings for every episode except "4".
        if (Utils.CurrentEpisode() != "4")
        {
            bossNameDescription.GetComponent<TMPro.TextMeshPro>().text = S_Locals.instance.GetCurrentLanguageString("txt_boss" + Utils.CurrentEpisode());
        }

        Destroy(bossName, 7.0f);

        // The boss panel is activated 5 s after the name appears, before the name object is
        // destroyed at 7 s.
        yield return new WaitForSeconds(5.0f);
        HUD.Instance.ActivateBossPanel();
    }
    public void BossNameEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // Spine events in the boss name animation are matched by name: the three line events play
        // sounds, and the description events fade its text in or out over 0.66 s.
        if (e.ToString() == "1 line sfx")
        {
            Utils.FSound("text boss 1");
        }
        else if (e.ToString() == "2 line sfx")
        {
            Utils.FSound("text boss 2");
        }
        else if (e.ToString() == "3 line sfx")
        {
            Utils.FSound("text boss 3");
        }
        else if (e.ToString() == "boss description appearing")
        {
            bossNameDescription.SetActive(true);
            Utils.TextMeshFadeBasic(bossNameDescription, 0.0f, 1.0f, 0.66f);
        }
        else if (e.ToString() == "boss description disappearing")
        {
            Utils.TextMeshFadeBasic(bossNameDescription, 1.0f, 0.0f, 0.66f);
        }
    }

    public void AfterMoveStage(bool bossStart)
    {
        moveStageInvoked = false;
        // The stage id is increased first, so every later check sees the new stage.
        GM.Instance.increaseStageId();
        GM.Instance.resetActiveObstacles();
        // With bossStart the state is left unchanged, not set to "play".
        if (!bossStart)
        {
            GM.Instance.setState("play");
        }
        if (!GM.Instance.isBossStage())//This manipulations are for 6.3_7 not to interrupt spawning
        {
            GetComponent<NewSpawnManager>().PoolStartStageRoutine();
            InstantiateStageNumber(GM.Instance.getStageId());//position is set in stageNumber prefab.
        }

        // In hardcore mode, except at "6.3_6", stage score is folded into level score only on
        // reaching a boss stage, which is also recorded for the HUD. In other modes, or at
        // "6.3_6", it is folded in after every stage.
        if (!(Utils.CurrentLevelStage() == "6.3_6") && GM.Instance.getMode()==GM.Modes.hardcore)
        {
            if (GM.Instance.isBossStage())
            {
                HUD.Instance.BossStageReached = GM.Instance.getStageId();
                GM.Instance.changeLevelScore(GM.Instance.getStageScore());
                GM.Instance.resetStageScore();
            }
        }
        else
        {
            GM.Instance.changeLevelScore(GM.Instance.getStageScore());
            GM.Instance.resetStageScore();
        }

        //Reset active speering list
        Utils.Speer().GetComponent<Speer>().ResetBulletList();

        if (!GM.Instance.isBossStage())
        {
            // Powers are reset only when the new stage is not a boss stage.
            StartCoroutine(PM.Instance.ResetAllPowersAfterStage());
        }
        SetPlayer(bossStart);
         
        // Stage data is saved for every stage except "6.3_6" and "6.3_7".
        if (!(Utils.CurrentLevelStage() == "6.3_6")&& !(Utils.CurrentLevelStage() == "6.3_7"))
        {
            AM.Instance.SaveStageData();
        }
    }
}
