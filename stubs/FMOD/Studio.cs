// Stand-in for FMOD Studio: events named by any "event:/" path, instances that keep their state, timeline position, parameters, volume and attachment, and global parameters; no sound is made.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    [global::System.Flags]
    public enum PARAMETER_FLAGS { GLOBAL = 0x4 }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_FLAGS flags;
    }

    /// <summary>An event, named by its path. With no bank, every "event:/" path is an event: 2D, endless (length 0), no parameters, unless Engine.AddAudioEvent described it.</summary>
    public struct EventDescription
    {
        internal readonly string path;

        internal EventDescription(string path) { this.path = path; }

        internal System.EventInfo Info { get { return System.InfoOf(path); } }

        public bool isValid() { return path != null; }

        public RESULT getID(out GUID id)
        {
            id = GUID.FromPath(path);
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>The length in milliseconds; 0 for an endless event.</summary>
        public RESULT getLength(out int length)
        {
            length = path != null ? Info.length : 0;
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT is3D(out bool is3D)
        {
            is3D = path != null && Info.is3D;
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterDescriptionCount(out int count)
        {
            count = path != null ? Info.parameters.Length : 0;
            return path != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>The event's parameter at that index; it is GLOBAL when the studio system holds a global parameter of that name.</summary>
        public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
        {
            parameter = default;
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            string[] names = Info.parameters;
            if (index < 0 || index >= names.Length) return RESULT.ERR_INVALID_PARAM;
            parameter.name = names[index];
            if (System.globals.ContainsKey(names[index])) parameter.flags = PARAMETER_FLAGS.GLOBAL;
            return RESULT.OK;
        }
    }

    /// <summary>A handle to a played event. The default value, and a released instance once it has stopped, are invalid: their calls do nothing.</summary>
    public struct EventInstance
    {
        readonly State state;

        internal EventInstance(string path) { state = new State(path); }

        // The shared state behind every copy of a handle. Timeline time is counted on the engine's unscaled clock.
        internal sealed class State
        {
            internal readonly string path;
            internal readonly int generation = System.generation;
            internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            internal PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
            internal bool paused, released;
            internal float volume = 1f;
            internal double position, lastTime;
            internal Transform attachedTo;

            internal State(string path) { this.path = path; }

            internal bool Valid
            {
                get
                {
                    if (generation != System.generation) return false;
                    Advance();
                    return !(released && playback == PLAYBACK_STATE.STOPPED);
                }
            }

            // Moves the timeline on by the time since the last look while playing and not paused; it holds at a sustain point (SUSTAINING until stopped), and a finite event stops at its end.
            internal void Advance()
            {
                double now = Time.unscaledTime;
                if (playback == PLAYBACK_STATE.PLAYING && !paused)
                {
                    position += now - lastTime;
                    System.EventInfo info = System.InfoOf(path);
                    int length = info.length;
                    if (info.sustain > 0 && position * 1000.0 >= info.sustain) { position = info.sustain / 1000.0; playback = PLAYBACK_STATE.SUSTAINING; }
                    if (length > 0 && position * 1000.0 >= length)
                    {
                        position = length / 1000.0;
                        playback = PLAYBACK_STATE.STOPPED;
                    }
                }
                lastTime = now;
            }
        }

        internal State Live { get { return state != null && state.Valid ? state : null; } }

        public bool isValid() { return Live != null; }

        public RESULT getDescription(out EventDescription description)
        {
            State s = Live;
            description = s != null ? new EventDescription(s.path) : default;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            State s = Live;
            state = s != null ? s.playback : PLAYBACK_STATE.STOPPED;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>Milliseconds played since start, not counting paused time.</summary>
        public RESULT getTimelinePosition(out int position)
        {
            State s = Live;
            position = s != null ? (int)(s.position * 1000.0) : 0;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>Starts from the beginning (again, if it was playing).</summary>
        public RESULT start()
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.playback = PLAYBACK_STATE.PLAYING;
            s.position = 0;
            s.lastTime = Time.unscaledTime;
            return RESULT.OK;
        }

        /// <summary>Stops at once in either mode: the stand-in's events have no fade-out.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.playback = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>Marks the instance for release: it stays valid until it has stopped.</summary>
        public RESULT release()
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.released = true;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            State s = Live;
            paused = s != null && s.paused;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.paused = paused;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            State s = Live;
            volume = s != null ? s.volume : 0f;
            return s != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.volume = volume;
            return RESULT.OK;
        }

        /// <summary>The value kept under that name; ERR_EVENT_NOTFOUND for a name never set on this instance.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            State s = Live;
            value = 0f;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            return name != null && s.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>Keeps the value under that name (the stand-in's events accept any parameter name).</summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            State s = Live;
            if (s == null) return RESULT.ERR_INVALID_HANDLE;
            s.parameters[name] = value;
            return RESULT.OK;
        }
    }

    /// <summary>The studio system: finds events by path and keeps the global parameters. All its state is shared, so every System value is the same system.</summary>
    public struct System
    {
        internal struct EventInfo
        {
            internal int length, sustain;
            internal bool is3D;
            internal string[] parameters;
        }

        static readonly EventInfo plain = new EventInfo { parameters = new string[0] };

        // Events that Engine.AddAudioEvent described; any other "event:/" path is a plain event.
        internal static readonly Dictionary<string, EventInfo> events = new Dictionary<string, EventInfo>();
        // Global parameters that have been set, by name.
        internal static readonly Dictionary<string, float> globals = new Dictionary<string, float>();
        // Instances made before the last reset belong to an older generation and are invalid.
        internal static int generation;

        internal static EventInfo InfoOf(string path) { return path != null && events.TryGetValue(path, out EventInfo info) ? info : plain; }

        public RESULT getEvent(string path, out EventDescription description)
        {
            bool found = path != null && path.StartsWith("event:/");
            description = found ? new EventDescription(path) : default;
            return found ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>The path of a GUID made from a path (EventReference.Guid, EventDescription.getID).</summary>
        public RESULT lookupPath(GUID id, out string path)
        {
            path = GUID.PathOf(id);
            return path != null ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>Sets a global parameter; setting a name makes it a global parameter of the system.</summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            globals[name] = value;
            return RESULT.OK;
        }

        /// <summary>A global parameter's value; ERR_EVENT_NOTFOUND for a name never set.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            bool found = name != null && globals.TryGetValue(name, out value);
            return found ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        /// <summary>The global parameters that have been set.</summary>
        public RESULT getParameterDescriptionList(out PARAMETER_DESCRIPTION[] array)
        {
            array = new PARAMETER_DESCRIPTION[globals.Count];
            int i = 0;
            foreach (string name in globals.Keys) array[i++] = new PARAMETER_DESCRIPTION { name = name, flags = PARAMETER_FLAGS.GLOBAL };
            return RESULT.OK;
        }
    }
}
