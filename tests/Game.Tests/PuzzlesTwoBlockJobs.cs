using System.Collections.Generic;
using Steamworks.Data;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;
using Side = WoodenActivityBlock.ActivitySolutionSide;
using Solution = WoodenActivityBlock.SolutionInfo;

public class PuzzlesTwoBlockJobs : EngineTest
{
    WoodenActivityBlock block;
    FlipEmblemActivity flip;
    FlipEmblemButton button;
    DragEmblemActivity drag;
    DraggableEmblemPiece piece1, piece2;
    DraggableEmblemSlot[] slots = new DraggableEmblemSlot[3];
    HoldableObject secretTape;
    TapeEvent enableSides, enableMain;

    static T SideOf<T>(string name, float x, Transform parent) where T : EmblemActivity
    {
        var go = Go(name, new Vector3(x, 1.2f, 1.5f), parent, active: false);
        T side = go.AddComponent<T>();
        side.InteractClickable = Add<ClickableObject>(name + "Face", new Vector3(x, 1.4f, 1.5f), go.transform);
        side.InteractClickable.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.02f);
        side.AdditionalInteractClickables = new ClickableObject[0];
        side.CameraZoomTransform = Go(name + "Zoom", new Vector3(x, 1.2f, -0.5f), go.transform).transform;
        return side;
    }

    /// <summary>
    /// The block with a flip face (one button, 0..3: 1 main, 2 key, 3 secret, 0 a second main) and a
    /// drag face (a line with three slots, pieces in the outer two; piece 1 in the middle is its
    /// solution).
    /// </summary>
    void Build()
    {
        Library("ActivityBlock");
        (enableSides, enableMain) = (Ev("EnableSides"), Ev("EnableMain"));
        secretTape = Prop<HoldableObject>("SecretTape", new Vector3(3, 0.2f, 3));
        secretTape.gameObject.SetActive(false);
        Tapes(secretTape);
        var go = Go("Block", new Vector3(0, 1.2f, 1.5f), active: false);
        block = go.AddComponent<WoodenActivityBlock>();

        flip = SideOf<FlipEmblemActivity>("FlipSide", 0, go.transform);
        button = Add<FlipEmblemButton>("Button", new Vector3(0, 1.2f, 1.45f), flip.transform, b =>
        {
            b.clickableObject = b.GetComponent<ClickableObject>();
            b.text = Add<TextMeshPro>("Value", parent: b.transform);
            b.maxValue = 3;
            b.rotationProp = b.gameObject;
            b.rotationAxis = RotationAxis.Z;
            b.rotateForwards = true;
            b.rotationSpeed = 0.1f;
            b.flipSfx = Sfx("event:/block/flip");
        }, clickable: true, size: 0.05f);
        for (int v = 0; v < 4; v++)
            flip.solutions.Add(new FlipEmblemActivitySolution { solutionIndex = v, matches = { new FlipEmblemActivitySolution.ButtonValueMatch { button = button, value = (v + 1) % 4 } } });

        drag = SideOf<DragEmblemActivity>("DragSide", 1, go.transform);
        var path = Add<DraggableEmblemPath>("Path", new Vector3(0.8f, 1.2f, 1.45f), drag.transform, p => p.lineEnd = new Vector3(0.4f, 0, 0));
        for (int i = 0; i < 3; i++)
            slots[i] = Add<DraggableEmblemSlot>("Slot" + i, new Vector3(0.8f + 0.2f * i, 1.2f, 1.45f), path.transform, s => s.slotSize = 0.06f);
        piece1 = Add<DraggableEmblemPiece>("Piece1", slots[0].transform.position, slots[0].transform, p => p.pieceSize = 0.05f, size: 0.1f);
        piece2 = Add<DraggableEmblemPiece>("Piece2", slots[2].transform.position, slots[2].transform, p => p.pieceSize = 0.05f, size: 0.1f);
        drag.solutions.Add(new DragEmblemActivitySolution { solutionIndex = 0, matches = { new DragEmblemActivitySolution.SlotPieceMatch { piece = piece1, slot = slots[1] } } });

        block.keySolutionIndex = 1;
        block.tapeThrowDelay = 0.3f;
        Solution Sol(EmblemActivity side, int index, string sfx, TapeEvent enable = null, string achievement = null) =>
            new Solution { sidesToComplete = { new Side { activity = side, solutionIndex = index } }, onCompleteSfx = Sfx(sfx), enableTapeEvent = enable, achievement = achievement };
        block.solutions = new List<Solution>
        {
            Sol(flip, 0, "event:/block/main", enableMain), Sol(flip, 1, "event:/block/key"), Sol(flip, 2, "event:/block/secret", achievement: "WOODBLOCK_2_ACHIEVEMENT_1_4"),
            Sol(flip, 3, "event:/block/main2", achievement: "WOODBLOCK_1_ACHIEVEMENT_1_3"), Sol(drag, 0, "event:/block/drag", Ev("Never")),
        };
        block.enableTapeEvents.Add(enableSides);
        block.episode3Tape = Prop<HoldableObject>("Ep3Tape", new Vector3(0, 1.5f, 1.5f), parent: go.transform);
        block.episode3Tape.gameObject.SetActive(false);
        block.episode6Tape = Prop<HoldableObject>("Ep6Tape", new Vector3(0, 1.5f, 1.5f), parent: go.transform);
        block.episode6Tape.gameObject.SetActive(false);
        block.houseFireCutscene = Cutscene("event:/housefire");
        block.tapeEndEvents.Add(Ev("Ep5End"));
        block.secretTapeHolder = Go("SecretHolder", new Vector3(0, 0.85f, 1.5f), go.transform).transform;
        block.secretCover = Add<Rigidbody>("SecretCover", new Vector3(0, 1.1f, 1.6f), go.transform, r => r.isKinematic = true);
        block.secretCoverForce = 4;
        block.key = Prop<HoldableObject>("Key", new Vector3(-0.3f, 1.2f, 1.5f), parent: go.transform);
        block.key.gameObject.SetActive(false);
        block.keyPosition = block.key.transform;
        block.animator = Animator(go);
        block.radioCutscene = Cutscene("event:/radio");
        block.fryingPan = Prop<HoldableObject>("FryingPan", new Vector3(3, 0.2f, 0));
        block.fryingPan.gameObject.SetActive(false);
        block.nightlight = Prop<HoldableObject>("Nightlight", new Vector3(3, 0.2f, 1));
        block.fryingPanRedHerrings = Go("PanHerrings", active: false);
        block.nightLightRedHerrings = Go("NightlightHerrings", active: false);
        block.lights = Go("Lights");
        block.lightFlickerClip = Clip("Flicker");
        Animator(block.lights, block.lightFlickerClip);
        (block.fryingPanTapeEvent, block.hideFryingPanTapeEvent, block.lightFlickerTapeEvent, block.resetNightlightTapeEvent) = (Ev("Pan"), Ev("HidePan"), Ev("Flicker"), Ev("ResetNightlight"));
        (block.showFryingPanRedHerringsTapeEvent, block.hideFryingPanRedHerringsTapeEvent) = (Ev("ShowPanHerrings"), Ev("HidePanHerrings"));
        (block.showNightlightRedHerringsTapeEvent, block.hideNightlightRedHerringsTapeEvent) = (Ev("ShowNightHerrings"), Ev("HideNightHerrings"));
        block.lightsOffSfx = Sfx("event:/lights/off");
        flip.gameObject.SetActive(true);
        drag.gameObject.SetActive(true);
        go.SetActive(true);
        Done();
    }

    void Zoom(EmblemActivity side)
    {
        Click(side.InteractClickable, 1f);
        Assert.Equal(side, PlayerInputController.Instance.CurrentInteractable);
    }

    [Fact]
    public void SolvedFacesCompleteTheKeySecretAndMainSolutions()
    {
        Build();
        Assert.False(flip.InteractClickable.CanClick);
        enableSides.Run();
        Zoom(flip);

        Click(button); // 1: the main solution is not enabled yet
        Assert.True(Logged("Failed to solve block activity: solution not enabled"));
        Click(button); // 2: the key, and the radio cutscene on this first solve
        Assert.True(Playing("event:/radio"));
        Engine.Run(0.5f);
        Assert.True(block.key.gameObject.activeSelf);
        Assert.True(block.key.Clickable.CanClick);
        Assert.True(block.animator.GetBool("key"));
        Assert.True(Playing("event:/block/key"));

        Click(button, 0.5f); // 3: the secret tape comes out under the cover
        Assert.True(new Achievement("WOODBLOCK_SECRET_ACHIEVEMENT_1_17").State);
        Assert.Equal(0, Save.GetInt(SaveVariables.BlockSecretTapeIndex));
        Assert.True(secretTape.gameObject.activeSelf);
        Assert.Equal(block.secretTapeHolder, secretTape.transform.parent);
        Assert.True(block.animator.GetBool("secret"));
        Assert.False(block.secretCover.isKinematic);
        Assert.Single(AudioManager.GetAllInstancesOfSfx(Sfx("event:/block/secret")));
        Assert.Single(Engine.Log.FindAll(l => l.message == "Unlock achievement: WOODBLOCK_2_ACHIEVEMENT_1_4"));

        Click(button, 0.5f); // 0: the main solution gives episode 3 and saves the block solved
        Assert.True(block.episode3Tape.gameObject.activeSelf);
        Assert.True(block.animator.GetBool("ep3"));
        Assert.True(new Achievement("WOODBLOCK_1_ACHIEVEMENT_1_3").State);
        Assert.True(Save.GetBool(SaveVariables.SolvedActivityBlock));
        Assert.Equal("ActivityBlock", Save.CurrentPuzzle);
        Assert.True(Save.PuzzleIsSolved("ActivityBlock") && Save.CurrentPuzzleSolved);
        Assert.Equal((0, 1), (Save.CurrentPuzzleSolvedTapeIndex, Save.PreviousPuzzleSolvedTapeIndex));

        enableMain.Run();
        Click(button); // 1 again, now enabled: the block is already solved
        Assert.True(Logged("Activity block already solved. Cannot solve again."));
    }

    [Fact]
    public void FlipButtonStepsItsValueTextAndTurnAndReportsEverySolution()
    {
        Build();
        enableSides.Run();
        Zoom(flip);
        Quaternion start = button.transform.rotation;
        Click(button);
        Assert.Equal(1, button.value);
        Assert.Equal("1", button.text.text);
        Assert.True(Quaternion.Angle(start * Quaternion.Euler(0, 0, 90), button.transform.rotation) < 0.1f);
        Assert.True(Playing("event:/block/flip"));
        Assert.True(block.solutions[0].sidesToComplete[0].solved);
        Assert.False(block.solutions[1].sidesToComplete[0].solved || block.solutions[3].sidesToComplete[0].solved);
        Assert.True(button.clickableObject.CanClick);

        Click(button, 0.6f);
        Click(button);
        Click(button); // 3 wraps to 0
        Assert.Equal("0", button.text.text);
        Assert.True(Quaternion.Angle(start, button.transform.rotation) < 0.1f);
        Assert.True(block.solutions[3].sidesToComplete[0].solved);
        Assert.False(block.solutions[0].sidesToComplete[0].solved);
    }

    [Fact]
    public void DraggedPieceSnapsToAFreeSlotInRangeOrGoesBackAndIsBlockedByPieces()
    {
        Build();
        enableSides.Run();
        Zoom(drag);
        Press(piece1);
        DragTo(new Vector3(0.87f, 1.2f, 1.45f));
        Engine.Run(0.3f);
        Release();
        Assert.Equal(slots[0], piece1.currentSlot);
        Assert.Equal(slots[0].transform.position, piece1.transform.position);
        Assert.False(block.solutions[4].sidesToComplete[0].solved);

        Press(piece1);
        DragTo(piece2.transform.position);
        Engine.Run(0.5f);
        Assert.True(piece1.transform.position.x <= 1.1f + 1e-4f); // stopped against piece 2
        Release();
        Assert.Equal(slots[1], piece1.currentSlot);
        Assert.Equal(piece1, slots[1].piece);
        Assert.Null(slots[0].piece);
        Assert.Equal(slots[1].transform.position, piece1.transform.position);
        Assert.True(block.solutions[4].sidesToComplete[0].solved);
        Assert.True(Logged("Failed to solve block activity: solution not enabled"));
    }

    [Fact]
    public void BlockTapeEventsHandOverTheFryingPanShowHerringsAndFlickerTheLights()
    {
        Build();
        block.fryingPanTapeEvent.Run();
        Engine.Run(0.6f);
        Assert.Equal(block.fryingPan, PlayerInputController.Instance.HeldObject);
        Assert.False(block.fryingPan.canDrop);
        Click(null);
        Assert.Equal(block.fryingPan, PlayerInputController.Instance.HeldObject);
        block.hideFryingPanTapeEvent.Run();
        Click(null);
        Assert.Null(PlayerInputController.Instance.HeldObject);

        block.showFryingPanRedHerringsTapeEvent.Run();
        Assert.True(block.fryingPanRedHerrings.activeSelf);
        block.hideFryingPanRedHerringsTapeEvent.Run();
        Assert.False(block.fryingPanRedHerrings.activeSelf);

        block.lightFlickerTapeEvent.Run();
        Assert.True(Playing("event:/lights/off"));
        Assert.True(block.lights.activeSelf);
        Engine.Run(0.7f);
        Assert.False(block.lights.activeSelf);
    }

    [Fact]
    public void AfterTrainPiggyAndToyEndingTheMainSolutionGivesEpisode6AndTheHouseFire()
    {
        Build();
        foreach (var v in new[] { SaveVariables.CompletedTrainSet, SaveVariables.CompletedPiggyBank, SaveVariables.ToyEndingObtained })
            Save.SetVariable(v, true);
        TapeComponent ep5 = InsertTape(Tape("Ep5Tape", Vector3.zero, Scene("Ep5")));
        enableSides.Run();
        Zoom(flip);
        for (int i = 0; i < 4; i++)
            Click(button, 0.4f);
        Assert.False(Playing("event:/radio"));
        Assert.True(block.episode6Tape.gameObject.activeSelf);
        Assert.True(block.animator.GetBool("ep6"));
        Assert.Equal(1, Save.CurrentPuzzleSolvedTapeIndex);
        Assert.True(Save.GetBool(SaveVariables.TVCentered));
        Assert.Equal(TV.Instance.centerPosition.position, TV.Instance.transform.position);

        block.tapeEndEvents[0].Run(); // the tape in the TV ends
        Engine.ClickUI(PlayerCamera.Instance.BackButton.gameObject);
        Engine.Run(0.7f);
        Assert.True(Playing("event:/housefire"));
        Engine.Run(3.5f);
        Assert.False(ep5.gameObject.activeSelf); // the tape that was in the TV fades out
        Assert.True(block.episode6Tape.gameObject.activeSelf);
    }
}
