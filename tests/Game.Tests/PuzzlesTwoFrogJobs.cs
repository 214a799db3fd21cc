using System.Collections.Generic;
using Steamworks.Data;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoFrogJobs : EngineTest, System.IDisposable
{
    void System.IDisposable.Dispose() { Dump(); base.Dispose(); }

    TapeEvent enabledEvent, swapEvent, resetEvent, liverEvent, heartEvent;
    GameObject liverSet, heartSet;
    Frog frog;
    Scalpel scalpel;
    FrogOrganSocket socket;
    TapeComponent tvTape, swapTape;
    Terrarium terrarium;

    /// <summary>
    /// The library with the frog tape in the TV, the frog (organ sets: liver by default, then the
    /// heart, with one socket), its scalpel and the terrarium.
    /// </summary>
    void Build(bool cutOpen = false, bool tapePlayed = false)
    {
        Library("Frog");
        (enabledEvent, swapEvent, resetEvent, liverEvent, heartEvent) = (Ev("EnableFrog"), Ev("SwapFrogTape"), Ev("ResetFrog"), Ev("LiverSet"), Ev("HeartSet"));
        tvTape = Tape("FrogTape", new Vector3(-1.5f, 0.7f, 2.3f), Scene("Ep4"));
        swapTape = Tape("SwapTape", new Vector3(5, 0, 5));
        swapTape.gameObject.SetActive(false);
        scalpel = Prop<Scalpel>("Scalpel", new Vector3(0.6f, 1.2f, 1.5f));
        scalpel.gameObject.SetActive(false);
        terrarium = Add<Terrarium>("Terrarium", new Vector3(2, 1, 3), setup: t =>
        {
            t.clickable = Add<ClickableObject>("TerrariumInside", new Vector3(2, 1, 3));
            t.trainPiece = Prop<HoldableObject>("TrainPiece", new Vector3(2, 1, 3));
            t.lid = Go("Lid", new Vector3(2, 1.3f, 3));
            t.frog = Go("TerrariumFrog", new Vector3(2, 1, 3));
            t.openLidPosition = Go("LidOpen", new Vector3(2.5f, 1.5f, 3)).transform;
        });

        var go = Go("Frog", new Vector3(0, 1.2f, 1.5f), active: false);
        frog = go.AddComponent<Frog>();
        frog.InteractClickable = Add<ClickableObject>("FrogClickable", go.transform.position, go.transform);
        frog.AdditionalInteractClickables = new ClickableObject[0];
        frog.CameraZoomTransform = Go("FrogZoom", new Vector3(0, 1.5f, 0.8f), go.transform).transform;
        frog.container = Go("Container", parent: go.transform, active: false);
        frog.cover = Go("Cover", parent: go.transform);
        frog.scalpel = scalpel.gameObject;
        frog.animator = Animator(go);
        frog.cutToTVDelay = 0.3f;
        frog.isCutOpen = cutOpen;
        frog.playTapeOnOpen = !tapePlayed;
        frog.sceneDataOnCutOpen = Scene("CutOpen");
        frog.swapTape = swapTape;
        frog.previousTape = Tape("Ep3Tape", new Vector3(4, 0, 4)).GetComponent<TapeComponent>();
        frog.swapTapeEvent = swapEvent;
        frog.resetFrogTapeEvent = resetEvent;
        frog.enabledFrogTapeEvent = enabledEvent;
        frog.openFrogSfx = Sfx("event:/frog/open");
        frog.croakSfx = Sfx("event:/frog/croak");
        frog.dieSfx = Sfx("event:/frog/die");
        frog.monsterSightingCutscene = Cutscene("event:/monster");
        liverSet = Go("LiverSet", parent: go.transform);
        heartSet = Go("HeartSet", parent: go.transform, active: false);
        frog.organSets = new List<OrganSet>
        {
            new OrganSet { gameObject = liverSet, enableEvents = new List<TapeEvent> { liverEvent } },
            new OrganSet { gameObject = heartSet, enableEvents = new List<TapeEvent> { heartEvent } },
        };
        socket = Add<FrogOrganSocket>("HeartSocket", new Vector3(0, 1.2f, 1.5f), heartSet.transform, s =>
        {
            s.frog = frog;
            for (int i = 0; i < 2; i++)
            {
                var gut = Add<ClickableObject>("Gut" + i, new Vector3(0.12f * i - 0.06f, 1.23f, 1.5f), s.transform);
                gut.gameObject.AddComponent<SkinnedMeshRenderer>();
                gut.GetComponent<BoxCollider>().size = Vector3.one * 0.04f;
                s.guts.Add(gut);
            }
            Add<BoxCollider>("Belly", new Vector3(0, 1.2f, 1.5f), s.transform).size = new Vector3(0.2f, 0.02f, 0.2f);
            s.organ = Prop<GetUpProp>("Heart", new Vector3(0, 1.25f, 1.5f), o => o.GetComponent<BoxCollider>().size = Vector3.one * 0.05f, s.transform);
            s.tetherLength = 0.05f;
            s.maxTetherLength = 0.1f;
            s.tetherBreakLength = 0.2f;
            s.releaseZoomOutDelay = 0.1f;
            s.cutGutSfx = Sfx("event:/frog/cut");
            s.snapSfx = Sfx("event:/frog/snap");
        });
        frog.heartSocket = socket;
        go.SetActive(true);
        Done();
        InsertTape(tvTape);
    }

    [Fact]
    public void FrogShownThenCutOpenWithTheScalpelPlaysTheCutOpenScene()
    {
        Build();
        Prop<HoldableObject>("Book", new Vector3(-0.6f, 1.2f, 1.5f));
        enabledEvent.Run();
        Engine.Frame();
        Assert.True(frog.container.activeSelf);
        Assert.True(scalpel.gameObject.activeSelf);
        Assert.True(Playing("event:/frog/croak"));
        Assert.True(Save.GetBool(SaveVariables.TerrariumOpened));
        Assert.Equal(new Vector3(2.5f, 1.5f, 3), terrarium.lid.transform.position);

        // Holding another item: the frog cannot be clicked.
        Click(GameObject.Find("Book").GetComponent<ClickableObject>());
        Assert.False(frog.InteractClickable.CanClick);
        Click(frog);
        Assert.Null(PlayerInputController.Instance.CurrentInteractable);
        Click(null, 1.5f); // drops the book

        // No scalpel: the camera zooms in and nothing is cut.
        Click(frog, 1f);
        Assert.Equal(frog, PlayerInputController.Instance.CurrentInteractable);
        Assert.True(frog.cover.activeSelf);
        Engine.ClickUI(PlayerCamera.Instance.BackButton.gameObject);
        Engine.Run(1f);
        Assert.Null(PlayerInputController.Instance.CurrentInteractable);

        Click(scalpel);
        Assert.Equal(scalpel, PlayerInputController.Instance.HeldObject);
        Click(frog, 1f);
        Assert.True(frog.isCutOpen);
        Assert.False(scalpel.gameObject.activeSelf);
        Assert.True(Save.GetBool(SaveVariables.HasScalpel));
        Assert.True(frog.animator.GetBool("Open"));
        Assert.False(frog.cover.activeSelf);
        Engine.Run(2.5f);
        Assert.Equal(TV.Instance, PlayerInputController.Instance.CurrentInteractable);
        Assert.Equal(frog.sceneDataOnCutOpen, tvTape.CurrentScene);
    }

    [Fact]
    public void HeartSetGutsCutAndHeartPulledPastItsTetherSnapsIntoTheHand()
    {
        Build(cutOpen: true, tapePlayed: true);
        heartEvent.Run();
        Assert.True(heartSet.activeSelf);
        Assert.False(liverSet.activeSelf);
        Assert.True(frog.animator.GetBool("Heart"));

        Click(frog, 1f);
        Assert.True(socket.guts[0].CanClick);
        Click(socket.guts[0]);
        Assert.Equal(100, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        Assert.True(Playing("event:/frog/cut"));
        Assert.False(socket.popped);
        Click(socket.guts[1]);
        Assert.True(socket.popped);

        Press(socket.organ);
        DragTo(socket.organ.transform.position + new Vector3(0.3f, 0.3f, 0));
        Assert.True(socket.released);
        Assert.True(Playing("event:/frog/snap"));
        Release();
        Engine.Run(1.5f);
        Assert.Equal(socket.organ, PlayerInputController.Instance.HeldObject);
        Assert.Null(PlayerInputController.Instance.CurrentInteractable);
        Assert.True(frog.animator.GetBool("Die"));
        Assert.True(Playing("event:/frog/die"));

        resetEvent.Run();
        Assert.True(liverSet.activeSelf);
        Assert.False(heartSet.activeSelf);
        Assert.False(socket.released || socket.popped);
        Assert.Equal(0, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        Assert.False(frog.animator.GetBool("Heart"));
    }

    [Fact]
    public void SwapTapeEventAfterZoomingOutOfTheTvCompletesTheFrog()
    {
        Build(cutOpen: true);
        Click(frog, 3f); // zooms in, back out, then in on the TV playing the cut-open scene
        Assert.Equal(TV.Instance, PlayerInputController.Instance.CurrentInteractable);
        swapEvent.Run();
        Engine.ClickUI(PlayerCamera.Instance.PauseButton.gameObject);
        Engine.Run(1f);
        Assert.False(frog.previousTape.gameObject.activeSelf);
        Engine.Run(1f);
        Assert.False(tvTape.gameObject.activeSelf);
        Assert.Null(TV.Instance.CurrentTape);
        Assert.True(swapTape.gameObject.activeSelf);
        Assert.False(swapTape.GetComponent<Rigidbody>().isKinematic);
        Assert.True(new Achievement("FROG_ACHIEVEMENT_1_8").State);
        Assert.True(Save.CurrentPuzzleSolved);
        Assert.True(Save.PuzzleIsSolved("Frog"));
        Assert.True(Save.GetBool(SaveVariables.CompletedFrog));
        Assert.Contains("CompletedFrog", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        Assert.False(socket.organ.gameObject.activeSelf);
        Assert.False(frog.InteractClickable.gameObject.activeSelf);
    }
}
