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
        AnimationClip clip = Clip("AtticIntro", 5);
        BuildPlayer(clip);
        Make<CutsceneManager>();
        Loader(.5f);
        Engine.AddAudioEvent("event:/Cutscenes/Attic", 8000);
        Engine.RegisterScene("Cutscene", () => new GameObject("Comic"));
        var intro = new CutsceneData { clip = clip, cameraTransform = Point("Shot", new Vector3(0, 2, 2)), sfx = Ref("event:/Cutscenes/Attic") };
        Make<AtticIntro>(setup: a => a.introCutscene = intro);

        Engine.Run(.5f);
        Assert.InRange(PlayerCam.BlackoutImage.color.a, .4f, .6f);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("AtticIntro"));
        Assert.True(AudioManager.IsPlaying(intro.sfx));
        Assert.False(Player.movementEnabled);
        Engine.Run(3.6f);
        Assert.Equal(1, PlayerCam.BlackoutImage.color.a, 3);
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

        Engine.Frame();
        Assert.False(Player.cameraEnabled);
        Assert.False(Player.movementEnabled);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(videos.VideoPlayer.isPlaying);
        Engine.Run(1.5f);
        Assert.True(videos.VideoPlayer.isPlaying);
        Assert.True(AudioManager.IsPlaying(data.sfx));
        Assert.Equal("Pow!", Subtitles.GetComponent<TextMeshProUGUI>().text);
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

        loader.LoadScene("Game", true);
        music.getPlaybackState(out PLAYBACK_STATE state);
        Assert.Equal(PLAYBACK_STATE.STOPPED, state);
        loader.GoToTitle();
        Assert.True(Logged("Another scene is already loading! Cannot load scene Title"));
        Engine.Run(1);
        Assert.InRange(PlayerCam.BlackoutImage.color.a, .4f, .6f);
        Assert.False(loader.LoadingText.gameObject.activeSelf);

        Engine.Run(1.1f);
        Assert.Same(Tv.BlueScreenVideo, Videos.currentVideo);
        Assert.Equal("LOADING █-----------", loader.LoadingText.text);
        Assert.True(loader.LoadingText.gameObject.activeSelf);
        Assert.True(loader.AutoSaveWarning.activeSelf);
        Assert.Equal("Autosaving. Please do not quit the game.", loader.AutoSaveText.text);
        Engine.Run(1);
        Assert.Equal("Game", Engine.ActiveScene);
        Assert.NotNull(GameObject.Find("Library"));
        Assert.Null(GameObject.Find("TV"));
    }
}
