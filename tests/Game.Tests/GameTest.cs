// Each test runs the game as the host joins it: a fresh engine, a fresh data folder, the host's scenes.
using System;
using System.IO;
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

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
