// Each test runs the game as the host joins it: a fresh engine, a fresh data folder, the host's scenes.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Restart();
    }

    /// <summary>A new run of the game on the same data folder, as when the player starts it again.</summary>
    protected void Restart()
    {
        Engine.Reset();
        FMODUnity.RuntimeManager.Reset();
        Prime31.FlurryAnalytics.Log.Clear();
        MNPopup.Shown.Clear();
        CloudOnce.Internal.DataManager.Unload();
        Scenes.RegisterAll();
    }

    protected static void Load(string scene) { Engine.LoadScene(scene); Engine.Step(); }

    protected static GameObject Find(string path)
    {
        var go = GameObject.Find(path);
        Assert.True(go != null, "not found: " + path);
        return go;
    }

    protected static void Click(string path) { Engine.Click(Find(path)); Engine.Step(); }

    /// <summary>A key or pad button pressed for a frame and let go.</summary>
    protected static void Press(KeyCode key) { Engine.PressKey(key); Engine.Step(); Engine.ReleaseKey(key); Engine.Step(); }

    /// <summary>A finger put down right of the hero, dragged up (aims higher) and held, then lifted: one spear.</summary>
    protected static void Throw(float dragUp, float hold = 0.7f)
    {
        var p = new Vector2(1500, 500);
        Engine.Touch(p, TouchPhase.Began); Engine.Step();
        for (int i = 1; i <= 10; i++) { Engine.Touch(p + new Vector2(0, dragUp * i / 10f), TouchPhase.Moved); Engine.Step(); }
        Engine.StepSeconds(hold - 11 / 60f);
        Engine.Touch(p + new Vector2(0, dragUp), TouchPhase.Ended); Engine.Step();
    }

    /// <summary>The spear's angle in the hero's hand, in degrees up from level.</summary>
    protected static float SpearAngle()
    {
        float z = Find("Player/SpeerFollower/Speer").transform.eulerAngles.z;
        return z > 180f ? z - 360f : z;
    }

    protected static void StepUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Step();
    }

    /// <summary>Starts a level as a player who has been through the tutorial (the shipped blank slot would start the
    /// tutorial instead of the waves), past the objectives card that waits for a key; given a stage, at that stage, as a
    /// saved stage (or a revenge) does.</summary>
    protected static void StartLevel(string level, int stage = 0, string mode = "normal", bool plus = false)
    {
        var slot = ((SavedData)Resources.Load("SavedData/NewSavedData")).slotFields;
        slot.slot = 1; slot.gender = "Male"; slot.tutorialCompleted = true; slot.mode = mode;
        if (slot.powers.Count == 0) slot.powers.Add(new Power("Multiplikation", 1) { isLearned = true });   // every hero's first power
        if (stage > 0) { slot.isPlus = plus; slot.stageData.levelName = level; slot.stageData.stageNumber = stage; slot.stageData.isPlus = plus; }
        Load("Level_" + level);
        Engine.StepSeconds(0.5f);
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(0.55f);                          // the card fades out in real time, then the level runs
    }

    /// <summary>The hero's hand as it will be when he throws toward x (he turns to that side).</summary>
    protected static Vector3 HandToward(float x)
    {
        var aim = Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
        float px = Find("Player").transform.position.x;
        if ((x < px) != Find("Player/SpeerFollower/Speer").GetComponent<Speer>().leftSideLooking) aim.x = 2f * px - aim.x;
        return aim;
    }

    /// <summary>The angle (degrees up) of the spear's parabola from the hand through the point; NaN when out of reach.</summary>
    protected static float AngleFrom(Vector3 hand, Vector3 at)
    {
        float dx = Mathf.Abs(at.x - hand.x) - 25f, dy = at.y - hand.y;
        float k = 10f * dx * dx / (2f * 150f * 150f), disc = dx * dx - 4f * k * (dy + k);
        if (dx < 20f || disc < 0f) return float.NaN;
        return Mathf.Atan((dx - Mathf.Sqrt(disc)) / (2f * k)) * Mathf.Rad2Deg;
    }

    /// <summary>Throws at the head of the nearest living enemy in front, leading it by the way it moves.</summary>
    protected static void AimAndThrow()
    {
        var aim = Find("Player/AimAnimation/SpeerFollower/SpeerAim").transform.position;
        var head = UnityEngine.Object.FindObjectsOfType<Enemy>().Where(e => !e.isDead && e.gameObject.activeSelf && e.enemySkeleton != null && e.transform.position.x - aim.x < 900f)
            .OrderBy(e => e.transform.position.x).FirstOrDefault()?.transform.Find("HeadCollider");
        if (head == null) { Engine.StepSeconds(0.2f); return; }
        Vector3 before = head.position;
        Engine.Step();
        Vector3 target = head.position + (head.position - before) * 60f * (0.8f + (head.position.x - aim.x) / 1500f);
        float angle = target.x > aim.x ? AngleFrom(aim, target) : float.NaN;            // the spear's parabola through the head
        if (float.IsNaN(angle)) { Engine.StepSeconds(0.2f); return; }
        Throw((angle - SpearAngle()) / 0.125f);
        Engine.StepSeconds(0.3f);
    }

    protected static float BossBar() => GameObject.Find("HUD/BossBar/BarPanel/LifeBar").GetComponent<UnityEngine.UI.Image>().fillAmount;

    /// <summary>Takes the wave off the stage, as if it had been killed.</summary>
    protected static void ClearWave()
    {
        foreach (Transform t in NewSpawnManager.NSM.enemiesTransform.transform) UnityEngine.Object.Destroy(t.gameObject);
        Engine.Step();
    }

    /// <summary>Clears each wave (as if killed) until the game has moved to the stage and plays again.</summary>
    protected static void SkipTo(int stage)
    {
        for (int n = 0; n < 8 && GM.Instance.getStageId() < stage; n++)
        {
            int next = GM.Instance.getStageId() + 1;
            ClearWave();
            StepUntil(() => GM.Instance.getStageId() == next && GM.Instance.getState() == GM.States.play, 25);
            Engine.StepSeconds(1f);
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
