using System;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using Random = UnityEngine.Random;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
    public GameObject PooledAudioObject;
    public AudioMixerGroup SFXAudioGroup;
    public AudioMixerGroup MusicAudioGroup;
    public float impactMagnitudeThreshold = 5;
    /// <summary>
    /// Number of pooled audio objects created in Awake, each parented to this manager.
    /// </summary>
    public int DefaultPoolSize = 20;

    //PoolableAudio objects that are pooled
    private List<PoolableAudio> pooledAudioObjects;

    //All event instances that are currently being played and need their playback state updated.
    private List<FMOD.Studio.EventInstance> FmodInstances = new List<EventInstance>();

    //FMOD Values for Debug
    public EventReference FmodEventDebug;
    public string FmodParamNameDebug;
    public float FmodParamValDebug;

    //All event emmitters in the scene
    private StudioEventEmitter[] EventEmitters;

    //Global volume for all apps. 
    public static float Volume { get; private set; } = 1;

    /// <summary>
    /// Raised by SetVolume after Volume is updated, so handlers reading Volume see the new value.
    /// </summary>
    public static System.Action<float> onVolumeChanged;

    private void Awake()
    {
        if (InstanceAlreadyExists(true))
            return;

        pooledAudioObjects = new List<PoolableAudio>();

        for (int i = 0; i < DefaultPoolSize; i++)
        {
            pooledAudioObjects.Add(Instantiate(PooledAudioObject, transform).GetComponent<PoolableAudio>());
        }

        // Includes inactive emitters. Only emitters present at Awake receive volume, pause and
        // stop changes.
        EventEmitters = FindObjectsOfType<StudioEventEmitter>(true);

        UpdateEventEmitters();
    }

    private void Start()
    {
        if(Singleton<MenuManager>.Instance)
        { 
            // The same handler serves both events. It reads GameIsPaused to decide which way to
            // go.
            Singleton<MenuManager>.Instance.Event_OnPause += AudioPaused;
            Singleton<MenuManager>.Instance.Event_OnUnpause += AudioPaused;
        }
    }

    /// <summary>
    /// Updates the playback state of all created instances
    /// </summary>
    private void Update()
    {
        // While the game is paused nothing is released or removed, so paused instances stay
        // tracked. With no menu manager nothing pauses, so finished instances are released.
        if (Singleton<MenuManager>.Instance == null || !Singleton<MenuManager>.Instance.GameIsPaused)
        {
            // Iterates backwards so RemoveAt does not skip the next instance.
            for (int i = FmodInstances.Count - 1; i >= 0; i--)
            {
                //We can check playback state to see if the audio is still running. If it is not, we want to remove it from our buffer.
                EventInstance instance = FmodInstances[i];
                PLAYBACK_STATE state;
                instance.getPlaybackState(out state);

                switch (state)
                {
                    case PLAYBACK_STATE.PLAYING:
                    case PLAYBACK_STATE.STARTING:
                    case PLAYBACK_STATE.SUSTAINING:
                        break;

                    // Any other state, including STOPPING, releases the instance and stops
                    // tracking it.
                    default:
                        instance.release();
                        FmodInstances.RemoveAt(i);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Used to update each event emmiters FMOD instance attenuation.
    /// </summary>
    public static void UpdateEventEmitters()
    {
        // SetVolume calls this after Volume is updated, so the emitter value matches it.
        StudioEventEmitter.Volume = Volume;
    }

    /// <summary>
    /// Sets the master volume for all currently playing audio.
    /// </summary>
    /// <param name="volume"></param>
    public static void SetVolume(float volume)
    {
        for(int i = 0; i < Singleton<AudioManager>.Instance.FmodInstances.Count; i++)
        {
            // Only tracked instances and emitters found in Awake are changed. Instances started
            // later get Volume in PlaySFX.
            Singleton<AudioManager>.Instance.FmodInstances[i].setVolume(volume);
        }

        for(int i = 0; i < Singleton<AudioManager>.Instance.EventEmitters.Length; i++)
        {
            Singleton<AudioManager>.Instance.EventEmitters[i].EventInstance.setVolume(volume);
        }

        // Video audio is scaled down: volume 1 gives 0.58, and volume 0.5 gives 0.29.
        Singleton<VideoManager>.Instance.VideoAudio.volume = volume * .58f;

        // Must be set before UpdateEventEmitters, which copies this value.
        Volume = volume;

        onVolumeChanged?.Invoke(volume);

        UpdateEventEmitters();
    }

    private void AudioPaused()
    {
        for (int i = 0; i < FmodInstances.Count; i++)
        {
            // Runs for both pause and unpause, so the current GameIsPaused value decides the
            // state.
            FmodInstances[i].setPaused(Singleton<MenuManager>.Instance.GameIsPaused);
        }

        for (int i = 0; i < EventEmitters.Length; i++)
        {
            EventEmitters[i].EventInstance.setPaused(Singleton<MenuManager>.Instance.GameIsPaused);
        }
    }

    public static void StopAllAudio(STOP_MODE stopMode = STOP_MODE.IMMEDIATE)
    {
        // Stops instances but does not release or untrack them. Update releases them once they
        // leave PLAYING and STARTING while the game is unpaused.
        for (int i = 0; i < Singleton<AudioManager>.Instance.FmodInstances.Count; i++)
        {
            Singleton<AudioManager>.Instance.FmodInstances[i].stop(stopMode);
        }

        for (int i = 0; i < Singleton<AudioManager>.Instance.EventEmitters.Length; i++)
        {
            Singleton<AudioManager>.Instance.EventEmitters[i].EventInstance.stop(stopMode);
        }
    }

    /// <summary>
    /// <para>
    /// Creates an instance of a FMOD event.
    /// The buffer also adds this instance to the update loop so that it's playback state is being checked. 
    /// When the event is over, it will be removed from this update loop.
    /// </para>
    /// 
    /// <para>
    /// If attatched to a trasnform, it will move the gameobject 3D event to that gameobject for play.
    /// </para>
    /// 
    /// <para>If an event instance has a curve assigned with a specific parameter, you will need to pass that parameter on creation or it will default to 0 attenuation (silence).</para>
    /// </summary>
    public static FMOD.Studio.EventInstance PlaySFX(string fmodPath, List<FMODParamater> paramaters, Transform attachedToTransform = null)
    {
        // Resolves the path to a reference. Null parameters means none are set.
        return PlaySFX(RuntimeManager.PathToEventReference(fmodPath), paramaters, attachedToTransform);
    }

    /// <summary>
    /// <para>
    /// Creates an instance of a FMOD event.
    /// The buffer also adds this instance to the update loop so that it's playback state is being checked. 
    /// When the event is over, it will be removed from this update loop.
    /// </para>
    /// 
    /// <para>
    /// If attatched to a trasnform, it will move the gameobject 3D event to that gameobject for play.
    /// </para>
    /// 
    /// <para>If an event instance has a curve assigned with a specific parameter, you will need to pass that parameter on creation or it will default to 0 attenuation (silence).</para>
    /// </summary>
    public static FMOD.Studio.EventInstance PlaySFXWithParam(FMODUnity.EventReference fmodEvent, FMODParamater paramater, Transform attachedToTransform = null)
    {
        List<FMODParamater> paramaters = new List<FMODParamater>();

        paramaters.Add(paramater);

        return PlaySFX(fmodEvent, paramaters, attachedToTransform);
    }

    /// <summary>
    /// <para>
    /// Creates an instance of a FMOD event.
    /// The buffer also adds this instance to the update loop so that it's playback state is being checked. 
    /// When the event is over, it will be removed from this update loop.
    /// </para>
    /// 
    /// <para>
    /// If attatched to a trasnform, it will move the gameobject 3D event to that gameobject for play.
    /// </para>
    /// 
    /// <para>If an event instance has a curve assigned with a specific parameter, you will need to pass that parameter on creation or it will default to 0 attenuation (silence).</para>
    /// </summary>
    public static FMOD.Studio.EventInstance PlaySFX(FMODUnity.EventReference fmodEvent, List<FMODParamater> paramaters=null, Transform attachedToTransform = null)
    {
        // A null reference, or an event missing from loaded banks, returns a default instance that
        // is not tracked.
        if(fmodEvent.IsNull || fmodEvent.Guid.IsNull)
        {
            Debug.LogWarning("Failed to play sfx: " + fmodEvent.ToString());
            return default;
        }

        FMOD.Studio.EventDescription eventDesc;

        string stringPath;
        RuntimeManager.StudioSystem.lookupPath(fmodEvent.Guid, out stringPath);
        RuntimeManager.StudioSystem.getEvent(stringPath, out eventDesc);

        if(!eventDesc.isValid())
        {
            Debug.LogError("Invalid fmod event passed!");
            return default;
        }

        eventDesc.is3D(out bool is3D);

        if (attachedToTransform == null && is3D)
        {
            //Attatch to the player's position by default if the event is 3D but no transform passed
            Debug.LogWarning("Passed fmod event '"+ stringPath + "' is 3D, but no transform was supplied!");
            // A 3D event with no transform follows the player.
            attachedToTransform = Singleton<PlayerInputController>.Instance.transform;
        }

        if (attachedToTransform != null && !is3D)
        {
            // A 2D event is never attached, so the transform is ignored.
            Debug.LogWarning("Passed fmod event '" + stringPath + "' is 2D, but was supplied with a transform!");
        }

        FMOD.Studio.EventInstance eventInstance = RuntimeManager.CreateInstance(fmodEvent);

        if (attachedToTransform != null && is3D)
        {
            RuntimeManager.AttachInstanceToGameObject(eventInstance, attachedToTransform);
        }

        if (paramaters != null)
        {
            //Gargabe I/O time
            eventDesc.getParameterDescriptionCount(out int count);

            List<PARAMETER_DESCRIPTION> parameterDescriptions = new List<PARAMETER_DESCRIPTION>();

            for(int i = 0; i < count; i++)
            {
                eventDesc.getParameterDescriptionByIndex(i, out PARAMETER_DESCRIPTION desc);
                parameterDescriptions.Add(desc);
            }

            // Unknown parameter names are logged and skipped, and the remaining parameters are
            // still applied.
            for (int i = 0; i < paramaters.Count; i++)
            {
                bool paramNameFound = false;
                PARAMETER_DESCRIPTION desc = default;

                for (int j = 0; j < parameterDescriptions.Count; j++)
                {
                    if(paramaters[i].paramaterName == parameterDescriptions[j].name)
                    {
                        paramNameFound = true;
                        desc = parameterDescriptions[j];
                        break;
                    }
                }

                if(!paramNameFound)
                {
                    Debug.LogError("Fmod event '" + stringPath + "' was passed with paramater '" + paramaters[i].paramaterName + "' but no such parameter exists on that event!");
                    continue;
                }

                // Global parameters are set on the studio system, so they change every event that
                // uses them, not just this instance.
                if(desc.flags.HasFlag(PARAMETER_FLAGS.GLOBAL))
                {
                    RuntimeManager.StudioSystem.setParameterByName(paramaters[i].paramaterName, paramaters[i].paramaterValue);
                    continue;
                }

                eventInstance.setParameterByName(paramaters[i].paramaterName, paramaters[i].paramaterValue);
            }
        }

        // Applied before start so playback begins at the global volume.
        eventInstance.setVolume(Volume);
        eventInstance.start();
        // Tracking lets Update release the instance once it finishes, and lets pause, volume and
        // stop reach it.
        Singleton<AudioManager>.Instance.FmodInstances.Add(eventInstance);

        return eventInstance;
    }

    /// <summary>
    /// <para>Stops a sfx event. Must supply an event reference.</para>
    /// 
    /// <para>All matching instances in the buffer are stopped, released and removed from the buffer.</para>
    /// </summary>
    public static void StopSFX(FMODUnity.EventReference fmodEvent, bool fadeOut=false)
    {
        // Calling release right after stop lets FMOD destroy the instance once it has stopped, so
        // a fade-out still completes.
        List<FMOD.Studio.EventInstance> instances = GetAllInstancesOfSfx(fmodEvent);

        for(int i = 0; i < instances.Count; i++)
        {
            if (fadeOut)
            {
                instances[i].stop(STOP_MODE.ALLOWFADEOUT);
            }
            else
            {
                instances[i].stop(STOP_MODE.IMMEDIATE);
            }

            instances[i].release();
            Singleton<AudioManager>.Instance.FmodInstances.Remove(instances[i]);
        }
    }

    /// <summary>
    /// Checks if at least one instance of an fmod event is currently playing.
    /// </summary>
    /// <returns></returns>
    public static bool IsPlaying(FMODUnity.EventReference fmodEvent, bool firstInstance=false)
    {
        bool playing = false;

        List<FMOD.Studio.EventInstance> instances = GetAllInstancesOfSfx(fmodEvent);

        for (int i = 0; i < instances.Count; i++)
        {
            instances[i].getPlaybackState(out PLAYBACK_STATE state);

            if (state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
            {
                playing = true;
            }

            if (firstInstance)
            {
                //Just return once the first instance is found
                return playing;
            }
        }

        // Warns whenever more than one instance is tracked, whatever their states.
        if(instances.Count > 1)
        {
            Debug.LogWarning($"Multiple instances of sfx are playing ({instances.Count}): " + fmodEvent.ToString());
        }

        return playing;
    }

    /// <summary>
    /// Returns the firt sfx event in the buffer w/ the passed event reference. 
    /// Useful for modifying events that only have one instance, it serves as an abstraction -_-.
    /// </summary>
    public static EventInstance GetSfx(FMODUnity.EventReference fmodEvent)
    {
        // Needs at least one tracked match, or the indexer throws. Matches come newest first, so
        // this is the most recently started instance.
        return GetAllInstancesOfSfx(fmodEvent)[0];
    }

    /// <summary>
    /// Retrieves all instances of a specific sfx that are currently being tracked in the buffer.
    /// </summary>
    public static List<EventInstance> GetAllInstancesOfSfx(FMODUnity.EventReference fmodEvent)
    {
        // Returns an empty list when there is no manager or no buffer.
        List<EventInstance> matchingIstances = new List<EventInstance>();

        if(Singleton<AudioManager>.Instance == null || Singleton<AudioManager>.Instance.FmodInstances == null)
        {
            return matchingIstances;
        }

        List<EventInstance> allInstances = Singleton<AudioManager>.Instance.FmodInstances;

        // Scans from the end, so matches come back newest first.
        for(int i = allInstances.Count - 1; i >= 0; i--)
        {
            //Get the fmod event description of the current instance, check it's GUID.
            allInstances[i].getDescription(out EventDescription desc);
            desc.getID(out FMOD.GUID guid);

            // Matches by event GUID, so instances created from any path or reference to the same
            // event are included.
            if(guid == fmodEvent.Guid)
            {
                //Add the instance to the running list if it's match
                matchingIstances.Add(allInstances[i]);
            }
        }

        return matchingIstances;
    }

    /// <summary>
    /// Sets a global paramater for fmod events.
    /// </summary>
    public static void SetGlobalParamater(string paramName, float value)
    {
        // Only names in the studio system's global parameter list are set. Other names are logged
        // and ignored.
        RuntimeManager.StudioSystem.getParameterDescriptionList(out FMOD.Studio.PARAMETER_DESCRIPTION[] desc);

        bool descFound = false;

        for(int i = 0; i < desc.Length; i++)
        {
            if (desc[i].name == paramName)
            {
                descFound = true;
                break;
            }
        }

        if(!descFound)
        {
            Debug.LogError("No Global Parameter with the name '" + paramName + "' exists!");
            return;
        }

        RuntimeManager.StudioSystem.setParameterByName(paramName, value);
    }

    /// <summary>
    /// Gets the length of an FMOD event defined by fmod in SECONDS (including silence time).
    /// </summary>
    public static float GetFmodEventLength(FMODUnity.EventReference fmodEvent)
    {
        FMOD.Studio.EventDescription eventDesc;

        string stringPath;
        RuntimeManager.StudioSystem.lookupPath(fmodEvent.Guid, out stringPath);
        RuntimeManager.StudioSystem.getEvent(stringPath, out eventDesc);

        // Returns -1 when the event is not found, so a negative result means there is no length.
        if (!eventDesc.isValid())
        {
            Debug.LogError("Invalid fmod event passed!");
            return -1;
        }

        // FMOD reports milliseconds: 2500 becomes 2.5 seconds.
        eventDesc.getLength(out int length);

        return length/1000f;
    }
}
