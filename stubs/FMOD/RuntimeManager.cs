// Stand-in for FMOD's Unity integration (FMODUnity.RuntimeManager; no sound device here): creates event handles,
// plays nothing, and records every request in Played so the host or a test can read back what was asked; it keeps
// the playing events' timelines going in game time, so their beat callbacks come.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        /// <summary>Log, in order: "oneshot P", "create P", "start P", "stop P", "param P name=v", "volume P v",
        /// "pause P", "unpause P", "bus volume B v", "bus stop B", "bus pause B", "vca volume V v".</summary>
        public static readonly List<string> Played = new List<string>();
        /// <summary>Instances created and not released.</summary>
        public static readonly List<EventState> Live = new List<EventState>();
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        /// <summary>Forget everything (a fresh run).</summary>
        public static void Reset() { Played.Clear(); Live.Clear(); BusVolumes.Clear(); }

        /// <summary>The length of a beat: one tempo, 120 beats a minute, for all music.</summary>
        public const float BeatSeconds = 0.5f;

        // Engine.Reset drops every OnFrame handler: each start sets it again, once.
        internal static void Hook()
        {
            UnityHost.Engine.OnFrame -= Tick;
            UnityHost.Engine.OnFrame += Tick;
        }

        /// <summary>The sound device's clock: real (unscaled) frame time, whatever the game's time scale; a paused event's timeline stands still.</summary>
        static void Tick()
        {
            foreach (var s in Live.ToArray())
                if (s.State == PLAYBACK_STATE.PLAYING && !s.Paused && (s.SinceBeat += Time.unscaledDeltaTime) >= BeatSeconds - 1e-4f)
                {
                    s.SinceBeat -= BeatSeconds;
                    new EventInstance(s).Raise(EVENT_CALLBACK_TYPE.TIMELINE_BEAT);
                }
        }

        public static EventInstance CreateInstance(string path)
        {
            var s = new EventState { Path = path };
            Live.Add(s);
            Played.Add("create " + path);
            return new EventInstance(s);
        }

        /// <summary>A fire-and-forget sound: logged; nothing plays, so it has ended at once.</summary>
        public static void PlayOneShot(string path, Vector3 position = default(Vector3)) { Played.Add("oneshot " + path); }
        public static void PlayOneShotAttached(string path, GameObject gameObject) { Played.Add("oneshot " + path); }

        public static Bus GetBus(string path) => new Bus(path);

        /// <summary>Live instances of the path that are playing.</summary>
        public static List<EventState> Playing(string path) => Live.FindAll(e => e.Path == path && e.State == PLAYBACK_STATE.PLAYING);
        public static bool IsPlaying(string path) => Playing(path).Count > 0;
    }
}
