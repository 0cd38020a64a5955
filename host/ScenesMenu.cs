// The "Menu" scene (the game's first scene): what its scripts look up, as Unity's scene file held it, with blank art.
// Menu (title screen, main menu, settings, leaderboards, save slots, hero creation), Loading, S_Locals, AudioManager and
// MusicManager, GM, ControllerManager, PreloadingManager, the Noodle services, the menu camera with its stars.
using System;
using System.Reflection;
using Noodle;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static partial class Scenes
{
    static partial void RegisterMenu() { UnityHost.Engine.RegisterScene("Menu", BuildMenu); }

    /// <summary>An inspector value on a private [SerializeField] field.</summary>
    static void MenuSerialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>A settings row: Button (the row, highlighted by touch), Left and Right arrows (highlighted by pad), Option text.</summary>
    static Text MenuSettingRow(GameObject panel, string row)
    {
        Build.At(panel, row + "/Button", typeof(Button), typeof(Animator));
        Build.At(panel, row + "/Left", typeof(Button), typeof(Animator));
        Build.At(panel, row + "/Right", typeof(Button), typeof(Animator));
        return Build.Get<Text>(panel, row + "/Option");
    }

    /// <summary>A text filled by LocalizedText, in the menu font, so a language change can re-text it and swap its font.</summary>
    static void MenuLocalized(Text text, Font font, string key)
    {
        text.font = font;
        MenuSerialized(text.gameObject.AddComponent<LocalizedText>(), "localsKey", key);
    }

    static void BuildMenu()
    {
        // Persistent singletons first, as the first scene holds them.
        Build.Root("GM", typeof(GM));
        Build.Root("ControllerManager", typeof(ControllerManager));
        Build.Root("PreloadingManager", typeof(PreloadingManager));

        var aldrich = new Font("Aldrich");
        var locals = Build.Root("S_Locals", typeof(S_Locals)).GetComponent<S_Locals>();
        locals.localsFile = Build.Text("Localization");
        // Parallel to S_Locals.definedLanguagesMobile; the keys are the XML's language elements.
        locals.languageKeys = new[] { "eng", "ger", "fre", "spa", "lat", "ita", "jpn", "kor", "bra", "rus", "chs", "cht" };
        locals.languageEnums = new[]
        {
            SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Spanish, SystemLanguage.Spanish,
            SystemLanguage.Italian, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Portuguese, SystemLanguage.Russian,
            SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional
        };
        locals.aldrich = aldrich;
        locals.stiffStaff = new Font("StiffStaff");
        locals.aldrichTMP = ScriptableObject.CreateInstance<TMP_FontAsset>();
        locals.stiffStaffTMP = ScriptableObject.CreateInstance<TMP_FontAsset>();
        locals.stiffStaffCreditsTMP = ScriptableObject.CreateInstance<TMP_FontAsset>();

        Build.Root("AudioManager", typeof(AudioManager), typeof(MusicManager));

        // The Android build ships with the piracy check on, for its own package name (so the Google Play licence check runs).
        var analytics = Build.Root("NoodleAnalytics", typeof(NoodleAnalytics)).GetComponent<NoodleAnalytics>();
        analytics.m_AndroidPiracyCheck = true;
        analytics.m_AndroidAppID = "com.spear.game";
        Build.Root("NoodleAppleTVManager", typeof(NoodleAppleTVManager));

        // Menu camera: stars spawn in the StarSpawnArea box (its scale is the box).
        var camera = Build.Root("Main Camera", typeof(Camera), typeof(CameraMenu));
        camera.tag = "MainCamera";
        Build.At(camera, "StarSpawnArea").transform.localScale = new Vector3(1920f, 1080f, 1f);
        MenuSerialized(camera.GetComponent<CameraMenu>(), "starPrefab", Build.Prefab("Star", typeof(SpriteRenderer), typeof(Star)));

        var eventSystem = Build.Root("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();

        var title = Build.Root("Title", typeof(MeshRenderer), typeof(SkeletonAnimation));
        title.GetComponent<SkeletonAnimation>().skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();

        // Loading overlay: hidden until a scene change plays it.
        var loading = Build.Root("Loading", typeof(Canvas), typeof(Loading));
        loading.GetComponent<Loading>().levelObjectivesJSON = Build.Text("LevelObjectives");
        Build.Inactive(Build.At(loading, "LoadPanel", typeof(RectTransform), typeof(Animator)));
        Build.All(loading, new[] { "LoadPanel/LoadingAnimation", "LoadPanel/LoadingText", "LoadPanel/LoadingTitle", "LoadPanel/Objectives",
            "LoadPanel/PressPromptGamePad", "LoadPanel/PressPromptTouch" });
        Build.At(loading, "LoadPanel/LoadingTextAnimation/Text", typeof(Text));
        Build.At(loading, "LoadPanel/LoadingLevelName", typeof(TextMeshProUGUI));

        var canvas = Build.Root("Canvas", typeof(Canvas));
        var m = Build.At(canvas, "Menu");
        var menu = m.AddComponent<Menu>();
        menu.eventSystem = eventSystem;
        menu.title = title;
        menu.loadBackground = loading;
        menu.startTxt = Build.At(canvas, "StartText", typeof(Text));
        menu.headphonesPanel = Build.At(canvas, "Headphones");
        menu.startGamePad = Build.At(canvas, "StartGamePad");   // found by name at Start, so it starts active

        // Main menu (shown at press start). Continue is usable only once a filled slot is found.
        menu.menuMain = Build.Inactive(Build.At(m, "Menu_Main", typeof(Animator)));
        foreach (var b in new[] { "Continue", "NewGame", "Settings", "Exit", "Leaderboards" }) Build.At(m, "Menu_Main/" + b + "/Button", typeof(Button));
        Build.Get<Button>(m, "Menu_Main/Continue/Button").interactable = false;
        Build.Inactive(Build.At(m, "Menu_Main/Continue/NewGamePlus"));

        var leaderboards = Build.Inactive(Build.At(m, "Menu_Leaderboards"));
        Build.At(leaderboards, "RankingPanel", typeof(RectTransform));
        Build.All(leaderboards, new[] { "RankingPanel/Up", "RankingPanel/Down", "LevelSelect/Left", "LevelSelect/Right" }, typeof(Button));
        Build.Get<Text>(leaderboards, "LevelSelect/Option").text = "LEVEL 1";

        // Settings. The desktop panel is never activated by the code (Settings opens the mobile one) yet its sub-panels' back
        // plays its animator: it sits active in the scene, shown and hidden by that animator.
        var settings = Build.At(m, "Menu_Settings", typeof(Animator));
        foreach (var b in new[] { "Graphics", "Controls", "Audio" }) Build.At(settings, b + "/Button", typeof(Button));

        var mobile = Build.Inactive(Build.At(m, "Menu_SettingsMobile", typeof(Animator), typeof(ControlsMobile)));
        foreach (var row in new[] { "MaxFPS", "ScreenShake", "MusicVolume", "SfxVolume", "SensitivityY" }) MenuSettingRow(mobile, row);
        MenuLocalized(MenuSettingRow(mobile, "Language"), aldrich, "txt_language");
        menu.noodlenewsIDText = Build.Get<Text>(mobile, "SupportID");

        var graphics = Build.Inactive(Build.At(m, "Menu_Graphics", typeof(Animator)));
        MenuSettingRow(graphics, "Resolution");
        MenuLocalized(MenuSettingRow(graphics, "Fullscreen"), aldrich, "txt_on");
        MenuLocalized(MenuSettingRow(graphics, "VSync"), aldrich, "txt_on");
        MenuLocalized(MenuSettingRow(graphics, "Particles"), aldrich, "txt_low");
        Build.Inactive(Build.At(m, "Menu_Audio", typeof(Animator)));
        var controls = Build.Inactive(Build.At(m, "Menu_Controls", typeof(Animator), typeof(Controls)));
        MenuSettingRow(controls, "SensitivityY");
        Build.At(controls, "BackgroundMenu/Input/Option", typeof(Text));

        // Save slots: each shows "NEW HERO" until filled, then the hero's name and deaths, mode and the Plus mark.
        var slots = Build.Inactive(Build.At(m, "Menu_Slot", typeof(Animator)));
        for (int i = 1; i <= 4; i++)
        {
            var slot = Build.At(slots, "Slot" + i + "/Slot" + i, typeof(Button), typeof(Animator), typeof(SlotButton));
            Build.Inactive(Build.At(slot, "Text", typeof(Text)));
            var mode = Build.Inactive(Build.At(slot, "Mode"));
            MenuLocalized(Build.Get<Text>(mode), aldrich, "txt_normal");
            Build.At(slot, "NewHero");
            Build.Inactive(Build.At(slot, "NewGamePlus"));
        }

        // New hero: gender portraits, then the name with its arrows and Next; the mode choice; overwrite prompt; normal or Plus.
        var gender = menu.menuGender = Build.Inactive(Build.At(m, "Menu_PlayerSelect", typeof(Animator)));
        menu.male = Build.Get<Button>(gender, "Male");
        menu.female = Build.Get<Button>(gender, "Female");
        Build.All(gender, new[] { "Male", "Female" }, typeof(Animator), typeof(Image));
        Build.Inactive(Build.At(gender, "SelectName", typeof(Text)));
        Build.All(gender, new[] { "SelectName/ArrowLeft", "SelectName/ArrowRight" }, typeof(Button), typeof(Animator));
        Build.Inactive(Build.At(gender, "Done"));
        Build.At(gender, "Done/Next", typeof(Button));
        menu.menuDifficulty = Build.Inactive(Build.At(m, "Menu_Difficulty", typeof(Animator)));
        menu.normal = Build.Get<Button>(menu.menuDifficulty, "Normal");
        menu.hardcore = Build.Get<Button>(menu.menuDifficulty, "Hardcore");
        var overwrite = Build.Inactive(Build.At(m, "Menu_Overwrite", typeof(Animator)));
        Build.All(overwrite, new[] { "Yes/Yes", "No/No" }, typeof(Button));
        var mapMode = Build.Inactive(Build.At(m, "Menu_MapMode", typeof(Animator)));
        Build.All(mapMode, new[] { "Normal/Normal", "NewGamePlus/NewGamePlus" }, typeof(Button));

        // Side buttons, faded in after press start; back prompt.
        Build.Inactive(Build.At(m, "MoreGames", typeof(Button), typeof(Image)));
        Build.Inactive(Build.At(m, "AchivementsMobileAndroid", typeof(Button), typeof(Image)));
        Build.Inactive(Build.At(m, "PromptBack"));
        Build.At(m, "PromptBack/Back", typeof(Button));
        Build.At(m, "PromptBack/BackGamePad");

        var quit = Build.Inactive(Build.At(canvas, "QuitConfirmationPopup", typeof(QuitConfirmationPopup)));
        Build.At(quit, "Message", typeof(Animator));
        Build.All(quit, new[] { "Message/Yes", "Message/No" }, typeof(Button));
        menu.quitConfirmationPopup = quit.GetComponent<QuitConfirmationPopup>();
    }
}
