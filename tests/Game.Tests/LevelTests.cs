// Playing a level through the host's level scenes: waves and stage moves, the spear, misses, death and
// revenge, pause, and a whole level to its end screen.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Each fact builds on GameTest's constructor, so it starts from a reset engine and its own
/// temporary data folder. Tests in the assembly never run in parallel, which matters because every
/// fact drives the static Engine and shared singletons such as GM.Instance and AM.Instance.
/// </summary>
public class LevelTests : GameTest
{

    /// <summary>Sent in and placed at its start point (its Start has run).</summary>
    static bool Walking(Enemy e) => e.gameObject.activeSelf && e.enemySkeleton != null;

    /// <summary>
    /// Passing true also returns inactive children, so pooled enemies that have not been sent in
    /// yet are counted. The array is in hierarchy order, and the facts treat index 0 as the first
    /// enemy to come.
    /// </summary>
    static Enemy[] Wave() => NewSpawnManager.NSM.enemiesTransform.GetComponentsInChildren<Enemy>(true);

    /// <summary>Waits until the first living walker of the wave is 800 in front of the hero, then throws at its head.</summary>
    static Enemy ThrowAtNext()
    {
        // First throws if every enemy of the wave is already dead, so callers make at most one
        // call per living enemy.
        var next = Wave().First(e => !e.isDead);
        // StepUntil gives up silently after 20 s and the throw still happens, so a walker that
        // never arrives shows up later as a failed isDead check.
        StepUntil(() => Walking(next) && next.transform.position.x <= 420f, 20);
        // Subtracting the current angle makes the drag relative to where the spear already points.
        // With the spear resting at 4 degrees, the drag is (12.5 − 4) / 0.125 = 68 pixels up.
        Throw((12.5f - SpearAngle()) / 0.125f);            // aimed 12.5 degrees up (0.125 degrees per pixel dragged)
        // The second of flight lets the spear land and the kill register before the caller checks
        // isDead.
        Engine.StepSeconds(1f);
        return next;
    }

    /// <summary>
    /// The seven digit texts n0..n6 are joined in order, so the result keeps its leading zeros;
    /// callers compare it as a string or run it through int.Parse.
    /// </summary>
    static string Score() => string.Concat(Enumerable.Range(0, 7).Select(i => Find("HUD/PlayerBar/BigBar/Points/n" + i).GetComponent<Text>().text));

    [Fact]
    public void TheWaveComesOnTimeAndClearingItMovesTheStage()
    {
        StartLevel("1.1");
        var wave = Wave();
        Assert.Equal(3, wave.Length);                       // 1.1 stage 1: three sausage zombies, at 1, 4 and 7 s
        // At 1.1 s the first zombie (due at 1 s) is in and the third (due at 7 s) is still pooled.
        Engine.StepSeconds(1.1f);
        Assert.True(wave[0].gameObject.activeSelf);
        Assert.False(wave[2].gameObject.activeSelf);
        // Each pass kills the first living zombie, so the kills follow the wave's order.
        foreach (var _ in wave) Assert.True(ThrowAtNext().isDead);

        // StepUntil does not fail on timeout; the asserts below check that the stage actually
        // moved.
        StepUntil(() => GM.Instance.getStageId() == 2, 20);
        Assert.Equal(2, GM.Instance.getStageId());
        Assert.Equal(GM.States.play, GM.Instance.getState());
        Assert.Equal(Find("StartPointsAtStage/1.1/Camera2").transform.position.x, Camera.main.transform.position.x, 1);
        Assert.True(GameObject.Find("Player").transform.position.x > 1500f);
        var number = Camera.main.transform.Find("StageNumber(Clone)").GetComponent<Spine.Unity.SkeletonAnimation>();
        Assert.Equal("2", number.skeleton.FindSlot("stage_number").attachment.name);
        Assert.Equal(5, Wave().Length);                     // the next wave is pooled: four zombies and a giant
        // The HUD digits must agree with the level score GM keeps.
        Assert.Equal(int.Parse(Score()), GM.Instance.getLevelScore());
        // Engine.Exceptions collects what the game threw while it was stepped, so the whole stage
        // move must have run without errors.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AThrownSpearKillsWithAHeadshotAndScores()
    {
        StartLevel("1.1");
        var zombie = ThrowAtNext();
        Assert.True(zombie.isDead);
        Assert.Equal("headshot death", zombie.enemySkeleton.state.ToString());
        // The worked number: 150 × 1.1 = 165, padded to seven digits.
        Assert.Equal("0000165", Score());                   // 150 for the head, times the multiplier it raised to 1.1
        Assert.Equal("+10%", Find("HUD/PlayerBar/BigBar/Multi").GetComponent<Text>().text);
        // Headshots and TotalKills are read only after CountPrimaryStats has run.
        AM.Instance.CountPrimaryStats();
        Assert.Equal(1, AM.Instance.Headshots());
        Assert.Equal(1, AM.Instance.TotalKills());
    }

    [Fact]
    public void APadAimsWithTheStickAndThrowsOnRelease()
    {
        // Both preferences are set before StartLevel, ahead of the scene load.
        PlayerPrefs.SetString("controller", "GAMEPAD");
        PlayerPrefs.SetFloat("padSensitivityY", 5f);
        StartLevel("1.1");
        var zombie = Wave()[0];
        StepUntil(() => Walking(zombie) && zombie.transform.position.x <= 420f, 10);
        Engine.PressKey(KeyCode.JoystickButton0); Engine.Step();              // A: stretch
        // Five frames at 2.5 degrees come to 12.5 degrees, the same aim ThrowAtNext uses.
        Engine.SetAxis("Vertical", 1f); Engine.Step(5); Engine.SetAxis("Vertical", 0f);   // stick up: 2.5 degrees a frame
        // This hold plays the part of the touch throw's hold.
        Engine.StepSeconds(0.5f);
        Engine.ReleaseKey(KeyCode.JoystickButton0); Engine.StepSeconds(1f);   // release: throw
        Assert.True(zombie.isDead);
        Assert.True(GM.Instance.getStageScore() > 0);
    }

    [Fact]
    public void ThreeMissesInARowCostTheLicht()
    {
        StartLevel("1.1");
        Engine.StepSeconds(1.5f);
        var hud = Find("HUD").GetComponent<HUD>();
        var speer = Find("Player/SpeerFollower/Speer").GetComponent<Speer>();
        // A drag of −150 pixels turns the spear 150 × 0.125 = 18.75 degrees down.
        Throw(-150); Engine.StepSeconds(0.3f);             // aimed into the ground
        Assert.True(Find("HUD/Miss").activeSelf);
        Assert.Equal("2 fails left", Find("HUD/Miss/Name").GetComponent<Text>().text);
        Assert.Equal(1, hud.misses);
        Assert.False(speer.noLicht);
        Throw(-150); Engine.StepSeconds(0.3f);
        Throw(-150); Engine.StepSeconds(0.3f);
        Assert.Equal(3, hud.misses);
        Assert.Equal("uber fail!", Find("HUD/Miss/Name").GetComponent<Text>().text);
        Assert.True(speer.noLicht);                        // the third miss takes the licht away for a while
        // The spear count taken here must not grow: with noLicht set, the next throw fires
        // nothing.
        int spears = UnityEngine.Object.FindObjectsOfType<BulletMovement>().Length;
        Throw(100); Engine.StepSeconds(0.3f);
        Assert.Equal(spears, UnityEngine.Object.FindObjectsOfType<BulletMovement>().Length);
        // After two more seconds the licht has to be back.
        Engine.StepSeconds(2f);
        Assert.False(speer.noLicht);
    }

    [Fact]
    public void AWalkerReachingTheHeroKillsHimAndRevengeRestartsTheStage()
    {
        StartLevel("1.1");
        // Nothing is thrown, so the first zombie walks into the hero within the 20 s.
        StepUntil(() => GM.Instance.getState() == GM.States.death, 20);
        Assert.Equal(GM.States.death, GM.Instance.getState());
        Assert.Equal("kill player 1", Wave()[0].enemySkeleton.state.ToString());
        Assert.StartsWith("before death", Find("Player").GetComponent<Spine.Unity.SkeletonAnimation>().state.ToString());
        Assert.Equal(1, AM.Instance.Deaths());
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(1f);
        Assert.Equal(GM.States.play, GM.Instance.getState());
        Assert.Equal(1, GM.Instance.getStageId());
        Assert.Null(GameObject.Find("HUD/Revenge"));
        // The restarted stage sends in the next pooled zombies rather than the first three.
        Assert.Equal(new[] { "WurstZombie_4", "WurstZombie_5", "WurstZombie_6" }, Wave().Select(e => e.name));
        // The revenge itself adds no death to the one already counted.
        Assert.Equal(1, AM.Instance.Deaths());
    }

    [Fact]
    public void RevengeOnALaterStageRestartsThatStageWhereTheHeroStood()
    {
        // StartLevel with stage 0 leaves stageData alone, so the values written here decide where
        // the level starts.
        var saved = ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields.stageData;
        saved.levelName = "6.1"; saved.stageNumber = 3;      // the level resumes the stage saved in the slot
        StartLevel("6.1");
        var spot = Find("StartPointsAtStage/6.1/Player3").transform.position;
        Assert.Equal(3, GM.Instance.getStageId());
        Assert.Equal(spot, Find("Player").transform.position);
        StepUntil(() => GM.Instance.getState() == GM.States.death, 30);
        Engine.StepSeconds(1f);
        Click("HUD/Revenge");
        Engine.StepSeconds(2f);
        Assert.Equal(3, GM.Instance.getStageId());
        Assert.Equal(spot, Find("Player").transform.position);
        Assert.Equal(Find("StartPointsAtStage/6.1/Camera3").transform.position.x, Camera.main.transform.position.x, 1);
        Assert.Empty(Engine.Exceptions);                    // the sky's moons still hang under the camera
    }

    [Fact]
    public void PauseShowsTheObjectivesAndResumesReloadsOrLeavesForTheMap()
    {
        StartLevel("1.1");
        Engine.StepSeconds(2f);
        var hudCamera = Find("HUD").GetComponent<Canvas>().worldCamera;
        Press(KeyCode.Escape);
        // Losing focus while paused must not unpause the game or restart time.
        Engine.Focus(false);                                // the window loses its focus while paused
        Assert.True(GM.Instance.isPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Finish the level", Find("EndMenu/Pause/Background/Frame/Objectives/1/Text").GetComponent<Text>().text);
        var zombie = Wave()[0].transform.position;
        Engine.StepSeconds(1f);
        // With timeScale at 0, the zombie stays put through a second of frames.
        Assert.Equal(zombie, Wave()[0].transform.position);
        Press(KeyCode.Escape);
        Assert.False(GM.Instance.isPaused());
        // GameObject.Find returns null for an inactive object, so this shows the pause frame was
        // hidden.
        Assert.Null(GameObject.Find("EndMenu/Pause/Background"));
        // The HUD canvas must keep its camera after the pause.
        Assert.Equal(hudCamera, Find("HUD").GetComponent<Canvas>().worldCamera);

        Click("HUD/PlayerBar/PauseTouch");
        Click("EndMenu/Pause/Background/Frame/Reload");
        Engine.StepSeconds(0.5f);
        Assert.Equal(1, AM.Instance.Deaths());             // a reload counts as a death
        Assert.Equal(new[] { "WurstZombie_4", "WurstZombie_5", "WurstZombie_6" }, Wave().Select(e => e.name));

        Click("HUD/PlayerBar/PauseTouch");
        Click("EndMenu/Pause/Background/Frame/Main Menu");
        Engine.StepSeconds(1.5f);
        Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Level11RunsThroughItsStagesToTheEndScreen()
    {
        StartLevel("1.1");
        var end = Find("EndMenu").GetComponent<EndMenu>();
        // Every pass steps at least 0.2 s of game time, so the 1500-pass cap allows about 300 s
        // before the test gives up.
        for (int i = 0; i < 1500 && !end.enabled; i++)
        {
            // A death would stall the loop outside play, so it fails here at once.
            Assert.NotEqual(GM.States.death, GM.Instance.getState());
            if (GM.Instance.getState() == GM.States.play) AimAndThrow(); else Engine.StepSeconds(0.2f);
        }
        Assert.True(end.enabled);
        // The end screen comes after stage 5, the level's last.
        Assert.Equal(5, GM.Instance.getStageId());
        Engine.StepSeconds(7f);                             // the hero runs off and the end screen comes up
        Assert.False(Find("HUD").GetComponent<Canvas>().enabled);
        // "D7" pads the score to seven digits, matching the end screen's digits n0..n6.
        Assert.Equal(GM.Instance.getLevelScore().ToString("D7"),
            string.Concat(Enumerable.Range(0, 7).Select(i => Find("EndMenu/End/Background/Points/n" + i).GetComponent<EndScreenPoints>().digit)));
        Assert.Empty(Engine.Exceptions);
    }
}
