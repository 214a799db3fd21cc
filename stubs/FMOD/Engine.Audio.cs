// The FMOD stand-in's part of the stand-in API: describing events (the bank the stand-in lacks) and, on Engine.Reset, forgetting every instance, global parameter, described event and the emitters' volume.
using FMOD.Studio;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        /// <summary>Describes an event as a bank would: its length in milliseconds (0: endless), whether it is 3D, and its parameters' names. Events not described are 2D, endless and have no parameters.</summary>
        public static void AddAudioEvent(string path, int lengthMs = 0, bool is3D = false, params string[] parameters)
        {
            FMOD.Studio.System.events[path] = new FMOD.Studio.System.EventInfo { length = lengthMs, is3D = is3D, parameters = parameters };
        }

        /// <summary>Gives an event a sustain point that many milliseconds in: its timeline holds there, SUSTAINING, until it is stopped.</summary>
        public static void AddAudioSustainPoint(string path, int atMs)
        {
            FMOD.Studio.System.EventInfo info = FMOD.Studio.System.InfoOf(path);
            info.sustain = atMs;
            FMOD.Studio.System.events[path] = info;
        }

        static partial void ResetAudio()
        {
            FMOD.Studio.System.generation++;
            FMOD.Studio.System.globals.Clear();
            FMOD.Studio.System.events.Clear();
            FMODUnity.StudioEventEmitter.ForgetVolume();
        }
    }
}
