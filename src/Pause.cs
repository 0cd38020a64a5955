/*
 * Runs the in-game pause menu. The pause key, the touch back button or loss of application focus
 * opens it: time stops at scale 0, the HUD canvas is pointed at Camera.main, camera shaders and a
 * music filter come on. Resume undoes each of these steps. A three-value state decides what input
 * does, and both Update and OnTouchBackMobile use it to go into pause or one step back out. Start
 * finds the buttons by child path, picks the pad/TV or mouse layout and wires the listeners, and
 * OnApplicationFocus waits until Start has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using InControl;
using Noodle;

public class Pause : MonoBehaviour
{
    /// <summary>
    /// The "Background" child that holds the menu; OnPauseEnter and ExitControls show it,
    /// OnClickResume and OnClickControls hide it.
    /// </summary>
    GameObject pausePanel;

    /// <summary>
    /// The root's "Loading" object; its Loading component loads the Map scene, and its
    /// objectivePause flag blocks pausing on focus loss.
    /// </summary>
    GameObject loadBackground;

    /// <summary>
    /// Start finds map, reload and resume by child path under "Background/Frame".
    /// </summary>
    Button map, resume, reload,controls;

    public EventSystem eventSystem;

    EndMenu endMenu;

    /// <summary>
    /// Which input layer is live: UnPaused lets the pause key open the menu, Main handles menu
    /// navigation, and Controls routes back to the menu.
    /// </summary>
    enum State
    {
        Controls,
        Main,
        UnPaused
    }

    /// <summary>
    /// Start replaces this with the "Background/Frame/Controls" child, whatever the inspector set.
    /// </summary>
    public GameObject controlsPanel;

    Button backMobile;

    /// <summary>
    /// OnPauseEnter saves the HUD canvas camera here before pointing the canvas at Camera.main, and
    /// OnClickResume puts it back.
    /// </summary>
    Camera currentHudCamera;

    /// <summary>
    /// Set at the end of Start; until then OnApplicationFocus ignores focus loss, because endMenu
    /// and loadBackground are still unset.
    /// </summary>
    bool pauseIsInitialized = false;

    State currentState;


    void Awake()
    {
        // All scenes except LE1 level ones need to disable Pause
        if (Application.loadedLevelName == "Map" || Application.loadedLevelName == "Menu"  || Application.loadedLevelName == "Story")
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Loads the Map scene through the Loading component on loadBackground.
    /// </summary>
    void OnClickMap(){
        
        Utils.FSound("button press");
        loadBackground.GetComponent<Loading>().LoadScene("Map");
    }

    /// <summary>
    /// Swaps the menu for the controls panel, calling Initialize before Activate on every open. The
    /// state switch makes Escape or B return through ExitControls.
    /// </summary>
    void OnClickControls(){
        Utils.FSound("button press");
        pausePanel.SetActive(false);
        controlsPanel.SetActive(true);
        controlsPanel.GetComponent<Controls>().Initialize();
        controlsPanel.GetComponent<Controls>().Activate();
        currentState = State.Controls;
    }

    /// <summary>
    /// Returns from the controls panel to the main menu and puts the selection back on the controls
    /// entry.
    /// </summary>
    void ExitControls(){
        Utils.FSound("go back");
        pausePanel.SetActive(true);
        controlsPanel.SetActive(false);
        Utils.SelectOption(eventSystem,controls.gameObject);
        currentState = State.Main;
    }

    /// <summary>
    /// Undoes OnPauseEnter: background off, pause touch button enabled again, HUD camera restored,
    /// threshold 0, back prompt hidden, shaders off, time scale 1, music filter out. On mouse the
    /// cursor is hidden and locked again. An active super heiss is ended with a 0 argument, and
    /// Speer releases its fingers.
    /// </summary>
    void OnClickResume(){
        //Allows pause after resuming
        HUD.Instance.transform.Find("PauseBackground").gameObject.SetActive(false);;
        HUD.Instance.transform.Find("PlayerBar/PauseTouch").GetComponent<Button>().interactable = true;
        Utils.FSound("button press");
        GM.Instance.setPause(false);
        HUD.Instance.gameObject.GetComponent<Canvas>().worldCamera = currentHudCamera;
        Utils.SetStateThresholdValue(0);
        Utils.DeactivatePromptBack(transform);
        Camera.main.GetComponent<CameraScript>().ActivateShaders(false);
        eventSystem.SetSelectedGameObject(null);

        pausePanel.gameObject.SetActive(false);
        // Scaled time runs again, so physics and scaled waits resume.
        Time.timeScale = 1;
        AudioManager.Instance.GetComponent<MusicManager>().PauseFilter("out");
        if (!ControllerManager.Instance.getPad())
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        currentState = State.UnPaused;
        if (GM.Instance.getSuperHeiss())
        {
            StartCoroutine(Utils.Speer().GetComponent<Speer>().EndSuperHeiss(0));
        }
        Utils.Speer().GetComponent<Speer>().ReleaseFingers(true);
    }

    /// <summary>
    /// Public entry point for pausing. It stores the HUD canvas camera before retargeting it, so it
    /// has to run before OnClickResume restores that camera.
    /// </summary>
    public void OnPauseEnter()
    {
        
        HUD.Instance.transform.Find("PauseBackground").gameObject.SetActive(true);
        HUD.Instance.transform.Find("PlayerBar/PauseTouch").GetComponent<Button>().interactable = false;
        controlsPanel.GetComponent<ControlsMobile>().InitializeControlsMobile();
        currentHudCamera = HUD.Instance.gameObject.GetComponent<Canvas>().worldCamera;
        HUD.Instance.gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        GM.Instance.setPause(true);
        Utils.SetStateThresholdValue(.5f);
        Utils.ActivatePromptBack(transform);
        Camera.main.GetComponent<CameraScript>().ActivateShaders(true);
        // Reload is disabled while GM is in moveStage or the stage's StageManager has
        // moveStageInvoked set; otherwise it is enabled.
        reload.interactable = GM.Instance.getState() == GM.States.moveStage || Utils.StartPointsAtStage().GetComponent<StageManager>().moveStageInvoked? false : true;
        AudioManager.Instance.GetComponent<MusicManager>().PauseFilter("in");

        pausePanel.SetActive(true);
        // Starts the SensitivityY animator on layer 0 at normalized time 0.35 of "Button_move".
        controlsPanel.transform.Find("SensitivityY").GetComponent<Animator>().Play("Button_move",0,0.35f);

        // Freezes scaled time. Update still runs, so menu input keeps working.
        Time.timeScale = 0;
        if (!ControllerManager.Instance.getPad())
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            // On pad, Resume gets the first selection so Action1 can act at once; mouse users get
            // a free cursor instead.
            Utils.SelectOption(eventSystem,resume.gameObject);
        }
        currentState = State.Main;
    }

    /// <summary>
    /// Resumes first so time, camera and cursor are restored, then counts a "suicide" death and
    /// restarts through the HUD's revenge handler.
    /// </summary>
    void OnClickReload()
    {
        OnClickResume();
            AM.Instance.IncreaseDeathCount("suicide");
            HUD.Instance.OnClickRevenge();
        
    }

    public void DeselectAll(){
        eventSystem.SetSelectedGameObject(null);
        Utils.FSound("button highlight");
    }

    /// <summary>
    /// Writes the three objective labels. The hardcore flag comes from PM's mode string, and the
    /// plus flag comes from PM.isPlus.
    /// </summary>
    void FillObjectives(){

        bool hardcore = false;

        if (PM.Instance.getMode() == "hardcore")
        {
            hardcore = true;
        }

        transform.Find("Background/Frame/Objectives/1/Text").GetComponent<Text>().text = Utils.GetObjectiveName(1, hardcore, PM.Instance.isPlus());
        transform.Find("Background/Frame/Objectives/2/Text").GetComponent<Text>().text = Utils.GetObjectiveName(2, hardcore, PM.Instance.isPlus());
        transform.Find("Background/Frame/Objectives/3/Text").GetComponent<Text>().text = Utils.GetObjectiveName(3, hardcore, PM.Instance.isPlus());
    }

    /// <summary>
    /// Moves the pad selection by direction (-1 up, +1 down) through the interactable buttons in
    /// the order reload, map, then resume or controls. Example: all three are listed and resume is
    /// selected, so the index is 2; adding +1 gives 3, which NextInListRotating maps into the
    /// three-entry list.
    /// </summary>
    void MenuPadDecision(int direction){

        Utils.FSound("button highlight");

        List<GameObject> tempList = new List<GameObject>();

        if (reload.interactable)
        {
            tempList.Add(reload.gameObject);
        }
        if (map.interactable)
        {
            tempList.Add(map.gameObject);
        }
        // Resume is only in the cycle on pad and Controls only on mouse, matching which of them
        // Start made visible. Controls is never assigned in this class, so the mouse branch skips
        // it while it is unset.
        if (ControllerManager.Instance.getPad())
        {
            if(resume.interactable)
                tempList.Add(resume.gameObject);
        }
        else
        {
            if(controls != null && controls.interactable)
                tempList.Add(controls.gameObject);
        }

        // This is -1 when the current selection is not in the list, so moving down starts from
        // index 0.
        int index = tempList.IndexOf(eventSystem.currentSelectedGameObject);

        index += direction;

        Utils.SelectOption(eventSystem, tempList[Utils.NextInListRotating(index, tempList.Count)]);
    }

	/// <summary>
	/// All lookups go by child path. Pad or TV shows Resume and hides the controls panel, and mouse
	/// does the reverse. Listeners are added here, once per Start.
	/// </summary>
	void Start () {
        GM.Instance.setMainObject("EndMenu", this.transform.root.gameObject);
        map = transform.Find("Background/Frame/Main Menu").GetComponent<Button>();
        reload = transform.Find("Background/Frame/Reload").GetComponent<Button>();
        resume = transform.Find("Background/Frame/Resume").GetComponent<Button>();

        controlsPanel = transform.Find("Background/Frame/Controls").gameObject;

        if (ControllerManager.Instance.getPad() || NoodleNewsManager.Instance.IsTV())
        {
            resume.gameObject.SetActive(true);
            controlsPanel.gameObject.SetActive(false);
        }
        else
        {
            resume.gameObject.SetActive(false);
            controlsPanel.gameObject.SetActive(true);

        }
        
        // Localization key for the Reload label; GM's hardcore mode switches it to the level
        // variant.
        string retryText = "txt_pauseReloadStage";
        if (GM.Instance.getMode()== GM.Modes.hardcore)
        {
            retryText = "txt_pauseReloadLevel";
        }
        reload.transform.Find("Text").GetComponent<LocalizedText>().RequestLocalization(retryText);
        

        pausePanel = transform.Find("Background").gameObject;
        loadBackground = transform.root.Find("Loading").gameObject;

        endMenu = this.transform.parent.GetComponent<EndMenu>();

        map.onClick.AddListener(() => { OnClickMap(); });
        resume.onClick.AddListener(() => { OnClickResume(); });
        reload.onClick.AddListener(() => { OnClickReload(); });
        // Overrides any inspector value with the scene object named "EventSystem".
        eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

        Utils.ActivateEventSystem(ControllerManager.Instance.getPad(), eventSystem);

        FillObjectives();

        currentState = State.UnPaused;

        // On pad or TV the touch back button is hidden; otherwise it is wired to
        // OnTouchBackMobile.
        if (ControllerManager.Instance.getPad() || NoodleNewsManager.Instance.IsTV())
        {
            backMobile = Utils.GetPromptBack(transform).Find("Back").GetComponent<Button>();

            if (backMobile != null)
            {
                backMobile.gameObject.SetActive(false);
            }
        }
        else
        {
            backMobile = Utils.GetPromptBack(transform).Find("Back").GetComponent<Button>();
            backMobile.onClick.AddListener(()=>{OnTouchBackMobile();});
        }

        pauseIsInitialized = true;
        Debug.Log("Pause is Initialized");
    }

    IEnumerator CoursorLockCheck()
    {
        while (true)
        {
            if (currentState == State.UnPaused && !endMenu.enabled && !ControllerManager.Instance.getPad())
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Checks for a release, so one press acts only once. withB adds the pad's Action2, which is
    /// used for leaving the menu or controls but not for opening pause.
    /// </summary>
    bool Escape(bool withB)
    {
        if (withB)
        {
            return Input.GetKeyUp("escape") || InputManager.ActiveDevice.GetControl(InputControlType.Command).WasReleased || InputManager.ActiveDevice.Action2.WasReleased;
        }
        return Input.GetKeyUp("escape") || InputManager.ActiveDevice.GetControl(InputControlType.Command).WasReleased;
    }

    /// <summary>
    /// Touch back button: from play it opens pause unless the end menu is enabled, from Main it
    /// resumes, and from Controls it returns to Main.
    /// </summary>
    void OnTouchBackMobile()
    {
        if (currentState == State.UnPaused && !endMenu.enabled)
        {
            OnPauseEnter();
        }
        else if (currentState == State.Main)
        {
            OnClickResume();
        }
        else if (currentState == State.Controls)
        {
            ExitControls();
        }
    }

    /// <summary>
    /// On Main, Action1 activates the selected button, or MenuUp/MenuDown move the selection. The
    /// else-if chain below then runs at most one Escape branch per frame, chosen by state.
    /// </summary>
    void Update () {

        if (currentState == State.Main)
        {
            if (InputManager.ActiveDevice.Action1.WasReleased)
            {
                if (eventSystem.currentSelectedGameObject == resume.gameObject)
                {

                    OnClickResume();
                }
                else if (eventSystem.currentSelectedGameObject == map.gameObject)
                {
                    OnClickMap();
                }
                else if (controls != null && eventSystem.currentSelectedGameObject == controls.gameObject)
                {
                    OnClickControls();
                }
                else if (eventSystem.currentSelectedGameObject == reload.gameObject)
                {

                    OnClickReload();
                }
            }

            else if (Utils.MenuUp())
            {
                MenuPadDecision(-1);
            }
            else if (Utils.MenuDown())
            {
                MenuPadDecision(1);
            }
        }

        if (currentState == State.UnPaused && !endMenu.enabled && Escape(false))
        {
            OnPauseEnter();
        }

        else if (currentState == State.Main)
        {
            if (Escape(true))
            {
                OnClickResume();
            }
        }

        else if (currentState == State.Controls)
        {
            if (Escape(true))
            {
                ExitControls();
            }
        }
    }

    /// <summary>
    /// On focus loss it pauses only if play is running, the end menu is off and Loading's
    /// objectivePause is not set.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (pauseIsInitialized)
        {
            if (!focusStatus)
            {
                if (currentState == State.UnPaused && !endMenu.enabled && !loadBackground.GetComponent<Loading>().objectivePause)
                {
                    OnPauseEnter();
                }
            }
        }
    }
}
