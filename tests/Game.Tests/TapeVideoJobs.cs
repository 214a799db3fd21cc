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

        Engine.Run(1.1f);
        Assert.False(text.enabled);
        Assert.Equal(new[] { "scrub" }, Ran);
        Assert.Equal(0, ended);
        Engine.Run(.5f);
        Assert.Equal(1, ended);
        double lowest = 3;
        for (int i = 0; i < 240; i++) { Engine.Frame(); lowest = System.Math.Min(lowest, Videos.VideoPlayer.time); }
        Assert.InRange(lowest, 1.9, 2.1);
        Assert.Equal((1, 1), (ended, Ran.Count));

        Videos.PlayVideo(video, true);
        Engine.Run(3.1f);
        lowest = 3;
        for (int i = 0; i < 60; i++) { Engine.Frame(); lowest = System.Math.Min(lowest, Videos.VideoPlayer.time); }
        Assert.True(lowest < .5);
    }
}
