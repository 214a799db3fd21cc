/*
 * Checks the camera rig's screen effects and on-screen buttons: blackout fades and the cut to
 * black, the Back, Pause and Skip buttons under demo and trailer modes, the pause-button glow, and
 * the camera lerp, with time driven by Engine.Run and Engine.Frame.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class WorldCameraJobs : WorldTest
{
    // Job 8: fades of the blackout image, one at a time, and the cut to black.
    [Fact]
    public void FadeLerpsTheBlackoutAndCutToBlackStopsIt()
    {
        Scene();
        Image().enabled = false;
        // A 1 s fade to black returns a handle and lerps linearly, reaching alpha 0.5 at half
        // time; a second fade requested while one runs returns null and only logs.
        Assert.NotNull(Rig.Fade(false, 1f, Color.black));
        Engine.Run(0.5f);
        Assert.Equal(0.5f, Image().color.a, 1);
        Assert.Null(Rig.Fade(true, 1f, Color.white));
        Assert.True(Logged("A fade is already running!"));
        Engine.Run(0.6f);
        Assert.True(Image().color == Color.black);

        // Fading in from white starts at the given colour, with red near 1 after one frame, and
        // ends fully transparent black.
        Rig.Fade(true, 1f, Color.white);
        Engine.Frame();
        Assert.InRange(Image().color.r, 0.9f, 1f);
        Engine.Run(1.1f);
        Assert.True(Image().color == new Color(0f, 0f, 0f, 0f));

        Rig.Fade(true, 1f, Color.white);
        Engine.Run(0.5f);
        // CutToBlack midway stops the running fade: the image stays enabled and opaque black, and
        // a new fade is accepted.
        Rig.CutToBlack();
        Engine.Run(0.5f);
        Assert.True(Image().enabled);
        Assert.True(Image().color == Color.black);
        Assert.NotNull(Rig.Fade(true, 0.5f, Color.black));
    }

    UnityEngine.UI.Image Image() => Rig.BlackoutImage;

    // Job 9: the Back, Pause and Skip buttons, demo and trailer modes, the pause glow, and the free camera lerp.
    [Fact]
    public void CameraButtonsRunTheirActionsAndFollowTheBuildModes()
    {
        Scene();
        var video = ScriptableObject.CreateInstance<TapeVideo>();
        // The VideoManager's current video is the one whose Pauseable flag the pause button
        // follows below.
        Make<VideoManager>(setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); v.currentVideo = video; });
        Engine.Frame();
        string pressed = "";
        Rig.DisplayBackButton(true, () => pressed += "back ");
        Rig.DisplayPauseButton(true, () => pressed += "pause ");
        Rig.DisplaySkipButton(true, () => pressed += "skip ");
        // A button's action runs on the frame after the click, not during it; Back hides itself
        // and Pause, while Skip stays shown.
        Engine.ClickUI(Rig.BackButton.gameObject);
        Assert.Equal("", pressed);
        Engine.Frame();
        Assert.Equal("back ", pressed);
        Assert.False(Rig.BackButton.gameObject.activeSelf || Rig.PauseButton.gameObject.activeSelf);
        Assert.True(Rig.SkipButton.gameObject.activeSelf);
        Engine.ClickUI(Rig.SkipButton.gameObject);
        Rig.DisplayBackButton(true);
        Rig.DisplayPauseButton(true);
        // With the current video not pauseable, the pause button stays shown after its click; once
        // the video is pauseable, the click hides it.
        video.Pauseable = false;
        Engine.ClickUI(Rig.PauseButton.gameObject);
        Assert.Equal("back skip pause ", pressed);
        Assert.True(Rig.PauseButton.gameObject.activeSelf);
        video.Pauseable = true;
        Engine.ClickUI(Rig.PauseButton.gameObject);
        Assert.False(Rig.PauseButton.gameObject.activeSelf);

        // Trailer mode keeps Back hidden; demo mode shows Back but hides Pause and Skip.
        BuildManager.trailerMode = true;
        Rig.DisplayBackButton(true);
        Assert.False(Rig.BackButton.gameObject.activeSelf);
        BuildManager.trailerMode = false;
        BuildManager.isDemo = true;
        Rig.DisplayPauseButton(true);
        Rig.DisplaySkipButton(true);
        Assert.True(Rig.BackButton.gameObject.activeSelf);
        Assert.False(Rig.PauseButton.gameObject.activeSelf || Rig.SkipButton.gameObject.activeSelf);

        Rig.PauseButtonGlow.gameObject.SetActive(false);
        // The glow's alpha reaches 0.5 at 0.25 s. After StopPauseButtonGlow it stays active while
        // fading and is inactive within 0.6 s.
        Rig.StartPauseButtonGlow();
        Engine.Run(0.25f);
        Assert.Equal(0.5f, Rig.PauseButtonGlow.color.a, 1);
        Engine.Run(0.3f);
        Rig.StopPauseButtonGlow();
        Assert.True(Rig.PauseButtonGlow.gameObject.activeSelf);
        Engine.Run(0.6f);
        Assert.False(Rig.PauseButtonGlow.gameObject.activeSelf);

        Rig.LerpCamera(new Vector3(0f, 2f, 0f), Quaternion.Euler(0f, 90f, 0f), 1f);
        Engine.Run(0.5f);
        Near(new Vector3(0f, 1.3f, 0f), Eye.transform.position);
        // A second lerp started halfway through the first takes over and ends at its own target,
        // (0, 3, 0), after its 0.5 s.
        Rig.LerpCamera(new Vector3(0f, 3f, 0f), Quaternion.identity, 0.5f);
        Engine.Run(0.6f);
        Near(new Vector3(0f, 3f, 0f), Eye.transform.position);
    }
}
