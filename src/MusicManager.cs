using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Plays the music through FMOD, one event per scene kind: "event:/Music/Menu" for Start, Menu and
/// Map, "event:/Music/Story", and "event:/Music/Episode N" for the levels of episode N. The music
/// events react to parameters set here: "pause", "super heiss" and "licht punkte" (filters, 0 or
/// 1), "boss" (the boss part) and "battle" (the final battle). Sits beside AudioManager, which
/// decides when the music changes.
/// </summary>
public class MusicManager : MonoBehaviour
{
    private static MusicManager _instance;

    public static MusicManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<MusicManager>();
            return _instance;
        }
    }

    /// <summary>
    /// Beats of the current music, counted from the event's beat callbacks; the scenery changes
    /// its lights on each new count.
    /// </summary>
    public int beatCount;

    EventInstance music;
    // Kept so the callback delegate lives as long as the event uses it.
    EVENT_CALLBACK beatCallback;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        beatCallback = new EVENT_CALLBACK(OnMusicCallback);
    }

    /// <summary>
    /// Starts the music for the active scene from its beginning, in place of the one playing.
    /// </summary>
    public void SetMusic()
    {
        if (beatCallback == null)
        {
            beatCallback = new EVENT_CALLBACK(OnMusicCallback);
        }
        if (music.isValid())
        {
            music.stop(STOP_MODE.ALLOWFADEOUT);
            music.release();
        }

        beatCount = 0;
        music = RuntimeManager.CreateInstance(MusicPath(SceneManager.GetActiveScene().name));
        music.setCallback(beatCallback, EVENT_CALLBACK_TYPE.TIMELINE_BEAT);
        ChangeMusicVolume();
        music.start();
    }

    /// <summary>
    /// A level plays its episode's music, e.g. "Level_3.2" plays "event:/Music/Episode 3".
    /// </summary>
    string MusicPath(string sceneName)
    {
        if (sceneName.StartsWith("Level_"))
        {
            return "event:/Music/Episode " + Utils.CurrentEpisode();
        }
        if (sceneName == "Story")
        {
            return "event:/Music/Story";
        }
        return "event:/Music/Menu";
    }

    FMOD.RESULT OnMusicCallback(EVENT_CALLBACK_TYPE type, EventInstance instance, IntPtr parameters)
    {
        if (type == EVENT_CALLBACK_TYPE.TIMELINE_BEAT)
        {
            beatCount++;
        }
        return FMOD.RESULT.OK;
    }

    /// <summary>
    /// Stops the sound loops started through Utils (lasers, teleporters, the press-start loop), so
    /// none carries over into the next scene.
    /// </summary>
    public void StopAllLoops()
    {
        foreach (EventInstance loop in Utils.soundLoops.Values)
        {
            loop.stop(STOP_MODE.IMMEDIATE);
            loop.release();
        }
        Utils.soundLoops.Clear();
    }

    /// <summary>
    /// Applies GM's music volume (0 to 100 %) to the music bus, so the music playing takes it at
    /// once.
    /// </summary>
    public void ChangeMusicVolume()
    {
        RuntimeManager.GetBus("bus:/Music").setVolume(GM.Instance.getMusicVolume() / 100f);
    }

    /// <summary>
    /// "in" muffles the music while the game is paused, "out" restores it.
    /// </summary>
    public void PauseFilter(string direction)
    {
        SetFilter("pause", direction);
    }

    public void SuperHeissFilter(string direction)
    {
        SetFilter("super heiss", direction);
    }

    public void LichtPunkteFilter(string direction)
    {
        SetFilter("licht punkte", direction);
    }

    void SetFilter(string parameter, string direction)
    {
        music.setParameterValue(parameter, direction == "in" ? 1f : 0f);
    }

    /// <summary>
    /// The level music moves on into its boss part, as the boss intro starts.
    /// </summary>
    public void BossTransition()
    {
        music.setParameterValue("boss", 1f);
    }

    /// <summary>
    /// A level (re)started at the boss fight: the music starts over directly in its boss part.
    /// </summary>
    public void LevelStartBossTransition()
    {
        music.stop(STOP_MODE.IMMEDIATE);
        music.setParameterValue("boss", 1f);
        music.start();
    }

    /// <summary>
    /// The final boss shows himself: the music moves on into the battle part.
    /// </summary>
    public void BattleTransition()
    {
        music.setParameterValue("battle", 1f);
    }
}
