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

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
