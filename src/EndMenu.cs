/*
 * Runs the end-of-level results screen: it records the finished level in the save slot, then plays
 * a timed sequence of level name, score digits, stats, style combos, artifacts, medals and an
 * opinion, and finally enables the Restart and Map buttons. Start hides every element, fills all
 * texts, then clones the filled but hidden background before starting the sequence. When any key
 * is released, Skip hides the original and shows the clone with every element already in its final
 * state. The chain of coroutines (EndScreenRoutine1, ShowStat for StyleRatio, EndScreenRoutine2,
 * MedalsRoutine, StopPointsCounting, StopCounting on n0) passes control along, and each step
 * checks the shared skipped flag.
 */
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndMenu : MonoBehaviour
{
    /// <summary>
    /// Found by name in Start and used to read and set which button is selected for gamepad
    /// navigation.
    /// </summary>
    EventSystem eventSystem = null;

    /// <summary>
    /// Both button fields start on the animated background. Skip repoints them at the clone's
    /// buttons so that EnableButtons and the pad handling act on the copy that is visible.
    /// </summary>
    private Button mapButton;
    private Button restartButton;
    /// <summary>
    /// Easing curve shared by every "pop in" scale tween: level texts, stats, achievements, digits,
    /// highscore, artifacts and opinions.
    /// </summary>
    public AnimationCurve textShowTween;
    private GameObject loadBackground;

    private RectTransform endBackground;

    /// <summary>
    /// A copy of endBackground made in Start after every text is filled and every child is hidden.
    /// It stays inactive until Skip, and the Activate* methods then switch its parts on directly,
    /// without any animation.
    /// </summary>
    private RectTransform newEndBackground;

    private RectTransform mainPanel;

    private RectTransform levelPanel;

    private RectTransform statsPanel;

    private RectTransform points;

    private RectTransform artifactPanel;

    private RectTransform highscore;

    private RectTransform medals;

    private RectTransform objectives;

    private RectTransform opinions;

    private RectTransform stats;
    private RectTransform achievementRect;
    private RectTransform valueMiddleRect;
    private RectTransform labelMiddleRect;

    private RectTransform artifact1;
    private RectTransform artifact2;
    private RectTransform artifact3;
    /// <summary>
    /// Local positions in the artifact panel where an artifact and its name appear before they move
    /// back to their own slot.
    /// </summary>
    private Vector3 artifactMiddlePosition;
    private Vector3 artifactNameMiddlePosition;

    /// <summary>
    /// One component per score digit. The digit in each name is its index into the seven-character
    /// score string, so n0 is the leftmost digit and n6 the rightmost.
    /// </summary>
    private EndScreenPoints n0;
    private EndScreenPoints n1;
    private EndScreenPoints n2;
    private EndScreenPoints n3;
    private EndScreenPoints n4;
    private EndScreenPoints n5;
    private EndScreenPoints n6;

    private Text labelText;

    public Color objectiveSuccededColor;
    public Color objectiveFailedColor;

    /// <summary>
    /// skipped is set once by Skip. It stops the remaining animated steps and mutes FSound and FVO,
    /// so any coroutine already running finishes silently on the hidden original.
    /// </summary>
    private bool skipped;
    /// <summary>
    /// Set when counting stops, which ends the window in which Update may call Skip.
    /// </summary>
    private bool unSkippable;

    List<LevelData> levelsData = new List<LevelData>();
    /// <summary>
    /// Only a starting value: FillAchievements clears it and refills it from the combos obtained
    /// this level. Its count drives the StyleRatio timing in ShowStat and ShowStyle.
    /// </summary>
    List<string> achievements = new List<string> { "2x Headshot Combo", "Fast Kill", "3x Headshot Combo", "4x Headshot Combo", "Longshot", "5x Headshot Combo", "6x Headshot Combo", "Near Death Experience", "7x Headshot Combo", "8x Headshot Combo", "9x Headshot Combo", "Harpoon Breaker", "10x Headshot Combo", "11x Headshot Combo", "12x Headshot Combo" };
    List<Artifact> artifacts = new List<Artifact>();

    string levelName;
    string score;
    string styleRatio;
    string deathCount;
    string headshotCount;
    string averageMultiplier;
    string accuracyRatio;
    string levelTime;

    /// <summary>
    /// Set by AfterLevelSave and read later to decide whether the highscore banner is shown.
    /// </summary>
    bool isHighscore;
    /// <summary>
    /// Filled by FillObjectives before AfterLevelSave runs, so the saved medal count matches the
    /// one shown on screen.
    /// </summary>
    int objectivesCompleted;

    /// <summary>
    /// Snapshot of the current save slot. AfterLevelSave changes it and writes it back through PM
    /// and SaveGame.
    /// </summary>
    SlotFields saveFields;


    void Start()
    {
        // All the lookups below rely on fixed child names in the prefab hierarchy. A renamed child
        // makes Find return null, and the GetComponent call on it then throws here in Start.
        endBackground = transform.Find("End/Background").GetComponent<RectTransform>();
        loadBackground = transform.root.Find("Loading").gameObject;
        mainPanel = endBackground.Find("MainPanel").GetComponent<RectTransform>();
        levelPanel = endBackground.Find("LevelPanel").GetComponent<RectTransform>();
        statsPanel = endBackground.Find("StatsPanel").GetComponent<RectTransform>();
        stats = endBackground.Find("Stats").GetComponent<RectTransform>();
        achievementRect = endBackground.Find("Achievement").GetComponent<RectTransform>();
        artifactPanel = endBackground.Find("ArtifactPanel").GetComponent<RectTransform>();
        artifact1 = artifactPanel.Find("Artifact1").GetComponent<RectTransform>();
        artifact2 = artifactPanel.Find("Artifact2").GetComponent<RectTransform>();
        artifact3 = artifactPanel.Find("Artifact3").GetComponent<RectTransform>();
        eventSystem = GameObject.Find("EventSystem").GetComponent <EventSystem>();

        medals = endBackground.Find("Medals").GetComponent<RectTransform>();
        objectives = endBackground.Find("Objectives").GetComponent<RectTransform>();
        points = endBackground.Find("Points").GetComponent<RectTransform>();
        n0 = points.Find("n0").gameObject.GetComponent<EndScreenPoints>();
        n1 = points.Find("n1").gameObject.GetComponent<EndScreenPoints>();
        n2 = points.Find("n2").gameObject.GetComponent<EndScreenPoints>();
        n3 = points.Find("n3").gameObject.GetComponent<EndScreenPoints>();
        n4 = points.Find("n4").gameObject.GetComponent<EndScreenPoints>();
        n5 = points.Find("n5").gameObject.GetComponent<EndScreenPoints>();
        n6 = points.Find("n6").gameObject.GetComponent<EndScreenPoints>();
        highscore = endBackground.Find("Highscore").GetComponent<RectTransform>();
        opinions = endBackground.Find("Opinions").GetComponent<RectTransform>();
        restartButton = endBackground.Find("RestartButton").GetComponent<Button>();
        mapButton = endBackground.Find("MapButton").GetComponent<Button>();
        labelMiddleRect = stats.transform.Find("LabelMiddle").GetComponent<RectTransform>();
        valueMiddleRect = stats.transform.Find("ValueMiddle").GetComponent<RectTransform>();
        // Only the positions of the middle markers are kept. ShowArtifact moves each artifact to
        // these positions before sliding it back to its slot.
        artifactMiddlePosition = artifactPanel.Find("ArtifactMiddle").GetComponent<RectTransform>().localPosition;
        artifactNameMiddlePosition = artifactPanel.Find("ArtifactMiddleName").GetComponent<RectTransform>().localPosition;

        // Every child is hidden first, so that the animated sequence reveals elements one by one
        // and the later clone starts out fully hidden as well.
        DeactivateChildren(endBackground);
        DeactivateChildren(objectives);
        DeactivateChildren(medals);
        DeactivateChildren(opinions);
        DeactivateChildren(stats);

        // Order matters here. FillAllStats folds the stage score into the level score and builds
        // the score string, FillDigits needs that string, and FillObjectives must run before
        // AfterLevelSave reads objectivesCompleted.
        FillAllStats();
        FillDigits();
        FillAchievements();
        FillObjectives();
        FillArtifacts();

        // The clone is taken after filling, so it carries the same texts, sprites and digit values
        // as the original.
        newEndBackground = Instantiate(endBackground);
        // Setting parent keeps the world position, so local position and scale are copied from the
        // original afterwards so that the clone lies exactly on top of it.
        newEndBackground.transform.parent = transform.Find("End");
        newEndBackground.transform.localPosition = endBackground.transform.localPosition;
        newEndBackground.transform.localScale = endBackground.transform.localScale;
        newEndBackground.gameObject.SetActive(false);

        // Normal and Plus progressions keep separate record lists. The list that matches the
        // current mode becomes levelsData before the save.
        saveFields = PM.Instance.getAllSlotFields();
        if (!PM.Instance.isPlus())
        {
            levelsData = saveFields.levelsData;
        }
        else
        {
            levelsData = saveFields.levelsDataPlus;
        }
        AfterLevelSave();

        // Without a gamepad the mouse cursor is freed so the buttons can be clicked.
        if (!ControllerManager.Instance.getPad())
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        // The save has already been written at this point, so skipping or leaving the screen does
        // not lose the result.
        StartCoroutine(EndScreenRoutine1());

        // The PM component is switched off for as long as the results screen runs.
        PM.Instance.GetComponent<PM>().enabled = false;

        if (Utils.IsBossLevel())
        {
            AudioManager.Instance.afterBossChangeMusic = true;
        }
    }

    /// <summary>
    /// Sound helper that goes silent once the screen is skipped, because the coroutines of the
    /// hidden original keep running after a skip.
    /// </summary>
    void FSound(string sfxName)
    {
        if (!skipped)
        {
            Utils.FSound(sfxName);
        }
    }

    void FVO(string voName)
    {
        if (!skipped)
        {
            Utils.FVO(voName);
        }
    }

    /// <summary>
    /// Sets an input threshold, waits 0.2 seconds, then selects the Map button so the pad starts on
    /// it.
    /// </summary>
    IEnumerator EnablePadExit()
    {
        Utils.SetStateThresholdValue(0.5f);
        yield return new WaitForSeconds(0.2f);
        Utils.SelectOption(eventSystem, mapButton.gameObject);
    }

    /// <summary>
    /// Called once, either from Skip or when the leftmost digit stops counting. The buttons get
    /// their listeners here and were not clickable before.
    /// </summary>
    void EnableButtons()
    {
        restartButton.gameObject.SetActive(true);
        mapButton.gameObject.SetActive(true);

        // Both buttons route through OnClickButton, which waits 0.2 seconds before loading a
        // scene.
        restartButton.onClick.AddListener(() => StartCoroutine(OnClickButton("Restart")));
        mapButton.onClick.AddListener(() => StartCoroutine(OnClickButton("Map")));

        if (ControllerManager.Instance.getPad())
        {
            StartCoroutine(EnablePadExit());
        }
    }

    /// <summary>
    /// Adds this level's totals to the global stats and saves them, then updates the slot: money,
    /// deaths, the level's record and unlocks. It writes the slot to disk and finally checks
    /// achievements against the updated records.
    /// </summary>
    void AfterLevelSave()
    {
        int score = GM.Instance.getLevelScore();
        string levelName = Utils.CurrentLevel();
        // The stats unlock check runs after all the increments, so it sees this level's totals.
        Stats.IncrementLSD(score);
        Stats.IncrementKills(AM.Instance.TotalKills());
        Stats.IncrementHeadshots(AM.Instance.Headshots());
        Stats.IncrementDeaths(AM.Instance.Deaths());
        Stats.IncrementLevelsConquered(1);
        Stats.IncrementHoursPlayed(AM.Instance.LevelTimeHours());
        UnlockHandler.CheckStatsUnlocks();
        Stats.SaveBeforeCloud();

        saveFields.moneyScore += score;
        saveFields.deaths += AM.Instance.Deaths();
        // Finds the record for this level by name. -1 means this is the first time the level is
        // completed in the current progression.
        int i = levelsData.FindIndex(f => f.name == levelName);

        if (i >= 0)
        {
            // A strict comparison: matching the old highscore does not set isHighscore. Example:
            // with a stored 5000, a score of 5000 changes nothing and 5001 replaces it.
            if (score > levelsData[i].highscore)
            {
                isHighscore = true;
                levelsData[i].highscore = score;
            }
            if (objectivesCompleted > levelsData[i].maxMedal)
            {
                levelsData[i].maxMedal = objectivesCompleted;
            }
        }
        else
        {
            // A first completion always counts as a highscore, adds a record with this run's score
            // and medal count, and unlocks the next level in the current progression.
            isHighscore = true;
            levelsData.Add(new LevelData(levelName, score, objectivesCompleted));

            if (!PM.Instance.isPlus())
            {
                saveFields.levelToUnlock = Utils.NextLevel(levelName);
            }
            else
            {
                saveFields.levelToUnlockPlus = Utils.NextLevel(levelName);
            }
        }

        // Completing level "1.1" moves the story value to 2. The tutorialCompleted flag is set
        // only in the normal progression.
        if(Utils.CurrentLevel()=="1.1")
        {
            if (!PM.Instance.isPlus())
            {
                saveFields.story = 2;
                saveFields.tutorialCompleted = true;
            }
            else
            {
                saveFields.storyPlus = 2;
            }
        }

        // The updated list is assigned back to the field for the current progression before the
        // slot is stored.
        if (!PM.Instance.isPlus())
        {
            saveFields.levelsData = levelsData;
        }
        else
        {
            saveFields.levelsDataPlus = levelsData;
        }
        saveFields.ResetStageData();

        // The slot is handed to PM and then saved to disk, in that order.
        PM.Instance.appendSlot(saveFields);
        SaveGame.SlotSave(saveFields.slot);

        // Runs after the save, so the record lists it reads already contain this level.
        CheckLevelUnlocks();
    }

    /// <summary>
    /// Unlocks platform achievements for finishing certain levels, for finishing the last level
    /// "6.3" by mode and progression, and for holding 3 medals on every recorded level of a
    /// progression.
    /// </summary>
    void CheckLevelUnlocks()
    {
        Debug.Log(Utils.CurrentLevel() + "  " + saveFields.mode + "  " + PM.Instance.isPlus());
        if (Utils.CurrentLevel() == "1.2")
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FINISH_LEVEL_2);
        }
        else if (Utils.CurrentLevel() == "2.2")
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FINISH_LEVEL_4);
        }
        else if (Utils.CurrentLevel() == "3.2")
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FINISH_LEVEL_6);
        }
        else if (Utils.CurrentLevel() == "4.2")
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FINISH_LEVEL_8);
        }
        else if (Utils.CurrentLevel() == "5.2")
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FINISH_LEVEL_10);
        }

        // Only one of these four branches can match, chosen by the pair of mode and Plus flag.
        // Other modes unlock nothing here.
        if(Utils.CurrentLevel() == "6.3" && saveFields.mode == "normal" && !PM.Instance.isPlus())
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.GAME_END_NORMAL);
        }
        else if (Utils.CurrentLevel() == "6.3" && saveFields.mode == "normal" && PM.Instance.isPlus())
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.GAME_END_NORMAL_PLUS);
        }
        else if (Utils.CurrentLevel() == "6.3" && saveFields.mode == "hardcore" && !PM.Instance.isPlus())
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.GAME_END_RQ);
        }
        else if (Utils.CurrentLevel() == "6.3" && saveFields.mode == "hardcore" && PM.Instance.isPlus())
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.GAME_END_RQ_PLUS);
        }

        // Either record list may be empty (a progression never played); an empty list counts 0 medals.
        if (saveFields.levelsData.Count() > 0 || saveFields.levelsDataPlus.Count() > 0)
        {
            // Sorting ascending and taking the first gives the lowest maxMedal in the list, so a
            // value of 3 means every recorded level has 3 medals. Example: records with 3, 2 and 3
            // give 2, which is not enough.
            int levelGoldMedalsCount = saveFields.levelsData.OrderBy(l => l.maxMedal).Select(l => l.maxMedal).FirstOrDefault();
            int levelPlusGoldMedalsCount = saveFields.levelsDataPlus.OrderBy(l => l.maxMedal).Select(l => l.maxMedal).FirstOrDefault();

            bool isNormalLevelCompleted = saveFields.levelsData.Any(l => l.name == "6.3");
            bool isNormalPlusLevelCompleted = saveFields.levelsDataPlus.Any(l => l.name == "6.3");

            // Holding all gold counts only together with a record for the final level "6.3".
            // Either progression can satisfy it, and the slot's mode then decides which of the two
            // achievements below is unlocked.
            if ((levelGoldMedalsCount == 3 && isNormalLevelCompleted) || (levelPlusGoldMedalsCount == 3 && isNormalPlusLevelCompleted))
            {
                if (saveFields.mode == "normal")
                {
                    UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.NORMAL_ALL_GOLD);
                }
            }

            if ((levelGoldMedalsCount == 3 && isNormalLevelCompleted) || (levelPlusGoldMedalsCount == 3 && isNormalPlusLevelCompleted))
            {
                if (saveFields.mode == "hardcore")
                {
                    UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.RQ_ALL_GOLD);
                }
            }
        }
    }

    /// <summary>
    /// Handles the delayed button action. Map goes to the map scene, or to the story scene after
    /// the final level. Any other option reloads the current scene as a restart.
    /// </summary>
    IEnumerator OnClickButton(string option)
    {
        yield return new WaitForSeconds(0.2f);
        if (option == "Map")
        {
            GM.Instance.setState("menu");
            // Disabling this component stops Update, so no further skip or pad input is handled
            // while the scene loads.
            this.enabled = false;
            if (Utils.CurrentLevel() != "6.3")
            {
                loadBackground.GetComponent<Loading>().LoadScene("Map");
            }
            else
            {
                loadBackground.GetComponent<Loading>().LoadScene("Story");
            }
        }
        else
        {
            // Sets the preload manager's reload counter to -1 before the current scene is
            // reloaded.
            PreloadingManager.Instance.SceneReloadCounter = -1;
            loadBackground.GetComponent<Loading>().LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Skip helper: opens the clone's main table and shows its level title texts, which already
    /// hold the level name filled in Start.
    /// </summary>
    void ActivateLevelPanel()
    {
        GameObject newMainPanel = newEndBackground.Find("MainPanel").gameObject;
        newMainPanel.SetActive(true);
        newMainPanel.GetComponent<Animator>().Play("EndscreenMainTableOpen");

        newEndBackground.transform.Find("LevelPanel").gameObject.SetActive(true);
        newEndBackground.transform.Find("LevelPanel/LevelCompleted").gameObject.SetActive(true);
        newEndBackground.transform.Find("LevelPanel/LevelName").gameObject.SetActive(true);
    }

    /// <summary>
    /// Skip helper: shows the clone's stats panel and every stat row with its label and value. The
    /// two middle templates are left out because they are only sources for copies.
    /// </summary>
    void ActivateStats()
    {
        newEndBackground.Find("StatsPanel").gameObject.SetActive(true);
        RectTransform newStats = newEndBackground.Find("Stats").GetComponent<RectTransform>();
        RectTransform newPanelStats = newEndBackground.Find("StatsPanel").GetComponent<RectTransform>();
        newStats.gameObject.SetActive(true);
        newPanelStats.gameObject.SetActive(true);
        newPanelStats.GetComponent<Animator>().Play("EndscreenPanelStatsOpen");
        foreach (Transform stat in newStats)
        {
            if (stat.name != "ValueMiddle" && stat.name != "LabelMiddle")
            {
                stat.gameObject.SetActive(true);
                stat.transform.Find("Label").gameObject.SetActive(true);
                stat.transform.Find("Value").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Skip helper: shows only as many artifact slots as artifacts were found, up to three.
    /// </summary>
    void ActivateArtifacts()
    {
        RectTransform newArtifactPanel = newEndBackground.Find("ArtifactPanel").GetComponent<RectTransform>();
        newArtifactPanel.gameObject.SetActive(true);
        newArtifactPanel.GetComponent<Animator>().Play("EndscreenPanelArtifactOpen");
        if (artifacts.Count >= 1)
        {
            newArtifactPanel.transform.Find("Artifact1").gameObject.SetActive(true);
        }
        if (artifacts.Count >= 2)
        {
            newArtifactPanel.transform.Find("Artifact2").gameObject.SetActive(true);
        }
        if (artifacts.Count >= 3)
        {
            newArtifactPanel.transform.Find("Artifact3").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The clone's digits never go through the counting animation, so each digit text is set
    /// straight from the digit stored by FillDigits.
    /// </summary>
    void ActivatePoints()
    {
        RectTransform newPoints = newEndBackground.Find("Points").GetComponent<RectTransform>();
        newPoints.gameObject.SetActive(true);
        foreach (Transform point in newPoints)
        {
            point.gameObject.SetActive(true);
            point.GetComponent<Text>().text = point.GetComponent<EndScreenPoints>().digit;
        }
        if (isHighscore)
        {
            // highscore is repointed at the clone's banner, so ShowHighscore animates the visible
            // copy.
            highscore = newEndBackground.Find("Highscore").GetComponent<RectTransform>();
            StartCoroutine(ShowHighscore(0));
        }
    }

    /// <summary>
    /// Skip helper: shows the medal and opinion for the completed count and plays the objective
    /// that follows the last success as failed. With 3 it plays the all-done objective instead.
    /// Other counts show only the empty containers.
    /// </summary>
    void ActivateMedal()
    {
        RectTransform newMedals = newEndBackground.Find("Medals").GetComponent<RectTransform>();
        RectTransform newOpinions = newEndBackground.Find("Opinions").GetComponent<RectTransform>();
        RectTransform newObjectives = newEndBackground.Find("Objectives").GetComponent<RectTransform>();

        newMedals.gameObject.SetActive(true);
        newOpinions.gameObject.SetActive(true);
        newObjectives.gameObject.SetActive(true);

        if (objectivesCompleted == 1)
        {
            newMedals.transform.Find("1").gameObject.SetActive(true);
            newOpinions.transform.Find("1").gameObject.SetActive(true);
            newObjectives.transform.Find("2").gameObject.SetActive(true);
            newObjectives.transform.Find("2").GetComponent<Animator>().Play("EndscreenObjectiveFailedOpen");
        }
        else if (objectivesCompleted == 2)
        {
            newMedals.transform.Find("2").gameObject.SetActive(true);
            newOpinions.transform.Find("2").gameObject.SetActive(true);
            newObjectives.transform.Find("3").gameObject.SetActive(true);
            newObjectives.transform.Find("3").GetComponent<Animator>().Play("EndscreenObjectiveFailedOpen");
        }
        else if (objectivesCompleted == 3)
        {
            newMedals.transform.Find("3").gameObject.SetActive(true);
            newOpinions.transform.Find("3").gameObject.SetActive(true);
            newObjectives.transform.Find("All").gameObject.SetActive(true);
            newObjectives.transform.Find("All").GetComponent<Animator>().Play("EndscreenObjectiveDoneAllOpen");
        }
    }

    /// <summary>
    /// Replaces the running animation with the finished state at once: hides the original, points
    /// the button fields at the clone's buttons, shows the clone and switches each part on, then
    /// enables the buttons.
    /// </summary>
    void Skip()
    {
        skipped = true;
        endBackground.gameObject.SetActive(false);
        restartButton = newEndBackground.Find("RestartButton").GetComponent<Button>();
        mapButton = newEndBackground.Find("MapButton").GetComponent<Button>();

        newEndBackground.gameObject.SetActive(true);

        ActivateLevelPanel();
        ActivateStats();
        ActivateArtifacts();
        ActivatePoints();
        ActivateMedal();
        EnableButtons();

        Debug.Log("SKIP");
    }

    /// <summary>
    /// Replaces the default combo names with the names obtained this level, in the order AM holds
    /// them. An empty result means ShowStyle shows no combos.
    /// </summary>
    void FillAchievements()
    {
        achievements.Clear();
        List<ObtainedAchievement> returned = AM.Instance.obtainedAchievements;
        for (int i = 0; i < returned.Count; i++)
        {
            achievements.Add(returned[i].name);
        }
    }

    /// <summary>
    /// Writes into the stat row's Value child on the original. Each row must be named like the
    /// stat, for example "Accuracy/Value".
    /// </summary>
    void FillStat(string statName, string v)
    {
        stats.transform.Find(statName + "/Value").GetComponent<Text>().text = v;
    }

    void FillAllStats()
    {
        // Folds the stage score into the level score before it is read below and again in
        // AfterLevelSave.
        GM.Instance.changeLevelScore(GM.Instance.getStageScore());

        levelName = AM.Instance.levelObjectivesData[Utils.CurrentLevel()]["name"].Value;
        // Zero-padded to seven characters so there is one character per digit object. Example:
        // 1234 becomes "0001234".
        score = GM.Instance.getLevelScore().ToString("D7");
        AM.Instance.CountPrimaryStats();
        accuracyRatio = AM.Instance.Accruacy().ToString() + "%";
        levelTime = (AM.Instance.LevelTime());
        headshotCount = AM.Instance.Headshots().ToString();
        deathCount = AM.Instance.Deaths().ToString();
        // Turns a multiplier into a percentage bonus. Example: an average of 1.35 gives (0.35 ×
        // 100) → "+35%".
        averageMultiplier = "+" + ((AM.Instance.AvgMulti() - 1) * 100).ToString("F0") + "%";
        styleRatio = AM.Instance.StyleRatio().ToString() + "%";

        levelPanel.transform.Find("LevelName").GetComponent<Text>().text = levelName;
        FillStat("Accuracy", accuracyRatio);
        FillStat("Time", levelTime);
        FillStat("Headshots", headshotCount);
        FillStat("Deaths", deathCount);
        FillStat("AvgMulti", averageMultiplier);
        FillStat("StyleRatio", styleRatio);
    }

    /// <summary>
    /// Counts the completed objectives and fills the three objective texts in upper case. The names
    /// depend on hardcore mode and on the Plus progression.
    /// </summary>
    void FillObjectives()
    {
        AM.Instance.CountCompletedObjectives();
        objectivesCompleted = AM.Instance.completedObjectives;

        bool hardcore = false;
        if (PM.Instance.getMode() == "hardcore")
            hardcore = true;

        objectives.transform.Find("1").GetComponent<Text>().text = Utils.GetObjectiveName(1,hardcore, PM.Instance.isPlus()).ToUpper();
        objectives.transform.Find("2").GetComponent<Text>().text = Utils.GetObjectiveName(2,hardcore, PM.Instance.isPlus()).ToUpper();
        objectives.transform.Find("3").GetComponent<Text>().text = Utils.GetObjectiveName(3,hardcore, PM.Instance.isPlus()).ToUpper();
    }

    /// <summary>
    /// Reads the index from the second character of each child name. Example: "n3" gives 3, so with
    /// the score "0001234" that digit becomes "1".
    /// </summary>
    void FillDigits()
    {
        foreach (Transform point in points)
        {
            int digit = int.Parse(point.name[1].ToString());
            point.GetComponent<EndScreenPoints>().digit = score[digit].ToString();
        }
    }
    /// <summary>
    /// Unlocks the first-artifact achievement when the list is not empty, plus one achievement for
    /// each named artifact that is present.
    /// </summary>
    void CheckArtifactUnlocks(List<string> foundArtifactsNames)
    {
        if(foundArtifactsNames.Count>0)
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FIRST_ARTIFACT_FOUND);
        }
        if(foundArtifactsNames.Contains("Farspeer"))
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FARSPEER_FOUND);
        }
        if (foundArtifactsNames.Contains("I see the licht"))
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.I_SEE_THE_LICHT_FOUND);
        }
        if (foundArtifactsNames.Contains("Super Brillen"))
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.SUPER_BRILLEN_FOUND);
        }
    }
    /// <summary>
    /// Fills up to three artifact slots with sprite and localized name in the order found.
    /// Artifacts past the third get no slot and are not passed to the unlock check.
    /// </summary>
    void FillArtifacts()
    {
        AM.Instance.CheckArtifacts();
        artifacts = AM.Instance.artifactsFound;
        List<string> foundArtifactsNames = new List<string>();
        if (artifacts.Count >= 1)
        {
            artifact1.GetComponent<Image>().sprite = artifacts[0].picture;
            artifact1.transform.Find("Name").GetComponent<Text>().text = (S_Locals.instance.GetCurrentLanguageString(artifacts[0].localsKey).ToUpper());
            foundArtifactsNames.Add(artifacts[0].name);
        }
        if (artifacts.Count >= 2)
        {
            artifact2.GetComponent<Image>().sprite = artifacts[1].picture;
            artifact2.transform.Find("Name").GetComponent<Text>().text = (S_Locals.instance.GetCurrentLanguageString(artifacts[1].localsKey).ToUpper());
            foundArtifactsNames.Add(artifacts[1].name);
        }
        if (artifacts.Count >= 3)
        {
            artifact3.GetComponent<Image>().sprite = artifacts[2].picture;
            artifact3.transform.Find("Name").GetComponent<Text>().text = (S_Locals.instance.GetCurrentLanguageString(artifacts[2].localsKey).ToUpper());
            foundArtifactsNames.Add(artifacts[2].name);
        }
        CheckArtifactUnlocks(foundArtifactsNames);
    }
    /// <summary>
    /// Animates one stat. Copies of the middle label and value pop in at the centre, wait, then
    /// move and shrink onto the row's own Label and Value while fading out, after which the real
    /// row texts are switched on.
    /// </summary>
    IEnumerator ShowStat(string statName)
    {
        RectTransform statRect = stats.Find(statName).GetComponent<RectTransform>();
        statRect.gameObject.SetActive(true);

        RectTransform statLabel = Instantiate(labelMiddleRect);
        RectTransform statValue = Instantiate(valueMiddleRect);

        statLabel.gameObject.SetActive(true);
        statValue.gameObject.SetActive(true);

        // The copies start under stats so the middle markers' local positions apply to them.
        statLabel.transform.parent = stats;
        statValue.transform.parent = stats;

        statLabel.localPosition = labelMiddleRect.localPosition;
        statValue.localPosition = valueMiddleRect.localPosition;

        RectTransform referenceStatLabel = statRect.Find("Label").GetComponent<RectTransform>();
        RectTransform referenceStatValue = statRect.Find("Value").GetComponent<RectTransform>();
        // The copies take their text from the row: the label through its localization key and the
        // value as its already filled text.
        statLabel.GetComponent<LocalizedText>().RequestLocalization(referenceStatLabel.GetComponent<LocalizedText>().GetLocalsKey());
        statValue.GetComponent<Text>().text = referenceStatValue.GetComponent<Text>().text;


        Vector3 statLabelStartScale = statLabel.localScale;
        Vector3 statValueStartScale = statValue.localScale;

        statLabel.localScale = new Vector3(0, 0, 0);
        statValue.localScale = new Vector3(0, 0, 0);

        float showTime = 0.2f;
        float showDelay = 0.1f;
        float waitTime = 0.4f;
        float moveTime = 0.2f;

        LeanTween.scale(statLabel, labelMiddleRect.localScale, showTime).setEase(textShowTween);
        FSound("show stat label");
        yield return new WaitForSeconds(showDelay);
        LeanTween.scale(statValue, valueMiddleRect.localScale, showTime).setEase(textShowTween);
        FSound("show stat value");


        // Reparenting keeps the world position, so the copies stay where they are while becoming
        // children of the row they later move onto.
        statLabel.transform.parent = statRect;
        statValue.transform.parent = statRect;

        float comboDelay = 0.14f;
        // StyleRatio stays at the centre longer so the combos can play. Example: 3 achievements
        // add (3 + 2) × 0.14 = 0.7, so waitTime becomes 1.1 seconds.
        if (statName == "StyleRatio")
        {
            StartCoroutine(ShowStyle(statValue, valueMiddleRect.localScale, comboDelay));
            waitTime += (achievements.Count + 2) * comboDelay;
        }

        // showDelay has already passed, so the move starts waitTime seconds after the label
        // appeared.
        yield return new WaitForSeconds(waitTime - showDelay);
        FSound("move stat label");
        LeanTween.move(statLabel, referenceStatLabel.localPosition, moveTime).setEase(LeanTweenType.easeInQuart);
        LeanTween.scale(statLabel, referenceStatLabel.localScale, moveTime).setEase(LeanTweenType.easeInQuart);
        LeanTween.textAlpha(statLabel, 0, 0.85f * moveTime).setEase(LeanTweenType.easeInExpo);
        yield return new WaitForSeconds(showDelay);

        FSound("move stat value");
        LeanTween.move(statValue, referenceStatValue.localPosition, moveTime).setEase(LeanTweenType.easeInQuart);
        LeanTween.scale(statValue, referenceStatValue.localScale, moveTime).setEase(LeanTweenType.easeInQuart);
        LeanTween.textAlpha(statValue, 0, 0.85f * moveTime).setEase(LeanTweenType.easeInExpo);
        yield return new WaitForSeconds(moveTime);
        statRect.transform.Find("Label").gameObject.SetActive(true);
        statRect.transform.Find("Value").gameObject.SetActive(true);

        // The last stat hands control on to the artifact and medal part of the sequence.
        if (statName == "StyleRatio")
        {
            StartCoroutine(EndScreenRoutine2());
        }
    }

    /// <summary>
    /// Counts the style value up from "0%" in equal steps, one step per combo shown. Example: a
    /// ratio of 60 with 3 combos shows 20%, 40% and 60%, each with a short pulse. With no combos
    /// the text stays at "0%".
    /// </summary>
    IEnumerator ShowStyle(RectTransform ratioRect, Vector3 startRatioScale, float delay)
    {
        yield return new WaitForSeconds(delay);
        var ratioText = ratioRect.GetComponent<Text>();
        ratioText.text = "0%";
        float ratioScaleTime = 0.05f;

        if (achievements.Count > 0)
        {
            float ratio = 0;
            float ratioDiff = AM.Instance.StyleRatio() / achievements.Count;

            for (int i = 0; i < achievements.Count; i++)
            {
                yield return new WaitForSeconds(delay);
                ShowAchievement(achievements[i]);
                ratio += ratioDiff;
                ratioText.text = (Math.Round(ratio).ToString() + "%");
                LeanTween.scale(ratioRect, startRatioScale * 1.25f, ratioScaleTime).setEase(LeanTweenType.easeOutSine);
                LeanTween.scale(ratioRect, startRatioScale, ratioScaleTime).setEase(LeanTweenType.easeInSine).setDelay(ratioScaleTime);
            }
        }
    }

    /// <summary>
    /// Each call creates a new copy of the achievement template. The copy pops in, then rises 100
    /// units while fading out, so several combos can overlap.
    /// </summary>
    void ShowAchievement(string achievementName)
    {
        FSound("show achievement name");

        RectTransform achievement = Instantiate(achievementRect);
        achievement.transform.parent = stats;
        // The copy is placed by world position, because setting parent on a new instance does not
        // move it to the template's spot.
        achievement.transform.position = achievementRect.transform.position;
        achievement.gameObject.SetActive(true);

        Vector3 startScale = achievementRect.localScale;
        achievement.localScale = new Vector3(0, 0, 0);

        achievement.GetComponent<Text>().text = Utils.LocalizedCombo(achievementName).ToUpper();

        float showTime = 0.1f;
        float showDelay = 0.1f;
        float moveTime = 0.15f;

        LeanTween.scale(achievement, startScale, showTime).setEase(textShowTween);
        LeanTween.textAlpha(achievement, 0, moveTime - 0.02f).setEase(LeanTweenType.easeInExpo).setDelay(showDelay);
        LeanTween.move(achievement, achievement.anchoredPosition + new Vector2(0,100), moveTime).setEase(LeanTweenType.easeInQuint).setDelay(showDelay);
    }

    /// <summary>
    /// Flags the digit as counting and hides it by scale, then grows it back after the delay.
    /// StopCounting clears the flag later.
    /// </summary>
    IEnumerator ShowPoint(EndScreenPoints n, float delay)
    {
        n.isCounting = true;

        RectTransform nbr = n.GetComponent<RectTransform>();
        Vector3 nbrStartScale = nbr.localScale;
        nbr.localScale = new Vector3(0, 0, 0);

        yield return new WaitForSeconds(delay);
        LeanTween.scale(nbr, nbrStartScale, 0.5f).setEase(textShowTween);
    }

    /// <summary>
    /// All seven digits start together after the same 0.2-second delay.
    /// </summary>
    void ShowPoints()
    {
        float startPointsDelay = 0.2f;

        StartCoroutine(ShowPoint(n6, startPointsDelay));
        StartCoroutine(ShowPoint(n5, startPointsDelay));
        StartCoroutine(ShowPoint(n4, startPointsDelay));
        StartCoroutine(ShowPoint(n3, startPointsDelay));
        StartCoroutine(ShowPoint(n2, startPointsDelay));
        StartCoroutine(ShowPoint(n1, startPointsDelay));
        StartCoroutine(ShowPoint(n0, startPointsDelay));
    }

    /// <summary>
    /// Ends counting on one digit, writes its final value and gives it a short 1.5× pulse. The call
    /// for n0, the last one scheduled, also enables the buttons.
    /// </summary>
    IEnumerator StopCounting(EndScreenPoints n, float delay)
    {
        yield return new WaitForSeconds(delay);
        n.isCounting = false;
        n.GetComponent<Text>().text = n.digit;

        RectTransform nbr = n.GetComponent<RectTransform>();
        Vector3 nbrStartScale = nbr.localScale;
        if(n == n0)
        {
            EnableButtons();
        }
        LeanTween.scale(nbr, nbrStartScale * 1.5f, 0.2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(nbr, nbrStartScale, 0.2f).setEase(LeanTweenType.easeOutSine).setDelay(0.2f);
    }

    /// <summary>
    /// After popping in, the banner's text alpha ping-pongs forever, starting 0.5 seconds later.
    /// </summary>
    IEnumerator ShowHighscore(float delay)
    {
        yield return new WaitForSeconds(delay);
        FSound("new highscore");

        highscore.gameObject.SetActive(true);

        Vector3 highscoreStartScale = highscore.localScale;
        highscore.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(highscore, highscoreStartScale, 0.5f).setEase(textShowTween);
        LeanTween.textAlpha(highscore, 0, 0.5f).setLoopPingPong().setDelay(0.5f).setEase(LeanTweenType.easeInOutSine);
    }

    /// <summary>
    /// Stops the digits from right to left, 0.1 seconds apart: n6 at 0 seconds and n0 at 0.6. The
    /// highscore banner follows at 1.0 second.
    /// </summary>
    void StopPointsCounting(bool withHighscore)
    {
        // Set before the staggered stops, so a key released from this point on no longer triggers
        // Skip.
        unSkippable = true;
        float animationDelay = 0.1f;
        FSound("stop points counting");
        StartCoroutine(StopCounting(n6, 0 * animationDelay));
        StartCoroutine(StopCounting(n5, 1 * animationDelay));
        StartCoroutine(StopCounting(n4, 2 * animationDelay));
        StartCoroutine(StopCounting(n3, 3 * animationDelay));
        StartCoroutine(StopCounting(n2, 4 * animationDelay));
        StartCoroutine(StopCounting(n1, 5 * animationDelay));
        StartCoroutine(StopCounting(n0, 6 * animationDelay));
        if(withHighscore)
        {
            StartCoroutine(ShowHighscore(10 * animationDelay));
        }
    }

    /// <summary>
    /// Only the artifact panel needs preparing: its three slots are hidden so that ShowArtifact can
    /// reveal them one at a time.
    /// </summary>
    void ShowPanel(RectTransform panel)
    {
        if (panel == artifactPanel)
        {
            artifact1.gameObject.SetActive(false);
            artifact2.gameObject.SetActive(false);
            artifact3.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pops an artifact and its name up at the centre at 1.2× and 1.4× scale, holds them for 0.5
    /// seconds, then scales and moves them back to the positions and scales they had before.
    /// </summary>
    IEnumerator ShowArtifact(RectTransform artifact, RectTransform artifactFrontPanel)
    {
        artifact.gameObject.SetActive(true);
        RectTransform artifactName = artifact.transform.Find("Name").GetComponent<RectTransform>();
        // The name is detached from the artifact so the two can be positioned and tweened on their
        // own.
        artifactName.transform.parent = artifactPanel;

        Vector3 artifactStartPosition = artifact.localPosition;
        Vector3 artifactNameStartPosition = artifactName.localPosition;

        artifact.localPosition =  artifactMiddlePosition;
        artifactName.localPosition = artifactNameMiddlePosition;

        Vector3 artifactStartScale = artifact.localScale;
        Vector3 artifactNameStartScale = artifactName.localScale;

        artifact.localScale = new Vector3(0, 0, 0);
        artifactName.localScale = new Vector3(0, 0, 0);

        float artifactShowTime = 0.3f;
        float artifactVisibleTime = 0.5f;
        float artifactMoveTime = 0.2f;

        FSound("show artifact");

        // Both are moved under the front panel, so they are drawn over the rest of the artifact
        // panel.
        artifact.transform.parent = artifactFrontPanel.transform;
        artifactName.transform.parent = artifactFrontPanel.transform;

        LeanTween.scale(artifact, artifactStartScale * 1.2f, artifactShowTime).setEase(textShowTween);
        LeanTween.scale(artifactName, artifactNameStartScale * 1.4f, artifactShowTime).setEase(textShowTween).setDelay(0.07f);

        yield return new WaitForSeconds(artifactShowTime + artifactVisibleTime);
        FSound("move artifact");
        LeanTween.scale(artifact, artifactStartScale, artifactMoveTime).setEase(LeanTweenType.easeInOutQuart);
        LeanTween.move(artifact, artifactStartPosition, artifactMoveTime).setEase(LeanTweenType.easeInOutQuart);

        LeanTween.scale(artifactName, artifactNameStartScale, artifactMoveTime).setEase(LeanTweenType.easeInOutQuart).setDelay(0.07f);
        LeanTween.move(artifactName, artifactNameStartPosition, artifactMoveTime).setEase(LeanTweenType.easeInOutQuart).setDelay(0.07f);
    }

        /// <summary>
        /// Pops in the medal with the given name. A medal that is not last shrinks away 1.0 second
        /// after appearing, and the last one pulses to 1.2× instead and stays.
        /// </summary>
        IEnumerator ShowMedal(float delay, string type, bool isLast)
    {
        yield return new WaitForSeconds(delay);
        RectTransform medal = medals.transform.Find(type).GetComponent<RectTransform>();
        medal.gameObject.SetActive(true);

        Vector3 medalStartScale = medal.localScale;
        medal.localScale = new Vector3(0, 0, 0);

        float medalShowTime = 0.6f;
        float waitTime = 0.4f;
        float hideTime = 0.2f;

        LeanTween.scale(medal, medalStartScale, medalShowTime).setEase(LeanTweenType.easeOutElastic);
        FSound("show medal");
        if (!isLast)
        {
            LeanTween.scale(medal, new Vector3(0, 0, 0), hideTime).setEase(LeanTweenType.easeOutExpo).setDelay(waitTime + medalShowTime);
        }
        else
        {
            LeanTween.scale(medal, medalStartScale * 1.2f, hideTime).setEase(LeanTweenType.easeInOutSine).setDelay(waitTime + medalShowTime);
            LeanTween.scale(medal, medalStartScale, hideTime).setEase(LeanTweenType.easeInOutSine).setDelay(hideTime + waitTime + medalShowTime);
        }
    }

    /// <summary>
    /// Shows an objective and plays its animation. The done and failed sounds come 0.8 seconds
    /// after their animation starts, and the all-completed state plays without a sound.
    /// </summary>
    IEnumerator ObjectiveAnimation(float delay, GameObject goal, bool isCompleted, bool isAllDone)
    {
        yield return new WaitForSeconds(delay);
        goal.gameObject.SetActive(true);
        Animator anim = goal.GetComponent<Animator>();
        anim.enabled = true;

        if (!isAllDone && isCompleted)
        {
            anim.Play("EndscreenObjectiveDone");
            yield return new WaitForSeconds(0.8f);
            FSound("objective completed");
        }
        else if (!isAllDone && !isCompleted)
        {
            anim.Play("EndscreenObjectiveFailed");
            yield return new WaitForSeconds(0.8f);
            FSound("objective failed");
        }
        else if (isAllDone)
        {
            Debug.Log(goal);
            anim.Play("EndscreenObjectiveAllCompleted");
        }
    }

    /// <summary>
    /// Starts the objective animation after 0.4 seconds. A completed goal also gets its medal,
    /// except in the all-completed step, where only the animation plays.
    /// </summary>
    void ShowGoal(string number, bool isCompleted, bool isLast, bool areAllCompleted)
    {
        RectTransform goal = objectives.transform.Find(number).GetComponent<RectTransform>();
        
        float animationDelay = 0.4f;

        if (isCompleted)
        {
            StartCoroutine(ObjectiveAnimation(animationDelay, goal.gameObject, isCompleted, areAllCompleted));
            if (!areAllCompleted)
            {
                StartCoroutine(ShowMedal(animationDelay, number, isLast));
            }
        }
        else
        {
            StartCoroutine(ObjectiveAnimation(animationDelay, goal.gameObject, isCompleted, areAllCompleted));
        }
    }

    /// <summary>
    /// Reveals the objectives one by one, 1.1 seconds apart. Example: with 2 completed, goal 1 gets
    /// a medal that hides again, goal 2 gets the medal that stays, and goal 3 plays as failed. The
    /// opinion follows 1.1 seconds after the last goal.
    /// </summary>
    IEnumerator MedalsRoutine()
    {
        objectives.gameObject.SetActive(true);
        medals.gameObject.SetActive(true);
        opinions.gameObject.SetActive(true);

        mainPanel.GetComponent<Animator>().Play("EndscreenMainMedalGlowOn");

        if (objectivesCompleted == 1)
        {
            ShowGoal("1", true, true, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("2", false, false, false);
        }
        else if (objectivesCompleted == 2)
        {
            ShowGoal("1", true, false, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("2", true, true, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("3", false, false, false);
        }
        else if (objectivesCompleted == 3)
        {
            ShowGoal("1", true, false, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("2", true, false, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("3", true, true, false);
            yield return new WaitForSeconds(1.1f);

            ShowGoal("All", false, false, true);
        }

        yield return new WaitForSeconds(1.1f);
        ShowOpinion();

        // Counting stops only after the medals and opinion have been shown. This also ends the
        // chance to skip; after a skip the clone already shows the points and the buttons.
        if (!skipped)
        {
            StopPointsCounting(isHighscore);
        }
    }

    /// <summary>
    /// Pops in the opinion whose child name matches the completed count and plays the matching
    /// voice line. Counts other than 2 and 3 use the default line.
    /// </summary>
    void ShowOpinion()
    {
        ShowTextElastic(opinions.transform.Find(objectivesCompleted.ToString()).GetComponent<RectTransform>(), 0.4f);
        string opinionAudio = "sehr gut";
        if (objectivesCompleted == 2)
        {
            opinionAudio = "fantastich";
        }
        else if (objectivesCompleted == 3)
        {
            opinionAudio = "uber";
        }
        FVO(opinionAudio);
    }
    /// <summary>
    /// Makes the element visible, sets its scale to zero and tweens it back to its original scale
    /// with the shared show curve.
    /// </summary>
    void ShowTextElastic(RectTransform textRect, float showTime)
    {
        textRect.gameObject.SetActive(true);
        Vector3 textStartScale = textRect.localScale;
        textRect.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(textRect, textStartScale, showTime).setEase(textShowTween);
    }
    /// <summary>
    /// Second half of the sequence, started by the StyleRatio stat: hides the artifact slots, shows
    /// found artifacts from the third down to the first, one second apart, then starts the medals.
    /// Each step rechecks skipped.
    /// </summary>
    IEnumerator EndScreenRoutine2()
    {
        if (!skipped)
        {
            float showStatsPanel = 0.2f;
            ShowPanel(artifactPanel);
            yield return new WaitForSeconds(showStatsPanel);
        }
        if (!skipped)
        {
            float nextArtifact = 1;
            GameObject artifactFrontPanel = endBackground.Find("ArtifactPanelFront").gameObject;
            artifactFrontPanel.SetActive(true);

            if (artifacts.Count >= 3)
            {
                StartCoroutine(ShowArtifact(artifact3, artifactFrontPanel.GetComponent<RectTransform>()));
                yield return new WaitForSeconds(nextArtifact);
            }
            if (artifacts.Count >= 2)
            {
                StartCoroutine(ShowArtifact(artifact2, artifactFrontPanel.GetComponent<RectTransform>()));
                yield return new WaitForSeconds(nextArtifact);
            }
            if (artifacts.Count >= 1)
            {
                StartCoroutine(ShowArtifact(artifact1, artifactFrontPanel.GetComponent<RectTransform>()));
                yield return new WaitForSeconds(nextArtifact);
            }
        }
        if (!skipped)
        {
            StartCoroutine(MedalsRoutine());
        }
    }

    /// <summary>
    /// First half of the sequence: background, then level name, then the counting digits, then the
    /// six stats 0.6 seconds apart. Each block checks skipped, so a skip stops it at the next
    /// block.
    /// </summary>
    IEnumerator EndScreenRoutine1()
    {
        float showBackground = 0.5f;
        if (!skipped)
        {
            FSound("show endscreen");

            endBackground.gameObject.SetActive(true);
            mainPanel.gameObject.SetActive(true);
            artifactPanel.gameObject.SetActive(true);
            statsPanel.gameObject.SetActive(true);
            // Waits half of showBackground, which is 0.25 seconds.
            yield return new WaitForSeconds(showBackground * 0.5f);
        }
        if (!skipped)
        {
            FSound("show level name");
            float showLevel = 0.4f;
            levelPanel.gameObject.SetActive(true);

            RectTransform levelName = levelPanel.transform.Find("LevelName").GetComponent<RectTransform>();
            RectTransform levelCompleted = levelPanel.transform.Find("LevelCompleted").GetComponent<RectTransform>();

            Vector3 levelNameStartScale = levelName.localScale;
            Vector3 levelCompletedStartScale = levelCompleted.localScale;

            levelName.localScale = new Vector3(0, 0, 0);
            levelCompleted.localScale = new Vector3(0, 0, 0);

            LeanTween.scale(levelName, levelNameStartScale, 0.4f).setEase(textShowTween);
            LeanTween.scale(levelCompleted, levelCompletedStartScale, 0.4f).setEase(textShowTween).setDelay(0.2f);
            yield return new WaitForSeconds(showLevel);
        }
        if (!skipped)
        {
            points.gameObject.SetActive(true);
            ShowPoints();
        }
        if (!skipped)
        {
            float betweenStatTime = 0.6f;

            stats.gameObject.SetActive(true);

            yield return new WaitForSeconds(betweenStatTime);
            StartCoroutine(ShowStat("Accuracy"));
            ShowPanel(statsPanel);

            yield return new WaitForSeconds(betweenStatTime);
            StartCoroutine(ShowStat("Time"));

            yield return new WaitForSeconds(betweenStatTime);
            StartCoroutine(ShowStat("Headshots"));

            yield return new WaitForSeconds(betweenStatTime);
            StartCoroutine(ShowStat("Deaths"));

            yield return new WaitForSeconds(betweenStatTime);
            StartCoroutine(ShowStat("AvgMulti"));

            yield return new WaitForSeconds(betweenStatTime);
            // This stat's ShowStat starts EndScreenRoutine2 when it finishes, so the sequence
            // continues there, not in this routine.
            StartCoroutine(ShowStat("StyleRatio"));

            yield return new WaitForSeconds(betweenStatTime);
        }
    }
    /// <summary>
    /// Hides only the direct children, so deeper descendants keep their own active flag for when
    /// their parent is shown again.
    /// </summary>
    void DeactivateChildren(Transform parentTransform)
    {
        foreach (Transform child in parentTransform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs every frame in pad mode. The action button triggers whichever button is selected, and
    /// left or right swaps the selection, because with two buttons both directions lead to the
    /// other one. Nothing happens while neither button is selected.
    /// </summary>
    void ButtonPadSelections()
    {
        if (ControllerManager.Instance.getPad())
        {
            if (InputManager.ActiveDevice.Action1.WasPressed)
            {
                if (eventSystem.currentSelectedGameObject == restartButton.gameObject)
                {
                    StartCoroutine(OnClickButton("Restart"));
                }
                else if (eventSystem.currentSelectedGameObject == mapButton.gameObject)
                {
                    StartCoroutine(OnClickButton("Map"));
                }
            }
            else if (Utils.MenuLeft() || Utils.MenuRight())
            {
                if (eventSystem.currentSelectedGameObject == restartButton.gameObject)
                {
                    Utils.SelectOption(eventSystem, mapButton.gameObject);
                }
                else if (eventSystem.currentSelectedGameObject == mapButton.gameObject)
                {
                    Utils.SelectOption(eventSystem, restartButton.gameObject);
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Any released key skips the sequence, but only once and only before counting stops. Pad
        // handling runs every frame either way.
        if (Utils.AnyKeyUp()&&!skipped&&!unSkippable)
        {
            Skip();
        }

        ButtonPadSelections();
    }
}
