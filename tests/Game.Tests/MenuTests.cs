// The Menu scene: press start, settings, language, back and quit, leaderboards, Noodle services, licence check.
using System.Linq;
using InControl;
using Noodle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Tests for the Menu scene. Most start at the title screen with Start, then open panels by
/// clicking buttons. They check the texts shown, the saved PlayerPrefs values, and the engine,
/// audio or analytics state the menu changes.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// M is the menu root, and Mobile is the mobile settings panel under it.
    /// </summary>
    const string M = "Canvas/Menu/", Mobile = M + "Menu_SettingsMobile/";

    static string TextAt(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The EventSystem's current selection. Tests compare it by reference with Assert.Same.
    /// </summary>
    static GameObject Selected => Object.FindObjectOfType<EventSystem>().currentSelectedGameObject;
    /// <summary>
    /// GameObject.Find returns only active objects, so this tells whether the object exists and is
    /// active.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;

    /// <summary>The menu after a key at the title screen.</summary>
    static void Start(KeyCode k = KeyCode.Space) { Load("Menu"); Press(k); Engine.StepSeconds(1f); }

    [Fact]
    public void AnyKeyAtTheTitleOpensTheMainMenuWithNewGameSelected()
    {
        // Cleared so that the checks on what is playing see only the sounds this test starts.
        FMODUnity.RuntimeManager.Reset();
        Load("Menu");
        Assert.True(Active("Canvas/StartText"));
        Assert.False(Active(M + "Menu_Main"));

        // A touch counts as the key that leaves the title screen.
        Engine.Touch(new Vector2(400, 300), TouchPhase.Began);
        Engine.Step(2);

        Assert.True(Active(M + "Menu_Main"));
        Assert.False(Active("Canvas/StartText"));
        Assert.Equal("title start", Find("Title").GetComponent<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).ToString());
        Assert.Same(Find(M + "Menu_Main/NewGame/Button"), Selected);   // no save, so Continue is not usable
        Assert.False(Find(M + "Menu_Main/Continue/Button").GetComponent<Button>().interactable);
        Assert.True(FMODUnity.RuntimeManager.IsPlaying("event:/Music/Menu"));
        // The press start loop stops once the main menu is open, and the menu music plays.
        Assert.False(FMODUnity.RuntimeManager.IsPlaying("event:/SFX/press start loop"));
    }

    [Fact]
    public void ComingBackToTheMenuSkipsThePressStartScreen()
    {
        Load("Menu");
        // Marks the menu as already visited, so the next load skips the title screen.
        ControllerManager.Instance.menuWasLoaded();   // as leaving the menu for a slot does
        Load("Menu");
        Engine.StepSeconds(1.1f);
        Assert.True(Active(M + "Menu_Main"));
        Assert.False(Active("Canvas/StartText"));
    }

    [Fact]
    public void MobileSettingsAreSavedTakeEffectAndAreReadBackOnTheNextStart()
    {
        FMODUnity.RuntimeManager.Reset();
        Start();
        Click(M + "Menu_Main/Settings/Button");
        // Volumes move 5% per click from 100%: one click gives 95 for the effects, two give 90 for
        // the music.
        Click(Mobile + "SfxVolume/Left");
        Click(Mobile + "MusicVolume/Left");
        Click(Mobile + "MusicVolume/Left");
        Click(Mobile + "ScreenShake/Left");
        Click(Mobile + "MaxFPS/Right");
        Click(Mobile + "SensitivityY/Right");

        Assert.Equal("95%", TextAt(Mobile + "SfxVolume/Option"));
        // Bus volume is a fraction (0.95 for 95%), compared to three decimal places.
        Assert.Equal(0.95f, FMODUnity.RuntimeManager.BusVolumes["bus:/SFX"], 3);
        Assert.Equal(0.9f, FMODUnity.RuntimeManager.BusVolumes["bus:/Music"], 3);
        Assert.Equal(0.95f, ControllerManager.Instance.GetScreenShakeIntensity(), 3);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(8.7f, ControllerManager.Instance.GetSensitivityTouch(), 3);   // 8.5 on this screen, + 0.2

        Restart();
        FMODUnity.RuntimeManager.Reset();
        // The saved values are applied at start, before the settings panel is opened.
        Start();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0.9f, FMODUnity.RuntimeManager.BusVolumes["bus:/Music"], 3);
        Click(M + "Menu_Main/Settings/Button");
        Assert.Equal("95%", TextAt(Mobile + "SfxVolume/Option"));
        Assert.Equal("90%", TextAt(Mobile + "MusicVolume/Option"));
        Assert.Equal("95%", TextAt(Mobile + "ScreenShake/Option"));
        Assert.Equal("30", TextAt(Mobile + "MaxFPS/Option"));
        Assert.Equal("8.7", TextAt(Mobile + "SensitivityY/Option"));
    }

    [Fact]
    public void SettingsStopAtTheirBounds()
    {
        Start();
        Click(M + "Menu_Main/Settings/Button");
        // The effects are already at 100%, so Right leaves them at 100%.
        Click(Mobile + "SfxVolume/Right");
        Assert.Equal("100%", TextAt(Mobile + "SfxVolume/Option"));
        // From 100%, twenty clicks reach 0%. The twenty-first shows that the volume stops there,
        // and 0 is what gets saved.
        for (int i = 0; i < 21; i++) Click(Mobile + "MusicVolume/Left");
        Assert.Equal("0%", TextAt(Mobile + "MusicVolume/Option"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume"));
        // Ten clicks of 0.2 from 8.5 would give 10.5, but the value stops at 10.0.
        for (int i = 0; i < 10; i++) Click(Mobile + "SensitivityY/Right");
        Assert.Equal("10.0", TextAt(Mobile + "SensitivityY/Option"));
    }

    [Fact]
    public void DesktopGraphicsPanelSwitchesFullscreenResolutionAndVSyncAndTheyComeBackOnTheNextStart()
    {
        Start();
        Click(M + "Menu_Settings/Graphics/Button");
        const string G = M + "Menu_Graphics/";
        Assert.False(Active(G + "Particles"));   // hidden by the menu
        Click(G + "Fullscreen/Right");
        Click(G + "Resolution/Left");
        // Left on VSync turns it off, and it is saved as "OFF".
        Click(G + "VSync/Left");

        Assert.False(Screen.fullScreen);
        Assert.Equal("Off", TextAt(G + "Fullscreen/Option"));
        Assert.Equal("1600x900", TextAt(G + "Resolution/Option"));
        // Choosing the resolution resizes the screen at once, to 1600 wide.
        Assert.Equal(1600, Screen.width);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal("Off", TextAt(G + "VSync/Option"));
        Assert.Equal("OFF", PlayerPrefs.GetString("vsync"));

        Restart();
        Start();
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal("1600x900", PlayerPrefs.GetString("resolution"));
        Assert.False(Screen.fullScreen);   // the player puts the window back as it was
        Assert.Equal(900, Screen.height);
        Click(M + "Menu_Settings/Graphics/Button");
        Assert.Equal("Off", TextAt(G + "Fullscreen/Option"));
    }

    [Theory]
    [InlineData("de_DE", "GERMAN", "Deutsch")] [InlineData("es_MX", "SPANISH_LATAM", "Español (Latinoamérica)")]
    [InlineData("pt_BR", "PORTUGUESE_BRAZIL", "Português (Brasil)")] [InlineData("pt_PT", "ENGLISH", "English")]
    [InlineData("xx_YY", "ENGLISH", "English")]
    public void TheFirstStartChoosesTheDevicesLanguage(string locale, string saved, string shown)
    {
        System.Environment.SetEnvironmentVariable("GAME_LOCALE", locale);
        // The variable is cleared in finally, so a failing start cannot leave the locale set for
        // later tests.
        try { Start(); }
        finally { System.Environment.SetEnvironmentVariable("GAME_LOCALE", null); }
        // pt_PT and an unknown locale both fall back to English.
        Assert.Equal(saved, PlayerPrefs.GetString("language"));
        Click(M + "Menu_Main/Settings/Button");
        Assert.Equal(shown, TextAt(Mobile + "Language/Option"));
    }

    [Fact]
    public void ChangingTheLanguageRetextsTheMenuAndIsKeptForTheNextStart()
    {
        Start();
        Click(M + "Menu_Main/Settings/Button");
        Assert.Equal("English", TextAt(Mobile + "Language/Option"));
        // Right after English gives German, which is saved at once.
        Click(Mobile + "Language/Right");

        Assert.Equal("GERMAN", PlayerPrefs.GetString("language"));
        Assert.Equal("Deutsch", TextAt(Mobile + "Language/Option"));
        Click(M + "Menu_Settings/Graphics/Button");
        // Other panels are retexted too: the graphics options now read in German.
        Assert.Equal("An", TextAt(M + "Menu_Graphics/Fullscreen/Option"));

        Restart();
        Start();
        Click(M + "Menu_Settings/Graphics/Button");
        Assert.Equal("An", TextAt(M + "Menu_Graphics/VSync/Option"));

        Click(M + "Menu_Main/Settings/Button");
        // The same Text component is kept so that the swap of its font can be checked after each
        // language change.
        var font = Find(Mobile + "Language/Option").GetComponent<Text>();
        Click(Mobile + "Language/Left");
        Click(Mobile + "Language/Left");   // German, English, then Chinese (traditional), which has its own fonts
        Assert.Equal("NotoSansTC-Medium", font.font.name);
        Click(Mobile + "Language/Right");
        // Going back to English restores the menu's usual font.
        Assert.Equal("Aldrich", font.font.name);
    }

    [Fact]
    public void BackLeavesAPanelAndOnTheMainMenuTogglesTheQuitPrompt()
    {
        Start();
        Click(M + "Menu_Main/Settings/Button");
        Assert.True(Active(M + "PromptBack/Back"));
        Click(M + "PromptBack/Back");
        Assert.False(Active(M + "Menu_SettingsMobile"));
        // Leaving a panel selects NewGame on the main menu again.
        Assert.Same(Find(M + "Menu_Main/NewGame/Button"), Selected);

        Engine.StepSeconds(0.5f);
        // Escape on the main menu opens the quit popup instead of leaving a panel.
        Press(KeyCode.Escape);
        Assert.True(Active("Canvas/QuitConfirmationPopup"));
        Click("Canvas/QuitConfirmationPopup/Message/No");
        Engine.StepSeconds(0.3f);
        Assert.False(Active("Canvas/QuitConfirmationPopup"));

        // 0.3 seconds after No plus these 0.2 make the 0.5 seconds needed since the last back
        // press.
        Engine.StepSeconds(0.2f);   // back is ignored for 0.5 s after each back press
        Press(KeyCode.Escape);
        Click("Canvas/QuitConfirmationPopup/Message/Yes");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PadBackFromTheControlsPanelStaysInTheSettings()
    {
        Start(KeyCode.JoystickButton0);   // a pad button: pad mode
        Click(M + "Menu_Settings/Controls/Button");
        Assert.True(Active(M + "Menu_Controls"));
        Press(KeyCode.JoystickButton1);   // B: back
        Engine.StepSeconds(0.6f);
        // A lands on the selection in the settings, so the Controls panel stays open and the slot
        // menu does not.
        Press(KeyCode.JoystickButton0);   // A on the selection back in the settings
        Assert.False(Active(M + "Menu_Slot"));
        Assert.True(Active(M + "Menu_Controls"));
    }

    [Fact]
    public void LeaderboardsLevelListCyclesWithThePad()
    {
        Start(KeyCode.JoystickButton0);
        Click(M + "Menu_Main/Leaderboards/Button");
        const string option = M + "Menu_Leaderboards/LevelSelect/Option";
        Press(KeyCode.JoystickButton12);   // d-pad left
        // The level list wraps both ways: left from level 1 shows 13, and two steps right from 13
        // go through 1 to 2.
        Assert.Equal("LEVEL 13", TextAt(option));
        Press(KeyCode.JoystickButton13);
        Press(KeyCode.JoystickButton13);
        Assert.Equal("LEVEL 2", TextAt(option));
    }

    [Fact]
    public void NoodleServicesMoreGamesSupportIdAnalyticsAndActiveDevice()
    {
        // Cleared so that First() is the session started by this test's Start.
        Prime31.FlurryAnalytics.Log.Clear();
        Start();
        Assert.Equal("startSession", Prime31.FlurryAnalytics.Log.First());
        // The active input device is passed to the Noodle manager.
        Assert.Same(InputManager.ActiveDevice, NoodleAppleTVManager.m_CurrentInputDevice);

        Click(M + "MoreGames");
        Assert.Contains("[Log] ShowMoreGames", Engine.Log);
        Click(M + "Menu_Main/Settings/Button");
        Assert.Equal("*", TextAt(Mobile + "SupportID"));   // no news server, so no support id
    }

    [Fact]
    public void EveryStartChecksTheLicenceWhichRefusesAndTheGameQuits()
    {
        Program.Start("Level_1.1");                                 // a direct start goes through the Menu and the Map
        StepUntil(() => MNPopup.Shown.Count > 0, 1f);
        float refused = Time.time;
        // The licence refusal appears between 1.9 and 2.2 seconds into the run.
        Assert.InRange(refused, 1.9f, 2.2f);
        Assert.Equal("ERROR", Assert.Single(MNPopup.Shown).Title);
        Assert.Contains("logEvent PiracyTestFailed {LicenseResponse=1, PackageName=com.spear.game}", Prime31.FlurryAnalytics.Log);
        Engine.StepSeconds(0.5f);
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);   // past the objectives card
        // Steps up to 19.8 seconds after the refusal: no quit yet. The next 0.3 seconds cross 20
        // seconds, and the game quits.
        StepUntil(() => Time.time > refused + 19.8f, 30f);
        Assert.False(Engine.QuitRequested);
        Engine.StepSeconds(0.3f);
        Assert.True(Engine.QuitRequested);   // 20 s after the popup, unanswered

        Restart();
        // A second run started under a different app identifier logs another event, and still
        // shows exactly one popup.
        System.Environment.SetEnvironmentVariable("GAME_APP_IDENTIFIER", "com.pirate.copy");
        try { Program.Start("Menu"); Engine.StepSeconds(2.1f); }
        finally { System.Environment.SetEnvironmentVariable("GAME_APP_IDENTIFIER", null); }
        Assert.Contains("logEvent PiracyTestFailed {PirateAppID=com.pirate.copy}", Prime31.FlurryAnalytics.Log);
        Assert.Single(MNPopup.Shown);
    }
}
