// The Menu's four save slots: new hero, continue (normal or Plus), overwrite, saves kept through CloudOnce, old desktop saves.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CloudOnce;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Tests that drive the Menu scene with clicks and key presses. They then check three things: the
/// slot strings in the CloudOnce variables, the slot held in memory, and the scene that loads next.
/// </summary>
public class SaveTests : GameTest
{
    /// <summary>
    /// M is the menu root and Hero sits under it, so every menu path here is one of them plus a
    /// suffix.
    /// </summary>
    const string M = "Canvas/Menu/", Hero = M + "Menu_PlayerSelect/";

    /// <summary>
    /// GameObject.Find returns only active objects, so false means the object is hidden or absent.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;
    static string TextAt(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The game's in-memory slot lives on the SavedData asset loaded from Resources, apart from the
    /// cloud strings, so tests check both.
    /// </summary>
    static SlotFields ActiveSlot => ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields;

    static void Start()
    {
        Load("Menu");
        // Press and release are one Step apart, so Space is down for a single frame; a second then
        // runs before any click.
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(1f);
    }

    /// <summary>A slot as an earlier run saved it.</summary>
    static SlotFields Saved(int slot, string name, int story = 2)
    {
        // SlotReset gives the defaults first. The story defaults to 2 here, where a newly created
        // hero is saved with story 1.
        var f = new SlotFields();
        f.SlotReset(slot);
        f.name = name;
        f.story = story;
        return f;
    }

    static void ToCloud(SlotFields f)
    {
        // Builds the form the cloud strings use: JSON of a SavedDataSerialized with every double
        // quote swapped for ^. For example, {"name":"Otto"} becomes {^name^:^Otto^}. FromCloud
        // swaps them back.
        string json = JsonUtility.ToJson(new SavedDataSerialized { slotFields = f }).Replace("\"", "^");
        // Slots 1 to 3 have their own variable; any other number, 4 included, lands in SaveJson4.
        if (f.slot == 1) CloudVariables.SaveJson1 = json; else if (f.slot == 2) CloudVariables.SaveJson2 = json;
        else if (f.slot == 3) CloudVariables.SaveJson3 = json; else CloudVariables.SaveJson4 = json;
        // Storage.Save persists the variables, so a Start that follows reads them.
        CloudOnce.Cloud.Storage.Save();
    }

    static SlotFields FromCloud(string json) => JsonUtility.FromJson<SavedDataSerialized>(json.Replace("^", "\"")).slotFields;

    /// <summary>Gender, then the name arrows, then Next.</summary>
    static void CreateHero(string gender, int arrows)
    {
        // arrows counts right clicks from the gender's first name. For Female, 0 keeps Helga and 1
        // gives Hilde.
        Click(Hero + gender);
        for (int i = 0; i < arrows; i++) Click(Hero + "SelectName/ArrowRight");
        Click(Hero + "Done/Next");
    }

    /// <summary>The scene the slot's load leads to (Menu waits 0.5 s, Loading 1 s).</summary>
    static string SceneAfterLoading()
    {
        // 1.6 s covers the 0.5 s Menu wait plus 1 s of Loading, with 0.1 s to spare.
        Engine.StepSeconds(1.6f);
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void NewHeroInAnEmptySlotIsSavedAndStartsTheStory()
    {
        Start();
        Click(M + "Menu_Main/NewGame/Button");
        Click(M + "Menu_Slot/Slot2/Slot2");
        // An empty slot under New Game opens hero creation at the portraits.
        Assert.True(Active(Hero + "Female"));
        Click(Hero + "Male");
        Assert.Equal("HANS", TextAt(Hero + "SelectName"));
        Click(Hero + "SelectName/ArrowLeft");
        Assert.Equal("GUSTAV", TextAt(Hero + "SelectName"));
        Click(Hero + "Done/Next");

        // The Next click alone saves. The name is stored in proper case although the selector
        // shows capitals, with mode normal and story 1.
        var saved = FromCloud(CloudVariables.SaveJson2);
        Assert.Equal(("Gustav", "Male", "normal", 2, 1), (saved.name, saved.gender, saved.mode, saved.slot, saved.story));
        Assert.Equal("Gustav", ActiveSlot.name);
        Assert.True(File.Exists(Path.Combine(DataPath, "cloud.json")));
        Assert.Equal("Story", SceneAfterLoading());
    }

    [Fact]
    public void NameArrowsWrapAndBackStepsOutOfHeroCreation()
    {
        Start();
        Click(M + "Menu_Main/NewGame/Button");
        Click(M + "Menu_Slot/Slot1/Slot1");
        Click(Hero + "Male");
        for (int i = 0; i < 9; i++) Click(Hero + "SelectName/ArrowLeft");   // Hans is 9th of the sorted names
        // From the 9th name, eight left steps reach the first, so the ninth wraps to the last,
        // WOLFGANG. One right step then wraps forward to ALBERT.
        Assert.Equal("WOLFGANG", TextAt(Hero + "SelectName"));
        Click(Hero + "SelectName/ArrowRight");
        Assert.Equal("ALBERT", TextAt(Hero + "SelectName"));

        Engine.StepSeconds(0.5f);
        Back();
        Assert.False(Active(Hero + "SelectName"));   // back to the portraits
        // The portraits take clicks again once the name selector is gone.
        Assert.True(Find(Hero + "Male").GetComponent<Image>().raycastTarget);
        Back();
        Assert.False(Active(Hero));
        Assert.True(Active(M + "Menu_Slot"));
        Assert.Equal("", CloudVariables.SaveJson1);   // nothing saved
    }

    static void Back()
    {
        // Escape is the back key. The half second after each press lets the menu change before the
        // next check.
        Press(KeyCode.Escape);
        Engine.StepSeconds(0.5f);
    }

    [Fact]
    public void ContinuingAFilledSlotLoadsTheMapWithItsData()
    {
        ToCloud(Saved(3, "Otto"));
        Start();
        // With a filled slot present, Continue starts as the selected button.
        Assert.Same(Find(M + "Menu_Main/Continue/Button"), Object.FindObjectOfType<EventSystem>().currentSelectedGameObject);
        Click(M + "Menu_Main/Continue/Button");
        // Continue lists only filled slots, so the empty Slot1 stays inactive.
        Assert.False(Active(M + "Menu_Slot/Slot1/Slot1"));   // only filled slots to continue
        Click(M + "Menu_Slot/Slot3/Slot3");

        // A plain continue keeps isPlus false and goes to Map rather than Story.
        Assert.Equal(("Otto", false), (ActiveSlot.name, ActiveSlot.isPlus));
        Assert.Equal("Map", SceneAfterLoading());
    }

    [Fact]
    public void AFinishedSlotChoosesNormalOrPlusAndPlusStartsItsStory()
    {
        var f = Saved(2, "Heidi");
        f.gender = "Female";
        // A record for level 6.3 makes the slot finished, which shows the NewGamePlus markers on
        // the Continue button and on the slot.
        f.levelsData.Add(new LevelData("6.3", 5000, 3));
        ToCloud(f);
        Start();
        Assert.True(Active(M + "Menu_Main/Continue/NewGamePlus"));
        Click(M + "Menu_Main/Continue/Button");
        Assert.True(Active(M + "Menu_Slot/Slot2/Slot2/NewGamePlus"));
        Click(M + "Menu_Slot/Slot2/Slot2");
        Back();                                                                      // back on the slot, not the hidden empty one
        Assert.Same(Find(M + "Menu_Slot/Slot2/Slot2"), Object.FindObjectOfType<EventSystem>().currentSelectedGameObject);
        Click(M + "Menu_Slot/Slot2/Slot2");
        Click(M + "Menu_MapMode/NewGamePlus/NewGamePlus");

        // Choosing Plus starts the Plus fields at story 1 and level 1.1. For this Female hero the
        // god is FemaleGod.
        Assert.Equal((true, "FemaleGod", 1, "1.1"), (ActiveSlot.isPlus, ActiveSlot.lichtgodGenderPlus, ActiveSlot.storyPlus, ActiveSlot.lastSelectedLevelPlus));
        Assert.Equal("Story", SceneAfterLoading());
    }

    [Fact]
    public void AFilledSlotIsOverwrittenOnlyThroughYes()
    {
        var old = Saved(1, "Otto");
        old.deaths = 4;
        ToCloud(old);
        Start();
        Click(M + "Menu_Main/NewGame/Button");
        Click(M + "Menu_Slot/Slot1/Slot1");
        // The overwrite question opens with No selected, so confirming by default keeps the save.
        Assert.Same(Find(M + "Menu_Overwrite/No/No"), Object.FindObjectOfType<EventSystem>().currentSelectedGameObject);
        Click(M + "Menu_Overwrite/No/No");
        Assert.False(Active(M + "Menu_Overwrite"));
        Assert.Equal("Otto", FromCloud(CloudVariables.SaveJson1).name);

        Click(M + "Menu_Slot/Slot1/Slot1");
        Click(M + "Menu_Overwrite/Yes/Yes");
        // Yes then a new hero replaces the whole slot, so deaths drop from 4 to 0.
        CreateHero("Female", 0);
        var saved = FromCloud(CloudVariables.SaveJson1);
        Assert.Equal(("Helga", "Female", 0), (saved.name, saved.gender, saved.deaths));
    }

    [Fact]
    public void SlotsAndLifetimeStatsComeBackOnTheNextStart()
    {
        Start();
        Click(M + "Menu_Main/NewGame/Button");
        Click(M + "Menu_Slot/Slot4/Slot4");
        CreateHero("Female", 1);   // Helga, then the next name: Hilde
        var rageQuit = Saved(1, "Karl");
        rageQuit.deaths = 3;
        rageQuit.mode = "hardcore";
        // Written straight to the cloud after slot 4 was saved by the game, as a second save kept
        // from before.
        ToCloud(rageQuit);
        CloudVariables.kills = 120;
        CloudOnce.Cloud.Storage.Save();

        // Restart plus Unload makes the next Start read slots and kills from the stored file.
        Restart();
        CloudOnce.Internal.DataManager.Unload();   // a new process reads the cloud file again
        Start();
        Click(M + "Menu_Main/Continue/Button");
        // Each label is the upper-case name plus a numeral one above the deaths: Hilde's 0 gives
        // I, Karl's 3 give IV.
        Assert.Equal("HILDE I", TextAt(M + "Menu_Slot/Slot4/Slot4/Text"));
        Assert.Equal("KARL IV", TextAt(M + "Menu_Slot/Slot1/Slot1/Text"));
        // The hardcore mode shows as Rage Quit.
        Assert.Equal("Rage Quit", GameObject.Find(M + "Menu_Slot/Slot1/Slot1").transform.Find("Mode").GetComponent<Text>().text);
        Assert.False(Active(M + "Menu_Slot/Slot4/Slot4/NewHero"));
        // kills written to CloudVariables come back as Stats.kills.
        Assert.Equal(120, Stats.kills);
    }

    [Fact]
    public void AnOldDesktopSaveIsTakenIntoTheCloud()
    {
        // Writes slot 2 in the old BinaryFormatter form as playerInfo2.dat. Start then takes it
        // into SaveJson2.
        using (var file = File.Create(Path.Combine(DataPath, "playerInfo2.dat")))
#pragma warning disable SYSLIB0011   // the format of the old saves
            new BinaryFormatter().Serialize(file, new SavedDataSerialized { slotFields = Saved(2, "Wilhelm") });
        Start();
        Click(M + "Menu_Main/Continue/Button");
        Assert.Equal("WILHELM I", TextAt(M + "Menu_Slot/Slot2/Slot2/Text"));
        Assert.Equal("Wilhelm", FromCloud(CloudVariables.SaveJson2).name);
    }
}
