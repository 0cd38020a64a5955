// Stand-in for the FMOD Studio low-level API (FMOD, FMOD.Studio; no sound device here): events and buses play nothing,
// they keep their state (playing/stopped, parameters, volume, paused) and log every request in FMODUnity.RuntimeManager.Played;
// a playing, unpaused event raises its TIMELINE_BEAT callback at one steady tempo (FMODUnity.RuntimeManager.BeatSeconds).
using System;
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATED = 0x1, DESTROYED = 0x2, STARTING = 0x4, STARTED = 0x8, RESTARTED = 0x10, STOPPED = 0x20,
        START_FAILED = 0x40, TIMELINE_MARKER = 0x800, TIMELINE_BEAT = 0x1000, ALL = 0xFFFFFFFF
    }

    /// <summary>parameters is IntPtr.Zero here (no timeline data without a sound device).</summary>
    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, EventInstance _event, IntPtr parameters);

    /// <summary>The state behind an event handle.</summary>
    public sealed class EventState
    {
        public string Path;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Paused, Released;
        public float Volume = 1f;
        public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        internal EVENT_CALLBACK Callback;
        internal EVENT_CALLBACK_TYPE CallbackMask;
        internal float SinceBeat;
    }

    /// <summary>A handle, as in FMOD: default(EventInstance) is invalid and every call on it answers ERR_INVALID_HANDLE.</summary>
    public struct EventInstance
    {
        internal EventState s;
        internal EventInstance(EventState state) { s = state; }

        public EventState State => s;
        public string Path => s?.Path;
        public bool IsPlaying => s != null && s.State == PLAYBACK_STATE.PLAYING;

        public bool isValid() => s != null && !s.Released;
        static RESULT Bad => RESULT.ERR_INVALID_HANDLE;

        public RESULT start()
        {
            if (!isValid()) return Bad;
            // FMOD start is asynchronous: the state is STARTING until the next system update, and
            // a STARTING callback comes before STARTED. Here the state becomes PLAYING at once,
            // and only STARTED is raised, inside this call.
            s.State = PLAYBACK_STATE.PLAYING;
            s.SinceBeat = 0f;
            FMODUnity.RuntimeManager.Played.Add("start " + s.Path);
            FMODUnity.RuntimeManager.Hook();
            Raise(EVENT_CALLBACK_TYPE.STARTED);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid()) return Bad;
            bool was = s.State != PLAYBACK_STATE.STOPPED;
            // The mode is ignored: even ALLOWFADEOUT stops at once, with no STOPPING state as in
            // FMOD.
            s.State = PLAYBACK_STATE.STOPPED;
            FMODUnity.RuntimeManager.Played.Add("stop " + s.Path);
            if (was) Raise(EVENT_CALLBACK_TYPE.STOPPED);
            return RESULT.OK;
        }

        public RESULT release()
        {
            if (!isValid()) return Bad;
            s.Released = true;
            // In FMOD a released event that is playing keeps playing until it stops. Here it
            // leaves Live at once, so its beat callbacks end.
            FMODUnity.RuntimeManager.Live.Remove(s);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = s == null ? PLAYBACK_STATE.STOPPED : s.State;
            return isValid() ? RESULT.OK : Bad;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (!isValid()) return Bad;
            s.Parameters[name] = value;
            FMODUnity.RuntimeManager.Played.Add("param " + s.Path + " " + name + "=" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return RESULT.OK;
        }
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => setParameterValue(name, value);

        public RESULT getParameterValue(string name, out float value, out float finalvalue)
        {
            value = 0f;
            if (s != null) s.Parameters.TryGetValue(name, out value);
            // FMOD's finalvalue includes automation and modulation; here it always equals the
            // value that was set.
            finalvalue = value;
            return isValid() ? RESULT.OK : Bad;
        }
        public RESULT getParameterByName(string name, out float value, out float finalvalue) => getParameterValue(name, out value, out finalvalue);

        public RESULT setVolume(float volume)
        {
            if (!isValid()) return Bad;
            s.Volume = volume;
            FMODUnity.RuntimeManager.Played.Add("volume " + s.Path + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return RESULT.OK;
        }
        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = finalvolume = s == null ? 0f : s.Volume;
            return isValid() ? RESULT.OK : Bad;
        }

        public RESULT setPaused(bool paused)
        {
            if (!isValid()) return Bad;
            s.Paused = paused;
            FMODUnity.RuntimeManager.Played.Add((paused ? "pause " : "unpause ") + s.Path);
            return RESULT.OK;
        }
        public RESULT getPaused(out bool paused)
        {
            paused = s != null && s.Paused;
            return isValid() ? RESULT.OK : Bad;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            if (!isValid()) return Bad;
            s.Callback = callback; s.CallbackMask = callbackmask;
            return RESULT.OK;
        }

        /// <summary>Raises a callback the playing sound would have raised (e.g. TIMELINE_BEAT).</summary>
        public void Raise(EVENT_CALLBACK_TYPE type)
        {
            if (s != null && s.Callback != null && (s.CallbackMask & type) != 0) s.Callback(type, this, IntPtr.Zero);
        }
    }

    /// <summary>A mixer bus: its volume is kept and logged.</summary>
    public struct Bus
    {
        internal string path;
        internal Bus(string p) { path = p; }

        public RESULT setVolume(float volume)
        {
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            FMODUnity.RuntimeManager.BusVolumes[path] = volume;
            FMODUnity.RuntimeManager.Played.Add("bus volume " + path + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return RESULT.OK;
        }
    }
}
