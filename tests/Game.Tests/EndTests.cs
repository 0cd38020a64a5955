// The end of a level: the results screen, the progress it saves, achievements kept across runs, lifetime stats.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

public class EndTests : GameTest
{
    static SavedData Active => (SavedData)Resources.Load("SavedData/NewSavedData");
    const string End = "EndMenu/End/Background/";

    /// <summary>A hero past the tutorial in slot 1 starts the level and presses past its objectives card (as LevelTests).</summary>
    static void StartLevel(string level, System.Action<SlotFields> change = null)
    {
        var data = (SavedData)Resources.Load("SavedData/NewSavedData1");
        data.ResetSavedData(1);
        data.slotFields.tutorialCompleted = true;
        data.slotFields.powers[0].isLearned = true;
        change?.Invoke(data.slotFields);
        Active.slotFields = data.slotFields;
        SaveGame.SlotSave(1);
        Load("Level_" + level);
        Engine.StepSeconds(0.5f);
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(0.55f);
    }

    /// <summary>Plays level 1.1 to its last stage: the end menu turns on.</summary>
    static void PlayLevel11(System.Action watch = null)
    {
        StartLevel("1.1");
        var end = Find("EndMenu").GetComponent<EndMenu>();
        for (int i = 0; i < 1500 && !end.enabled; i++)
        {
            if (GM.Instance.getState() == GM.States.play) AimAndThrow(); else Engine.StepSeconds(0.2f);
            watch?.Invoke();
        }
        Assert.True(end.enabled);
    }

    static string TextAt(string path) => Find(path).GetComponent<Text>().text;

    static bool On(string path) => GameObject.Find(path) != null;

    [Fact]
    public void FinishingALevelShowsItsResultsAndRestartPlaysItAgain()
    {
        PlayLevel11();
        var am = AM.Instance;
        string time = am.LevelTime();                   // the level clock stops counting for the screen here
        int score = GM.Instance.getLevelScore();
        Engine.StepSeconds(2f);
        Assert.Equal("Viking Mountains I", TextAt(End + "LevelPanel/LevelName"));
        Assert.Equal(am.Accruacy() + "%", TextAt(End + "Stats/Accuracy/Value"));
        Assert.Equal("Accuracy", TextAt(End + "Stats/Accuracy/LabelMiddle(Clone)"));   // the copy that flew in, localized
        Assert.False(On(End + "RestartButton"));
        Engine.StepSeconds(1f);
        var counting = Enumerable.Range(0, 7).Select(i => Find(End + "Points/n" + i).GetComponent<Text>()).ToArray();
        Assert.True(counting.All(d => d.GetComponent<EndScreenPoints>().isCounting));   // the digits roll while the screen fills
        Engine.StepSeconds(12f);
        Assert.Equal(score.ToString("D7"), string.Concat(counting.Select(d => d.text)));
        Assert.Equal(am.Headshots().ToString(), TextAt(End + "Stats/Headshots/Value"));
        Assert.Equal(time, TextAt(End + "Stats/Time/Value"));
        Assert.Equal("0", TextAt(End + "Stats/Deaths/Value"));
        Assert.Equal("+" + ((am.AvgMulti() - 1) * 100).ToString("F0") + "%", TextAt(End + "Stats/AvgMulti/Value"));
        Assert.Equal(am.StyleRatio() + "%", TextAt(End + "Stats/StyleRatio/Value"));
        Assert.Contains(Find(End + "Stats").GetComponentsInChildren<Text>(), t => t.name == "Achievement(Clone)" && t.text == "2X HEADSHOT");
        // 1.1's objectives (finish, 60% accuracy, 10 headshots) all met: three medals, the gold one stays, the top opinion
        Assert.Equal(new[] { "FINISH THE LEVEL", "AT LEAST 60% ACCURACY", "AT LEAST 10 HEADSHOTS" }, new[] { "1", "2", "3" }.Select(o => TextAt(End + "Objectives/" + o)));
        Assert.Equal(3, am.completedObjectives);
        Assert.True(On(End + "Objectives/All") && On(End + "Medals/3") && On(End + "Opinions/3") && On(End + "Highscore"));
        Assert.Contains("oneshot event:/VO/uber", FMODUnity.RuntimeManager.Played);
        // the artifacts 1.1 gave (by their ArtifactsData goals), in rank order
        var front = Find(End + "ArtifactPanelFront").transform;
        Assert.Equal(new[] { "BARE HANDS", "I SEE THE LICHT", "UNTOUCHED" }, front.GetComponentsInChildren<Text>().Select(t => t.text).OrderBy(t => t));
        Assert.Equal(am.artifactsFound.Take(3).Reverse().Select(a => S_Locals.instance.GetCurrentLanguageString(a.localsKey).ToUpper()),
            front.GetComponentsInChildren<Text>().Select(t => t.text));   // revealed third to first

        Click(End + "RestartButton");
        Engine.StepSeconds(2f);
        Assert.Equal("Level_1.1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(0, PreloadingManager.Instance.SceneReloadCounter);       // -1 then the reload: a first load again
        Assert.True(On("EndMenu/Loading/LoadPanel/PressPromptTouch"));         // so the objectives card asks for a press again
        Assert.False(Find("EndMenu").GetComponent<EndMenu>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkippingShowsEveryResultAndTheMapOffersTheNextLevelAndTheMoney()
    {
        PlayLevel11();
        Engine.StepSeconds(1f);
        int score = GM.Instance.getLevelScore();
        var slot = Active.slotFields;                     // saved as the screen comes up
        Assert.Equal(score, slot.moneyScore);
        Assert.Equal("1.2", slot.levelToUnlock);
        Assert.Equal(2, slot.story);
        var record = slot.levelsData.Single();
        Assert.Equal(("1.1", score, 3), (record.name, record.highscore, record.maxMedal));
        Assert.Contains("^levelToUnlock^:^1.2^", CloudOnce.CloudVariables.SaveJson1);

        Press(KeyCode.Space);
        Assert.False(On("EndMenu/End/Background"));             // the filled copy takes its place at once
        var copy = Find("EndMenu/End/Background(Clone)").transform;
        Assert.Equal(score.ToString("D7"), string.Concat(Enumerable.Range(0, 7).Select(i => copy.Find("Points/n" + i).GetComponent<Text>().text)));
        Assert.True(copy.Find("Medals/3").gameObject.activeSelf && copy.Find("Stats/Time/Value").gameObject.activeSelf);
        Assert.True(copy.Find("ArtifactPanel/Artifact3").gameObject.activeSelf);

        Engine.Click(copy.Find("MapButton").gameObject);
        Engine.StepSeconds(5f);
        Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var money = Find("Main Menu/Points").transform;
        Assert.Equal(score.ToString(), string.Concat(Enumerable.Range(0, 10).Select(n => money.Find("n" + n)).Where(d => d != null && d.gameObject.activeSelf).Select(d => d.GetComponent<Text>().text).Reverse()));
        Assert.True(Find("MapManager/1.2").GetComponent<Collider2D>().enabled);   // unlocked: it takes clicks
        Assert.Equal("2.1", Active.slotFields.firstLockedLevel);

        Restart();                                                                  // the progress comes back from the cloud save
        SaveGame.LoadSlots();
        var again = ((SavedData)Resources.Load("SavedData/NewSavedData1")).slotFields;
        Assert.Equal((score, "2.1", score), (again.moneyScore, again.firstLockedLevel, again.levelsData.Single().highscore));
    }

    [Fact]
    public void ASkipWhileTheMedalsShowEndsTheirStageThere()
    {
        StartLevel("1.1");
        EndNow();
        StepUntil(() => On(End + "Medals"), 20);
        Press(KeyCode.Space);
        Engine.StepSeconds(0.6f);
        var banner = Find("EndMenu/End/Background(Clone)/Highscore").transform;    // the first clear's banner, popped in
        float smallest = banner.localScale.x;
        for (int i = 0; i < 300; i++) { Engine.Step(); smallest = Mathf.Min(smallest, banner.localScale.x); }   // past the medal stage's own end
        Assert.Equal(1f, smallest);                                                 // it does not pop in again
    }

    [Fact]
    public void AchievementsAndLifetimeStatsAreKeptAcrossRuns()
    {
        CloudOnce.CloudVariables.kills = 90;                                        // an earlier run's totals
        CloudOnce.CloudVariables.headshots = 70;
        CloudOnce.CloudVariables.levelsConquered = 4;
        CloudOnce.Cloud.Storage.Save();
        SaveGame.LoadSlots();                                                       // as the Menu does when the game starts
        Assert.Equal(90, Stats.kills);
        var popups = new System.Collections.Generic.HashSet<string>();
        PlayLevel11(() =>
        {
            var hud = Find("HUD").transform;
            foreach (var c in new[] { "AchievementContainer", "HeadshotContainer" })
                foreach (Transform p in hud.Find(c)) popups.Add(c + ": " + string.Join(" ", p.GetComponentsInChildren<Text>().Select(t => t.text)));
        });
        // a headshot combo pops up its count at once, and its achievement (with the multiplier's share) when the combo ends
        Assert.Contains("HeadshotContainer: 2x Headshot", popups);
        Assert.Contains(popups, p => p.StartsWith("AchievementContainer: 2x Headshot "));
        Assert.Contains(AM.Instance.obtainedAchievements, a => a.name == "2x Headshot Combo");
        int kills = AM.Instance.TotalKills(), headshots = AM.Instance.Headshots();
        Assert.Equal((90 + kills, 70 + headshots, 5), (Stats.kills, Stats.headshots, Stats.levelsConquered));
        Assert.True(Stats.hoursPlayed > 0.02f);
        var unlocked = CloudOnce.Cloud.Achievements.Unlocked;
        Assert.Contains("KILLS_100", unlocked);
        Assert.DoesNotContain("HEADSHOTS_100", unlocked);
        Assert.Contains("FIRST_ARTIFACT_FOUND", unlocked);

        Restart();
        Load("Menu");
        Assert.Equal((90 + kills, 70 + headshots, 5), (Stats.kills, Stats.headshots, Stats.levelsConquered));
        Assert.True(CloudOnce.Cloud.Achievements.IsUnlocked("KILLS_100"));
        Assert.True(CloudOnce.Cloud.Achievements.IsUnlocked("FIRST_ARTIFACT_FOUND"));
    }

    /// <summary>A normal run is the story mode: every new stage saves the slot, and a revenge drops what the failed stage
    /// recorded, so the results count its hits once; the results show as many artifacts as were found.</summary>
    [Fact]
    public void EachStageIsSavedAndARevengeDropsTheFailedStagesHitsFromTheResults()
    {
        StartLevel("1.1");
        Engine.Log.Clear();
        SkipTo(2);
        var stage = Active.slotFields.stageData;
        Assert.Equal(("1.1", 2), (stage.levelName, stage.stageNumber));
        Assert.Contains("[Log] ==== SAVE SLOT #1 ====", Engine.Log);
        for (int i = 0; i < 30 && !stage.hitData.Any(h => h.stage == 2); i++) AimAndThrow();
        Assert.Contains(stage.hitData, h => h.stage == 2);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30);
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        Assert.DoesNotContain(Active.slotFields.stageData.hitData, h => h.stage == 2);
        EndNow();
        Press(KeyCode.Space);                                                       // skipped: the results at once
        var artifacts = Find("EndMenu/End/Background(Clone)/ArtifactPanel").transform;
        Assert.Equal(2, AM.Instance.artifactsFound.Count);
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => artifacts.Find("Artifact" + i).gameObject.activeSelf));
    }

    [Fact]
    public void ALevelStartedDirectlyAddsToTheLifetimeStatsSavedBeforeIt()
    {
        CloudOnce.CloudVariables.levelsConquered = 4;
        CloudOnce.Cloud.Storage.Save();
        Restart();
        Program.Start("Level_1.1");
        Engine.StepSeconds(0.5f);
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(0.6f);
        EndNow();
        Assert.Equal(5, Stats.levelsConquered);
    }

    /// <summary>The level ends at once, as its last stage's end does (HUD.EndCoroutine turns the end menu on).</summary>
    static void EndNow()
    {
        HUD.Instance.StartCoroutine(HUD.Instance.EndCoroutine(0f));
        Engine.StepSeconds(0.5f);
    }

    [Fact]
    public void EveryLevelAtGoldUnlocksAllGoldWithoutAPlusRun()
    {
        foreach (int medal in new[] { 2, 3 })                                      // 6.2 at silver, then at gold
        {
            if (medal == 3) Restart();
            StartLevel("1.1", s => s.levelsData.AddRange(Utils.levels.Select(l => new LevelData(l, 5000, l == "6.2" ? medal : 3))));
            EndNow();
            Assert.Equal(medal == 3, CloudOnce.Cloud.Achievements.IsUnlocked("NORMAL_ALL_GOLD"));
        }
        var record = Active.slotFields.levelsData.Single(l => l.name == "1.1");
        Assert.Equal((5000, 3), (record.highscore, record.maxMedal));              // a weaker replay keeps the record
        Assert.Equal("", Active.slotFields.levelToUnlock);                          // and unlocks nothing
    }

    [Fact]
    public void ADeathIsCountedOnTheScreenInTheSlotAndInTheLifetimeStats()
    {
        SaveGame.LoadSlots();                                                       // the lifetime stats as this data folder holds them
        StartLevel("1.1");
        for (int i = 0; i < 1200 && GM.Instance.getState() != GM.States.death; i++) Engine.Step();   // the first walker reaches the hero
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        EndNow();
        Engine.StepSeconds(12f);
        Assert.Equal("1", TextAt(End + "Stats/Deaths/Value"));
        Assert.True(On(End + "Medals/1") && On(End + "Opinions/1") && On(End + "Objectives/2"));   // only "finish": bronze, the next one failed
        Assert.False(On(End + "Medals/2"));
        Assert.Contains("oneshot event:/VO/sehr gut", FMODUnity.RuntimeManager.Played);
        Assert.Equal((1, 1, 1), (Active.slotFields.deaths, Stats.deaths, CloudOnce.CloudVariables.deaths));
    }

    [Fact]
    public void APlusRunKeepsItsOwnRecordsAndTheLastLevelEndsTheGameIntoTheStory()
    {
        StartLevel("1.1", s => { s.isPlus = true; s.mode = "hardcore"; });
        EndNow();
        var slot = Active.slotFields;
        Assert.Equal(("1.2", "", 2, 0), (slot.levelToUnlockPlus, slot.levelToUnlock, slot.storyPlus, slot.levelsData.Count));
        Assert.Equal("1.1", slot.levelsDataPlus.Single().name);

        Restart();
        StartLevel("6.3", s => { s.isPlus = true; s.mode = "hardcore"; });
        EndNow();
        Assert.Equal(new[] { "GAME_END_RQ_PLUS" }, CloudOnce.Cloud.Achievements.Unlocked.Where(a => a.StartsWith("GAME_END")));
        Assert.Equal("", Active.slotFields.levelToUnlockPlus);                      // no level after the last
        Press(KeyCode.Space);   // skip to the buttons
        Engine.Click(Find("EndMenu/End/Background(Clone)/MapButton"));
        Engine.StepSeconds(5f);
        Assert.Equal("Story", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APadPicksBetweenMapAndRestart()
    {
        PlayerPrefs.SetString("controller", "GAMEPAD");
        StartLevel("1.1");
        EndNow();
        Press(KeyCode.JoystickButton0);                                            // A skips to the buttons
        Engine.StepSeconds(0.3f);
        var events = Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();
        Assert.Equal("MapButton", events.currentSelectedGameObject.name);
        Press(KeyCode.JoystickButton13);                                           // d-pad right: over to Restart
        Assert.Equal("RestartButton", events.currentSelectedGameObject.name);
        Press(KeyCode.JoystickButton0);
        Engine.StepSeconds(2f);
        Assert.Equal(0, PreloadingManager.Instance.SceneReloadCounter);
        Assert.True(On("EndMenu/Loading/LoadPanel"));
        Assert.Empty(Engine.Exceptions);
    }
}
