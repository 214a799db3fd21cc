// Stand-in for FMOD for Unity: event references by path, the RuntimeManager that makes and attaches instances, and the StudioEventEmitter component; no sound is made.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Names an event by its path; the GUID is made from the path, so a scene sets only Path.</summary>
    [Serializable]
    public struct EventReference
    {
        public string Path;

        public GUID Guid { get { return GUID.FromPath(Path); } }

        public bool IsNull { get { return Guid.IsNull; } }

        public override string ToString() { return Path ?? ""; }
    }

    /// <summary>Marks a string field as naming an FMOD parameter (an editor picker in FMOD for Unity; nothing here).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem { get { return new FMOD.Studio.System(); } }

        public static EventReference PathToEventReference(string path) { return new EventReference { Path = path }; }

        /// <summary>A new, stopped instance of the event; an invalid one when the reference names no event.</summary>
        public static EventInstance CreateInstance(EventReference eventReference)
        {
            if (StudioSystem.getEvent(eventReference.Path, out EventDescription description) != RESULT.OK) return default;
            return new EventInstance(description.path);
        }

        /// <summary>Keeps the transform that the instance's 3D position follows.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            EventInstance.State state = instance.Live;
            if (state != null) state.attachedTo = transform;
        }
    }

    /// <summary>When an emitter plays its event by itself.</summary>
    public enum EmitterGameEvent { None, ObjectStart }

    /// <summary>A component that plays one event: at Start when PlayEvent is ObjectStart, or on Play(); destroying it stops the event.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        static float volume = 1f;

        /// <summary>The volume every emitter's instance takes (the game's own addition to FMOD for Unity); setting it sets the volume of every emitter's instance.</summary>
        public static float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                foreach (StudioEventEmitter emitter in FindObjectsOfType<StudioEventEmitter>(true)) emitter.instance.setVolume(value);
            }
        }

        internal static void ForgetVolume() { volume = 1f; }

        public EventReference EventReference;
        public EmitterGameEvent PlayEvent;

        EventInstance instance;
        // Parameters set through SetParameter, applied again at each Play.
        List<(string name, float value)> parameters = new List<(string, float)>();

        public EventInstance EventInstance { get { return instance; } }

        void Start()
        {
            if (PlayEvent == EmitterGameEvent.ObjectStart) Play();
        }

        void OnDestroy() { Stop(); }

        /// <summary>Starts the event from the beginning, with the emitters' Volume and the parameters set so far; a 3D event follows this object.</summary>
        public void Play()
        {
            if (EventReference.IsNull) return;
            if (!instance.isValid()) instance = RuntimeManager.CreateInstance(EventReference);
            if (!instance.isValid()) return;
            instance.getDescription(out EventDescription description);
            description.is3D(out bool is3D);
            if (is3D) RuntimeManager.AttachInstanceToGameObject(instance, transform);
            instance.setVolume(volume);
            foreach (var (name, value) in parameters) instance.setParameterByName(name, value);
            instance.start();
        }

        /// <summary>Stops and releases the instance; a later Play makes a new one.</summary>
        public void Stop()
        {
            instance.stop(STOP_MODE.ALLOWFADEOUT);
            instance.release();
            instance = default;
        }

        public void SetParameter(string name, float value, bool ignoreseekspeed = false)
        {
            parameters.RemoveAll(p => p.name == name);
            parameters.Add((name, value));
            instance.setParameterByName(name, value, ignoreseekspeed);
        }
    }
}
