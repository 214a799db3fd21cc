/*
 * Checks video playback through VideoManager and SubtitleManager: localized subtitles and scrub
 * events during play, the end callback and loops, the skip button on a watched tape, merging
 * watched videos into the save, and subtitle text, visibility, colour and size. Time is driven
 * with Engine.Run and Engine.Frame, and the video player's time shows where playback went.
 */
using System.Linq;
using FMODUnity;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class TapeVideoJobs : TapeTest
{
    [Fact]
    public void VideoPlaysWithSubtitlesScrubEventsAndEndLoop()
    {
        BuildTv();
        Make<PauseMenu>();
        // Subtitle entry 1 of the file named Clip in category Subs is looked up as the term
        // Subs/Clip_1, so the localized Hello shows instead of the file's Hi.
        LocalizationManager.Sources[0].AddTerm("Subs/Clip_1").SetTranslation(0, "Hello");
        TapeVideo video = Video("Clip", 3, 1);
        video.SubtitleFile = new TextAsset("1\n00:00:00,000 --> 00:00:01,000\nHi\n\n2\n00:00:01,000 --> 00:00:03,000\n\n") { name = "Clip" };
        video.SubtitleCategory = "Subs";
        video.ScrubEvents.Add(new VideoScrubEvent { AtFrame = 45, Events = { Tracked("scrub") } });
        int ended = 0;
        var text = Subtitles.GetComponent<TextMeshProUGUI>();

        Videos.PlayVideo(video, false, () => ended++);
        Engine.Run(.5f);
        Assert.Same(video.VideoClip, Videos.VideoPlayer.clip);
        Assert.Equal(VideoAudioOutputMode.AudioSource, Videos.VideoPlayer.audioOutputMode);
        Assert.Equal("Hello", text.text);
        Assert.True(text.enabled);
        PressPause();
        Engine.Run(1);
        Assert.True(Videos.VideoPlayer.isPaused);
        PressPause();
        Assert.True(Videos.VideoPlayer.isPlaying);

        // The second spent paused does not count, so about 1.6 s have played by now: the empty
        // second subtitle has hidden the text, and the scrub event has run once.
        Engine.Run(1.1f);
        Assert.False(text.enabled);
        Assert.Equal(new[] { "scrub" }, Ran);
        Assert.Equal(0, ended);
        // The end callback fires by 2.1 s of play. Over the next 240 frames, time stays near or
        // above 2 s, so the end loop replays only the tail of the 3 s clip, and neither the
        // callback nor the scrub event runs again.
        Engine.Run(.5f);
        Assert.Equal(1, ended);
        double lowest = 3;
        for (int i = 0; i < 240; i++) { Engine.Frame(); lowest = System.Math.Min(lowest, Videos.VideoPlayer.time); }
        Assert.InRange(lowest, 1.9, 2.1);
        Assert.Equal((1, 1), (ended, Ran.Count));

        // With the second argument true, time falls back below 0.5 s after the clip runs out, so
        // the whole clip loops.
        Videos.PlayVideo(video, true);
        Engine.Run(3.1f);
        lowest = 3;
        for (int i = 0; i < 60; i++) { Engine.Frame(); lowest = System.Math.Min(lowest, Videos.VideoPlayer.time); }
        Assert.True(lowest < .5);
    }

    [Fact]
    public void SkipButtonOnWatchedTapeJumpsToEndWithStatic()
    {
        // Tape1 is already in the saved WatchedTapes, which lets the skip button appear 0.6 s into
        // the scene.
        System.IO.File.WriteAllText(DataPath + "/save.sav", "{\"WatchedTapes\":[\"Tape1\"],\"WatchedVideos\":[]}");
        BuildTv();
        Videos.SkipStatic = RuntimeManager.PathToEventReference("event:/SFX/SkipStatic");
        SceneData a = Scene("A", seconds: 10);
        Insert(Tape("Tape1", a));
        Assert.True(Tv.CurrentTape.CurrentScene == a && Videos.currentVideo == a.IntroVideo);
        Assert.False(PlayerCam.SkipButton.gameObject.activeSelf);
        Engine.Run(.6f);
        Assert.True(PlayerCam.SkipButton.gameObject.activeSelf);

        // Skipping jumps to 9 s of the 10 s intro and covers the jump with the static overlay and
        // sound; a second skip while that runs only logs, and the static clears within 0.6 s.
        Engine.ClickUI(PlayerCam.SkipButton.gameObject);
        Assert.Equal(9, Videos.VideoPlayer.time, 3);
        Assert.False(PlayerCam.SkipButton.gameObject.activeSelf);
        Assert.False(Subtitles.GetComponent<TextMeshProUGUI>().enabled);
        Assert.True(Tv.StaticOverlay.activeSelf);
        Assert.True(AudioManager.IsPlaying(Videos.SkipStatic));
        Videos.SkipToEnd();
        Assert.True(Logged("New skip started while another skip was occuring! A_Intro"));
        Engine.Run(.6f);
        Assert.False(Tv.StaticOverlay.activeSelf);
        Assert.True(Videos.VideoPlayer.time >= 9);
    }

    [Fact]
    public void SaveWatchedVideosMergesSessionVideosIntoSave()
    {
        BuildTv();
        TapeVideo one = Video("One", 1), two = Video("Two", 1);
        Videos.PlayVideo(one);
        Videos.PlayVideo(two);
        Videos.PlayVideo(one);
        // Videos played in the session reach the save only when SaveWatchedVideos runs; names are
        // merged without duplicates in first-play order, with ATA2_BlueScreen first.
        Assert.Null(Save.Data.WatchedVideos);

        Videos.SaveWatchedVideos();
        Assert.Equal(new[] { "ATA2_BlueScreen", "One", "Two" }, Save.Data.WatchedVideos);
        Assert.Contains("\"WatchedVideos\":[\"ATA2_BlueScreen\",\"One\",\"Two\"]", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        Assert.True(Save.AutoSaveIcon.gameObject.activeSelf);

        // Names already saved stay first, and Two, already present, is not added again.
        Save.Data.WatchedVideos = new[] { "Old", "Two" };
        Videos.SaveWatchedVideos();
        Assert.Equal(new[] { "Old", "Two", "ATA2_BlueScreen", "One" }, Save.Data.WatchedVideos);
    }

    [Fact]
    public void SubtitleManagerSetsTextVisibilityColourAndSize()
    {
        // A minimum size of 90, above the maximum, is logged. The instance is destroyed and a
        // frame is run so the next SubtitleManager can become the instance.
        Make<SubtitleManager>("Bad", s => { s.gameObject.AddComponent<TextMeshProUGUI>(); s.MinSubtitleSize = 90; });
        Assert.True(Logged("Max subtitle size is smaller than min subtitle size!"));
        Object.Destroy(SubtitleManager.Instance.gameObject);
        Engine.Frame();

        SubtitleManager subtitles = Make<SubtitleManager>("Subtitles", s => s.gameObject.AddComponent<TextMeshProUGUI>());
        var text = subtitles.GetComponent<TextMeshProUGUI>();
        subtitles.SetSubtitleText("Hello");
        Assert.True(text.enabled);
        Assert.Equal("Hello", text.text);
        subtitles.HideSubtitles();
        Assert.False(text.enabled);
        // With subtitles turned off in settings, the text still updates but stays hidden.
        subtitles.SubtitlesEnabledSetting = false;
        subtitles.SetSubtitleText("Bye");
        Assert.False(text.enabled);
        Assert.Equal("Bye", text.text);

        // The outline colour is chosen to contrast with the text: white for black text, black for
        // yellow text.
        subtitles.SetSubtitleColor(Color.black);
        Assert.Equal(Color.black, text.color);
        Assert.Equal(Color.white, text.fontSharedMaterial.GetColor("_OutlineColor"));
        subtitles.SetSubtitleColor(Color.yellow);
        Assert.Equal(Color.black, text.fontSharedMaterial.GetColor("_OutlineColor"));
        // A size setting of 0.5 gives a maximum font size of 50.
        subtitles.SetSubtitleSize(.5f);
        Assert.Equal(50, text.fontSizeMax);
    }
}
