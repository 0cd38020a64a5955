/*
 * Drives the title and main-menu scene. It shows a press-start screen, the main buttons, the
 * settings pages, leaderboards, save-slot choice and new-hero creation, then hands off to the
 * Story or Map scene. Start looks up every widget by hierarchy path, seeds and applies
 * PlayerPrefs, wires click listeners, and then either waits for a key or, on a repeat visit, opens
 * the main menu at once. A single currentState value decides what Back, pad confirm and pad
 * directions do in Update, GoBack and MenuSelections. Hero choices collect in heroSlot,
 * heroGender, namesGender, nameIndex and heroMode until CreateSlot writes them into the slot's
 * SavedData asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;
using Spine.Unity;
using UnityEngine.EventSystems;
using Noodle;
using Holoville.HOTween;

/// <summary>
/// Mouse clicks arrive through the listeners added in Start, while gamepad input is polled in
/// Update. Both paths call the same OnClick handlers, so a change to a handler affects mouse and
/// pad alike.
/// </summary>
public class Menu : MonoBehaviour
{
	public GameObject menuMain;
    public GameObject startTxt;
    public GameObject headphonesPanel;

	/// <summary>
	/// Must carry a Loading component, because NextScene starts the scene load through it.
	/// </summary>
	public GameObject loadBackground;

    public GameObject title;
    /// <summary>
    /// Start replaces this inspector value with the result of GameObject.Find("StartGamePad").
    /// </summary>
    public GameObject startGamePad;

    /// <summary>
    /// Found by path in Start. Continue keeps whatever interactable state the scene gives it until
    /// FillSlotButton turns it on for any slot that holds a save.
    /// </summary>
    Button continueBtn;
	Button newGame;
	Button settings;
	Button exit;
    Button leaderboards;

    Button backMobile;

    /// <summary>
    /// Name pools for the name picker. OnClickGender sorts both lists in place each time, and
    /// namesGender then refers to one of these same list objects. The male list has 22 entries and
    /// the female list has 20, which bounds nameIndex.
    /// </summary>
    List<string> namesMale = new List<string>() {"Andreas","Dieter","Dietrich","Bruno","Hans","Karl","Helmut","Wilhelm","Otto","Wolfgang","Gustav","Gunther","Johann","Fritz",
        "Albert","Ivo","Luther","Norbert","Rudolf","Siegfried","Ulrich", "Hildebrand"};
	List<string> namesFemale = new List<string>() {"Anke","Astrid","Barbara","Gertrud","Helga","Bertha","Bernadete","Martha","Brunhilde","Erika","Friederike","Heidi","Hilde",
        "Jana","Katrin","Klara","Renate","Sofia","Sonja","Ulrike"};
	List<string> namesGender = new List<string>();

	/// <summary>
	/// The screen the menu is on. GoBack, MenuSelections and the portrait and arrow highlight
	/// helpers branch on it. Start is the press-start screen; OnPressStart leaves it, or Start sets
	/// Main directly on a repeat visit.
	/// </summary>
	enum State
	{
        Start,
		Main,
		Settings,
        Leaderboards,
        Graphics,
		Controls,
		Audio,
		Gender,
        Name,
		Mode,
		MapMode,
        SlotNewGame,
        SlotContinue,
        Overwrite
    }
	State currentState;

    GameObject menuGraphics, menuControls, menuAudio;
    Button graphics, controls, audio;

    GameObject menuLeaderboards;
    Button leaderboardsLeft, leaderboardsRight, leaderboardsUp, leaderboardsDown;
    Text leaderboardsOption;
    RectTransform rankingPanel;

    Button fullscreenLeft, fullscreenRight, fullscreen;
    Text fullscreenOption;
    Button resolutionLeft, resolutionRight, resolution;
    Text resolutionOption;
    Button fpsLeft, fpsRight, fps;
    Text fpsOption;
    Button vsyncLeft, vsyncRight, vsync;
    Text vsyncOption;
    Button physicsLeft, physicsRight, physics;
    Text physicsOption;
    Button sensitivityYHook;

    Button screenShakeLeft, screenShakeRight, screenShake;
    Text screenShakeOption;

    public Text inputOption;

    Button volumeSfxLeft, volumeSfxRight, volumeSfx;
    Text volumeSfxOption;

    Button volumeMusicLeft, volumeMusicRight, volumeMusic;
    Text volumeMusicOption;

    Button languageLeft, languageRight, language;
    Text languageOption;

    public GameObject menuGender;
    GameObject menuSettings, menuSettingsMobile;
    public Button male, female;
    public GameObject menuDifficulty;
    public Button normal, hardcore;

    /// <summary>
    /// Gate for Back. GoBack clears it and re-enables it through Invoke after 0.5 s, so repeated
    /// Escape presses within that time cannot walk back two screens.
    /// </summary>
    bool escapeEnabled;

    /// <summary>
    /// True when the gender screen was reached through the overwrite prompt, so that Back from
    /// Gender returns to that prompt instead of the slot list. OnClickSlot clears it on every slot
    /// click.
    /// </summary>
    bool toOverwrite;

    /// <summary>
    /// Copied from the EventSystem at the top of each Update. Every pad comparison in Update and
    /// MenuSelections uses this per-frame snapshot.
    /// </summary>
    GameObject padSelected, padSelectedLast;
    public EventSystem eventSystem;

    public Text noodlenewsIDText;

    public QuitConfirmationPopup quitConfirmationPopup;

    /// <summary>
    /// Set by OnClickGender to the picked portrait and the other one. GoBack from Name sends Normal
    /// to both, so they are always assigned before the Name state is entered.
    /// </summary>
    Animator animatorChoosen, animatorAnti;
    /// <summary>
    /// Index into namesGender. OnClickNameArrow keeps it within 0..Count-1, and CreateSlot reads
    /// the final name from it.
    /// </summary>
    int nameIndex;
    Text nameText;
    Button nameLeft, nameRight, next;
    Button slot1, slot2, slot3, slot4;
    GameObject menuSlot, menuOverwrite, menuMap;
    string heroGender, heroName, heroMode;
    /// <summary>
    /// Slot numbers are 1-based (1 to 4). heroSlot picks the SavedData asset and, minus one, the
    /// slotButtons entry. overwriteSlot remembers which slot the overwrite prompt is about, for the
    /// Yes handler.
    /// </summary>
    int heroSlot, overwriteSlot;
    Button mapNormal, mapPlus;
    Button moreGames;

    public Texture2D customCursor;

    /// <summary>
    /// With nothing selected, padSelected becomes null on the next Update and no pad confirm branch
    /// matches.
    /// </summary>
    public void DeselectAll()
    {
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// With a pad, the row's own button is left alone, and its sibling Left and Right arrows under
    /// the same parent get the Highlighted trigger. With a mouse, the button itself is triggered,
    /// but only when animator layer 0 is not already in the Highlighted state, so the animation is
    /// not restarted on every call.
    /// </summary>
    public void HighlightSetting(GameObject setting)
    {
        if (ControllerManager.Instance.getPad())
        {
            Animator leftAnimator = setting.transform.parent.Find("Left").GetComponent<Animator>();
            Animator rightAnimator = setting.transform.parent.Find("Right").GetComponent<Animator>();
            leftAnimator.SetTrigger("Highlighted");
            rightAnimator.SetTrigger("Highlighted");
        }
        else
        {
            Animator settingAnimator = setting.GetComponent<Animator>();
            if (!settingAnimator.GetCurrentAnimatorStateInfo(0).IsName("Highlighted"))
            {
                settingAnimator.SetTrigger("Highlighted");
            }
        }
    }

    public void NormalSetting(GameObject setting)
    {
        Animator settingAnimator = setting.GetComponent<Animator>();
        settingAnimator.SetTrigger("Normal");
    }

    /// <summary>
    /// Mirrors HighlightSetting for each row: in pad mode every row's Left and Right arrows get
    /// Normal, otherwise each row button does. SetSelectedButton calls this before highlighting the
    /// new row, so only one row stays lit.
    /// </summary>
    public void NormalAllSettings(List<GameObject> settingsTypes)
    {
        foreach (GameObject setting in settingsTypes)
        {
            if (ControllerManager.Instance.getPad())
            {
                Animator leftAnimator = setting.transform.parent.Find("Left").GetComponent<Animator>();
                Animator rightAnimator = setting.transform.parent.Find("Right").GetComponent<Animator>();
                leftAnimator.SetTrigger("Normal");
                rightAnimator.SetTrigger("Normal");
            }
            else
            {
                Animator settingAnimator = setting.GetComponent<Animator>();
                settingAnimator.SetTrigger("Normal");
            }
        }
    }

    /// <summary>
    /// Sends the Normal trigger to the row button, the same as NormalSetting.
    /// </summary>
    public void PressedSetting(GameObject setting)
    {
        Animator settingAnimator = setting.GetComponent<Animator>();
        settingAnimator.SetTrigger("Normal");
    }

    /// <summary>
    /// These three arrow helpers fire their trigger without checking state, unlike HighlightArrow
    /// and NormalArrow further down, which act only in the Name state.
    /// </summary>
    public void NormalSettingArrow(GameObject arrow)
    {
        arrow.GetComponent<Animator>().SetTrigger("Normal");
    }

    public void PressedSettingArrow(GameObject arrow)
    {
        arrow.GetComponent<Animator>().SetTrigger("Pressed");
    }

    public void HighlightSettingArrow(GameObject arrow)
    {
        arrow.GetComponent<Animator>().SetTrigger("Highlighted");
    }

    /// <summary>
    /// Called by name through Invoke in GoBack, so renaming this method breaks that string lookup.
    /// </summary>
    void EnableEscape()
	{
        escapeEnabled = true;
	}

    /// <summary>
    /// Shared tail of most Back steps. It plays the back sound, plays the Menu1_Back 1 clip on the
    /// screen being returned to (the first argument), hides the screen being left, sets the new
    /// state and moves the selection.
    /// </summary>
    void BackActions(GameObject backAnimator, GameObject menuToDeactivate, State newState, GameObject selectedGameObject)
    {
        Utils.FSound("go back");
        backAnimator.GetComponent<Animator>().Play("Menu1_Back 1");
        menuToDeactivate.SetActive(false);
        currentState = newState;
        Utils.SelectOption(eventSystem, selectedGameObject);
    }

    /// <summary>
    /// Steps one screen back according to currentState. Start, and any state without a branch, only
    /// re-arm escape. Every path ends by scheduling EnableEscape, so escape stays off for 0.5 s
    /// after each call, including calls from the mobile Back button and the overwrite No button.
    /// </summary>
    void GoBack()
    {
        escapeEnabled = false;
        if (currentState == State.SlotNewGame || currentState == State.SlotContinue)
        {
            // From either slot list, the main menu returns with NewGame selected, the four slot
            // animators are stopped, the back prompt is hidden and the side buttons fade back in
            // after 0.25 s.
            BackActions(menuMain, menuSlot, State.Main, newGame.gameObject);

            slot1.GetComponent<Animator>().StopPlayback();
            slot2.GetComponent<Animator>().StopPlayback();
            slot3.GetComponent<Animator>().StopPlayback();
            slot4.GetComponent<Animator>().StopPlayback();

            Utils.DeactivatePromptBack(transform);
            StartCoroutine(ActivateSideButtons(0.25f));
        }
        else if (currentState == State.Gender)
        {
            // The overwrite prompt is reopened with No selected, as it was when OnClickSlot first
            // opened it.
            if (!toOverwrite)
            {
                BackActions(menuSlot, menuGender, State.SlotNewGame, slot1.gameObject);
            }
            else
            {
                BackActions(menuOverwrite, menuGender, State.Overwrite, menuOverwrite.transform.Find("No/No").gameObject);
            }
            
        }
        else if (currentState == State.Overwrite)
        {
            BackActions(menuSlot, menuOverwrite, State.SlotNewGame, slot1.gameObject);
        }
        else if (currentState == State.MapMode)
        {
            // heroSlot is 1-based, so slot 3 selects slotButtons[2].
            BackActions(menuSlot, menuMap, State.SlotContinue, slotButtons[heroSlot - 1].gameObject);
        }
        else if(currentState == State.Settings)
        {
            // The settings page opened from the main menu is menuSettingsMobile, so that is the
            // page hidden here.
            BackActions(menuMain, menuSettingsMobile, State.Main, newGame.gameObject);
            Utils.DeactivatePromptBack(transform);
            StartCoroutine(ActivateSideButtons(0.25f));
        }
        else if(currentState == State.Leaderboards)
        {
            BackActions(menuMain, menuLeaderboards, State.Main, newGame.gameObject);
            Utils.DeactivatePromptBack(transform);
        }
        else if(currentState == State.Mode)
        {
            // From Mode, the gender screen is treated as the screen returned to, the state goes
            // back to Name and next is selected.
            BackActions(menuGender, menuDifficulty, State.Name, next.gameObject);
        }
        else if(currentState == State.Name)
        {
            // Going back from Name stays on the gender screen. Both portraits return to Normal and
            // take clicks again, and the name picker and Done button are hidden. Unlike the other
            // branches, this one neither deactivates a screen nor moves the selection.
            Utils.FSound("go back");
            animatorChoosen.SetTrigger("Normal");
            animatorAnti.SetTrigger("Normal");

            female.GetComponent<Image>().raycastTarget = true;
            male.GetComponent<Image>().raycastTarget = true;
            currentState = State.Gender;
            menuGender.transform.Find("SelectName").gameObject.SetActive(false);
            menuGender.transform.Find("Done").gameObject.SetActive(false);
        }
        else if (currentState == State.Graphics)
        {
            // All three settings sub-pages return to menuSettings with controls selected,
            // whichever page was open.
            BackActions(menuSettings, menuGraphics, State.Settings, controls.gameObject);
        }
        else if (currentState == State.Controls)
        {
            BackActions(menuSettings, menuControls, State.Settings, controls.gameObject);
        }
        else if (currentState == State.Audio)
        {
            BackActions(menuSettings, menuAudio, State.Settings, controls.gameObject);
        }
        else if (currentState == State.Main)
        {
            // On the main menu, Back opens or closes the quit confirmation popup, except on TV,
            // where nothing happens.
            if (!NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
            {
                if (quitConfirmationPopup.gameObject.activeSelf)
                {
                    quitConfirmationPopup.CloseQuitConfirmationPopup();
                }
                else
                {
                    quitConfirmationPopup.ShowQuitConfirmationPopup();
                }
            }
        }
        Invoke("EnableEscape", 0.5f);
    }

    /// <summary>
    /// Leaves the press-start screen after delay seconds. Music starts and the loop stops only on
    /// the first menu visit. All four slot buttons are filled from their save assets, the main menu
    /// and title are shown, the start prompts are hidden and the input mode is applied.
    /// currentState is set to Main only at the very end.
    /// </summary>
    IEnumerator OnPressStart(float delay, bool isPad)
    {
        yield return new WaitForSeconds(delay);
        if (!ControllerManager.Instance.isMenuLoadedSecondTime())
        {
            AudioManager.Instance.SetMusic(true);
            Utils.FSoundLoopStop("press start loop");
        }

        // The slots must be filled before the selection choice below, because FillSlotButton is
        // what makes Continue interactable. With no save, NewGame is selected instead.
        FillSlotButton(1);
        FillSlotButton(2);
        FillSlotButton(3);
        FillSlotButton(4);

        // The New Game Plus marker next to Continue appears if at least one slot has plusEnabled,
        // which CheckSlotPlusOption set during the fills above.
        if (slotButtons.Any(s => s.plusEnabled))
        {
            continueBtn.transform.parent.Find("NewGamePlus").gameObject.SetActive(true);
        }

        menuMain.SetActive(true);

        title.GetComponent<MeshRenderer>().enabled = true;
        // The title plays its start animation once on track 0, then queues the loop on the same
        // track with zero delay.
        title.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "title start", false);
        title.GetComponent<SkeletonAnimation>().state.AddAnimation(0, "title loop", true, 0);
 
        startTxt.SetActive(false);
        startGamePad.SetActive(false);
        headphonesPanel.SetActive(false);
        // withActivation is false here, so the back prompt is not toggled while the input mode is
        // set.
        SetPad(isPad, eventSystem, false);


        if (!continueBtn.IsInteractable())
        {
            Utils.SelectOption(eventSystem, newGame.gameObject);
        }
        else
        {
            Utils.SelectOption(eventSystem, continueBtn.gameObject);
        }

        StartCoroutine(ActivateSideButtons(0.8f));

        currentState = State.Main;
    }

    /// <summary>
    /// Opens the mobile settings page, not menuSettings, and shows the support ID from
    /// NoodleNewsManager, or "*" when it is null.
    /// </summary>
    void OnClickSettings()
    {
        Utils.FSound("button press");
        menuMain.GetComponent<Animator>().Play("Menu1_end");
        menuSettingsMobile.SetActive(true);
        currentState = State.Settings;
        Utils.SelectOption(eventSystem, controls.gameObject);

        string id = NoodleSingleton<NoodleNewsManager>.Instance.GetSupportID();
        if (id == null)
            noodlenewsIDText.text = "*";
        else
            noodlenewsIDText.text = id;


        // In pad mode, the first settingButtons entry (the Y sensitivity row) is selected after
        // controls was, so this later selection wins, and its arrows are highlighted.
        if (ControllerManager.Instance.getPad())
        {
            eventSystem.SetSelectedGameObject(settingButtons[0]);
            HighlightSetting(settingButtons[0]);
        }

        Utils.ActivatePromptBack(transform);
        StartCoroutine(DeactivateSideButtons());
    }
    
    /// <summary>
    /// Filled by SetAvailableResoultions with distinct "WIDTHxHEIGHT" strings, in the order
    /// Screen.resolutions gives them.
    /// </summary>
    List<string> availableResolutions = new List<string>();
    /// <summary>
    /// Steps from the saved resolution string rather than the screen's live size. If the saved
    /// string is not in the list, IndexOf gives -1, and that plus direction goes to
    /// NextInListRotating.
    /// </summary>
    void OnClickResolution(int direction)
    {
        string currentResolution = PlayerPrefs.GetString("resolution");
        int currentIndex = availableResolutions.IndexOf(currentResolution);
        int newIndex = Utils.NextInListRotating(currentIndex + direction, availableResolutions.Count);
        Utils.FSound("change setting");

        string option = availableResolutions[newIndex];
        resolutionOption.text = option;

        // The chosen string is split on 'x', so "1280x720" gives SetResolution(1280, 720) with the
        // current fullscreen flag. The string is then saved.
        Screen.SetResolution(int.Parse(option.Split('x')[0]), int.Parse(option.Split('x')[1]), Screen.fullScreen);

        PlayerPrefs.SetString("resolution", option);
    }

    /// <summary>
    /// Localization key for the current fullscreen flag: txt_on when fullscreen, txt_off otherwise.
    /// </summary>
    string GetFullscreenLocal()
    {
        string optionLocal = "txt_on";
        if (!Screen.fullScreen)
        {
            optionLocal = "txt_off";
        }
        return optionLocal;
    }

    /// <summary>
    /// Both arrows call this, so either direction flips Screen.fullScreen. The label key is chosen
    /// to match the new value.
    /// </summary>
    void OnClickFullscreen()
    {
        Utils.FSound("change setting");

        string optionLocal = "txt_on";
        if (Screen.fullScreen)
        {
            Screen.fullScreen = false;
            optionLocal = "txt_off";
        }
        else
        {
            Screen.fullScreen = true;
        }

        fullscreenOption.GetComponent<LocalizedText>().RequestLocalization(optionLocal);
    }

    /// <summary>
    /// Toggles between 30 and 60 by reading the label: "60" goes to 30, and any other text goes to
    /// 60. The label, the targetFPS pref and Application.targetFrameRate are kept in step.
    /// </summary>
    void OnClickFPS()
    {
        Utils.FSound("change setting");

        int frames = 60;
        if (fpsOption.text == "60")
        {
            frames = 30;
        }
        PlayerPrefs.SetInt("targetFPS", frames);
        fpsOption.text = frames.ToString();
        Application.targetFrameRate = frames;
    }

    /// <summary>
    /// Turning vsync on picks vSyncCount 1, or 2 (one frame every second vertical blank) when the
    /// frame-rate target is 30, and saves "ON". Turning it off sets 0 and saves "OFF".
    /// GetPlayerPrefs applies the same rule at startup.
    /// </summary>
    void OnClickVSync()
    {
        Utils.FSound("change setting");
        string optionLocal = "txt_on";
        if (QualitySettings.vSyncCount == 0)
        {
            QualitySettings.vSyncCount = 1;
            if (Application.targetFrameRate == 30)
            {
                QualitySettings.vSyncCount = 2;
            }
            PlayerPrefs.SetString("vsync", "ON");
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            optionLocal = "txt_off";
            PlayerPrefs.SetString("vsync", "OFF");
        }

        vsyncOption.GetComponent<LocalizedText>().RequestLocalization(optionLocal);
    }

    /// <summary>
    /// Flips GM's high particle physics flag, then reads it back to choose txt_high or txt_low, so
    /// the label follows what GM reports.
    /// </summary>
    void OnClickPhysics()
    {
        Utils.FSound("change setting");
        if (GM.Instance.getHighParticlePhysics())
        {
            GM.Instance.setHighParticlePhysics(false);
        }
        else
        {
            GM.Instance.setHighParticlePhysics(true);
        }

        string optionLocal = "txt_low";
        if (GM.Instance.getHighParticlePhysics())
        {
            optionLocal = "txt_high";
        }

        physicsOption.GetComponent<LocalizedText>().RequestLocalization(optionLocal);
    }

    /// <summary>
    /// Changes by the step passed in (±5 from the arrows and the pad). From the default of 100 the
    /// guard keeps the value in 0..100: at 95, +5 gives 100; at 100, +5 is refused; at 5, -5 gives
    /// 0; at 0, -5 is refused. A refused step saves nothing and plays no sound.
    /// </summary>
    void OnClickSfxVolume(int change)
    {
        float volume = PlayerPrefs.GetFloat("sfxVolume");
        if ((change > 0 && volume <= 95) || (change < 0 && volume >= 5))
        {
            Utils.FSound("change setting");
            volume += change;
            PlayerPrefs.SetFloat("sfxVolume", volume);
            GM.Instance.setSfxVolume(volume);
            volumeSfxOption.text = volume + "%";
        }
    }

    /// <summary>
    /// Same bounds as the sfx volume. After saving and passing the value to GM, MusicManager
    /// applies it through ChangeMusicVolume.
    /// </summary>
    void OnClickMusicVolume(int change)
    {
        float volume = PlayerPrefs.GetFloat("musicVolume");
        if ((change > 0 && volume <= 95) || (change < 0 && volume >= 5))
        {
            Utils.FSound("change setting");
            volume += change;
            PlayerPrefs.SetFloat("musicVolume", volume);
            GM.Instance.setMusicVolume(volume);
            AudioManager.Instance.GetComponent<MusicManager>().ChangeMusicVolume();
            volumeMusicOption.text = volume + "%";
        }
    }

    /// <summary>
    /// Same 0..100 bounds and 5-point steps as the volumes. The new intensity is saved and passed
    /// to ControllerManager.
    /// </summary>
    void OnClickScreenShake(int change)
    {
        float intensity = PlayerPrefs.GetFloat("screenshake");
        if ((change > 0 && intensity <= 95) || (change < 0 && intensity >= 5))
        {
            Utils.FSound("change setting");
            intensity += change;
            PlayerPrefs.SetFloat("screenshake", intensity);
            ControllerManager.Instance.SetScreenShakeIntensity(intensity);
            screenShakeOption.text = intensity + "%";
        }
    }

    /// <summary>
    /// Cycles through definedLanguagesMobile, starting from the saved language. The index from
    /// NextInListRotating is used both for the string saved to PlayerPrefs and as the argument to
    /// ChangeLanguage, which runs as a coroutine.
    /// </summary>
    void OnClickLanguage(int direction)
    {
        Utils.FSound("change setting");
        string currentLanguage = PlayerPrefs.GetString("language");
        int currentIndex = S_Locals.instance.definedLanguagesMobile.IndexOf(currentLanguage);
        int newIndex = Utils.NextInListRotating(currentIndex + direction, S_Locals.instance.definedLanguagesMobile.Count);
        string option = S_Locals.instance.definedLanguagesMobile[newIndex];

        languageOption.GetComponent<LocalizedText>().Localize(string.Empty);

        PlayerPrefs.SetString("language", option);
        StartCoroutine(S_Locals.instance.ChangeLanguage(newIndex));
    }

    /// <summary>
    /// Shared by Continue (true) and New Game (false). Both open the slot list, mark the menu as
    /// loaded in ControllerManager, show the back prompt and fade out the side buttons.
    /// </summary>
    void OnClickNewGame(bool isContinue)
    {
        Utils.FSound("button press");
        menuMain.GetComponent<Animator>().Play("Menu1_end");
        menuSlot.gameObject.SetActive(true);
        ControllerManager.Instance.menuWasLoaded();
        Utils.ActivatePromptBack(transform);
        StartCoroutine(DeactivateSideButtons());
        // Continue hides slots with no save. New Game shows all four, so an empty slot leads to
        // hero creation and a filled one leads to the overwrite prompt.
        if (isContinue)
        {
            currentState = State.SlotContinue;
            foreach (SlotButton sb in slotButtons)
            {
                if (!sb.isLoaded)
                {
                    sb.gameObject.SetActive(false);
                }
                else
                {
                    sb.gameObject.SetActive(true);
                    
                }
            }
            // Checked from slot4 down to slot1, so the last selection made is the lowest-numbered
            // visible slot. With saves in slots 2 and 4, slot 4 is selected first and slot 2 ends
            // up selected.
            if (slot4.gameObject.activeSelf)
            {
                Utils.SelectOption(eventSystem, slot4.gameObject);
            }
            if (slot3.gameObject.activeSelf)
            {
                Utils.SelectOption(eventSystem, slot3.gameObject);
            }
            if (slot2.gameObject.activeSelf)
            {
                Utils.SelectOption(eventSystem, slot2.gameObject);
            }
            if (slot1.gameObject.activeSelf)
            {
                Utils.SelectOption(eventSystem, slot1.gameObject);
            }
        }
        else
        {
            currentState = State.SlotNewGame;
            foreach (SlotButton sb in slotButtons)
            {
                sb.gameObject.SetActive(true);
            }
            Utils.SelectOption(eventSystem, slot1.gameObject);
        }
    }

    /// <summary>
    /// Waits 0.5 s, then loads Story when story is 1 and Map for any other value. The two
    /// side-button listeners are removed before the load starts.
    /// </summary>
    IEnumerator NextScene(int story)
    {
        yield return new WaitForSeconds(0.5f);
        string nextScene = "Map";

        if (story == 1)
        {
            nextScene = "Story";
        }

        ControllerManager.Instance.menuWasLoaded();
        moreGames.onClick.RemoveAllListeners();
        achievementsMobile.onClick.RemoveAllListeners();
        loadBackground.GetComponent<Loading>().LoadScene(nextScene);
    }

    Button achievementsMobile;

    /// <summary>
    /// heroSlot is set before branching, so every path below works on the clicked slot. isLoaded
    /// and plusEnabled are read from the slot's SlotButton at click time.
    /// </summary>
    void OnClickSlot(int slotNumber, bool isLoaded, bool plusEnabled)
    {
        Utils.FSound("button press");
        heroSlot = slotNumber;
        menuSlot.GetComponent<Animator>().Play("Menu1_end");
        
        toOverwrite = false;
        if (currentState == State.SlotNewGame)
        { 
            // In the new-game list, an empty slot goes straight to gender choice. A filled one
            // opens the overwrite prompt with No selected and records overwriteSlot and
            // toOverwrite.
            if (!isLoaded)
            {
                menuGender.gameObject.SetActive(true);
                currentState = State.Gender;
                Utils.SelectOption(eventSystem, female.gameObject);
                HighlightPortrait(female.gameObject);
                Utils.FVO("choose lichtmeister");
            }
            else
            {
                overwriteSlot = slotNumber;
                menuOverwrite.gameObject.SetActive(true);
                Utils.SelectOption(eventSystem, menuOverwrite.transform.Find("No/No").gameObject);
                currentState = State.Overwrite;
                toOverwrite = true;
            }    
        } else if (currentState == State.SlotContinue)
        {
            // In the continue list, a slot without plusEnabled continues at once; otherwise the
            // map-mode chooser opens with Normal selected.
            if (!plusEnabled)
            {
                ContinueSlot(false);
            }
            else
            {
                menuMap.gameObject.SetActive(true);
                Utils.SelectOption(eventSystem, menuMap.transform.Find("Normal/Normal").gameObject);
                currentState = State.MapMode;
            }
        }
    }
    
    /// <summary>
    /// Loads the template asset NewSavedData and the slot's asset NewSavedData plus heroSlot, puts
    /// the slot's fields into the template and marks isPlus.
    /// </summary>
    private void ContinueSlot(bool plus)
    {
        SavedData newSavedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        SavedData slotData = (SavedData)Resources.Load("SavedData/NewSavedData" + heroSlot);
        newSavedData.slotFields = slotData.slotFields;
        newSavedData.slotFields.isPlus = plus;
        if (!plus)
        {
            StartCoroutine(NextScene(newSavedData.slotFields.story));
        }
        else
        {
            if (string.IsNullOrEmpty(newSavedData.slotFields.lichtgodGenderPlus))
            {
                newSavedData.slotFields.lichtgodGenderPlus = newSavedData.slotFields.gender + "God";
            }
            if (newSavedData.slotFields.storyPlus == 0)
            {
                newSavedData.slotFields.storyPlus = 1;
            }
            if (string.IsNullOrEmpty(newSavedData.slotFields.lastSelectedLevelPlus))
            {
                newSavedData.slotFields.lastSelectedLevelPlus = "1.1";
                newSavedData.slotFields.firstLockedLevelPlus = "1.2";
            }
            StartCoroutine(NextScene(newSavedData.slotFields.storyPlus));
        }

        Utils.DeactivatePromptBack(transform);
    }

    /// <summary>
    /// Confirms the overwrite. It stores the slot passed in (overwriteSlot from Yes) as heroSlot
    /// and opens the gender screen as an empty slot would. toOverwrite stays true, so Back from
    /// Gender returns to this prompt.
    /// </summary>
    void OnClickOverwrite(int slotNumber)
    {
        Utils.FSound("button press");
        heroSlot = slotNumber;
        menuOverwrite.GetComponent<Animator>().Play("Menu1_end");
        menuGender.gameObject.SetActive(true);
        Utils.FVO("choose lichtmeister");
        currentState = State.Gender;
        Utils.SelectOption(eventSystem, female.gameObject);
        HighlightPortrait(female.gameObject);
    }

    /// <summary>
    /// Fires only in the Gender state, so hover events after a gender is picked leave the pressed
    /// and disabled portraits as they are.
    /// </summary>
    public void HighlightPortrait(GameObject portrait)
    {
        if (currentState == State.Gender)
        {
            Animator portraitAnimator = portrait.GetComponent<Animator>();

            portraitAnimator.SetTrigger("Highlighted");
        }
    }

    /// <summary>
    /// The arrow helpers act only in the Name state, when the name picker is visible.
    /// </summary>
    public void HighlightArrow(GameObject arrow)
    {
        if (currentState == State.Name)
        {
            Animator arrowAnimator = arrow.GetComponent<Animator>();

            arrowAnimator.SetTrigger("Highlighted");
        }
    }

    public void NormalArrow(GameObject arrow)
    {
        if (currentState == State.Name)
        {
            Animator arrowAnimator = arrow.GetComponent<Animator>();

            arrowAnimator.SetTrigger("Normal");
        }
    }

    public void NormalPortrait(GameObject portrait)
    {
        if (currentState == State.Gender)
        {
            Animator portraitAnimator = portrait.GetComponent<Animator>();

            portraitAnimator.SetTrigger("Normal");
        }
    }

	/// <summary>
	/// Sorting happens before the default-name lookup, so nameIndex points into the sorted list.
	/// namesGender is assigned the gender's list itself, not a copy.
	/// </summary>
	void OnClickGender(string chosenGender)
	{
        Utils.FSound("button press");
        heroGender = chosenGender;
		namesMale.Sort();
		namesFemale.Sort();
		if(chosenGender == "Male")
		{
			animatorChoosen = male.GetComponent<Animator>();
			animatorAnti = female.GetComponent<Animator>();
			namesGender = namesMale;

			nameIndex = Utils.FindObjectInStringList("Hans",namesGender);
		}
		else
		{
			animatorChoosen = female.GetComponent<Animator>();
			animatorAnti = male.GetComponent<Animator>();
			namesGender = namesFemale;

			nameIndex = Utils.FindObjectInStringList("Helga",namesGender);
		}
		animatorChoosen.SetTrigger("Pressed");
		animatorAnti.SetTrigger("Disabled");
        // Both portraits stop taking raycasts, so the mouse cannot pick a gender again until
        // GoBack from Name restores them.
        female.GetComponent<Image>().raycastTarget = false;
        male.GetComponent<Image>().raycastTarget = false;
        // The default name must be present in the list, because the lookup result is used directly
        // as an index here.
        heroName = namesGender[nameIndex];
		nameText.text = heroName.ToUpper();


        menuGender.transform.Find("SelectName").gameObject.SetActive(true);
        menuGender.transform.Find("Done").gameObject.SetActive(true);
        Utils.SelectOption(eventSystem, next.gameObject);

        currentState = State.Name;
	}

    /// <summary>
    /// Resets both name arrows to Normal, without the Name-state check that NormalArrow has.
    /// </summary>
    public void OnArrowExit()
    {
        nameLeft.GetComponent<Animator>().SetTrigger("Normal");
        nameRight.GetComponent<Animator>().SetTrigger("Normal");
    }

    /// <summary>
    /// Wraps explicitly. With 20 female names, stepping left from 0 gives -1, which becomes 19;
    /// stepping right from 19 gives 20, which becomes 0. Only steps of ±1 are handled, and the
    /// arrows and pad pass exactly that.
    /// </summary>
    void OnClickNameArrow(int side)
	{
        Utils.FSound("button press");
        nameIndex += side;
		if(nameIndex == -1)
		{
			nameIndex = namesGender.Count-1;
		}
		else if(nameIndex == namesGender.Count)
		{
			nameIndex = 0;
		}
		heroName = namesGender[nameIndex];
		nameText.text = heroName.ToUpper();
	}

	/// <summary>
	/// Finishes hero creation from the name step. It applies heroMode to GM (normal unless
	/// OnClickMode changed it), hides the back prompt and calls CreateSlot, which loads Story.
	/// </summary>
	void OnClickNext()
    {
        Utils.FSound("button press");
        menuGender.GetComponent<Animator>().Play("Menu1_end");
        Utils.FSound("button press");
        GM.Instance.setMode(heroMode);
        Utils.DeactivatePromptBack(transform);
        CreateSlot();
    }

	/// <summary>
	/// Plays the go-home voice, waits 0.5 s, plays the main menu's end clip, waits 1.5 s more and
	/// quits: about 2 s in total.
	/// </summary>
	IEnumerator Exit()
	{
		Utils.FVO("go home");
		
		yield return new WaitForSeconds(0.5f);

		menuMain.GetComponent<Animator>().Play("Menu1_end");

		yield return new WaitForSeconds(1.5f);

		Application.Quit();
	}

	void OnClickExit()
	{
		StartCoroutine(Exit());
	}

    /// <summary>
    /// With a pad, the sfx row's arrows are highlighted first. Both input modes then select
    /// volumeSfx.
    /// </summary>
    void OnClickAudio()
    {
        Utils.FSound("button press");
        menuSettings.GetComponent<Animator>().Play("Menu1_end");
        menuAudio.gameObject.SetActive(true);

        if (ControllerManager.Instance.getPad())
        {
            HighlightSetting(volumeSfx.gameObject);
        }
        Utils.SelectOption(eventSystem, volumeSfx.gameObject);
        currentState = State.Audio;
    }

    /// <summary>
    /// Initialize is called before Activate on the Controls component each time the page opens.
    /// </summary>
    void OnClickControls()
    {
        Utils.FSound("button press");
        menuSettings.GetComponent<Animator>().Play("Menu1_end");
        menuControls.gameObject.SetActive(true);
        menuControls.GetComponent<Controls>().Initialize();
        menuControls.GetComponent<Controls>().Activate();
        currentState = State.Controls;
    }

    void OnClickGraphics()
    {
        Utils.FSound("button press");
        menuSettings.GetComponent<Animator>().Play("Menu1_end");
        menuGraphics.gameObject.SetActive(true);

        if (ControllerManager.Instance.getPad())
        {
            HighlightSetting(fullscreen.gameObject);
        }
        Utils.SelectOption(eventSystem, fullscreen.gameObject);
        currentState = State.Graphics;
    }

    /// <summary>
    /// Stores the mode on GM and in heroMode, which CreateSlot then writes into the slot.
    /// </summary>
    void OnClickMode(string mode, bool requestPad)
    {
        Utils.FSound("button press");
        menuDifficulty.GetComponent<Animator>().Play("Menu1_end");
        GM.Instance.setMode(mode);
        heroMode = mode;
        Utils.DeactivatePromptBack(transform);
        CreateSlot();
    }

    /// <summary>
    /// plus true continues the slot as New Game Plus; false continues the normal run.
    /// </summary>
    void OnClickMapMode(bool plus)
    {
        menuMap.GetComponent<Animator>().Play("Menu1_end");
        ContinueSlot(plus);
    }

    /// <summary>
    /// Opens the leaderboard page with the back prompt. The side buttons are not faded here.
    /// </summary>
    void OnClickLeaderboards()
    {
        Utils.FSound("button press");

        menuMain.GetComponent<Animator>().Play("Menu1_end");
        menuLeaderboards.SetActive(true);
        currentState = State.Leaderboards;
        Utils.ActivatePromptBack(transform);
    }

    /// <summary>
    /// Labels for the level selector. OnClickLevelSelect finds the current label by its text, so
    /// these strings and the scene's initial label must match exactly.
    /// </summary>
    List<string> leaderboardsLevels = new List<string>()
    {
        "LEVEL 1","LEVEL 2","LEVEL 3","LEVEL 4","LEVEL 5","LEVEL 6","LEVEL 7","LEVEL 8","LEVEL 9","LEVEL 10","LEVEL 11","LEVEL 12","LEVEL 13"
    };

    /// <summary>
    /// If the label text is not in the list, IndexOf gives -1 before the step is added.
    /// </summary>
    void OnClickLevelSelect(int direction)
    {
        Debug.Log("level select: "+ direction);
        int index = leaderboardsLevels.IndexOf(leaderboardsOption.text);
        int newIndex = Utils.NextInListRotating(index + direction, leaderboardsLevels.Count);
        leaderboardsOption.text = leaderboardsLevels[newIndex];
    }

    /// <summary>
    /// Writes the direction to the log and changes nothing else.
    /// </summary>
    void OnClickRanking(int direction)
    {
        Debug.Log("ranking select: " + direction);
    }

    public void HighlightSound()
    {
        Utils.FSound("button highlight");
    }

    /// <summary>
    /// Drops the refresh rate, so one size offered at two refresh rates gives the same string.
    /// </summary>
    string ResolutionToString(Resolution res)
    {
        return res.width + "x" + res.height;
    }

    string CurrentResolutionString()
    {
        return Screen.width + "x" + Screen.height;
    }

    /// <summary>
    /// Builds the list, removes duplicates, then checks the saved string. A saved resolution the
    /// display no longer offers is replaced by the current one, applied with the current fullscreen
    /// flag and saved. Start runs this after SetPlayerPrefs, which guarantees the key exists.
    /// </summary>
    void SetAvailableResoultions()
    {
        availableResolutions.Clear();
        Resolution[] resolutions = Screen.resolutions;

        foreach (Resolution resolution in resolutions)
        {
            availableResolutions.Add(ResolutionToString(resolution));
        }

        // Screen.resolutions can list one size once per refresh rate. Distinct keeps the first
        // copy of each string.
        availableResolutions = new List<string>(availableResolutions.Distinct());

        string existingResolution = PlayerPrefs.GetString("resolution");
        if (!availableResolutions.Contains(existingResolution))
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, Screen.fullScreen);
            PlayerPrefs.SetString("resolution", ResolutionToString(Screen.currentResolution));
            resolutionOption.GetComponent<Text>().text = ResolutionToString(Screen.currentResolution);
        }
        else
        {
            resolutionOption.GetComponent<Text>().text = existingResolution;
        }
    }

    /// <summary>
    /// Writes defaults only for keys that are missing, so saved values survive. It then pushes the
    /// volumes to GM and the screen shake to ControllerManager. It must run before GetPlayerPrefs,
    /// which reads these keys without checks.
    /// </summary>
    void SetPlayerPrefs()
    {
        if (!PlayerPrefs.HasKey("id"))
        {
            PlayerPrefs.SetString("id", Utils.RandomString(8));
        }
        if (!PlayerPrefs.HasKey("sfxVolume"))
        {
            PlayerPrefs.SetFloat("sfxVolume", 100f);
        }
        if (!PlayerPrefs.HasKey("musicVolume"))
        {
            PlayerPrefs.SetFloat("musicVolume", 100f);
        }
        if (!PlayerPrefs.HasKey("mouseSensitivityY"))
        {
            PlayerPrefs.SetFloat("mouseSensitivityY", 5f);
        }
        if (!PlayerPrefs.HasKey("padSensitivityY"))
        {
            PlayerPrefs.SetFloat("padSensitivityY", 5f);
        }
        if (!PlayerPrefs.HasKey("mouseSensitivityX"))
        {
            PlayerPrefs.SetFloat("mouseSensitivityX", 5f);
        }
        if (!PlayerPrefs.HasKey("padSensitivityX"))
        {
            PlayerPrefs.SetFloat("padSensitivityX", 5f);
        }
        if (!PlayerPrefs.HasKey("controller"))
        {
            PlayerPrefs.SetString("controller", "MOUSE");
        }

        GM.Instance.setSfxVolume(PlayerPrefs.GetFloat("sfxVolume"));
        GM.Instance.setMusicVolume(PlayerPrefs.GetFloat("musicVolume"));        

        if (!PlayerPrefs.HasKey("resolution"))
        {
            PlayerPrefs.SetString("resolution", ResolutionToString(Screen.currentResolution));
        }
        if (!PlayerPrefs.HasKey("targetFPS"))
        {
            PlayerPrefs.SetInt("targetFPS", 60);
        }
        if (!PlayerPrefs.HasKey("vsync"))
        {
            PlayerPrefs.SetString("vsync", "ON");
        }
        if (!PlayerPrefs.HasKey("screenshake"))
        {
            PlayerPrefs.SetFloat("screenshake", 100f);
        }

        ControllerManager.Instance.SetScreenShakeIntensity(PlayerPrefs.GetFloat("screenshake"));

        // The default touch sensitivity grows with screen height in inches (pixels over dpi). Up
        // to 3 inches gives 4.5, and 5 inches or more gives 8.5. Between them it is linear, so 4
        // inches gives (4-3)/(5-3)*(8.5-4.5)+4.5 = 6.5. If dpi reads 0, the float division yields
        // infinity and the 8.5 branch is taken.
        float sensitivity = 6.5f;
        float minSensitivityInches = 3f;
        float maxSensitivityInches = 5;
        float sensitivityMin = 4.5f;
        float sensitivityMax = 8.5f;
        float inches = Screen.height / Screen.dpi;
        if (inches <= minSensitivityInches)
        {
            sensitivity = sensitivityMin;
        }else if (inches >= maxSensitivityInches)
        {
            sensitivity = sensitivityMax;
        }
        else
        {
            sensitivity = (inches - minSensitivityInches) / (maxSensitivityInches - minSensitivityInches) * (sensitivityMax - sensitivityMin) + sensitivityMin;
        }


        // Stored only when the key is missing, so the screen-based value is used once and later
        // changes are kept. InitializeSensitivity runs after the key is sure to exist.
        if (!PlayerPrefs.HasKey("mobileSensitivityY"))
        {
            PlayerPrefs.SetFloat("mobileSensitivityY", sensitivity);
        }
        GM.Instance.InitializeSensitivity();
    }

    /// <summary>
    /// Shows the saved percentages and frame rate, applies targetFPS, and applies vsync with the
    /// same 30-frame rule as OnClickVSync.
    /// </summary>
    void GetPlayerPrefs()
    {
        volumeSfxOption.text = PlayerPrefs.GetFloat("sfxVolume") + "%";
        volumeMusicOption.text = PlayerPrefs.GetFloat("musicVolume") + "%";
        screenShakeOption.text = PlayerPrefs.GetFloat("screenshake") + "%";

        int frames = PlayerPrefs.GetInt("targetFPS");
        Application.targetFrameRate = frames;
        
        fpsOption.GetComponent<Text>().text = frames.ToString();
        string vsyncString = PlayerPrefs.GetString("vsync");
        string optionLocal = "txt_on";
        if (vsyncString == "ON")
        {
            QualitySettings.vSyncCount = 1;
            if (frames == 30)
            {
                QualitySettings.vSyncCount = 2;
            }
        }
        else
        {
            optionLocal = "txt_off";
            QualitySettings.vSyncCount = 0;
        }
        vsyncOption.GetComponent<LocalizedText>().RequestLocalization(optionLocal);
    }

    /// <summary>
    /// A slot offers New Game Plus once its levelsData holds an entry named "6.3", and the slot
    /// button's NewGamePlus marker is shown. levelsDataPlus and stageData are filled in when null,
    /// so both are non-null after this call.
    /// </summary>
    void CheckSlotPlusOption(SlotButton slotButton, SlotFields slotFields)
    {
        int index = slotFields.levelsData.FindIndex(f => f.name == "6.3");
        if (index >= 0)
        {
            slotButton.plusEnabled = true;
            slotButton.transform.Find("NewGamePlus").gameObject.SetActive(true);
        }

        if (slotFields.levelsDataPlus == null)
        {
            slotFields.levelsDataPlus = new List<LevelData>();
        }
        if (slotFields.stageData == null)
        {
            slotFields.ResetStageData();
        }
    }

    /// <summary>
    /// A slot counts as used when its asset's slot field equals its own number; otherwise the
    /// button is left untouched. For a used slot, the label is the upper-cased name plus
    /// Roman.ToRoman of deaths plus one, so a hero with 0 deaths is numbered from 1.
    /// </summary>
    void FillSlotButton(int slotNumber)
    {
        SavedData slotData = (SavedData)Resources.Load("SavedData/NewSavedData" + slotNumber);
        if (slotData.slotFields.slot == slotNumber)
        {
            GameObject slotButton = transform.Find("Menu_Slot/Slot" + slotNumber + "/Slot" + slotNumber).gameObject;
            slotButton.transform.Find("Text").gameObject.SetActive(true);
            slotButton.transform.Find("Text").GetComponent<Text>().text = slotData.slotFields.name.ToUpper() + " " + Roman.ToRoman(slotData.slotFields.deaths + 1);
            slotButton.transform.Find("Mode").gameObject.SetActive(true);
            slotButton.transform.Find("Mode").gameObject.SetActive(false);
            slotButton.transform.Find("NewHero").gameObject.SetActive(false);
            // The difficulty label is txt_rageQuit for mode "hardcore" and txt_normal for anything
            // else.
            string difficulty = "txt_normal";
            if (slotData.slotFields.mode == "hardcore")
            {
                difficulty = "txt_rageQuit";
            }
            slotButton.transform.Find("Mode").GetComponent<LocalizedText>().RequestLocalization(difficulty);
            // Marking isLoaded lets the continue list show this slot, and makes a New Game click
            // on it open the overwrite prompt.
            slotButton.GetComponent<SlotButton>().isLoaded = true;
            continueBtn.interactable = true;

            CheckSlotPlusOption(slotButton.GetComponent<SlotButton>(), slotData.slotFields);

        }
    }

    /// <summary>
    /// Resets the slot asset for heroSlot, fills in the slot number, gender, mode and the name at
    /// nameIndex, places these fields in the template NewSavedData, saves the slot, then loads
    /// Story. heroSlot, heroGender, namesGender and nameIndex must already be set by the slot and
    /// gender steps.
    /// </summary>
    void CreateSlot()
    {
        SavedData newSavedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        SavedData slotData = (SavedData)Resources.Load("SavedData/NewSavedData" + heroSlot);
        slotData.ResetSavedData(heroSlot);
        slotData.slotFields.slot = heroSlot;
        slotData.slotFields.gender = heroGender;
        slotData.slotFields.mode = heroMode;
        slotData.slotFields.name = namesGender[nameIndex];
        newSavedData.slotFields = slotData.slotFields;
        SaveGame.SlotSave(heroSlot);
        StartCoroutine(NextScene(1));
    }

    /// <summary>
    /// When withActivation is true, the back prompt under the root is deactivated before the mode
    /// change and activated after it. The mode is stored in ControllerManager and saved as GAMEPAD
    /// or MOUSE, and that saved string is what inputOption shows.
    /// </summary>
    public void SetPad(bool isPad, EventSystem eventSystem, bool withActivation)
    {
        if (withActivation)
        {
            Utils.DeactivatePromptBack(transform.root);
        }
        ControllerManager.Instance.setPad(isPad);
        if (withActivation)
        {
            Utils.ActivatePromptBack(transform.root);
        }

        Utils.InputSystemChange(isPad, eventSystem);
        if (isPad)
        {
            PlayerPrefs.SetString("controller", "GAMEPAD");
        }
        else
        {
            PlayerPrefs.SetString("controller", "MOUSE");
        }
        inputOption.text = PlayerPrefs.GetString("controller");
        Utils.SetStateThresholdValue(0.5f);
        Utils.SetDeadzoneValue();

    }

	/// <summary>
	/// Order matters here. Widgets are looked up first, SetPlayerPrefs runs before GetPlayerPrefs,
	/// AddButtonTypes runs only after sensitivityYHook is found, and SetAvailableResoultions runs
	/// after resolutionOption exists. Every Find uses a fixed hierarchy path, so renaming a child
	/// in the scene makes that line throw.
	/// </summary>
	public virtual void Start()
    {
        currentState = State.Start;

		Cursor.visible = false;

		continueBtn = transform.Find("Menu_Main/Continue/Button").GetComponent<Button>();
		newGame = transform.Find("Menu_Main/NewGame/Button").GetComponent<Button>();
		settings = transform.Find("Menu_Main/Settings/Button").GetComponent<Button>();
		exit = transform.Find("Menu_Main/Exit/Button").GetComponent<Button>();
        leaderboards = transform.Find("Menu_Main/Leaderboards/Button").GetComponent<Button>();

        menuLeaderboards = transform.Find("Menu_Leaderboards").gameObject;
        leaderboardsUp = menuLeaderboards.transform.Find("RankingPanel/Up").GetComponent<Button>();
        leaderboardsDown = menuLeaderboards.transform.Find("RankingPanel/Down").GetComponent<Button>();
        leaderboardsLeft = menuLeaderboards.transform.Find("LevelSelect/Left").GetComponent<Button>();
        leaderboardsRight = menuLeaderboards.transform.Find("LevelSelect/Right").GetComponent<Button>();
        leaderboardsOption = menuLeaderboards.transform.Find("LevelSelect/Option").GetComponent<Text>();
        rankingPanel = menuLeaderboards.transform.Find("RankingPanel").GetComponent<RectTransform>();

        menuSettings = transform.Find("Menu_Settings").gameObject;
        menuSettingsMobile = transform.Find("Menu_SettingsMobile").gameObject;
        graphics = transform.Find("Menu_Settings/Graphics/Button").GetComponent<Button>();
        controls = transform.Find("Menu_Settings/Controls/Button").GetComponent<Button>();
        audio = transform.Find("Menu_Settings/Audio/Button").GetComponent<Button>();
        menuGraphics = transform.Find("Menu_Graphics").gameObject;
        menuAudio = transform.Find("Menu_Audio").gameObject;
        menuControls = transform.Find("Menu_Controls").gameObject;

        slot1 = transform.Find("Menu_Slot/Slot1/Slot1").GetComponent<Button>();
        slot2 = transform.Find("Menu_Slot/Slot2/Slot2").GetComponent<Button>();
        slot3 = transform.Find("Menu_Slot/Slot3/Slot3").GetComponent<Button>();
        slot4 = transform.Find("Menu_Slot/Slot4/Slot4").GetComponent<Button>();
        // slotButtons holds slot 1 to 4 at indexes 0 to 3, the order GoBack and OnPressStart rely
        // on.
        slotButtons.Add(slot1.GetComponent<SlotButton>());
        slotButtons.Add(slot2.GetComponent<SlotButton>());
        slotButtons.Add(slot3.GetComponent<SlotButton>());
        slotButtons.Add(slot4.GetComponent<SlotButton>());


        nameText = transform.Find("Menu_PlayerSelect/SelectName").GetComponent<Text>();
		nameLeft = transform.Find("Menu_PlayerSelect/SelectName/ArrowLeft").GetComponent<Button>();
		nameRight = transform.Find("Menu_PlayerSelect/SelectName/ArrowRight").GetComponent<Button>();
		next = transform.Find("Menu_PlayerSelect/Done/Next").GetComponent<Button>();

        menuSlot = transform.Find("Menu_Slot").gameObject;

        menuOverwrite = transform.Find("Menu_Overwrite").gameObject;

        menuMap = transform.Find("Menu_MapMode").gameObject;

        mapPlus = menuMap.transform.Find("NewGamePlus/NewGamePlus").GetComponent<Button>();
        mapNormal = menuMap.transform.Find("Normal/Normal").GetComponent<Button>();

        fullscreen = menuGraphics.transform.Find("Fullscreen/Button").GetComponent<Button>();
        fullscreenLeft = menuGraphics.transform.Find("Fullscreen/Left").GetComponent<Button>();
        fullscreenRight = menuGraphics.transform.Find("Fullscreen/Right").GetComponent<Button>();
        fullscreenOption = menuGraphics.transform.Find("Fullscreen/Option").GetComponent<Text>();

        resolution = menuGraphics.transform.Find("Resolution/Button").GetComponent<Button>();
        resolutionLeft = menuGraphics.transform.Find("Resolution/Left").GetComponent<Button>();
        resolutionRight = menuGraphics.transform.Find("Resolution/Right").GetComponent<Button>();
        resolutionOption = menuGraphics.transform.Find("Resolution/Option").GetComponent<Text>();

        fps = menuSettingsMobile.transform.Find("MaxFPS/Button").GetComponent<Button>();
        fpsLeft = menuSettingsMobile.transform.Find("MaxFPS/Left").GetComponent<Button>();
        fpsRight = menuSettingsMobile.transform.Find("MaxFPS/Right").GetComponent<Button>();
        fpsOption = menuSettingsMobile.transform.Find("MaxFPS/Option").GetComponent<Text>();

        vsync = menuGraphics.transform.Find("VSync/Button").GetComponent<Button>();
        vsyncLeft = menuGraphics.transform.Find("VSync/Left").GetComponent<Button>();
        vsyncRight = menuGraphics.transform.Find("VSync/Right").GetComponent<Button>();
        vsyncOption = menuGraphics.transform.Find("VSync/Option").GetComponent<Text>();

        physics = menuGraphics.transform.Find("Particles/Button").GetComponent<Button>();
        physicsLeft = menuGraphics.transform.Find("Particles/Left").GetComponent<Button>();
        physicsRight = menuGraphics.transform.Find("Particles/Right").GetComponent<Button>();
        physicsOption = menuGraphics.transform.Find("Particles/Option").GetComponent<Text>();
        
        screenShake = menuSettingsMobile.transform.Find("ScreenShake/Button").GetComponent<Button>();
        screenShakeLeft = menuSettingsMobile.transform.Find("ScreenShake/Left").GetComponent<Button>();
        screenShakeRight = menuSettingsMobile.transform.Find("ScreenShake/Right").GetComponent<Button>();
        screenShakeOption = menuSettingsMobile.transform.Find("ScreenShake/Option").GetComponent<Text>();
        
        volumeMusic = menuSettingsMobile.transform.Find("MusicVolume/Button").GetComponent<Button>();
        volumeMusicLeft = menuSettingsMobile.transform.Find("MusicVolume/Left").GetComponent<Button>();
        volumeMusicRight = menuSettingsMobile.transform.Find("MusicVolume/Right").GetComponent<Button>();
        volumeMusicOption = menuSettingsMobile.transform.Find("MusicVolume/Option").GetComponent<Text>();

        volumeSfx = menuSettingsMobile.transform.Find("SfxVolume/Button").GetComponent<Button>();
        volumeSfxLeft = menuSettingsMobile.transform.Find("SfxVolume/Left").GetComponent<Button>();
        volumeSfxRight = menuSettingsMobile.transform.Find("SfxVolume/Right").GetComponent<Button>();
        volumeSfxOption = menuSettingsMobile.transform.Find("SfxVolume/Option").GetComponent<Text>();

        language = menuSettingsMobile.transform.Find("Language/Button").GetComponent<Button>();
        languageLeft = menuSettingsMobile.transform.Find("Language/Left").GetComponent<Button>();
        languageRight = menuSettingsMobile.transform.Find("Language/Right").GetComponent<Button>();
        languageOption = menuSettingsMobile.transform.Find("Language/Option").GetComponent<Text>();


        inputOption = menuControls.transform.Find("BackgroundMenu/Input/Option").GetComponent<Text>();

        moreGames = transform.Find("MoreGames").GetComponent<Button>();
        startGamePad = GameObject.Find("StartGamePad");
        achievementsMobile = transform.Find("AchivementsMobileAndroid").GetComponent<Button>();

        title.GetComponent<MeshRenderer>().enabled = false;

        SetPlayerPrefs();

        GetPlayerPrefs();

        // The mobile back button feeds the same GoBack as Escape, so it shares the 0.5 s escape
        // gate.
        backMobile = Utils.GetPromptBack(transform).Find("Back").GetComponent<Button>();
        backMobile.onClick.AddListener(() =>
        {
            GoBack();
        });

        // Stays "normal" unless OnClickMode changes it, so OnClickNext creates normal heroes by
        // default.
        heroMode = "normal";

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // With a pad or on TV, Back comes from buttons, so the on-screen back button is hidden.
        if (ControllerManager.Instance.getPad() || NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            backMobile.gameObject.SetActive(false);
        }

        continueBtn.onClick.AddListener(() =>
        {
            OnClickNewGame(true);
        });

        newGame.onClick.AddListener(() =>
		{
			OnClickNewGame(false);
		});

		settings.onClick.AddListener(() =>
		{
			OnClickSettings();
		});
		
		exit.onClick.AddListener(() =>
		{
			OnClickExit();
		});

        leaderboards.onClick.AddListener(() =>
        {
            OnClickLeaderboards();
        });

		graphics.onClick.AddListener(() => 
		{
			OnClickGraphics();
		});
		
		controls.onClick.AddListener(() =>
		{
			OnClickControls();
		});

		audio.onClick.AddListener(() =>
		{
			OnClickAudio();
		});

        fullscreenLeft.onClick.AddListener(() =>
        {
            OnClickFullscreen();
        });

        fullscreenRight.onClick.AddListener(() =>
        {
            OnClickFullscreen();
        });

        resolutionLeft.onClick.AddListener(() =>
        {
            OnClickResolution(-1);
        });

        resolutionRight.onClick.AddListener(() =>
        {
            OnClickResolution(1);
        });

        fpsLeft.onClick.AddListener(() =>
        {
            OnClickFPS();
        });

        fpsRight.onClick.AddListener(() =>
        {
            OnClickFPS();
        });

        vsyncLeft.onClick.AddListener(() =>
        {
            OnClickVSync();
        });

        vsyncRight.onClick.AddListener(() =>
        {
            OnClickVSync();
        });

        physicsLeft.onClick.AddListener(() =>
        {
            OnClickPhysics();
        });

        physicsRight.onClick.AddListener(() =>
        {
            OnClickPhysics();
        });

        screenShakeLeft.onClick.AddListener(() =>
        {
            OnClickScreenShake(-5);
        });

        screenShakeRight.onClick.AddListener(() =>
        {
            OnClickScreenShake(5);
        });

        volumeMusicLeft.onClick.AddListener(() =>
        {
            OnClickMusicVolume(-5);
        });

        volumeMusicRight.onClick.AddListener(() =>
        {
            OnClickMusicVolume(5);
        });

        volumeSfxLeft.onClick.AddListener(() =>
        {
            OnClickSfxVolume(-5);
        });

        volumeSfxRight.onClick.AddListener(() =>
        {
            OnClickSfxVolume(5);
        });

        languageLeft.onClick.AddListener(() =>
        {
            OnClickLanguage(-1);
        });

        languageRight.onClick.AddListener(() =>
        {
            OnClickLanguage(1);
        });

        // Each slot listener reads isLoaded and plusEnabled when clicked, after FillSlotButton has
        // set them.
        slot1.onClick.AddListener(() =>
        {
            OnClickSlot(1, slot1.GetComponent<SlotButton>().isLoaded, slot1.GetComponent<SlotButton>().plusEnabled);
        });

        slot2.onClick.AddListener(() =>
        {
            OnClickSlot(2,slot2.GetComponent<SlotButton>().isLoaded, slot2.GetComponent<SlotButton>().plusEnabled);
        });

        slot3.onClick.AddListener(() =>
        {
            OnClickSlot(3, slot3.GetComponent<SlotButton>().isLoaded, slot3.GetComponent<SlotButton>().plusEnabled);
        });

        slot4.onClick.AddListener(() =>
        {
            OnClickSlot(4, slot4.GetComponent<SlotButton>().isLoaded, slot4.GetComponent<SlotButton>().plusEnabled);
        });

        // ControlsMobile is initialized before its Y sensitivity button is fetched for the
        // settings list.
        menuSettingsMobile.GetComponent<ControlsMobile>().InitializeControlsMobile();
        sensitivityYHook = menuSettingsMobile.GetComponent<ControlsMobile>().GetSensitivityYButton().GetComponent<Button>();

        AddButtonTypes();

		// Yes acts on overwriteSlot, recorded when the filled slot was clicked; No behaves like
		// Back.
		menuOverwrite.transform.Find("Yes/Yes").GetComponent<Button>().onClick.AddListener(() =>
		{
			OnClickOverwrite(overwriteSlot);
		});

		menuOverwrite.transform.Find("No/No").GetComponent<Button>().onClick.AddListener(() =>
		{
            GoBack(); 
		});

		male.onClick.AddListener(() =>
		{
			OnClickGender("Male");
		});

		female.onClick.AddListener(() =>
		{
			OnClickGender("Female");
		});

		nameLeft.onClick.AddListener(() =>
		{
			OnClickNameArrow(-1);
		});
		
		nameRight.onClick.AddListener(() =>
		{
			OnClickNameArrow(1);
		});

		next.onClick.AddListener(() =>
		{
			OnClickNext();
		});

		normal.onClick.AddListener(()=>
		{
			OnClickMode("normal", false);
		});

		hardcore.onClick.AddListener(()=>
		{
            OnClickMode("hardcore", false);
        });

        mapPlus.onClick.AddListener(() =>
        {
            OnClickMapMode(true);
        });

        mapNormal.onClick.AddListener(()=>
        {
            OnClickMapMode(false);
        });

        moreGames.onClick.AddListener(OnTapMoreGames);

        achievementsMobile.onClick.AddListener(OnTapAchievements);

        escapeEnabled = true;
        SetAvailableResoultions();

        // Runs before OnPressStart reads the slot assets, since that coroutine always yields at
        // least once.
        SaveGame.LoadSlots();

        // The pad start prompt is shown with a pad or on TV, and the keyboard prompt otherwise.
        if (ControllerManager.Instance.getPad() || NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            startGamePad.SetActive(true);
            startTxt.SetActive(false);
        }
        else
        {
            startGamePad.SetActive(false);
            startTxt.SetActive(true);
        }

        // On the first visit, the press-start loop plays and Update waits for a key. On a repeat
        // visit, the start screen is skipped and OnPressStart runs after 1 s; setting Main first
        // keeps Update's press-start check from firing during that wait.
        if (!ControllerManager.Instance.isMenuLoadedSecondTime())
        {
            Utils.FSoundLoopStart("press start loop");
        }
        else
        {
            startTxt.SetActive(false);
            headphonesPanel.SetActive(false);
            currentState = State.Main;
            StartCoroutine(OnPressStart(1, ControllerManager.Instance.getPad()));
        }

        DefaultLocals();

    }

    /// <summary>
    /// After delay, fades achievements in over 0.4 s and, 0.1 s later, more games. On TV neither is
    /// shown.
    /// </summary>
    IEnumerator ActivateSideButtons(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (!NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            FadeButton(achievementsMobile, 0.4f, 0, 1, true);
        }
        yield return new WaitForSeconds(0.1f);
        if (!NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            FadeButton(moreGames, 0.4f, 0, 1, true);
        }
    }

    /// <summary>
    /// After 0.2 s, fades both side buttons out over 0.15 s, 0.1 s apart. They stay active but
    /// become transparent and non-interactable.
    /// </summary>
    IEnumerator DeactivateSideButtons()
    {
        yield return new WaitForSeconds(0.2f);
        if (!NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            FadeButton(achievementsMobile, 0.15f, 1, 0, false);
        }
        yield return new WaitForSeconds(0.1f);
        if (!NoodleSingleton<NoodleNewsManager>.Instance.IsTV())
        {
            FadeButton(moreGames, 0.15f, 1, 0, false);
        }
    }

    /// <summary>
    /// Forces the button active and sets its interactability at once, sets the image to white with
    /// alpha startValue, then tweens to endValue with HOTween. Updates are independent of time
    /// scale, so the fade runs even when Time.timeScale is 0.
    /// </summary>
    void FadeButton(Button button, float showTime, float startValue, float endValue, bool isInteractable)
    {
        button.gameObject.SetActive(true);
        button.interactable = isInteractable;
        Image backgroundImage = button.GetComponent<Image>();
        backgroundImage.color = new Color(1, 1, 1, startValue);
        HOTween.To(backgroundImage.GetComponent<Image>(), showTime, new TweenParms().Prop("color", new Color(1, 1, 1, endValue)).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseInOutSine));
    }
    void OnTapMoreGames()
    {
        NoodleSingleton<NoodleNewsManager>.Instance.ShowMoreGames();
    }
    void OnTapAchievements()
    {

    }
    /// <summary>
    /// Sets the startup labels: the particles row always shows txt_low, and fullscreen follows
    /// Screen.fullScreen.
    /// </summary>
    void DefaultLocals()
    {
        physicsOption.GetComponent<LocalizedText>().RequestLocalization("txt_low");

        fullscreenOption.GetComponent<LocalizedText>().RequestLocalization(GetFullscreenLocal());
    }


    /// <summary>
    /// The order of each list is the pad's up/down order. The particles row is hidden, and
    /// graphicTypes leaves it out.
    /// </summary>
    void AddButtonTypes()
    {
        mainTypes.Add(continueBtn.gameObject);
        mainTypes.Add(newGame.gameObject);
        mainTypes.Add(settings.gameObject);

        settingButtons.Add(sensitivityYHook.gameObject);
        settingButtons.Add(screenShake.gameObject);
        settingButtons.Add(fps.gameObject);
        settingButtons.Add(volumeSfx.gameObject);
        settingButtons.Add(volumeMusic.gameObject);
        settingButtons.Add(language.gameObject);

        graphicTypes.Add(fullscreen.gameObject);
        graphicTypes.Add(resolution.gameObject);
        graphicTypes.Add(fps.gameObject);
        graphicTypes.Add(vsync.gameObject);
        graphicTypes.Add(screenShake.gameObject);
        physics.transform.parent.gameObject.SetActive(false);

        audioTypes.Add(volumeSfx.gameObject);
        audioTypes.Add(volumeMusic.gameObject);
        audioTypes.Add(language.gameObject);
    }

    /// <summary>
    /// Builds the visible slots in order 1..4 and steps from the selected one. If padSelected is
    /// not among them, IndexOf gives -1 before the step is added.
    /// </summary>
    void SlotDecision(int direction)
    {
        List<GameObject> activeObjects = new List<GameObject>();
        if (slot1.gameObject.activeSelf)
            activeObjects.Add(slot1.gameObject);

        if (slot2.gameObject.activeSelf)
            activeObjects.Add(slot2.gameObject);

        if (slot3.gameObject.activeSelf)
            activeObjects.Add(slot3.gameObject);

        if (slot4.gameObject.activeSelf)
            activeObjects.Add(slot4.gameObject);

        int index = activeObjects.IndexOf(padSelected);
        index += direction;
        Utils.SelectOption(eventSystem, activeObjects[Utils.NextInListRotating(index, activeObjects.Count)]);
    }

    /// <summary>
    /// Only SettingDecision changes it. It stores an index into settingButtons and plays the
    /// highlight sound.
    /// </summary>
    int settingHighlighted;
    void SettingDecision(int decision)
    {
        int index = Utils.NextInListRotating(settingHighlighted + decision, settingButtons.Count);
        settingHighlighted = index;
        HighlightSound();

    }

    /// <summary>
    /// The returned key is "mobileSensitivity" plus type, so "Y" gives "mobileSensitivityY", the
    /// key SetPlayerPrefs seeds from the screen size.
    /// </summary>
    protected string SensitivityType(string type)
    {
        string s = "mouseSensitivity"+type;
        if (ControllerManager.Instance.getPad())
        {
            s = "padSensitivity"+type;
        }
        s = "mobileSensitivity" + type;
        return s;
    }

    protected float CurrentSensitivity(string type)
    {
        return PlayerPrefs.GetFloat(SensitivityType(type));
    }

    /// <summary>
    /// Steps from the EventSystem's current selection within availableButtons (IndexOf gives -1 if
    /// it is outside). With withHighlight, all rows are reset to Normal first and, in pad mode, the
    /// new row's arrows are highlighted.
    /// </summary>
    protected void SetSelectedButton(int decision, List<GameObject> availableButtons, EventSystem eventSystem, bool withHighlight)
    {
        int index = availableButtons.IndexOf(eventSystem.currentSelectedGameObject);
        index = Utils.NextInListRotating(index + decision, availableButtons.Count);

        HighlightSound();
        if (!withHighlight)
        {
            Utils.SelectOption(eventSystem, availableButtons[index].gameObject);
        }
        else
        {
            Utils.SelectOption(eventSystem, availableButtons[index].gameObject);
            NormalAllSettings(availableButtons);
            if (ControllerManager.Instance.getPad())
            {
                HighlightSetting(availableButtons[index].gameObject);
            }
        }
    }


    /// <summary>
    /// Filled in AddButtonTypes. fps and screenShake appear in both settingButtons and
    /// graphicTypes.
    /// </summary>
    List<GameObject> mainTypes = new List<GameObject>();
    List<GameObject> settingButtons = new List<GameObject>();
    List<GameObject> settingTypes = new List<GameObject>();
    List<GameObject> graphicTypes = new List<GameObject>();
    List<GameObject> audioTypes = new List<GameObject>();

    List<SlotButton> slotButtons = new List<SlotButton>();
    /// <summary>
    /// Pad navigation for the current state, called from Update only in pad mode, after confirm
    /// handling. List screens step through their lists, two-choice screens toggle on either
    /// direction, and settings rows change value on left and right by comparing padSelected with
    /// each row button.
    /// </summary>
    void MenuSelections()
    {
        if (currentState == State.Main)
        {
            if (Utils.MenuUp())
            {
                SetSelectedButton(-1, mainTypes, eventSystem, false);
            }
            else if (Utils.MenuDown())
            {
                SetSelectedButton(1, mainTypes, eventSystem, false);
            }
        }
        if(currentState == State.SlotContinue || currentState == State.SlotNewGame)
        {
            if (Utils.MenuUp())
            {
                SlotDecision(-1);
                HighlightSound();
            }
            else if (Utils.MenuDown())
            {
                SlotDecision(1);
                HighlightSound();
            }
        }
        else if (currentState == State.Gender)
        {
            // Either direction swaps between the two portraits. If neither is selected, only the
            // highlight sound plays.
            if (Utils.MenuLeft() || Utils.MenuRight())
            {
                if (padSelected == male.gameObject)
                {
                    Utils.SelectOption(eventSystem, female.gameObject);
                    HighlightPortrait(female.gameObject);
                    NormalPortrait(male.gameObject);
                }
                else if (padSelected == female.gameObject)
                {
                    Utils.SelectOption(eventSystem, male.gameObject);
                    HighlightPortrait(male.gameObject);
                    NormalPortrait(female.gameObject);
                }
                HighlightSound();
            }
        }
        else if (currentState == State.Name)
        {
            // Left and right change the name directly and reset the opposite arrow's animation.
            if (Utils.MenuLeft())
            {
                OnClickNameArrow(-1);
                NormalArrow(nameRight.gameObject);
            }
            else if (Utils.MenuRight())
            {
                OnClickNameArrow(1);
                NormalArrow(nameLeft.gameObject);
            }
        }
        else if (currentState == State.Mode)
        {
            // Any selection other than the two buttons falls back to normal, so the first press
            // lands on a known button.
            if (Utils.MenuDown() || Utils.MenuUp())
            {
                if (padSelected == normal.gameObject)
                {
                    Utils.SelectOption(eventSystem, hardcore.gameObject);
                }
                else if (padSelected == hardcore.gameObject)
                {
                    Utils.SelectOption(eventSystem, normal.gameObject);
                }
                else
                {
                    Utils.SelectOption(eventSystem, normal.gameObject);
                }
                HighlightSound();
            }
        } else if (currentState == State.MapMode)
        {
            if (Utils.MenuDown() || Utils.MenuUp())
            {
                if (padSelected == mapNormal.gameObject)
                {
                    Utils.SelectOption(eventSystem, mapPlus.gameObject);
                }
                else if (padSelected == mapPlus.gameObject)
                {
                    Utils.SelectOption(eventSystem, mapNormal.gameObject);
                }
                else
                {
                    Utils.SelectOption(eventSystem, mapNormal.gameObject);
                }
                HighlightSound();
            }
        }
        else if (currentState == State.Overwrite)
        {
            // Yes and No are found by path on each press. The fallback is No.
            if (Utils.MenuDown() || Utils.MenuUp())
            {
                GameObject yesGO = menuOverwrite.transform.Find("Yes/Yes").gameObject;
                GameObject noGO = menuOverwrite.transform.Find("No/No").gameObject;
                if (padSelected == yesGO)
                {
                    Utils.SelectOption(eventSystem, noGO.gameObject);
                }
                else if (padSelected == noGO.gameObject)
                {
                    Utils.SelectOption(eventSystem, yesGO.gameObject);
                }
                else
                {
                    Utils.SelectOption(eventSystem, noGO.gameObject);
                }
                HighlightSound();
            }
        }
        else if (currentState == State.Settings)
        {
            if (Utils.MenuUp())
            {
                SetSelectedButton(-1, settingButtons, eventSystem, true);
            }
            else if (Utils.MenuDown())
            {
                SetSelectedButton(1, settingButtons, eventSystem, true);
            }
            else if (Utils.MenuLeft())
            {
                // The Y sensitivity row steps by 0.5 through ControlsMobile, which is given the
                // row's option text to update.
                if (padSelected == sensitivityYHook.gameObject)
                {
                    menuSettingsMobile.GetComponent<ControlsMobile>().OnClickSensitivity("Y", -0.5f,
                        menuSettingsMobile.transform.Find("SensitivityY/Option").GetComponent<Text>(), false);
                }
                if (padSelected == screenShake.gameObject)
                {
                    OnClickScreenShake(-5);
                }
                if(padSelected == fps.gameObject)
                {
                    OnClickFPS();
                }
                if (padSelected == volumeSfx.gameObject)
                {
                    OnClickSfxVolume(-5);
                }
                if (padSelected == volumeMusic.gameObject)
                {
                    OnClickMusicVolume(-5);
                }
                if (padSelected == language.gameObject)
                {
                    OnClickLanguage(-1);
                }
            }
            else if (Utils.MenuRight())
            {
                if (padSelected == sensitivityYHook.gameObject)
                {
                    menuSettingsMobile.GetComponent<ControlsMobile>().OnClickSensitivity("Y", 0.5f,
                        menuSettingsMobile.transform.Find("SensitivityY/Option").GetComponent<Text>(), false);
                }
                if (padSelected == screenShake.gameObject)
                {
                    OnClickScreenShake(5);
                }
                if (padSelected == fps.gameObject)
                {
                    OnClickFPS();
                }
                if (padSelected == volumeSfx.gameObject)
                {
                    OnClickSfxVolume(5);
                }
                if (padSelected == volumeMusic.gameObject)
                {
                    OnClickMusicVolume(5);
                }
                if (padSelected == language.gameObject)
                {
                    OnClickLanguage(1);
                }
            }
        } else if(currentState == State.Leaderboards)
        {
            // Up and down only log the direction; left and right change the level label.
            if (Utils.MenuUp())
            {
                OnClickRanking(-1);
            }
            else if (Utils.MenuDown())
            {
                OnClickRanking(1);
            }
            else if (Utils.MenuLeft())
            {
                OnClickLevelSelect(-1);
            }
            else if (Utils.MenuRight())
            {
                OnClickLevelSelect(1);
            }
        }
        else if (currentState == State.Graphics)
        {
            if (Utils.MenuUp())
            {
                SetSelectedButton(-1, graphicTypes, eventSystem, true);
            }
            else if (Utils.MenuDown())
            {
                SetSelectedButton(1, graphicTypes, eventSystem, true);
            }
            else if (Utils.MenuLeft())
            {
                if (padSelected == fullscreen.gameObject)
                {
                    OnClickFullscreen();
                }
                if (padSelected == resolution.gameObject)
                {
                    OnClickResolution(-1);
                }
                if (padSelected == fps.gameObject)
                {
                    OnClickFPS();
                }
                if (padSelected == vsync.gameObject)
                {
                    OnClickVSync();
                }
                if (padSelected == physics.gameObject)
                {
                    OnClickPhysics();
                }
                if (padSelected == screenShake.gameObject)
                {
                    OnClickScreenShake(-5);
                }
            }
            else if (Utils.MenuRight())
            {
                if (padSelected == fullscreen.gameObject)
                {
                    OnClickFullscreen();
                }
                if (padSelected == resolution.gameObject)
                {
                    OnClickResolution(1);
                }
                if (padSelected == fps.gameObject)
                {
                    OnClickFPS();
                }
                if (padSelected == vsync.gameObject)
                {
                    OnClickVSync();
                }
                if (padSelected == physics.gameObject)
                {
                    OnClickPhysics();
                }
                if (padSelected == screenShake.gameObject)
                {
                    OnClickScreenShake(5);
                }
            }
        }
        else if (currentState == State.Audio)
        {
            if (Utils.MenuUp())
            {
                SetSelectedButton(-1, audioTypes, eventSystem, true);
            }
            else if (Utils.MenuDown())
            {
                SetSelectedButton(1, audioTypes, eventSystem, true);
            }
            else if (Utils.MenuLeft())
            {
                if (padSelected == volumeSfx.gameObject)
                {
                    OnClickSfxVolume(-5);
                }
                if (padSelected == volumeMusic.gameObject)
                {
                    OnClickMusicVolume(-5);
                }
                if (padSelected == language.gameObject)
                {
                    OnClickLanguage(-1);
                }
            }
            else if (Utils.MenuRight())
            {
                if (padSelected == volumeSfx.gameObject)
                {
                    OnClickSfxVolume(5);
                }
                if (padSelected == volumeMusic.gameObject)
                {
                    OnClickMusicVolume(5);
                }
                if (padSelected == language.gameObject)
                {
                    OnClickLanguage(1);
                }
            }
        }
    }

    /// <summary>
    /// Takes the selection snapshot first. It then handles Back (Escape released or pad Action2
    /// pressed, gated by escapeEnabled), then, in pad mode, confirm through Action1 followed by
    /// MenuSelections, and finally the press-start check.
    /// </summary>
    void Update()
    {
        padSelected = eventSystem.currentSelectedGameObject;
        if (Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveDevice.Action2.WasPressed)
		{
            if (escapeEnabled)
            {
                GoBack();
            }
		}

        if (ControllerManager.Instance.getPad())
        {
            // Confirm is matched against the padSelected snapshot. MenuSelections then reads the
            // state the confirm may have just changed, with padSelected still the object from the
            // start of the frame.
            if (InputManager.ActiveDevice.Action1.WasPressed)
            {
                if (padSelected == newGame.gameObject)
                {
                    OnClickNewGame(false);
                }
                else if (padSelected == continueBtn.gameObject)
                {
                    OnClickNewGame(true);
                }
                else if (padSelected == settings.gameObject)
                {
                    OnClickSettings();
                }
                else if (padSelected == leaderboards.gameObject)
                {
                    OnClickLeaderboards();
                }
                else if (padSelected == slot1.gameObject)
                {
                    OnClickSlot(1, slot1.GetComponent<SlotButton>().isLoaded, slot1.GetComponent<SlotButton>().plusEnabled);
                }
                else if (padSelected == slot2.gameObject)
                {
                    OnClickSlot(2, slot2.GetComponent<SlotButton>().isLoaded, slot2.GetComponent<SlotButton>().plusEnabled);
                }
                else if (padSelected == slot3.gameObject)
                {
                    OnClickSlot(3, slot3.GetComponent<SlotButton>().isLoaded, slot3.GetComponent<SlotButton>().plusEnabled);
                }
                else if (padSelected == slot4.gameObject)
                {
                    OnClickSlot(4, slot4.GetComponent<SlotButton>().isLoaded, slot4.GetComponent<SlotButton>().plusEnabled);
                }
                else if (padSelected == graphics.gameObject)
                {
                    OnClickGraphics();
                }
                else if (padSelected == controls.gameObject)
                {
                    OnClickControls();
                }
                else if (padSelected == audio.gameObject)
                {
                    OnClickAudio();
                }
                else if (padSelected == menuOverwrite.transform.Find("Yes/Yes").gameObject)
                {
                    OnClickOverwrite(overwriteSlot);
                }
                else if (padSelected == menuOverwrite.transform.Find("No/No").gameObject)
                {
                    GoBack();
                }
                else if (padSelected == exit.gameObject)
                {
                    OnClickExit();
                }
                else if (padSelected == male.gameObject)
                {
                    OnClickGender("Male");
                }
                else if (padSelected == female.gameObject)
                {
                    OnClickGender("Female");
                }
                else if (padSelected == next.gameObject)
                {
                    OnClickNext();
                }
                else if (padSelected == normal.gameObject)
                {
                    OnClickMode("normal", true);
                }
                else if (padSelected == hardcore.gameObject)
                {
                    OnClickMode("hardcore", true);
                }
                else if (padSelected == mapPlus.gameObject)
                {
                    OnClickMapMode(true);
                }
                else if (padSelected == mapNormal.gameObject)
                {
                    OnClickMapMode(false);
                }
            }
            MenuSelections();
        }

        // A keyboard key or a pad key both leave the press-start screen. The flag passed sets the
        // input mode that OnPressStart applies.
        if (Utils.AnyKeyKeyboard() && currentState == State.Start)
        {
            StartCoroutine(OnPressStart(0, false));
        }

        if (Utils.AnyKeyPad() && currentState == State.Start)
        {
            StartCoroutine(OnPressStart(0, true));
        }

    }
}
