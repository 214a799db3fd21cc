/*
 * Tests AudioManager's sound helpers and the menu UI helpers, both built on MenuTest. A registered
 * event's length in milliseconds sets its duration, its flag marks it 3D, and its names are its
 * parameters. The audio tests cover tracking and releasing instances, parameter and error logging,
 * sustain points, and pausing and stopping through the menu. The helper tests cover button hover
 * highlights, click sounds, the playtime clock, a launch picture kept in player prefs, and the
 * Steam name display.
 */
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
        // A 500 ms 3D event with Open and Room parameters. Room is also used as a global parameter
        // below.
        Engine.AddAudioEvent("event:/Door", 500, true, "Open", "Room");
        RuntimeManager.StudioSystem.setParameterByName("Room", 0f);
        EventReference door = RuntimeManager.PathToEventReference("event:/Door");

        // Room is applied to the studio system as 2, Bogus is logged as unknown, and passing no
        // transform for a 3D event is logged.
        EventInstance first = AudioManager.PlaySFX("event:/Door", new List<FMODParamater> { new("Open", 1f), new("Bogus", 3f), new("Room", 2f) });
        EventInstance second = AudioManager.PlaySFXWithParam(door, new FMODParamater("Open", 0.5f), PlayerInputController.Instance.transform);
        Assert.True(Logged("Passed fmod event 'event:/Door' is 3D, but no transform was supplied!"));
        Assert.True(Logged("Fmod event 'event:/Door' was passed with paramater 'Bogus'"));
        first.getParameterByName("Open", out float open);
        second.getParameterByName("Open", out float halfOpen);
        RuntimeManager.StudioSystem.getParameterByName("Room", out float room);
        first.getVolume(out float volume);
        // Instances take AudioManager.Volume as their volume.
        Assert.Equal((1f, 0.5f, 2f, AudioManager.Volume), (open, halfOpen, room, volume));
        Assert.Equal(PLAYBACK_STATE.PLAYING, State(first));
        Assert.Equal(2, AudioManager.GetAllInstancesOfSfx(door).Count);
        Assert.True(AudioManager.IsPlaying(door));
        // The length is reported in seconds: 500 ms gives 0.5.
        Assert.Equal(0.5f, AudioManager.GetFmodEventLength(door));

        // After 0.6 s, longer than 0.5, both finished instances are released and untracked.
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

        // A default reference, and a snapshot path that is not an event, both yield invalid
        // instances. The snapshot's length is -1.
        Assert.False(AudioManager.PlaySFX(default(EventReference)).isValid());
        Assert.True(Logged("Failed to play sfx"));
        Assert.False(AudioManager.PlaySFX("snapshot:/Quiet", null).isValid());
        Assert.Equal(-1f, AudioManager.GetFmodEventLength(RuntimeManager.PathToEventReference("snapshot:/Quiet")));
        Assert.True(Logged("Invalid fmod event passed!"));

        // With a sustain point at 100 ms, the alarm is still held and tracked at 0.3 s until it is
        // stopped explicitly.
        Engine.AddAudioSustainPoint("event:/Alarm", 100);
        EventReference alarm = RuntimeManager.PathToEventReference("event:/Alarm");
        EventInstance held = AudioManager.PlaySFX(alarm);
        Engine.Run(0.3f);
        Assert.Equal(PLAYBACK_STATE.SUSTAINING, State(held));
        Assert.Single(AudioManager.GetAllInstancesOfSfx(alarm));
        AudioManager.StopSFX(alarm);
        Assert.False(held.isValid());

        Object.Destroy(Menus.gameObject); // a scene with no menu manager
        Engine.Frame();
        // Finished instances are still cleaned up when no menu manager exists.
        AudioManager.PlaySFX(door, null, PlayerInputController.Instance.transform);
        Engine.Run(0.6f);
        Assert.Empty(AudioManager.GetAllInstancesOfSfx(door));
    }

    [Fact]
    public void PauseMenuPausesAndStopAllStopsEveryInstanceAndEmitter()
    {
        // The emitter is built before the game scene, and pausing must still reach its instance.
        StudioEventEmitter radio = Radio();
        GameScene();
        EventInstance hum = AudioManager.PlaySFX("event:/Hum", null);
        bool Paused(EventInstance i) { i.getPaused(out bool p); return p; }

        Menus.PauseGame(true);
        Assert.True(Paused(hum) && Paused(radio.EventInstance));
        Menus.PauseGame(false);
        Assert.False(Paused(hum) || Paused(radio.EventInstance));

        AudioManager.StopAllAudio(STOP_MODE.ALLOWFADEOUT);
        Assert.Equal((PLAYBACK_STATE.STOPPED, PLAYBACK_STATE.STOPPED), (State(hum), State(radio.EventInstance)));
        // Passing true still reports not playing once everything is stopped.
        Assert.False(AudioManager.IsPlaying(RuntimeManager.PathToEventReference("event:/Hum"), true));
    }
}

public class MenuHelperJobs : MenuTest
{
    [Fact]
    public void HoveredButtonsHighlightAndClicksPlayTheirSounds()
    {
        GameScene();
        // Each button gets child text, an image, and a UIMouseOver that highlights the text and
        // plays the given sound.
        UnityEngine.UI.Button Make(string name, string sound) => Live(On<UnityEngine.UI.Button>(null, name, b =>
        {
            Text(b.transform, "Text", name);
            b.gameObject.AddComponent<UnityEngine.UI.Image>();
            b.gameObject.AddComponent<UIMouseOver>().TextHighlight = true;
            b.GetComponent<UIMouseOver>().UISound = RuntimeManager.PathToEventReference(sound);
        }));
        // Quiet has a null sound path, and clicking it must not log a failed play.
        UnityEngine.UI.Button resume = Make("Resume", "event:/UI/Click"), quiet = Make("Quiet", null);
        TMPro.TextMeshProUGUI text = resume.GetComponentInChildren<TMPro.TextMeshProUGUI>();

        // Clicking resume highlights its text, shows the click cursor, turns its image white and
        // plays its sound.
        Engine.ClickUI(resume.gameObject);
        ColorUtility.TryParseHtmlString("#2E3287", out Color highlight);
        Assert.Equal(highlight, text.color);
        Assert.Equal(CursorManager.Instance.ClickCursor, Engine.CursorTexture);
        Assert.Equal(Color.white, resume.GetComponent<UnityEngine.UI.Image>().color);
        Assert.True(AudioManager.IsPlaying(resume.GetComponent<UIMouseOver>().UISound));
        // Moving to quiet returns resume's text to white and clears its image.
        Engine.ClickUI(quiet.gameObject);
        Assert.Equal((Color.white, Color.clear), (text.color, resume.GetComponent<UnityEngine.UI.Image>().color));
        Assert.False(Logged("Failed to play sfx"));

        ClickableObject bell = Live(On<ClickableObject>(null, "Bell", c => On<PlaySFXOnClick>(c.transform, "Sound", p =>
        {
            (p.clickableObject, p.onMouseUp, p.is3D) = (c, true, true);
            p.onClickFmodEvent = RuntimeManager.PathToEventReference("event:/Bell");
        })));
        // Registered with length 0 as a 3D event. No missing-transform warning may follow, since
        // is3D is set.
        Engine.AddAudioEvent("event:/Bell", 0, true);
        // With onMouseUp set, the sound plays on release, not on press.
        bell.MouseDownInput();
        Assert.False(AudioManager.IsPlaying(RuntimeManager.PathToEventReference("event:/Bell")));
        bell.MouseUpInput();
        Assert.True(AudioManager.IsPlaying(RuntimeManager.PathToEventReference("event:/Bell")));
        Assert.False(Logged("Passed fmod event 'event:/Bell' is 3D, but no transform"));
    }

    [Fact]
    public void PlaytimeCountsOnFromTheSavedTimeAndWhileHidden()
    {
        // 90061 s is 25 h 1 min 1 s. After 2.5 s it is 90063.5, shown as 25:01:03.
        PlayerPrefs.SetFloat("Playtime", 90061f);
        Playtime clock = Live(On<Playtime>(null, "Playtime", p => p.gameObject.AddComponent<TMPro.TextMeshProUGUI>()));
        TMPro.TextMeshProUGUI text = clock.GetComponent<TMPro.TextMeshProUGUI>();
        Engine.Run(2.5f);
        Assert.Equal("25:01:03", text.text);

        // Disabling saves the running total back to prefs.
        clock.gameObject.SetActive(false);
        Assert.InRange(PlayerPrefs.GetFloat("Playtime"), 90063f, 90064f);
        Engine.Run(3f);
        clock.gameObject.SetActive(true);
        // The 3 s spent hidden still count: 90063.5 + 3 = 90066.5 shows as 25:01:06.
        Assert.Equal("25:01:06", text.text);
    }

    [Fact]
    public void LaunchPicksAndKeepsAPictureAndShowsTheSteamName()
    {
        Material[] pictures = { new Material("Brother"), new Material("Sister"), new Material("Both") };
        MeshRenderer first = Live(On<RandomizeMaterialOnLaunch>(null, "SiblingPicture", r => r.RandomMaterials = pictures)).GetComponent<MeshRenderer>();
        // The chosen index is saved under the object's name.
        int pick = PlayerPrefs.GetInt("SiblingPicture", -1);
        Assert.Same(pictures[pick], first.sharedMaterial);
        Assert.False(Logged("Randomize Material component"));

        // A second randomizer reuses the same pick but logs that its own pref name differs.
        MeshRenderer copy = Live(On<RandomizeMaterialOnLaunch>(null, "Frame", r => r.RandomMaterials = pictures)).GetComponent<MeshRenderer>();
        Assert.Same(pictures[pick], copy.sharedMaterial);
        Assert.True(Logged("Randomize Material component on Frame has a different player pref var name"));

        Live(On<DorvodorSteamworks>(null, "Steam"));
        TMPro.TextMeshProUGUI version = Live(On<TMPro.TextMeshProUGUI>(null, "Version", t => t.gameObject.AddComponent<SteamBetaNameDisplay>()));
        Engine.Frame();
        // The version text combines v1.0 with the user name reported as the Steam ID.
        Assert.Equal("v1.0 - SteamID: " + System.Environment.UserName, version.text);
    }
}
