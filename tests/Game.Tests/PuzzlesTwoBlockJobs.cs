/*
 * Exercises the wooden activity block through the engine test harness. Build wires a block with a
 * flip face and a drag face. Each test drives clicks, drags and tape events, then asserts on
 * animator booleans, played sounds, save flags and logs. The flip button steps through values 0 to
 * 3, and each value matches one block solution, so a test reaches a solution by counting clicks
 * from the starting value of 0. The tests read the fields Build sets, so each test calls Build
 * first. The drag test also checks the crossing points of separately created paths.
 */
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Xunit.Assert;
using static PuzzlesTwoScene;
using static TalmeRa.Dorvodor.SecondGame.SaveVariables;
using Side = WoodenActivityBlock.ActivitySolutionSide;
using Solution = WoodenActivityBlock.SolutionInfo;

public class PuzzlesTwoBlockJobs : EngineTest
{
    WoodenActivityBlock block;
    FlipEmblemActivity flip;
    FlipEmblemButton button;
    DragEmblemActivity drag;
    DraggableEmblemPiece piece1, piece2;
    /// <summary>
    /// Three slots along the drag path. Build puts pieces only in slots 0 and 2, so slot 1 starts
    /// empty.
    /// </summary>
    DraggableEmblemSlot[] slots = new DraggableEmblemSlot[3];
    HoldableObject secretTape;
    /// <summary>
    /// enableSides is added to the block's enableTapeEvents, and the faces cannot be clicked until
    /// it runs. enableMain is solution 0's enable event, so the main solution is rejected until it
    /// runs.
    /// </summary>
    TapeEvent enableSides, enableMain;

    /// <summary>
    /// Builds an inactive child that holds activity T at x. It gets a face clickable 0.2 above it,
    /// an empty array of extra clickables and a zoom spot in front, and Build activates it only
    /// after the block is fully wired.
    /// </summary>
    static T SideOf<T>(string name, float x, Transform parent) where T : EmblemActivity
    {
        T side = Go(name, V(x, 1.2, 1.5), parent, false).AddComponent<T>();
        (side.InteractClickable, side.AdditionalInteractClickables) = (Add<ClickableObject>(name + "Face", V(x, 1.4, 1.5), side.transform), new ClickableObject[0]);
        side.InteractClickable.GetComponent<BoxCollider>().size = V(0.5, 0.1, 0.02);
        side.CameraZoomTransform = Spot(name + "Zoom", V(x, 1.2, -0.5), side.transform);
        return side;
    }

    /// <summary>
    /// A flip face (one button 0..3; values 1, 2, 3, 0 solve main, key, secret, second main) and a drag
    /// face (a line, three slots, pieces in the outer two; piece 1 in the middle solves it).
    /// </summary>
    void Build()
    {
        Library("ActivityBlock");
        (enableSides, enableMain) = (Ev("EnableSides"), Ev("EnableMain"));
        Tapes(secretTape = Prop("SecretTape", V(3, 0.2, 3), active: false));
        GameObject go = Go("Block", active: false);
        block = go.AddComponent<WoodenActivityBlock>();

        flip = SideOf<FlipEmblemActivity>("FlipSide", 0, go.transform);
        button = Add<FlipEmblemButton>("Button", V(0, 1.2, 1.45), flip.transform, b =>
        {
            (b.clickableObject, b.text, b.maxValue, b.rotationProp) = (b.GetComponent<ClickableObject>(), Add<TextMeshPro>("Value"), 3, b.gameObject);
            (b.rotationAxis, b.rotateForwards, b.rotationSpeed, b.flipSfx) = (RotationAxis.Z, true, 0.1f, Sfx("block/flip"));
        }, clickable: true, size: 0.05f);
        // Solution v is matched by button value (v + 1) % 4, so v = 0 needs value 1 and v = 3
        // wraps to value 0. From the starting value 0, one click reaches solution 0 and four
        // clicks reach solution 3.
        for (int v = 0; v < 4; v++)
            flip.solutions.Add(new FlipEmblemActivitySolution { solutionIndex = v, matches = { new() { button = button, value = (v + 1) % 4 } } });

        drag = SideOf<DragEmblemActivity>("DragSide", 1, go.transform);
        var path = Add<DraggableEmblemPath>("Path", V(0.8, 1.2, 1.45), drag.transform, p => p.lineEnd = V(0.4, 0, 0));
        for (int i = 0; i < 3; i++)
            slots[i] = Add<DraggableEmblemSlot>("Slot" + i, V(0.8 + 0.2 * i, 1.2, 1.45), path.transform, s => s.slotSize = 0.06f);
        // Each piece is placed at a slot and parented to it. Piece(0) and Piece(2) leave slot 1
        // free for the drag solution.
        DraggableEmblemPiece Piece(int at) => Add<DraggableEmblemPiece>("Piece", slots[at].transform.position, slots[at].transform, p => (p.pieceSize, p.dragParamName, p.globalParameter) = (0.05f, "block/drag", true), size: 0.1f);
        (piece1, piece2) = (Piece(0), Piece(2));
        // The drag face is solved only when piece 1 sits in the middle slot.
        drag.solutions.Add(new DragEmblemActivitySolution { matches = { new() { piece = piece1, slot = slots[1] } } });

        // Each block solution needs one side at one of that side's solution indexes. For example,
        // flip index 0 is flip.solutions[0], which needs value 1.
        Solution Sol(EmblemActivity side, int index, string sfx, TapeEvent enable = null, string achievement = null) =>
            new Solution { sidesToComplete = { new Side { activity = side, solutionIndex = index } }, onCompleteSfx = Sfx(sfx), enableTapeEvent = enable, achievement = achievement };
        // Solved(n) and keySolutionIndex index into this list: 0 main, 1 key, 2 secret, 3 second
        // main, 4 drag. The drag solution's enable event is not kept, so no test runs it.
        block.solutions = new List<Solution>
        {
            Sol(flip, 0, "block/main", enableMain), Sol(flip, 1, "block/key"), Sol(flip, 2, "block/secret", achievement: "WOODBLOCK_2_ACHIEVEMENT_1_4"),
            Sol(flip, 3, "block/main2", achievement: "WOODBLOCK_1_ACHIEVEMENT_1_3"), Sol(drag, 0, "block/drag", Ev("Never")),
        };
        (block.keySolutionIndex, block.tapeThrowDelay, block.animator) = (1, 0.3f, Animator(go));
        block.enableTapeEvents.Add(enableSides);
        block.episode3Tape = Prop("Ep3Tape", V(0, 1.5, 1.5), parent: go.transform, active: false);
        block.key = Prop("Key", V(-0.3, 1.2, 1.5), parent: go.transform, active: false);
        (block.radioCutscene, block.keyPosition) = (Cutscene("radio"), block.key.transform);
        block.secretTapeHolder = Spot("SecretHolder", V(0, 0.85, 1.5), go.transform);
        block.secretCover = Add<Rigidbody>("SecretCover", V(0, 1.1, 1.6), go.transform, r => r.isKinematic = true);
        (block.fryingPan, block.fryingPanRedHerrings, block.lights) = (Prop("FryingPan", V(3, 0.2, 0), active: false), Go("PanHerrings", active: false), Go("Lights"));
        Animator(block.lights, block.lightFlickerClip = Clip("Flicker"));
        block.lightsOffSfx = Sfx("lights/off");
        // The block and its sides are switched on only after every field is set.
        Events(block);
        flip.gameObject.SetActive(true);
        drag.gameObject.SetActive(true);
        go.SetActive(true);
        Done();
    }

    /// <summary>
    /// Reads the solved flag of a solution's single side entry. This flag tracks the side activity,
    /// not whether the block accepted it, so Solved(4) turns true after the drag even though
    /// solution 4 is disabled.
    /// </summary>
    bool Solved(int solution) => block.solutions[solution].sidesToComplete[0].solved;

    /// <summary>
    /// Clicks the face, waits one second, then requires that side to be the zoomed object.
    /// </summary>
    void Zoom(EmblemActivity side)
    {
        Click(side.InteractClickable, 1f);
        Equal(side, Zoomed);
    }

    [Fact]
    public void SolutionsGiveKeySecretAndMainTapes()
    {
        Build();
        // The faces are unclickable until enableSides runs.
        False(flip.InteractClickable.CanClick);
        enableSides.Run();
        Zoom(flip);

        Click(button); // 1: the main solution is not enabled yet
        True(Logged("Failed to solve block activity: solution not enabled"));
        Click(button); // 2: the key, and the radio cutscene on this first solve
        True(Playing("radio"));
        // Gives the key time to appear after the radio cutscene starts.
        Engine.Run(0.5f);
        True(On(block.key) && block.key.Clickable.CanClick && block.animator.GetBool("key") && Playing("block/key"));

        Click(button, 0.5f); // 3: the secret tape comes out under the cover
        True(Achieved("WOODBLOCK_SECRET_ACHIEVEMENT_1_17"));
        Equal(0, Save.GetInt(BlockSecretTapeIndex));
        Equal(block.secretTapeHolder, secretTape.transform.parent);
        True(On(secretTape) && block.animator.GetBool("secret") && !block.secretCover.isKinematic);
        Single(AudioManager.GetAllInstancesOfSfx(Sfx("block/secret")));

        Click(button, 0.5f); // 0: a main solution: episode 3, the block saved solved
        True(On(block.episode3Tape) && block.animator.GetBool("ep3") && Achieved("WOODBLOCK_1_ACHIEVEMENT_1_3"));
        True(Flag(SolvedActivityBlock) && Save.PuzzleIsSolved("ActivityBlock") && Save.CurrentPuzzleSolved);
        Equal("ActivityBlock", Save.CurrentPuzzle);
        // After the secret and the second main solve, the saved current and previous solved tape
        // indexes are 0 and 1.
        Equal((0, 1), (Save.CurrentPuzzleSolvedTapeIndex, Save.PreviousPuzzleSolvedTapeIndex));

        enableMain.Run();
        Click(button); // 1 again, now enabled: the block is already solved
        True(Logged("Activity block already solved. Cannot solve again."));
    }

    [Fact]
    public void FlipButtonStepsAndReportsSolutions()
    {
        Build();
        // Train set, piggy bank and toy ending done: the second main solution gives episode 6.
        foreach (var done in new[] { CompletedTrainSet, CompletedPiggyBank, ToyEndingObtained }) Save.SetVariable(done, true);
        (block.episode6Tape, block.houseFireCutscene) = (Prop("Ep6Tape", V(0, 1.5, 1.5), active: false), Cutscene("fire"));
        // The tape end event is where the house fire cutscene is checked, once the episode 6 tape
        // ends.
        block.tapeEndEvents.Add(Ev("TapeEnd"));
        InsertTape(Tape("Ep5", V(3, 0.2, 0), Scene("Ep5")));
        enableSides.Run();
        Zoom(flip);
        Quaternion start = button.transform.rotation;
        Click(button);
        Equal((1, "1"), (button.value, button.text.text));
        // One click turns the button 90 degrees about Z, checked to within 0.1 degree.
        True(Quaternion.Angle(start * Quaternion.Euler(0, 0, 90), button.transform.rotation) < 0.1f);
        True(Playing("block/flip") && Solved(0));
        False(Solved(1) || Solved(3));

        // Waits 0.6 seconds after the first flip, then steps to 2 and 3. The fourth click wraps to
        // 0, a full turn back to the start rotation.
        Click(button, 0.6f);
        Click(button);
        Click(button); // 3 wraps to 0
        Equal("0", button.text.text);
        True(Quaternion.Angle(start, button.transform.rotation) < 0.1f);
        True(Solved(3));
        // The side's solved flag follows the current value, so solution 0 clears once the value
        // leaves 1.
        False(Solved(0));

        Engine.Run(0.5f);
        True(On(block.episode6Tape) && block.animator.GetBool("ep6"));
        // Leaves the zoom before the tape end event runs.
        UI(Back, 1);
        block.tapeEndEvents[0].Run(); // the tape ends with nothing zoomed in
        True(Playing("fire"));
    }

    [Fact]
    public void DraggedPieceSnapsToFreeSlotOrGoesBack()
    {
        Build();
        enableSides.Run();
        Zoom(drag);
        // Resets the global drag parameter so that the check afterwards measures only this drag.
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("block/drag", 0);
        Press(piece1);
        Aim(slots[1].gameObject);
        // After one frame aimed at slot 1, the drag sound parameter is above 0.9.
        Engine.Frame();
        True(Global("block/drag") > 0.9f); // at full speed
        // x 0.87 lies between slot 0 at 0.8 and slot 1 at 1.0 but nearer slot 0, so on release the
        // piece goes back to slot 0 and the drag stays unsolved.
        DragTo(V(0.87, 1.2, 1.45));
        Engine.Run(0.3f);
        Release();
        Equal(slots[0], piece1.currentSlot);
        Equal(slots[0].transform.position, piece1.transform.position);
        False(Solved(4));

        Press(piece1);
        // Dragged toward piece 2 at x 1.2, the piece stops at or before 1.1. On release it settles
        // in the free slot 1 at 1.0, which solves the drag side.
        DragTo(piece2.transform.position);
        Engine.Run(0.5f);
        True(piece1.transform.position.x <= 1.1f + 1e-4f); // stopped against piece 2
        Release();
        // Slot ownership moves with the piece: slot 1 now holds it and slot 0 is emptied.
        Equal((slots[1], piece1, null), (piece1.currentSlot, slots[1].piece, slots[0].piece));
        Equal(slots[1].transform.position, piece1.transform.position);
        // The side reports solved, but block solution 4 is not enabled, so only the failure is
        // logged.
        True(Solved(4) && Logged("Failed to solve block activity: solution not enabled"));

        // A line's crossings with a turned line and a turned circle.
        DraggableEmblemPath Path(Vector3 at, System.Action<DraggableEmblemPath> setup)
        {
            // The path is rotated 90 degrees about Z, so a line end of (1, 0, 0) points along +Y.
            DraggableEmblemPath p = Add("Crossing", at, setup: setup);
            p.transform.rotation = Quaternion.Euler(0, 0, 90);
            return p;
        }
        DraggableEmblemPath line = Add<DraggableEmblemPath>("Line", V(0, 3, 0), setup: p => p.lineEnd = V(1, 0, 0));
        // The first connection runs up from (0.5, 2.5) through (0.5, 3). The second is a circle of
        // radius 0.25 at (0.5, 3) that meets the line at x 0.25 and 0.75. That makes three
        // crossings.
        line.connections = new() { Path(V(0.5, 2.5, 0), p => p.lineEnd = V(1, 0, 0)), Path(V(0.5, 3, 0), p => (p.shape, p.radius) = (DraggableEmblemPathShape.Circle, 0.25f)) };
        var found = line.GetIntersections();
        True(found.Count == 3 && System.Array.TrueForAll(new[] { V(0.5, 3, 0), V(0.25, 3, 0), V(0.75, 3, 0) }, at => found.Exists(i => i.position == at)));
    }

    [Fact]
    public void TapeEventsGivePanHerringsAndLights()
    {
        Build();
        // After 0.6 seconds the pan is in hand with dropping off, so a click on nothing keeps it.
        block.fryingPanTapeEvent.Run();
        Engine.Run(0.6f);
        True(Held == block.fryingPan && !block.fryingPan.canDrop);
        Click(null);
        Equal(block.fryingPan, Held);
        // After the hide event, the same empty click leaves nothing held.
        block.hideFryingPanTapeEvent.Run();
        Click(null);
        Null(Held);

        block.showFryingPanRedHerringsTapeEvent.Run();
        True(block.fryingPanRedHerrings.activeSelf);
        block.hideFryingPanRedHerringsTapeEvent.Run();
        False(block.fryingPanRedHerrings.activeSelf);

        // The flicker plays the lights-off sound while the lights are still on. The lights are off
        // after 0.7 seconds.
        block.lightFlickerTapeEvent.Run();
        True(Playing("lights/off") && block.lights.activeSelf);
        Engine.Run(0.7f);
        False(block.lights.activeSelf);
    }
}
