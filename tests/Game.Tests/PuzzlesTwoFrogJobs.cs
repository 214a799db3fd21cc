/*
 * Tests the frog dissection puzzle. Build puts the frog tape in the TV, hides the swap tape and
 * adds the scalpel, the terrarium and a frog with two organ sets. The liver set starts active and
 * the heart set inactive, and the heart set's socket holds the heart behind two guts. The cutOpen
 * and tapePlayed flags pick the frog's starting state. The tests go from showing the frog, through
 * cutting the guts and pulling out the heart, to the swap tape event that completes and saves the
 * puzzle.
 */
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Xunit.Assert;
using static PuzzlesTwoScene;
using static TalmeRa.Dorvodor.SecondGame.SaveVariables;

public class PuzzlesTwoFrogJobs : EngineTest
{
    TapeEvent heartEvent;
    GameObject liverSet, heartSet;
    Frog frog;
    Scalpel scalpel;
    FrogOrganSocket socket;
    TapeComponent tvTape, swapTape;

    /// <summary>Frog tape in the TV; the frog (organ sets: liver, heart with a socket), scalpel, terrarium.</summary>
    void Build(bool cutOpen = false, bool tapePlayed = false)
    {
        Library("Frog");
        heartEvent = Ev("HeartSet");
        (tvTape, swapTape) = (Tape("FrogTape", Vector3.zero, Scene("Ep4")), Tape("SwapTape", V(5, 0, 5)));
        // The swap tape stays hidden until the swap event brings it in.
        swapTape.gameObject.SetActive(false);
        scalpel = Prop<Scalpel>("Scalpel", V(0.6, 1.2, 1.5), active: false);
        Add<Terrarium>(setup: t => (t.clickable, t.trainPiece, t.lid, t.frog, t.openLidPosition) =
            (Add<ClickableObject>("Inside", V(2, 1, 3)), Prop("Piece", V(2, 1, 3)), Go("Lid"), Go("TerrariumFrog"), Spot("LidOpen", V(2.5, 1.5, 3))));

        GameObject go = Go("Frog", V(0, 1.2, 1.5), active: false);
        frog = go.AddComponent<Frog>();
        (frog.InteractClickable, frog.AdditionalInteractClickables) = (Add<ClickableObject>("FrogClickable", go.transform.position, go.transform), new ClickableObject[0]);
        frog.CameraZoomTransform = Spot("FrogZoom", V(0, 1.5, 0.8), go.transform);
        (frog.container, frog.cover, frog.scalpel, frog.animator) = (Go("Container", parent: go.transform, active: false), Go("Cover", parent: go.transform), scalpel.gameObject, Animator(go));
        (frog.cutToTVDelay, frog.isCutOpen, frog.playTapeOnOpen, frog.sceneDataOnCutOpen) = (0.3f, cutOpen, !tapePlayed, Scene("CutOpen"));
        (frog.swapTape, frog.previousTape, frog.monsterSightingCutscene) = (swapTape, Tape("Ep3Tape", V(4, 0, 4)), Cutscene("monster"));
        Events(frog);
        (frog.croakSfx, frog.dieSfx) = (Sfx("frog/croak"), Sfx("frog/die"));
        (liverSet, heartSet) = (Go("LiverSet", parent: go.transform), Go("HeartSet", parent: go.transform, active: false));
        // Each organ set has one enable event. Running heartEvent shows the heart set and hides
        // the liver set.
        OrganSet Set(GameObject g, TapeEvent e) => new OrganSet { gameObject = g, enableEvents = new List<TapeEvent> { e } };
        frog.organSets = new List<OrganSet> { Set(liverSet, Ev("LiverSet")), Set(heartSet, heartEvent) };
        // The heart's tether has a length of 0.05, a maximum of 0.1 and breaks at 0.2. The heart
        // test's drag of (0.3, 0.3), about 0.42, goes past the break length.
        frog.heartSocket = socket = Add<FrogOrganSocket>("HeartSocket", go.transform.position, heartSet.transform, s =>
        {
            // The two guts sit at x -0.06 and 0.06. Each has a skinned mesh renderer whose first
            // blend shape weight shows whether it is cut.
            for (int i = 0; i < 2; i++)
                s.guts.Add(Add<ClickableObject>("Gut" + i, V(0.12 * i - 0.06, 1.23, 1.5), s.transform, g => g.gameObject.AddComponent<SkinnedMeshRenderer>(), size: 0.04f));
            Add<BoxCollider>("Belly", V(0, 1.2, 1.5), s.transform).size = V(0.2, 0.02, 0.2);
            s.organ = Prop<GetUpProp>("Heart", V(0, 1.25, 1.5), parent: s.transform, size: 0.05f);
            (s.frog, s.tetherLength, s.maxTetherLength, s.tetherBreakLength, s.releaseZoomOutDelay) = (frog, 0.05f, 0.1f, 0.2f, 0.1f);
            (s.cutGutSfx, s.snapSfx) = (Sfx("frog/cut"), Sfx("frog/snap"));
        });
        go.SetActive(true);
        Done();
        // The tape is inserted but not played, so each test starts and zooms itself.
        InsertTape(tvTape);
    }

    [Fact]
    public void FrogShownThenCutOpenPlaysScene()
    {
        Build();
        var book = Prop("Book", V(-0.6, 1.2, 1.5));
        // Showing the frog also opens the terrarium lid to its open spot and saves the flag.
        frog.enabledFrogTapeEvent.Run();
        Engine.Frame();
        True(frog.container.activeSelf && On(scalpel) && Playing("frog/croak"));
        True(Flag(TerrariumOpened) && Terrarium.Instance.lid.transform.position == V(2.5, 1.5, 3));

        Click(book); // holding another item: the frog cannot be clicked
        False(frog.InteractClickable.CanClick);
        Click(frog);
        Null(Zoomed);
        Click(null, 1.5f); // drops the book

        Click(frog, 1f); // no scalpel: only the zoom
        Equal(frog, Zoomed);
        True(frog.cover.activeSelf);
        UI(Back, 1);
        Null(Zoomed);

        // With the scalpel held, the click cuts the frog open: the Open bool and HasScalpel flag
        // are set, and the scalpel and cover are gone.
        Click(scalpel);
        Click(frog, 1f);
        True(frog.isCutOpen && frog.animator.GetBool("Open") && Flag(HasScalpel));
        False(On(scalpel) || frog.cover.activeSelf);
        // With a cut-to-TV delay of 0.3, after 2.5 seconds the TV is zoomed and playing the
        // cut-open scene.
        Engine.Run(2.5f);
        Equal(TV.Instance, Zoomed);
        Equal(frog.sceneDataOnCutOpen, tvTape.CurrentScene);
    }

    [Fact]
    public void GutsCutAndHeartPulledIntoHand()
    {
        // Starts cut open with the tape marked played, so playTapeOnOpen is false.
        Build(cutOpen: true, tapePlayed: true);
        heartEvent.Run();
        True(heartSet.activeSelf && !liverSet.activeSelf && frog.animator.GetBool("Heart"));

        Click(frog, 1f);
        Click(socket.guts[0]);
        // Cutting a gut sets its first blend shape weight to 100. The organ pops only once both
        // guts are cut.
        Equal(100, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        True(Playing("frog/cut") && !socket.popped);
        Click(socket.guts[1]);
        True(socket.popped);

        Press(socket.organ);
        // The drag stretches the tether past the 0.2 break length, which releases the heart with
        // the snap sound.
        DragTo(socket.organ.transform.position + V(0.3, 0.3, 0));
        True(socket.released && Playing("frog/snap"));
        Release();
        // Once released, the heart ends in hand, the zoom is left and the frog dies.
        Engine.Run(1.5f);
        Equal(socket.organ, Held);
        Null(Zoomed);
        True(frog.animator.GetBool("Die") && Playing("frog/die"));

        // The reset restores the liver set and clears the socket's released and popped flags and
        // the gut's blend weight.
        frog.resetFrogTapeEvent.Run();
        True(liverSet.activeSelf);
        False(heartSet.activeSelf || socket.released || socket.popped || frog.animator.GetBool("Heart"));
        Equal(0, socket.guts[0].GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
    }

    [Fact]
    public void SwapTapeEventCompletesFrog()
    {
        Build(cutOpen: true);
        Click(frog, 3f); // in, out, then in on the TV playing the cut-open scene
        Equal(TV.Instance, Zoomed);
        // With the TV paused, the swap removes the previous tape. A second later the TV tape is
        // gone, the TV is empty and the swap tape is in the room with physics on.
        frog.swapTapeEvent.Run();
        UI(Pause, 1);
        False(On(frog.previousTape));
        Engine.Run(1f);
        False(On(tvTape));
        Null(TV.Instance.CurrentTape);
        True(On(swapTape) && !swapTape.GetComponent<Rigidbody>().isKinematic);
        True(Achieved("FROG_ACHIEVEMENT_1_8"));
        True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("Frog") && Flag(CompletedFrog));
        Contains("\"CompletedFrog\",\"value\":\"True\"", System.IO.File.ReadAllText(DataPath + "/save.sav"));
        False(On(socket.organ) || On(frog.InteractClickable));
    }
}
