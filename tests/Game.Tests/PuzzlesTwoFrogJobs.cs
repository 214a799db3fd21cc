using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoFrogJobs : EngineTest
{
    TapeEvent enabledEvent, swapEvent, resetEvent, heartEvent;
    GameObject liverSet, heartSet;
    Frog frog;
    Scalpel scalpel;
    FrogOrganSocket socket;
    TapeComponent tvTape, swapTape;

    /// <summary>The frog tape in the TV, the frog (organ sets: liver, then the heart with its socket), its scalpel, the terrarium.</summary>
    void Build(bool cutOpen = false, bool tapePlayed = false)
    {
        Library("Frog");
        (enabledEvent, swapEvent, resetEvent, heartEvent) = (Ev("EnableFrog"), Ev("SwapFrogTape"), Ev("ResetFrog"), Ev("HeartSet"));
        (tvTape, swapTape) = (Tape("FrogTape", Vector3.zero, Scene("Ep4")), Tape("SwapTape", new Vector3(5, 0, 5)));
        swapTape.gameObject.SetActive(false);
        scalpel = Prop<Scalpel>("Scalpel", new Vector3(0.6f, 1.2f, 1.5f), active: false);
        Add<Terrarium>("Terrarium", new Vector3(2, 1, 3), setup: t => (t.clickable, t.trainPiece, t.lid, t.frog, t.openLidPosition) =
            (Add<ClickableObject>("Inside", new Vector3(2, 1, 3)), Prop<HoldableObject>("Piece", new Vector3(2, 1, 3)), Go("Lid"), Go("TerrariumFrog"), Go("LidOpen", new Vector3(2.5f, 1.5f, 3)).transform));

        GameObject go = Go("Frog", new Vector3(0, 1.2f, 1.5f), active: false);
        frog = go.AddComponent<Frog>();
        (frog.InteractClickable, frog.AdditionalInteractClickables) = (Add<ClickableObject>("FrogClickable", go.transform.position, go.transform), new ClickableObject[0]);
        frog.CameraZoomTransform = Go("FrogZoom", new Vector3(0, 1.5f, 0.8f), go.transform).transform;
        (frog.container, frog.cover, frog.scalpel, frog.animator) = (Go("Container", parent: go.transform, active: false), Go("Cover", parent: go.transform), scalpel.gameObject, Animator(go));
        (frog.cutToTVDelay, frog.isCutOpen, frog.playTapeOnOpen, frog.sceneDataOnCutOpen) = (0.3f, cutOpen, !tapePlayed, Scene("CutOpen"));
        (frog.swapTape, frog.previousTape, frog.monsterSightingCutscene) = (swapTape, Tape("Ep3Tape", new Vector3(4, 0, 4)), Cutscene("event:/monster"));
        (frog.swapTapeEvent, frog.resetFrogTapeEvent, frog.enabledFrogTapeEvent) = (swapEvent, resetEvent, enabledEvent);
        (frog.openFrogSfx, frog.croakSfx, frog.dieSfx) = (Sfx("event:/frog/open"), Sfx("event:/frog/croak"), Sfx("event:/frog/die"));
        (liverSet, heartSet) = (Go("LiverSet", parent: go.transform), Go("HeartSet", parent: go.transform, active: false));
        frog.organSets = new List<OrganSet>
        {
            new OrganSet { gameObject = liverSet, enableEvents = new List<TapeEvent> { Ev("LiverSet") } },
            new OrganSet { gameObject = heartSet, enableEvents = new List<TapeEvent> { heartEvent } },
        };
        frog.heartSocket = socket = Add<FrogOrganSocket>("HeartSocket", go.transform.position, heartSet.transform, s =>
        {
            for (int i = 0; i < 2; i++)
                s.guts.Add(Add<ClickableObject>("Gut" + i, new Vector3(0.12f * i - 0.06f, 1.23f, 1.5f), s.transform, g => g.gameObject.AddComponent<SkinnedMeshRenderer>(), size: 0.04f));
            Add<BoxCollider>("Belly", new Vector3(0, 1.2f, 1.5f), s.transform).size = new Vector3(0.2f, 0.02f, 0.2f);
            s.organ = Prop<GetUpProp>("Heart", new Vector3(0, 1.25f, 1.5f), o => o.GetComponent<BoxCollider>().size = Vector3.one * 0.05f, s.transform);
            (s.frog, s.tetherLength, s.maxTetherLength, s.tetherBreakLength, s.releaseZoomOutDelay) = (frog, 0.05f, 0.1f, 0.2f, 0.1f);
            (s.cutGutSfx, s.snapSfx) = (Sfx("event:/frog/cut"), Sfx("event:/frog/snap"));
        });
        go.SetActive(true);
        Done();
        InsertTape(tvTape);
    }

    [Fact]
    public void FrogShownThenCutOpenWithTheScalpelPlaysTheCutOpenScene()
    {
        Build();
        var book = Prop<HoldableObject>("Book", new Vector3(-0.6f, 1.2f, 1.5f));
        enabledEvent.Run();
        Engine.Frame();
        Assert.True(frog.container.activeSelf && scalpel.gameObject.activeSelf && Playing("event:/frog/croak"));
        Assert.True(Save.GetBool(SaveVariables.TerrariumOpened));
        Assert.Equal(new Vector3(2.5f, 1.5f, 3), Terrarium.Instance.lid.transform.position);

        Click(book); // holding another item: the frog cannot be clicked
        Assert.False(frog.InteractClickable.CanClick);
        Click(frog);
        Assert.Null(Zoomed);
        Click(null, 1.5f); // drops the book

        Click(frog, 1f); // no scalpel: only the zoom
        Assert.Equal(frog, Zoomed);
        Assert.True(frog.cover.activeSelf);
        UI(PlayerCamera.Instance.BackButton, 1);
        Assert.Null(Zoomed);

        Click(scalpel);
        Assert.Equal(scalpel, Held);
        Click(frog, 1f);
        Assert.True(frog.isCutOpen && frog.animator.GetBool("Open") && Save.GetBool(SaveVariables.HasScalpel));
        Assert.False(scalpel.gameObject.activeSelf || frog.cover.activeSelf);
        Engine.Run(2.5f);
        Assert.Equal(TV.Instance, Zoomed);
        Assert.Equal(frog.sceneDataOnCutOpen, tvTape.CurrentScene);
    }

    [Fact]
    public void HeartSetGutsCutAndHeartPulledPastItsTetherSnapsIntoTheHand()
    {
        Build(cutOpen: true, tapePlayed: true);
        heartEvent.Run();
        Assert.True(heartSet.activeSelf && !liverSet.activeSelf && frog.animator.GetBool("Heart"));

        Click(frog, 1f);
        Assert.True(socket.guts[0].CanClick);
        Click(socket.guts[0]);
        Assert.Equal(100, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        Assert.True(Playing("event:/frog/cut") && !socket.popped);
        Click(socket.guts[1]);
        Assert.True(socket.popped);

        Press(socket.organ);
        DragTo(socket.organ.transform.position + new Vector3(0.3f, 0.3f, 0));
        Assert.True(socket.released && Playing("event:/frog/snap"));
        Release();
        Engine.Run(1.5f);
        Assert.Equal(socket.organ, Held);
        Assert.Null(Zoomed);
        Assert.True(frog.animator.GetBool("Die") && Playing("event:/frog/die"));

        resetEvent.Run();
        Assert.True(liverSet.activeSelf);
        Assert.False(heartSet.activeSelf || socket.released || socket.popped || frog.animator.GetBool("Heart"));
        Assert.Equal(0, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
    }

    [Fact]
    public void SwapTapeEventAfterZoomingOutOfTheTvCompletesTheFrog()
    {
        Build(cutOpen: true);
        Click(frog, 3f); // zooms in, back out, then in on the TV playing the cut-open scene
        Assert.Equal(TV.Instance, Zoomed);
        swapEvent.Run();
        UI(PlayerCamera.Instance.PauseButton, 1);
        Assert.False(frog.previousTape.gameObject.activeSelf);
        Engine.Run(1f);
        Assert.False(tvTape.gameObject.activeSelf);
        Assert.Null(TV.Instance.CurrentTape);
        Assert.True(swapTape.gameObject.activeSelf && !swapTape.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Achieved("FROG_ACHIEVEMENT_1_8"));
        Assert.True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("Frog") && Save.GetBool(SaveVariables.CompletedFrog));
        Assert.Contains("\"CompletedFrog\",\"value\":\"True\"", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        Assert.False(socket.organ.gameObject.activeSelf || frog.InteractClickable.gameObject.activeSelf);
    }
}
