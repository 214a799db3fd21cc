/*
 * These tests check the cutscene and scene-loading flows on the TapeTest rig: the attic intro, the
 * comic video cutscene, SceneLoadManager's loading screen, and the animated and audio cutscenes
 * played through CutsceneManager. Each test builds the player, and the TV where one is needed,
 * then advances time with Engine.Run. It checks the state at chosen points: during fades, during
 * playback and after each part ends. The times in the assertions add up: each Run call continues
 * from where the last one stopped.
 */
using FMOD.Studio;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class TapeSceneJobs : TapeTest
{
    [Fact]
    public void AtticIntroFadesInPlaysCutsceneFadesOutThenLoadsComic()
    {
        // The five-second clip sets when the fade-out starts. The loader's 0.5 s delay is part of
        // the time before the comic scene loads.
        AnimationClip clip = Clip("AtticIntro", 5);
        BuildPlayer(clip);
        Make<CutsceneManager>();
        Loader(.5f);
        Engine.AddAudioEvent("event:/Cutscenes/Attic", 8000);
        Engine.RegisterScene("Cutscene", () => new GameObject("Comic"));
        var intro = new CutsceneData { clip = clip, cameraTransform = Point("Shot", new Vector3(0, 2, 2)), sfx = Ref("event:/Cutscenes/Attic") };
        Make<AtticIntro>(setup: a => a.introCutscene = intro);

        Engine.Run(.5f);
        // At 0.5 s the blackout alpha is near 0.5 as the scene fades in, while the cutscene clip
        // and its sound already play and movement is locked.
        Assert.InRange(PlayerCam.BlackoutImage.color.a, .4f, .6f);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("AtticIntro"));
        Assert.True(AudioManager.IsPlaying(intro.sfx));
        Assert.False(Player.movementEnabled);
        Engine.Run(3.6f);
        // By 4.1 s the screen is fully black, and the alpha check allows three decimal places.
        Assert.Equal(1, PlayerCam.BlackoutImage.color.a, 3);
        // At 12.6 s no scene is active yet; the Cutscene scene is only active by 14.1 s.
        Engine.Run(8.5f);
        Assert.Equal("", Engine.ActiveScene);
        Engine.Run(1.5f);
        Assert.Equal("Cutscene", Engine.ActiveScene);
    }

    [Fact]
    public void ComicCutscenePlaysVideoSoundAndSubtitlesThenLoadsGame()
    {
        BuildPlayer();
        Make<CutsceneManager>();
        Loader(.5f);
        var clip = new VideoClip("Comic", 4);
        VideoManager videos = Make<VideoManager>("VideoManager", v =>
        {
            v.gameObject.AddComponent<VideoPlayer>().clip = clip;
            v.gameObject.AddComponent<AudioSource>();
        });
        LocalizationManager.Sources[0].AddTerm("Subs/Comic_1").SetTranslation(0, "Pow!");
        Engine.RegisterScene("Game", () => new GameObject("Library"));
        var data = new AudioCutseneData { sfx = Ref("event:/Cutscenes/Comic"), SubtitleFile = Srt("Comic", 2, "Pow"), SubtitleCategory = "Subs" };
        Make<ComicCutscene>(setup: c => (c.videoPlayer, c.videoClip, c.cutscene) = (videos.GetComponent<VideoPlayer>(), clip, data));

        // On the first frame the camera and movement are off and the cursor is hidden and locked,
        // but the video has not started yet.
        Engine.Frame();
        Assert.False(Player.cameraEnabled);
        Assert.False(Player.movementEnabled);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(videos.VideoPlayer.isPlaying);
        Engine.Run(1.5f);
        Assert.True(videos.VideoPlayer.isPlaying);
        Assert.True(AudioManager.IsPlaying(data.sfx));
        // The subtitle shows the translation of the term Subs/Comic_1, built from the category,
        // the file name and the line number. The text "Pow" in the file is not shown.
        Assert.Equal("Pow!", Subtitles.GetComponent<TextMeshProUGUI>().text);
        // At 7.5 s no scene is active; the Game scene is loaded by 8.7 s.
        Engine.Run(6);
        Assert.Equal("", Engine.ActiveScene);
        Engine.Run(1.2f);
        Assert.Equal("Game", Engine.ActiveScene);
    }

    [Fact]
    public void LoadSceneStopsAudioFadesShowsLoadingThenLoads()
    {
        BuildTv();
        SceneLoadManager loader = Loader(1);
        Engine.RegisterScene("Game", () => new GameObject("Library"));
        EventInstance music = AudioManager.PlaySFX(Ref("event:/Music/Library"));
        Videos.PlayVideo(Video("Show", 10));

        // The running music is stopped as soon as the load starts.
        loader.LoadScene("Game", true);
        music.getPlaybackState(out PLAYBACK_STATE state);
        Assert.Equal(PLAYBACK_STATE.STOPPED, state);
        // A second request while a load is in progress is refused and only logged.
        loader.GoToTitle();
        Assert.True(Logged("Another scene is already loading! Cannot load scene Title"));
        Engine.Run(1);
        // After one second the screen is half blacked out, and the loading text is still hidden.
        Assert.InRange(PlayerCam.BlackoutImage.color.a, .4f, .6f);
        Assert.False(loader.LoadingText.gameObject.activeSelf);

        // At 2.1 s the TV shows its blue-screen video, the loading text shows its first bar and
        // the autosave warning is visible.
        Engine.Run(1.1f);
        Assert.Same(Tv.BlueScreenVideo, Videos.currentVideo);
        Assert.Equal("LOADING █-----------", loader.LoadingText.text);
        Assert.True(loader.LoadingText.gameObject.activeSelf);
        Assert.True(loader.AutoSaveWarning.activeSelf);
        Assert.Equal("Autosaving. Please do not quit the game.", loader.AutoSaveText.text);
        Engine.Run(1);
        Assert.Equal("Game", Engine.ActiveScene);
        // After the Game scene loads, the TV room's TV is gone.
        Assert.NotNull(GameObject.Find("Library"));
        Assert.Null(GameObject.Find("TV"));
    }

    [Fact]
    public void AnimatedCutsceneMovesCameraPlaysClipsSoundAndSubtitles()
    {
        AnimationClip main = Clip("Meet", 2), extra = Clip("Wave", 2);
        Animator prop = new GameObject("Prop").AddComponent<Animator>();
        prop.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { extra } };
        BuildPlayer(main);
        Make<CutsceneManager>();
        LocalizationManager.Sources[0].AddTerm("Subs/Meet_1").SetTranslation(0, "Hello");
        GameObject show = new GameObject("Show"), hide = new GameObject("Hide"), end = new GameObject("End");
        show.SetActive(false);
        Transform shot = Point("Shot", new Vector3(3, 2, 3));
        var data = new CutsceneData
        {
            clip = main, additionalClips = { extra }, cameraTransform = shot, cameraLerpInDuration = .5f,
            sfx = Ref("event:/Cutscenes/Meet"), sfxOnEnd = Ref("event:/Cutscenes/MeetEnd"),
            showOnStart = show, hideOnStart = hide, hideOnEnd = end, SubtitleFile = Srt("Meet", 1, "Hi"), SubtitleCategory = "Subs",
        };
        Vector3 start = PlayerCam.Cam.transform.position;

        // The camera moves to the shot over 0.5 s, so the checks at 0.6 s see it already there.
        CutsceneManager.Instance.PlayAnimatedCutscene(data);
        Engine.Run(.6f);
        // Show and hide are applied at the start, while the object that is hidden at the end is
        // still active during playback.
        Assert.True(show.activeSelf && !hide.activeSelf && end.activeSelf);
        Assert.False(Player.movementEnabled || Player.cameraEnabled);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("Meet") && prop.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
        Assert.True(AudioManager.IsPlaying(data.sfx));
        Assert.Equal(shot.position, PlayerCam.Cam.transform.position);
        Assert.Equal("Hello", Subtitles.GetComponent<TextMeshProUGUI>().text);
        // At 2.2 s the two-second clips have ended. The camera is back at its start, controls are
        // restored, the end sound plays and the subtitle is cleared.
        Engine.Run(1.6f);
        Assert.Equal(start, PlayerCam.Cam.transform.position);
        Assert.True(Player.movementEnabled && Player.cameraEnabled);
        Assert.False(end.activeSelf);
        Assert.True(AudioManager.IsPlaying(data.sfxOnEnd));
        Assert.Equal("", Subtitles.GetComponent<TextMeshProUGUI>().text);

        // With movePlayerOnEnd, the shot at (3, 2, 3) moves the player to (3, 0, 3). The camera
        // ends up 1.6 above it at (3, 1.6, 3), its local height on the rig.
        data.movePlayerOnEnd = true;
        CutsceneManager.Instance.PlayAnimatedCutscene(data);
        Engine.Run(2.2f);
        Assert.Equal(new Vector3(3, 0, 3), Player.transform.position);
        Assert.Equal(new Vector3(3, 1.6f, 3), PlayerCam.Cam.transform.position);
    }

    [Fact]
    public void AudioCutsceneLocksControlsTurnsToTargetAndGivesThemBack()
    {
        AnimationClip open = Clip("WalkieOpen"), close = Clip("WalkieClose");
        BuildPlayer(open, close);
        Make<CutsceneManager>(setup: c => (c.container, c.walkieTalkieOpen, c.walkieTalkieClose) = (new GameObject("Container"), open, close));
        Engine.AddAudioEvent("event:/Radio", 2000, true);
        LocalizationManager.Sources[0].AddTerm("Subs/Radio_1").SetTranslation(0, "Come in");
        var data = new AudioCutseneData
        {
            walkieTalkie = true, disableMovement = true, enableMovementAfter = true, cameraTarget = Point("Window", new Vector3(5, 1.6f, 0)),
            sfxSourceIsPlayer = true, sfx = Ref("event:/Radio"), SubtitleFile = Srt("Radio", 1, "Over"), SubtitleCategory = "Subs",
        };
        // Movement is switched on first so the test can see the cutscene turn it off and then turn
        // it back on.
        Player.ToggleMovement(true);

        CutsceneManager.Instance.PlayAudioCutscene(data);
        Engine.Run(.5f);
        // With walkieTalkie and disableMovement set, interact, movement and camera are all locked
        // and the WalkieOpen clip plays.
        Assert.False(Player.interactEnabled || Player.movementEnabled || Player.cameraEnabled);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("WalkieOpen"));
        Assert.True(AudioManager.IsPlaying(data.sfx));
        Assert.Equal("Come in", Subtitles.GetComponent<TextMeshProUGUI>().text);
        Engine.Run(1.6f);
        Assert.True(Player.interactEnabled && Player.movementEnabled && Player.cameraEnabled);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("WalkieClose"));
        // The target (5, 1.6, 0) lies along +x from the camera at (0, 1.6, 0), so the camera ends
        // up facing within 30 degrees of Vector3.right.
        Assert.True(Vector3.Angle(Vector3.right, PlayerCam.Cam.transform.forward) < 30);
        Assert.False(AudioManager.IsPlaying(data.sfx));

        (data.walkieTalkie, data.disableMovement, data.allowCrawlMovement, data.cameraTarget) = (false, false, true, null);
        CutsceneManager.Instance.PlayAudioCutscene(data);
        Engine.Run(.5f);
        // Slow movement holds during the sound and is cleared when the cutscene ends.
        Assert.True(Player.SlowMovement && Player.movementEnabled && Player.cameraEnabled);
        Engine.Run(1.6f);
        Assert.False(Player.SlowMovement);
    }
}
