using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class MenuAudioJobs : MenuTest
{
    static PLAYBACK_STATE State(EventInstance i) { i.getPlaybackState(out PLAYBACK_STATE s); return s; }

    [Fact]
    public void SfxStartTrackedWithParametersAndAreReleasedWhenDone()
    {
        GameScene();
        Engine.AddAudioEvent("event:/Door", 500, true, "Open", "Room");
        RuntimeManager.StudioSystem.setParameterByName("Room", 0f);
        EventReference door = RuntimeManager.PathToEventReference("event:/Door");

        EventInstance first = AudioManager.PlaySFX("event:/Door", new List<FMODParamater> { new("Open", 1f), new("Bogus", 3f), new("Room", 2f) });
        EventInstance second = AudioManager.PlaySFXWithParam(door, new FMODParamater("Open", 0.5f), PlayerInputController.Instance.transform);
        Assert.True(Logged("Passed fmod event 'event:/Door' is 3D, but no transform was supplied!"));
        Assert.True(Logged("Fmod event 'event:/Door' was passed with paramater 'Bogus'"));
        first.getParameterByName("Open", out float open);
        second.getParameterByName("Open", out float halfOpen);
        RuntimeManager.StudioSystem.getParameterByName("Room", out float room);
        first.getVolume(out float volume);
        Assert.Equal((1f, 0.5f, 2f, AudioManager.Volume), (open, halfOpen, room, volume));
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(first));
        Assert.Equal(2, AudioManager.GetAllInstancesOfSfx(door).Count);
        Assert.True(AudioManager.IsPlaying(door));
        Assert.Equal(0.5f, AudioManager.GetFmodEventLength(door));

        Engine.Run(0.6f);
        Assert.Empty(AudioManager.GetAllInstancesOfSfx(door));
        Assert.False(first.isValid());

        EventInstance hum = AudioManager.PlaySFX("event:/Hum", null);
        AudioManager.StopSFX(RuntimeManager.PathToEventReference("event:/Hum"));
        Assert.False(hum.isValid());
        AudioManager.SetGlobalParamater("Room", 5f);
        AudioManager.SetGlobalParamater("Nope", 1f);
        RuntimeManager.StudioSystem.getParameterByName("Room", out room);
        Assert.Equal(5f, room);
        Assert.True(Logged("No Global Parameter with the name 'Nope' exists!"));

        Assert.False(AudioManager.PlaySFX(default(EventReference)).isValid());
        Assert.True(Logged("Failed to play sfx"));
        Assert.False(AudioManager.PlaySFX("snapshot:/Quiet", null).isValid());
        Assert.Equal(-1f, AudioManager.GetFmodEventLength(RuntimeManager.PathToEventReference("snapshot:/Quiet")));
        Assert.True(Logged("Invalid fmod event passed!"));
    }

    [Fact]
    public void PauseMenuPausesAndStopAllStopsEveryInstanceAndEmitter()
    {
        StudioEventEmitter radio = Live(On<StudioEventEmitter>(null, "Radio", e =>
        {
            e.EventReference = RuntimeManager.PathToEventReference("event:/Radio");
            e.PlayEvent = EmitterGameEvent.ObjectStart;
        }));
        GameScene();
        EventInstance hum = AudioManager.PlaySFX("event:/Hum", null);
        bool Paused(EventInstance i) { i.getPaused(out bool p); return p; }

        Menus.PauseGame(true);
        Assert.True(Paused(hum) && Paused(radio.EventInstance));
        Menus.PauseGame(false);
        Assert.False(Paused(hum) || Paused(radio.EventInstance));

        AudioManager.StopAllAudio(STOP_MODE.ALLOWFADEOUT);
        Assert.Equal((PLAYBACK_STATE.STOPPED, PLAYBACK_STATE.STOPPED), (State(hum), State(radio.EventInstance)));
    }
}
