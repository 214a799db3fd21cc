using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class TapeTvJobs : TapeTest
{
    [Fact]
    public void InsertingTapeZoomsInAnimatesAndStartsIt()
    {
        BuildTv();
        SceneData start = Scene("Intro", seconds: 10);
        TapeComponent tape = Tape("Tape1", start);

        Click(tape);
        Assert.Same(tape.GetComponent<HoldableObject>(), Player.HeldObject);
        Click(Tv.InteractClickable);

        Assert.Same(tape, Tv.CurrentTape);
        Assert.Same(Tv, tape.CurrentTV);
        Assert.Null(Player.HeldObject);
        Assert.False(tape.GetComponent<BoxCollider>().enabled);
        Assert.Same(Tv.CameraTapeAnimTransform, tape.transform.parent);
        Assert.Same(Tv, Player.CurrentInteractable);
        Assert.Null(tape.CurrentScene);

        Engine.Run(1);
        Assert.True(PlayerCam.CameraZoomedIn);
        Assert.Same(start, tape.CurrentScene);
        Assert.Same(start.IntroVideo, Videos.currentVideo);
        Assert.True(Videos.VideoPlayer.isPlaying);
        Assert.True(PlayerCam.PauseButton.gameObject.activeSelf);
    }

    [Fact]
    public void PlaySceneReplacesOnceRunsEventsAndSetsUpInteraction()
    {
        BuildTv();
        SceneData a = Scene("A"), b = Scene("B"), c = Scene("C", InteractionMode.Click), d = Scene("D");
        a.AutoInputPrompt = Prompt<InputPrompt>(b);
        a.SceneEndEvents = new[] { Tracked("endA") };
        c.SceneStartEvents = new[] { Tracked("startC") };
        c.StartInteractionEvents = new[] { Tracked("interactC") };
        c.ForceDefaultPrompt = true;
        c.DefaultClickPrompt = ClickOption("Yes", 0);
        c.OtherClickPrompts = new[] { ClickOption("No", .3f) };
        TapeComponent tape = Tape("Tape1", a, t => t.replacementScenes.AddRange(new[] {
            new ReplacementSceneInfo { originalScene = b, replacementScene = c },
            new ReplacementSceneInfo { originalScene = c, replacementScene = d } }));
        Insert(tape);
        Assert.Same(a, tape.CurrentScene);

        Engine.Run(1.5f);
        Assert.Same(c, tape.CurrentScene);
        Assert.Equal(new[] { "endA", "startC" }, Ran);
        Assert.True(tape.ForceProgression);
        Assert.False(ClickInput.Instance.initialized);

        Engine.Run(1.6f);
        Assert.Equal("interactC", Ran.Last());
        Assert.True(ClickInput.Instance.initialized);
        Assert.NotNull(Spawned("Yes"));
        Assert.Null(Spawned("No"));

        tape.PlayScene(null);
        Assert.True(Logged("Next scene on tape Tape1 is null!"));
        Assert.Same(c, tape.CurrentScene);
    }

    [Fact]
    public void AcceptPromptSignalsRunsEventsAndPlaysNextScene()
    {
        BuildTv();
        SceneData s = Scene("S", InteractionMode.Click, 4), t = Scene("T");
        s.InputTapeEvent = Event("Input");
        var values = new List<string>();
        s.InputTapeEvent.onReceiveSignal = (e, signal) => values.Add(signal.values[0]);
        s.DefaultClickPrompt = ClickOption("Door", 0, t, Tracked("opened"));
        TapeComponent tape = Tape("Tape1", s);
        Insert(tape);

        tape.AcceptPrompt(s.DefaultClickPrompt);
        Assert.True(Logged("Interaction ClickPrompt accepted but interaction hasn't been initalized!"));
        Assert.Same(s, tape.CurrentScene);

        Engine.Run(4);
        Engine.ClickUI(PlayerCam.PauseButton.gameObject);
        Engine.Run(1);
        tape.AcceptPrompt(s.DefaultClickPrompt);
        Assert.True(Logged("Completed Scene while current interactable wasn't the TV!"));
        Assert.Empty(Ran);

        Click(Tv.InteractClickable);
        Engine.Run(1);
        Click(Spawned("Door"));
        Assert.Equal(new[] { "Door", "Door", "Door" }, values);
        Assert.Equal(new[] { "opened" }, Ran);
        Assert.Same(t, tape.CurrentScene);

        Engine.Run(2);
        Assert.True(Logged("Default prompt was accepted, but it dosen't have Next Scene set or End Tape enabled!"));
        Assert.Same(t, tape.CurrentScene);
    }

    [Fact]
    public void FailingPlaysFailureClipsThenForcesOrTakesFailurePrompt()
    {
        BuildTv();
        SceneData s = Scene("S", InteractionMode.Click), s2 = Scene("S2", InteractionMode.Click), x = Scene("X", InteractionMode.Click);
        s.FailureVideos = new[] { Video("Fail1", 1), Video("Fail2", 1) };
        s.DefaultClickPrompt = ClickOption("Right", 0, s2);
        s.OtherClickPrompts = new[] { ClickOption("Wrong", .3f) };
        s2.FailureAction = (FailureAction)1;
        s2.FailureVideos = new[] { Video("Fail3", 1) };
        s2.FailurePrompt = Prompt<InputPrompt>(x);
        s2.DefaultClickPrompt = ClickOption("Right", 0);
        s2.OtherClickPrompts = new[] { ClickOption("Wrong", .3f) };
        x.DefaultClickPrompt = ClickOption("Right", 0);
        x.OtherClickPrompts = new[] { ClickOption("Wrong", .3f) };
        TapeComponent tape = Tape("Tape1", s);
        Insert(tape);
        Engine.Run(2);

        Click(Spawned("Wrong"));
        Assert.Same(s.FailureVideos[0], Videos.currentVideo);
        Engine.Run(1);
        Click(Spawned("Wrong"));
        Assert.Same(s.FailureVideos[1], Videos.currentVideo);
        Assert.True(tape.ForceProgression);
        Engine.Run(1);
        Assert.Null(Spawned("Wrong"));

        Click(Spawned("Right"));
        Engine.Run(2);
        Click(Spawned("Wrong"));
        Assert.Same(s2.FailureVideos[0], Videos.currentVideo);
        Engine.Run(1);
        Click(Spawned("Wrong"));
        Assert.Same(x, tape.CurrentScene);

        Engine.Run(2);
        Click(Spawned("Wrong"));
        Assert.True(Logged("Failed scene, but current scene dosen't have any failure clips!: X"));
        Assert.Same(x.IntroVideo, Videos.currentVideo);
    }
}
