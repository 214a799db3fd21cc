/*
 * Exercises the TV and tape flow end to end: each test builds the TV rig, makes scenes and tapes,
 * inserts a tape, advances simulated time with Engine.Run or Engine.Frame, and then checks tape,
 * TV, player, camera, video, input and save state. Scenes are linked through prompts, replacement
 * rules and events, so most tests follow one tape across several scenes. Event names collected in
 * Ran and messages checked with Logged let a test assert both the order of events and which calls
 * were refused. The assertions depend on the exact order of clicks and time steps shown.
 */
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

        // Clicking the tape only picks it up; the second click, on the TV's clickable, is what
        // inserts the held object.
        Click(tape);
        Assert.Same(tape.GetComponent<HoldableObject>(), Player.HeldObject);
        Click(Tv.InteractClickable);

        Assert.Same(tape, Tv.CurrentTape);
        Assert.Same(Tv, tape.CurrentTV);
        Assert.Null(Player.HeldObject);
        Assert.False(tape.GetComponent<BoxCollider>().enabled);
        Assert.Same(Tv.CameraTapeAnimTransform, tape.transform.parent);
        Assert.Same(Tv, Player.CurrentInteractable);
        // Right after insertion the tape sits at the camera animation point and the TV owns the
        // interaction, but no scene has started; the first scene begins only once simulated time
        // passes and the camera has zoomed in.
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
        // Only C is made with click input, and it is the only scene here that spawns click prompts
        // later.
        SceneData a = Scene("A"), b = Scene("B"), c = Scene("C", InteractionMode.Click), d = Scene("D");
        a.AutoInputPrompt = Prompt<InputPrompt>(b);
        a.SceneEndEvents = new[] { Tracked("endA") };
        c.SceneStartEvents = new[] { Tracked("startC") };
        c.StartInteractionEvents = new[] { Tracked("interactC") };
        c.ForceDefaultPrompt = true;
        c.DefaultClickPrompt = ClickOption("Yes", 0);
        c.OtherClickPrompts = new[] { ClickOption("No", .3f) };
        // Two rules: b plays as c, and c plays as d. The test expects a single lookup per scene
        // change, so reaching b ends on c rather than chaining on to d.
        TapeComponent tape = Tape("Tape1", a, t => t.replacementScenes.AddRange(new[] {
            new ReplacementSceneInfo { originalScene = b, replacementScene = c },
            new ReplacementSceneInfo { originalScene = c, replacementScene = d } }));
        Insert(tape);
        Assert.Same(a, tape.CurrentScene);

        // After 1.5 s, a has finished and its auto prompt has sent the tape toward b; the old
        // scene's end events must run before the new scene's start events.
        Engine.Run(1.5f);
        Assert.Same(c, tape.CurrentScene);
        Assert.Equal(new[] { "endA", "startC" }, Ran);
        // ForceDefaultPrompt on c turns on the tape's forced progression, and click input stays
        // uninitialized until c's interaction begins.
        Assert.True(tape.ForceProgression);
        Assert.False(ClickInput.Instance.initialized);

        // A further 1.6 s reaches c's interaction point. Its interaction events run last, click
        // input initializes, and with forced progression only the default prompt, Yes, is spawned
        // while No is left out.
        Engine.Run(1.6f);
        Assert.Equal("interactC", Ran.Last());
        Assert.True(ClickInput.Instance.initialized);
        Assert.NotNull(Spawned("Yes"));
        Assert.Null(Spawned("No"));

        // A null scene is refused with a log message, and the current scene stays c.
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
        // The handler keeps the first value of every signal the input event receives, so the test
        // can count signals and check what they carry.
        s.InputTapeEvent.onReceiveSignal = (e, signal) => values.Add(signal.values[0]);
        s.DefaultClickPrompt = ClickOption("Door", 0, t, Tracked("opened"));
        TapeComponent tape = Tape("Tape1", s);
        Insert(tape);

        tape.AcceptPrompt(s.DefaultClickPrompt);
        Assert.True(Logged("Interaction ClickPrompt accepted but interaction hasn't been initalized!"));
        Assert.Same(s, tape.CurrentScene);

        Engine.Run(4);
        // Pausing removes the TV as the player's current interactable, so the later AcceptPrompt
        // is refused and no prompt events run.
        Engine.ClickUI(PlayerCam.PauseButton.gameObject);
        Engine.Run(1);
        tape.AcceptPrompt(s.DefaultClickPrompt);
        Assert.True(Logged("Completed Scene while current interactable wasn't the TV!"));
        Assert.Empty(Ran);

        // Clicking the TV resumes. One click on Door is expected to send three signals to the
        // input event, each carrying the prompt name, then run the prompt's own event and start
        // its next scene, t.
        Click(Tv.InteractClickable);
        Engine.Run(1);
        Click(Spawned("Door"));
        Assert.Equal(new[] { "Door", "Door", "Door" }, values);
        Assert.Equal(new[] { "opened" }, Ran);
        Assert.Same(t, tape.CurrentScene);

        // t's auto prompt has neither a next scene nor end tape, so reaching it only logs and the
        // tape stays on t.
        Engine.Run(2);
        Assert.True(Logged("Default prompt was accepted, but it dosen't have Next Scene set or End Tape enabled!"));
        Assert.Same(t, tape.CurrentScene);
    }

    [Fact]
    public void FailingPlaysFailureClipsThenForcesOrTakesFailurePrompt()
    {
        BuildTv();
        // s has two failure clips and the default failure action; s2 sets a different action, one
        // clip and a failure prompt leading to x; x has no failure clips at all.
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

        // Each wrong click on s plays the next failure clip. After the second and last clip the
        // tape forces progression, so once that clip ends only Right is spawned.
        Click(Spawned("Wrong"));
        Assert.Same(s.FailureVideos[0], Videos.currentVideo);
        Engine.Run(1);
        Click(Spawned("Wrong"));
        Assert.Same(s.FailureVideos[1], Videos.currentVideo);
        Assert.True(tape.ForceProgression);
        Engine.Run(1);
        Assert.Null(Spawned("Wrong"));

        // On s2, one wrong click plays its single failure clip; the next wrong click, with no
        // clips left, takes the failure prompt to x instead of forcing progression.
        Click(Spawned("Right"));
        Engine.Run(2);
        Click(Spawned("Wrong"));
        Assert.Same(s2.FailureVideos[0], Videos.currentVideo);
        Engine.Run(1);
        Click(Spawned("Wrong"));
        Assert.Same(x, tape.CurrentScene);

        // Failing x, which has no failure clips, only logs, and the video afterwards is x's intro.
        Engine.Run(2);
        Click(Spawned("Wrong"));
        Assert.True(Logged("Failed scene, but current scene dosen't have any failure clips!: X"));
        Assert.Same(x.IntroVideo, Videos.currentVideo);
    }

    [Fact]
    public void TimeoutCountsUnpausedTimeOnceThenTakesTimeoutPrompt()
    {
        BuildTv();
        SceneData s = Scene("S", InteractionMode.Click), t = Scene("T", InteractionMode.Click), u = Scene("U");
        (s.UseInteractionTimeout, s.TimeoutTime, s.TimoutInputPrompt) = (true, 2, Prompt<InputPrompt>(t));
        (t.UseInteractionTimeout, t.TimeoutTime, t.TimoutInputPrompt) = (true, 1, Prompt<InputPrompt>(u));
        // s times out after 2 s to t, and t after 1 s to u; the handler counts how often the tape
        // raises TapeSceneTimedOut.
        s.DefaultClickPrompt = ClickOption("Yes", 0);
        t.DefaultClickPrompt = ClickOption("Yes", 0);
        TapeComponent tape = Tape("Tape1", s);
        int timeouts = 0;
        tape.TapeSceneTimedOut += () => timeouts++;
        Insert(tape);
        Engine.Run(2.5f);
        Assert.NotNull(Spawned("Yes"));

        // The 3 s spent paused is longer than s's 2 s timeout, yet s is still current, so paused
        // time is not counted; after resuming, 1.5 s more is enough to time out to t.
        Engine.ClickUI(PlayerCam.PauseButton.gameObject);
        Engine.Run(3);
        Assert.Same(s, tape.CurrentScene);
        Click(Tv.InteractClickable);
        Engine.Run(1.5f);
        Assert.Same(t, tape.CurrentScene);
        Assert.Equal(1, timeouts);

        // t then times out to u, but the counter stays at 1: the event is expected once for the
        // tape, not once per timeout.
        Engine.Run(3);
        Assert.Same(u, tape.CurrentScene);
        Assert.Equal(1, timeouts);

        // After 3 s on s the scene is replaced with u; 1.5 s later the tape is still on u, so no
        // timeout pending from s carries over to the replacement.
        tape.PlayScene(s);
        Engine.Run(3);
        tape.ReplaceCurrentScene(u);
        Engine.Run(1.5f);
        Assert.Same(u, tape.CurrentScene);
    }

    [Fact]
    public void ClickPromptsSpawnUnderCameraAndClickOneAcceptsIt()
    {
        BuildTv();
        Make<PauseMenu>();
        SceneData s = Scene("S", InteractionMode.Click), t = Scene("T");
        s.DefaultClickPrompt = ClickOption("Yes", 0);
        s.OtherClickPrompts = new[] { ClickOption("No", .3f, t) };
        GameObject noPrefab = s.OtherClickPrompts[0].ClickPromptPrefab;
        // The No prefab is inactive while the Animator and ClickInputObject are added, so their
        // Awake runs on SetActive(true), after the controller and clip are assigned.
        noPrefab.SetActive(false);
        noPrefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("Wobble") } };
        noPrefab.AddComponent<ClickInputObject>().animationClip = Clip("Wobble");
        noPrefab.SetActive(true);
        TapeComponent tape = Tape("Tape1", s);
        Insert(tape);
        var stray = new GameObject("Stray");
        // A selection that arrives before click input is initialized is refused with a log
        // message.
        ClickInput.Instance.Event_ClickPromptSelected(stray);
        Assert.True(Logged("Click input received for Stray while not initalized!"));

        Engine.Run(1.5f);
        Assert.True(Cursor.visible);
        // After 1.5 s the cursor is visible and the prompts are spawned with the player camera as
        // their grandparent.
        ClickableObject yes = Spawned("Yes"), no = Spawned("No");
        Assert.Same(PlayerCam.Cam.transform, yes.transform.parent.parent);
        Animator wobble = no.GetComponentInParent<Animator>();
        // Two presses of pause: the first stops the spawned prompt's Animator (speed 0), and the
        // second restores speed 1.
        foreach (float speed in new[] { 0f, 1f })
        {
            PressPause();
            Assert.Equal(speed, wobble.speed);
        }

        // Selecting an object that matches no prompt prefab, twice, produces both the
        // unmatched-prefab message and the already-clicked message.
        ClickInput.Instance.Event_ClickPromptSelected(stray);
        ClickInput.Instance.Event_ClickPromptSelected(stray);
        Assert.True(Logged("Click Prompt Stray was clicked but it dosen't corrospond to any of the click prompt prefabs"));
        Assert.True(Logged("Clicked a clickable (Stray) that had already been clicked!"));
        // Clicking No accepts that prompt: every spawned prompt is removed and its next scene, t,
        // starts.
        Click(no);
        Assert.Null(Spawned("Yes"));
        Assert.Null(Spawned("No"));
        Assert.Same(t, tape.CurrentScene);
    }

    [Fact]
    public void PauseButtonPausesTvAndClickingTvResumes()
    {
        BuildTv();
        SceneData s = Scene("S", InteractionMode.Click, 4);
        s.DefaultClickPrompt = ClickOption("Yes", 0);
        TapeComponent tape = Tape("Tape1", s);
        int paused = 0, resumed = 0;
        Tv.onPauseTV += () => paused++;
        Tv.onUnPauseTV += () => resumed++;
        Insert(tape);
        Engine.Run(3.5f);

        // Pause and resume each raise their TV event exactly once, and prompts removed on pause
        // are spawned again on resume.
        Engine.ClickUI(PlayerCam.PauseButton.gameObject);
        Engine.Run(.5f);
        Assert.True(Tv.TVIsPaused);
        Assert.True(Tv.PauseOverlay.gameObject.activeSelf);
        Assert.True(Videos.VideoPlayer.isPaused);
        Assert.Null(Spawned("Yes"));
        Assert.Null(Player.CurrentInteractable);
        Assert.Equal((1, 0), (paused, resumed));

        Click(Tv.InteractClickable);
        Engine.Run(.5f);
        Assert.False(Tv.TVIsPaused);
        Assert.False(Tv.PauseOverlay.gameObject.activeSelf);
        Assert.True(Videos.VideoPlayer.isPlaying);
        Assert.NotNull(Spawned("Yes"));
        Assert.Equal((1, 1), (paused, resumed));

        // After DisablePauseTapeEvent runs, the pause button no longer pauses. The overlay briefly
        // shows its Fail material while the TV keeps playing and stays the interactable; within
        // 0.6 s the overlay hides and returns to the Paused material.
        Tv.DisablePauseTapeEvent.Run();
        Engine.ClickUI(PlayerCam.PauseButton.gameObject);
        Assert.Equal("Fail", Tv.PauseOverlay.sharedMaterial.name);
        Assert.True(Tv.PauseOverlay.gameObject.activeSelf);
        Assert.False(Tv.TVIsPaused);
        Assert.Same(Tv, Player.CurrentInteractable);
        Engine.Run(.6f);
        Assert.False(Tv.PauseOverlay.gameObject.activeSelf);
        Assert.Equal("Paused", Tv.PauseOverlay.sharedMaterial.name);
    }

    [Fact]
    public void CompletingTapeEjectsDropsAndRemembersIt()
    {
        BuildTv();
        // The manager gets empty secret and mixtape lists, an episode-1 setup event and a continue
        // point at (2, 1, 1), under which the ejected tape's respawn position is parented.
        TapeManager manager = Make<TapeManager>(setup: m =>
        {
            (m.SecretTapes, m.Mixtapes) = (new HoldableObject[0], new HoldableObject[0]);
            m.SetupEpisode1TapeEvent = Event("Episode1");
            m.ContinueTapeTransform = Point("Continue", new Vector3(2, 1, 1));
        });
        SceneData a = Scene("A"), b = Scene("B");
        // Both auto prompts end the tape instead of naming a next scene, and Tape1 becomes
        // unusable once ejected.
        a.AutoInputPrompt.EndTape = b.AutoInputPrompt.EndTape = true;
        a.SceneEndEvents = new[] { Tracked("endA") };
        TapeComponent tape = Tape("Tape1", a, t => t.unusableAfterEject = true);
        Insert(tape);
        // 1.5 s after insertion, a has ended: its end events ran, the TV falls back to its blue
        // screen video, and the save file now holds the string A_Intro.
        Engine.Run(1.5f);
        Assert.Equal(new[] { "endA" }, Ran);
        Assert.Null(tape.CurrentScene);
        Assert.Same(Tv.BlueScreenVideo, Videos.currentVideo);
        Assert.Same(manager.ContinueTapeTransform, tape.GetComponent<HoldableObject>().overrideRespawnPosition.parent);
        Assert.Contains("\"A_Intro\"", System.IO.File.ReadAllText(DataPath + "/save.sav"));

        // Ejection finishes a second later, leaving the tape unparented, unclickable and no longer
        // the interactable; 3.5 s after that the unusable tape is deactivated.
        Engine.Run(1);
        Assert.Null(Tv.CurrentTape);
        Assert.Null(tape.transform.parent);
        Assert.False(tape.GetComponent<ClickableObject>().CanClick);
        Assert.Null(Player.CurrentInteractable);
        Engine.Run(3.5f);
        Assert.False(tape.gameObject.activeSelf);

        TapeComponent shot = Tape("Tape3", Scene("C", seconds: 10));
        Insert(shot);
        // EjectTape(true) on a tape still playing its 10 s scene ejects it anyway, and 0.6 s later
        // it moves along negative z faster than 5 units per second.
        Tv.EjectTape(true);
        Engine.Run(.6f);
        Assert.Null(Tv.CurrentTape);
        Assert.True(shot.GetComponent<Rigidbody>().velocity.z < -5);

        // With DisableEject set, completing the tape plays the VCR's FailEject state instead. The
        // tape stays in the TV at the camera animation point, the fail-eject flag has been
        // consumed, and no respawn override is set.
        TapeComponent stuck = Tape("Tape2", b, t => t.DisableEject = true);
        manager.Mixtapes = new[] { stuck.GetComponent<HoldableObject>() };
        Insert(stuck);
        Engine.Run(1.5f);
        Assert.Same(stuck, Tv.CurrentTape);
        Assert.Same(Tv.CameraTapeAnimTransform, stuck.transform.parent);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("FailEject"));
        Assert.False(stuck.playFailEjectAnimation);
        Assert.Null(stuck.GetComponent<HoldableObject>().overrideRespawnPosition);
        Assert.Null(Player.CurrentInteractable);

        // A tape that was never inserted has no TV to eject from, so CompleteTape only logs.
        Tape("Loose", a).CompleteTape();
        Assert.True(Logged("CurrentTV on tape Loose is null! Can't eject tape!"));
    }

    [Fact]
    public void GetUpAnswersByPropEmptyHandsOrAnyHeldObject()
    {
        BuildTv();
        GetUpPromptData key = ScriptableObject.CreateInstance<GetUpPromptData>(), cup = ScriptableObject.CreateInstance<GetUpPromptData>(), bell = ScriptableObject.CreateInstance<GetUpPromptData>();
        SceneData g1 = Scene("G1", InteractionMode.GetUp), g2 = Scene("G2", InteractionMode.GetUp), e = Scene("E", InteractionMode.GetUp), f = Scene("F");
        (g1.UseInteractionTimeout, g1.TimeoutTime, g1.TimoutInputPrompt) = (true, 2, Prompt<InputPrompt>(f));
        // g1 needs the key's prompt data to reach g2 and times out to f after 2 s; e accepts any
        // input, and its prompt leads to f.
        g1.DefaultGetUpPrompt = new GetUpPrompt { data = key, NextScene = g2, EventsOnInput = new TapeEvent[0] };
        g1.FailureVideos = new[] { Video("Fail", 1) };
        g1.BarkVideos = new[] { Video("Bark1", 1), Video("Bark2", 1) };
        g2.DefaultGetUpPrompt.NextScene = e;
        g2.InputTapeEvent = Event("Input");
        var values = new List<string>();
        g2.InputTapeEvent.onReceiveSignal = (ev, signal) => values.Add(signal.values[0]);
        e.allowAnyInput = true;
        e.DefaultGetUpPrompt = new GetUpPrompt { data = bell, NextScene = f, EventsOnInput = new TapeEvent[0] };
        GetUpAnswerOverride answer = Make<GetUpAnswerOverride>();
        GetUpProp keyProp = null, cupProp = null;
        // Key and Cup carry GetUpProp data, and Key hides itself when presented; Book is a
        // holdable with no prompt data.
        Holdable("Key", new Vector3(.6f, 1.4f, 1.5f), go => (keyProp = go.AddComponent<GetUpProp>()).promptData = key);
        Holdable("Cup", new Vector3(.9f, 1.4f, 1.5f), go => (cupProp = go.AddComponent<GetUpProp>()).promptData = cup);
        keyProp.hideOnPresent = true;
        HoldableObject book = Holdable("Book", new Vector3(1.2f, 1.4f, 1.5f)).AddComponent<HoldableObject>();
        TapeComponent tape = Tape("Tape1", g1);
        Insert(tape);

        // While waiting for get-up input, the player is away from the TV and the TV plays bark
        // clips between replays of the intro: Bark1 at 1.5 s, the intro again 1.2 s later, then
        // Bark2 after a further 10 s.
        Engine.Run(1.5f);
        Assert.True(GetUpInput.Instance.AwaitingInput);
        Assert.Null(Player.CurrentInteractable);
        Assert.Same(g1.BarkVideos[0], Videos.currentVideo);
        Engine.Run(1.2f);
        Assert.Same(g1.IntroVideo, Videos.currentVideo);
        Engine.Run(10);
        Assert.Same(g1.BarkVideos[1], Videos.currentVideo);
        Assert.Same(g1, tape.CurrentScene);

        // Presenting the cup, whose data matches no prompt, plays the failure clip and takes the
        // cup from the player's hands; 1.5 s later the TV is waiting for input again.
        Click(cupProp);
        Click(Tv.InteractClickable);
        Engine.Run(.5f);
        Assert.Same(g1.FailureVideos[0], Videos.currentVideo);
        Assert.Null(Player.HeldObject);
        Engine.Run(1.5f);
        Assert.True(GetUpInput.Instance.AwaitingInput);
        // The key matches g1's default prompt, so g2 starts and the key hides itself.
        Click(keyProp);
        Click(Tv.InteractClickable);
        Engine.Run(.5f);
        Assert.Same(g2, tape.CurrentScene);
        Assert.False(keyProp.gameObject.activeSelf);

        while (!GetUpInput.Instance.AwaitingInput) Engine.Frame();
        // Frames are stepped until g2 awaits input. g2 allows null input, and the book, which
        // carries no prompt data, is accepted, reaching e with a single empty value sent to g2's
        // input event.
        Assert.True(Videos.VideoPlayer.isPlaying);
        Assert.True(GetUpInput.Instance.AllowNullInput);
        Engine.Run(.5f);
        Click(book);
        Click(Tv.InteractClickable);
        Engine.Run(.5f);
        Assert.Same(e, tape.CurrentScene);
        Assert.Equal(new[] { "" }, values);

        // The answer override is set to the cup's data; because e allows any input, clicking the
        // TV with empty hands moves on to f.
        answer.SetActive(true);
        answer.SetPromptData(cup);
        Engine.Run(2);
        Click(Tv.InteractClickable);
        Engine.Run(.5f);
        Assert.Same(f, tape.CurrentScene);
    }

    [Fact]
    public void InsertingPauseButtonSavesItAndTvRestoresIt()
    {
        // The save starts with UnlockedPause false, so in the first room the button is loose and
        // not inserted.
        System.IO.File.WriteAllText(DataPath + "/save.sav", "{\"variables\":[{\"name\":\"UnlockedPause\",\"value\":\"False\"}]}");
        PauseButton button = null;
        GameObject wire = null;
        // Room builds the TV with a wire object and a pause-button holdable that has an extra
        // clickable child. It runs twice so the second build reads what the first wrote to the
        // save.
        void Room() => BuildTv(t =>
        {
            wire = t.WireObj = new GameObject("Wire");
            t.PauseButtonHoldable = button = Holdable("PauseButton", new Vector3(.6f, 1.4f, 1.5f), go =>
            {
                var extra = new GameObject("Extra");
                extra.transform.SetParent(go.transform, false);
                extra.AddComponent<BoxCollider>();
                go.AddComponent<PauseButton>().AdditionalClickable = extra.AddComponent<ClickableObject>();
            }).GetComponent<PauseButton>();
        });
        Room();
        Assert.False(button.InsertedInTV);

        // Inserting the button writes UnlockedPause as True to the save file and seats the button
        // at the TV's pause animation point with zero local offset.
        Click(button);
        Click(Tv.InteractClickable);
        Assert.Contains("{\"name\":\"UnlockedPause\",\"value\":\"True\"}", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        Assert.True(Tv.PauseUnlocked);
        Assert.False(wire.activeSelf);
        Assert.Null(Player.HeldObject);
        Assert.Same(Tv.PauseButtonAnimTransform, button.transform.parent);
        Assert.Equal(Vector3.zero, button.transform.localPosition);
        Assert.False(button.AdditionalClickable.gameObject.activeSelf);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("PauseAdded"));

        // After the engine reset the same data path is set again, so the rebuilt room loads the
        // saved unlock: the button starts inserted and PauseAdded is already at its end.
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        Room();
        Assert.True(button.InsertedInTV);
        Assert.False(wire.activeSelf);
        Assert.Same(Tv.PauseButtonAnimTransform, button.transform.parent);
        Assert.False(button.AdditionalClickable.gameObject.activeSelf);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
    }

    [Fact]
    public void TapeMarksItselfWatchedSwapsScenesAndHidesOnEvent()
    {
        BuildTv();
        TapeEvent watched = Event("Watched"), gone = Event("Gone");
        SceneData a = Scene("A", seconds: 6), b = Scene("B"), c = Scene("C"), d = Scene("D", seconds: 6);
        TapeComponent tape = Tape("Tape1", a, t => { t.addWatchedTapeEvents.Add(watched); t.DisableOnEvents = new[] { gone }; });
        // Running an event from addWatchedTapeEvents adds the tape's name to the save's
        // WatchedTapes.
        watched.Run();
        Assert.Contains("Tape1", Save.Data.WatchedTapes);

        // Adding the same pair twice is refused with a log; adding b with d afterwards wins over b
        // with c, since d is what plays below.
        tape.AddReplacementScene(b, c);
        tape.AddReplacementScene(b, c);
        Assert.True(Logged("Scene replacement already exists B with C"));
        tape.AddReplacementScene(b, d);
        Insert(tape);
        Engine.Run(2);
        double at = Videos.VideoPlayer.time;
        // ReplaceCurrentScene with true takes effect two frames later, not at once, and d's intro
        // resumes near the time a had reached, within -0.05 to +0.1 s.
        tape.ReplaceCurrentScene(b, true);
        Assert.Same(a, tape.CurrentScene);
        Engine.Frame();
        Engine.Frame();
        Assert.Same(d, tape.CurrentScene);
        Assert.Same(d.IntroVideo, Videos.currentVideo);
        Assert.InRange(Videos.VideoPlayer.time, at - .05, at + .1);

        // Running any event in DisableOnEvents deactivates the tape.
        gone.Run();
        Assert.False(tape.gameObject.activeSelf);
    }

    [Fact]
    public void CenteringTvMovesItSwapsWiresAndSaves()
    {
        GameObject centerWire = new GameObject("CenterWire"), offsetWire = new GameObject("OffsetWire");
        BuildTv(t =>
        {
            t.centerPosition = Point("Center", new Vector3(0, 1.6f, 3));
            t.offsetPosition = Point("Offset", new Vector3(1, 1.6f, 3.5f));
            (t.centerWires, t.offsetWires) = (new List<GameObject> { centerWire }, new List<GameObject> { offsetWire });
        });

        // Centering moves the TV to the center point, shows only the center wires and saves
        // TVCentered as true.
        Tv.SetPositionCentered(true);
        Assert.Equal(new Vector3(0, 1.6f, 3), Tv.transform.position);
        Assert.True(centerWire.activeSelf);
        Assert.False(offsetWire.activeSelf);
        Assert.True(Save.Data.GetBool(TalmeRa.Dorvodor.SecondGame.SaveVariables.TVCentered));

        // With the second argument false, the TV and wires switch to the offset set, but the saved
        // flag is left as true.
        Tv.SetPositionCentered(false, false);
        Assert.Equal(new Vector3(1, 1.6f, 3.5f), Tv.transform.position);
        Assert.False(centerWire.activeSelf);
        Assert.True(offsetWire.activeSelf);
        Assert.True(Save.Data.GetBool(TalmeRa.Dorvodor.SecondGame.SaveVariables.TVCentered));
    }
}
