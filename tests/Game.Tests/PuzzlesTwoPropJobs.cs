/*
 * Tests the second group of puzzle props in a small library scene built with the PuzzlesTwoScene
 * helpers. Each test builds its objects, calls Done so they start together, then drives them with
 * simulated clicks, keys and elapsed time. It then asserts on the held item, save flags, audio
 * events that are playing and achievements. Library comes before the props and Done after them;
 * the park bench test builds neither. The two monkeys tests share the fields filled by Build,
 * which also leaves the tape playing in the TV before any tape event runs.
 */
using System.Collections.Generic;
using System.Reflection;
using TalmeRa.Dorvodor.SecondGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Xunit.Assert;
using static PuzzlesTwoScene;
using static TalmeRa.Dorvodor.SecondGame.SaveVariables;

/// <summary>
/// Every test builds its own scene; the instance fields further down are filled only by Build and
/// read by the two monkeys tests.
/// </summary>
public class PuzzlesTwoPropJobs : EngineTest
{
    [Fact]
    public void OpenTerrariumGivesPieceToEmptyHands()
    {
        // With no puzzle names the PuzzleManager gets an empty puzzle array.
        Library();
        var book = Prop("Book", V(-0.6, 1.2, 1.5));
        // The inside clickable, train piece, lid, frog and open-lid spot are all assigned in
        // setup, which Add runs while the object is still inactive.
        var terrarium = Add<Terrarium>(setup: t => (t.clickable, t.trainPiece, t.lid, t.frog, t.openLidPosition) =
            (Add<ClickableObject>("Inside", V(0, 1.2, 1.5), size: 0.5f), Prop("Piece", V(0, 1.2, 1.6)), Go("Lid"), Go("TerrariumFrog"), Spot("LidOpen", V(0.5, 1.6, 1.5))));
        Done();
        // A closed terrarium keeps its inside unclickable.
        False(terrarium.clickable.CanClick);

        terrarium.Open(false); // as GameManager restores it from the save
        // Opening moves the lid onto the LidOpen spot, so its world position becomes that spot's
        // (0.5, 1.6, 1.5).
        Equal(V(0.5, 1.6, 1.5), terrarium.lid.transform.position);
        // Open(false) hides the frog and makes the inside clickable without setting the
        // TerrariumOpened save flag.
        True(!terrarium.frog.activeSelf && !Flag(TerrariumOpened) && terrarium.clickable.CanClick);

        // Holding the book makes the inside refuse clicks.
        Click(book);
        False(terrarium.clickable.CanClick);
        Click(terrarium.clickable, 1.5f); // unclickable: the release drops the book
        Null(Held);
        // With empty hands the same click hands over the train piece, and the inside turns
        // unclickable again.
        Click(terrarium.clickable);
        True(Held == terrarium.trainPiece && !terrarium.clickable.CanClick);
    }

    [Fact]
    public void WoolyToyGivesTapeThenIsHeld()
    {
        // Builds a fresh scene each time it is called, so the second call sees only what was
        // written to the save file.
        WoolyToy Toy()
        {
            Library();
            var toy = Prop<WoolyToy>("Wooly", V(0, 1.2, 1.5), t => (t.animator, t.itemInHands) = (t.gameObject.AddComponent<Animator>(), Prop("WoolyTape", V(0, 1.2, 1.7))));
            Done();
            Engine.Frame();
            return toy;
        }
        WoolyToy toy = Toy();
        // The first click takes the tape the toy holds (itemInHands), not the toy itself.
        Click(toy);
        Equal(toy.itemInHands, Held);
        // A null target aims at the empty ceiling, so the press and release only drop the tape,
        // and 1.5 s lets it fall.
        Click(null, 1.5f);
        Click(toy);
        // The second click takes the toy, which enables its animator and sets the Held bool.
        True(Held == toy && toy.animator.enabled && toy.animator.GetBool("Held"));

        // DoorOpened is written to disk before the reset so the rebuilt scene can load it.
        Save.SetVariable(DoorOpened, true);
        SaveManager.Instance.Save();
        Engine.Reset();
        // The data path is set back after the reset so the new SaveManager reads the file that was
        // just saved.
        Engine.PersistentDataPath = DataPath;
        toy = Toy();
        // Once DoorOpened is set in the loaded save, both the toy and its tape start inactive.
        False(On(toy) || On(toy.itemInHands));
    }

    [Fact]
    public void TornPosterShowsKeyThatHidesTape()
    {
        Library();
        // The key starts hidden; only tearing the poster reveals it.
        var key = Prop("Key", V(0.4, 1.2, 1.5), active: false);
        // Records that the poster invoked its OnTearDownEvent callback.
        bool torn = false;
        // clickable: true adds the ClickableObject before WallPoster, so GetComponent in setup
        // finds it.
        var poster = Add<WallPoster>("Poster", V(0, 1.4, 2), setup: w =>
            (w.clickableObject, w.firstPoster, w.secondPoster, w.tornPoster, w.key, w.keyTape, w.OnTearDownEvent) = (w.GetComponent<ClickableObject>(), Go("First"), Go("Second"), Go("Torn", active: false), key, Go("KeyTape"), () => torn = true), clickable: true);
        Done();
        // One click tears the poster down.
        Click(poster);
        // After that one click the torn flag and callback are set, the torn art and the key are
        // shown, and the poster object and second poster are hidden.
        True(poster.tornDown && torn && poster.tornPoster.activeSelf && On(key));
        False(On(poster) || poster.secondPoster.activeSelf);
        // Taking the key also hides the tape holding it.
        Click(key);
        True(Held == key && !poster.keyTape.activeSelf);
    }

    [Fact]
    public void LeverSpinsToActivePanelsUntilLidPops()
    {
        Library();
        // The lid has four material slots named 0 to 3; the test later expects slots 1 to 3 to
        // become Glow.
        var seeNSay = Add<SeeNSay>(setup: s =>
        {
            s.LeverClickable = Add<ClickableObject>("Lever", V(0.3, 1.2, 1.5), s.transform);
            s.Arrow = Go("Arrow", parent: s.transform);
            (s.LidRenderer = Add<MeshRenderer>("Lid", parent: s.transform)).sharedMaterials = new[] { Mat("0"), Mat("1"), Mat("2"), Mat("3") };
            // The lid body is kinematic until the lid pops, which the end of the test checks.
            s.LidRenderer.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            (s.GlowMaterial, s.ArrowFastSpinTime, s.LeverAnimation, s.SpiderScurryClip) = (Mat("Glow"), 0.2f, Clip("Lever"), Clip("Spiders"));
            // The lever clip calls AnimEvent_SpinArrow 0.1 s in; with a 0.2 s fast spin, the 0.5 s
            // run after the first pull covers the whole spin.
            s.LeverAnimation.events = new[] { new AnimationEvent { functionName = "AnimEvent_SpinArrow", time = 0.1f } };
            Animator(s.gameObject, s.LeverAnimation, s.SpiderScurryClip);
            (s.SeeNSayLeverFmodEvent, s.SeeNSayWrongSoundFmodEvent, s.SeeNSayPopSound) = (Sfx("sns/lever"), Sfx("sns/wrong"), Sfx("sns/pop"));
            s.Panels = new SeeNSayPanel[3];
            // Three panels, each with its own enable and disable events; only the panel sounds get
            // a registered length (200 ms).
            for (int i = 0; i < 3; i++)
                s.Panels[i] = new SeeNSayPanel { Name = "Panel" + i, PanelEnableEvent = Ev("On" + i), PanelDisableEvent = Ev("Off" + i), SeeNSayPanelSoundFmodEvent = Sfx("sns/panel" + i, 200) };
        });
        Done();
        // Pulling the lever plays its sound and locks it at once.
        Click(seeNSay.LeverClickable);
        True(Playing("sns/lever") && !seeNSay.LeverClickable.CanClick);
        // With no panel enabled, 0.5 s later the wrong sound plays and the lever unlocks.
        Engine.Run(0.5f);
        True(Playing("sns/wrong") && seeNSay.LeverClickable.CanClick);

        // Running every panel's enable event marks all three panels active.
        foreach (SeeNSayPanel panel in seeNSay.Panels)
            panel.PanelEnableEvent.Run();
        // After 0.4 s the first panel's sound is playing and lid slot 2 already glows.
        Click(seeNSay.LeverClickable, 0.4f);
        True(Playing("sns/panel0") && seeNSay.GlowMaterial == seeNSay.LidRenderer.sharedMaterials[2]);
        Engine.Run(1.5f);
        // After 1.5 s more, slots 1, 2 and 3 glow and slot 0 keeps its own material: three glowing
        // slots for three panels.
        Equal(new[] { "0", "Glow", "Glow", "Glow" }, System.Array.ConvertAll(seeNSay.LidRenderer.sharedMaterials, m => m.name));
        // The solved lid pops, grants the achievement, marks the puzzle solved and unlocks its
        // body, and the lever stays locked.
        True(Playing("sns/pop") && Achieved("WEATHER_ACHIEVEMENT_1_5") && Save.CurrentPuzzleSolved);
        False(seeNSay.LidRenderer.GetComponent<Rigidbody>().isKinematic || seeNSay.LeverClickable.CanClick);
    }

    [Fact]
    public void ParkBenchKeysPushClickedCardAndLog()
    {
        // With the camera at the origin facing +z, this card at z 3 lies straight ahead of it.
        var card = Add<Rigidbody>("Card", V(0, 0, 3), setup: r => r.gameObject.AddComponent<BoxCollider>());
        var bench = Add<CallingAtParkBench>("ParkBench", setup: b =>
        {
            b.gameObject.AddComponent<Rigidbody>();
            // These fields are private, so reflection fills them before the bench wakes.
            var fields = BindingFlags.NonPublic | BindingFlags.Instance; // as the scene sets them
            typeof(CallingAtParkBench).GetField("playerCamera", fields).SetValue(b, Add<Camera>());
            typeof(CallingAtParkBench).GetField("noOfCardsRevealed", fields).SetValue(b, 3);
        });
        // Holding T while clicking at this screen point is what pushes the card.
        Engine.SetMousePosition(V(960, 540, 0));
        Engine.PressKey(KeyCode.T);
        Engine.PressMouse(0);
        Engine.Frame();
        // The pushed card moves away along +z and spins at (-10, -1000, 0).
        True(card.velocity.z > 0 && card.angularVelocity == V(-10, -1000, 0));
        // The bench's own body stays asleep; the push acts only on the clicked card.
        True(bench.GetComponent<Rigidbody>().IsSleeping());
        // Q logs the revealed count, here the 3 set by reflection.
        Engine.PressKey(KeyCode.Q);
        Engine.Frame();
        True(Logged("The no of cards revealed are 3"));
    }

    /// <summary>
    /// One straight path across a cell from (-1, 0) to (1, 0); every piece built by Piece shares
    /// this same list.
    /// </summary>
    static readonly List<TrainPiecePath> Straight = new() { new TrainPiecePath { pointA = new Vector2(-1, 0), pointB = new Vector2(1, 0) } };

    /// <summary>
    /// Builds a small holdable (0.08 per side); the train fields are filled only when the object is
    /// a TrainPiece, and each gets its own empty occupiedSpaces list.
    /// </summary>
    static T Piece<T>(string name, Vector3 pos, TrainPieceType type, Transform parent = null) where T : HoldableObject => Prop<T>(name, pos, h =>
    {
        if (h is TrainPiece p)
            (p.type, p.paths, p.gridSize, p.heightOffset, p.occupiedSpaces, p.ClickableLayerMask) = (type, Straight, 0.3f, 0.1f, new List<Vector2>(), LayerMask.GetMask("Default"));
    }, parent, size: 0.08f);

    [Fact]
    public void EngineRunsTrackAndRightStationsGiveTape()
    {
        Library("TrainSet");
        // The table's top sits at y 0.9, under the grid at y 1.
        Add<BoxCollider>("Table", V(0, 0.45, 1.8)).size = V(2, 0.9, 1.6);
        // Objects under this inactive parent are used as prefabs and cloned by the train set.
        var prefabs = Go("Prefabs", active: false).transform; // stand for prefab assets
        // The grid point template gets its clickable, renderer and empty piece list in setup.
        var cell = Add<GridPoint>("Cell", parent: prefabs, setup: g => (g.clickable, g.meshRenderer, g.pieces) = (g.GetComponent<ClickableObject>(), g.gameObject.AddComponent<MeshRenderer>(), new List<TrainPiece>()), clickable: true);
        (cell.GetComponent<BoxCollider>().size, cell.meshRenderer.sharedMaterial) = (V(0.28, 0.1, 0.28), Mat("Cell"));
        var start = Piece<TrainPiece>("Start", Vector3.zero, TrainPieceType.Start, prefabs);
        var end = Piece<TrainPiece>("End", Vector3.zero, TrainPieceType.EndStation, prefabs);
        (end.ejectTapeClip, end.tapeHolderTransform) = (Clip("EjectTape"), Spot("TapeHolder", parent: end.transform));
        Animator(end.gameObject, end.ejectTapeClip);
        var ghost = Add<MeshRenderer>("Ghost", parent: prefabs);
        var tape = Prop("TrainTape", V(3, 0.2, 3), active: false);
        // A 3 by 1 grid spaced 0.3 needing one station; the save data puts Start at (0, 0) and the
        // end station at (2, 0), leaving cell (1, 0), points[1], empty.
        var set = Add<TrainSet>("TrainSet", V(0, 1, 1.5), setup: t =>
        {
            (t.requiredStationCount, t.gridSize, t.gridSpacing, t.pointPrefab, t.gridContainer, t.tape) = (1, new Vector2(3, 1), 0.3f, cell, t.transform, tape);
            (t.canInteractIndicator = t.gameObject.AddComponent<MeshRenderer>()).sharedMaterial = Mat("Indicator");
            t.prefabs = new List<PiecePrefabs> { new() { type = TrainPieceType.Start, prefab = start.gameObject }, new() { type = TrainPieceType.EndStation, prefab = end.gameObject } };
            t.saveData = new TrainSetSaveData { points = { new() { pieces = { new() { type = TrainPieceType.Start } } }, new() { position = new Vector2(2, 0), pieces = { new() { type = TrainPieceType.EndStation } } } } };
        });
        // Type 0 is passed but not used unless the engine is a TrainPiece.
        var engine = Piece<TrainEngine>("Engine", V(-0.5, 1.2, 1.2), 0);
        (engine.distancePerSecond, engine.requiredStationOrder) = (2, new List<TrainPieceType> { TrainPieceType.Paris });
        (engine.crashSfx, engine.incorrectEndSfx, engine.correctEndSfx) = (Sfx("train/crash"), Sfx("train/wrong"), Sfx("train/right"));
        var paris = Piece<TrainPiece>("Paris", V(0.4, 1.2, 1.1), TrainPieceType.Paris);
        var london = Piece<TrainPiece>("London", V(0.6, 1.2, 1.1), TrainPieceType.London);
        london.occupiedSpaces.Add(new Vector2(1, 0)); // turned 180, it covers the start cell too
        (paris.ghostPrefab, london.ghostPrefab) = (ghost.gameObject, ghost.gameObject);
        Done();
        // points[0] holds the Start piece; points[1] is the empty middle cell.
        GridPoint startCell = set.points[0], middle = set.points[1];

        // Placing the engine on the start cell starts a run.
        Click(engine);
        Click(startCell.clickable, 1.5f); // nothing past the start: the engine falls off
        // A crash plays its sound and leaves the set usable.
        True(Playing("train/crash") && set.interactable);

        // Holding London and aiming at the middle cell shows a ghost clone at that cell's
        // position.
        Click(london);
        Aim(middle.gameObject);
        Engine.Frame();
        Equal(middle.transform.position, GameObject.Find("Ghost(Clone)").transform.position);
        // Two right-click presses, each released and followed by 0.2 s, bring London's rotation to
        // 180.
        for (int i = 0; i < 2; i++)
        {
            Engine.PressMouse(1);
            Engine.Frame();
            Engine.ReleaseMouse(1);
            Engine.Run(0.2f);
        }
        Equal(180, london.rotation);
        // Clicking the cell places the held piece, so it becomes the cell's only piece.
        Click(middle.clickable);
        Equal(new[] { london }, middle.pieces.ToArray());

        Click(engine);
        Click(startCell.clickable, 2f); // a wrong station
        // The wrong-station run plays its sound, frees the engine's physics and keeps the set
        // usable.
        True(Playing("train/wrong") && !engine.HeldObjRigidbody.isKinematic && set.interactable);

        // Clicking a filled cell gives its piece back and empties the cell.
        Click(middle.clickable);
        True(Held == london && middle.pieces.Count == 0);
        Click(startCell.clickable); // refused: the piece is dropped instead
        // The start cell keeps only its Start piece.
        True(startCell.pieces.Count == 1 && Held == null);

        // With Paris in the middle, the run passes the one required station.
        Click(paris);
        Click(middle.clickable);
        Click(engine);
        Click(startCell.clickable, 2f);
        True(Playing("train/right") && Achieved("TRAIN_ACHIEVEMENT_1_2"));
        // A correct run locks the set for the playthrough and marks it complete.
        True(Flag(LockTrainSetForPlaythrough) && Flag(CompletedTrainSet));
        True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("TrainSet"));
        // These are the solved and previous tape indexes the save should hold after the run.
        Equal((0, 1), (Save.CurrentPuzzleSolvedTapeIndex, Save.PreviousPuzzleSolvedTapeIndex));
        // The tape is revealed with no parent and its physics on.
        True(On(tape) && tape.transform.parent == null && !tape.HeldObjRigidbody.isKinematic);
    }

    WiseMonkeys monkeys;
    TapeComponent tape;
    SceneData intro;
    /// <summary>
    /// Hidden secret tape registered with the TapeManager; the patience test expects it shown at
    /// the secret spot.
    /// </summary>
    HoldableObject secretTape;

    /// <summary>The TV playing the monkeys tape, the radio, lamp, three statues and the wooly toy.</summary>
    void Build()
    {
        // Registers one puzzle, Monkeys, with a MonkeysEnable event.
        Library("Monkeys");
        // The patience tape is the only secret tape, so it has index 0.
        Tapes(secretTape = Prop("PatienceTape", V(5, 0.2, 5), active: false));
        // Builds one clickable statue 0.15 wide at the given x, with a right and a wrong sound and
        // a yes and a no clip.
        MonkeyStatue Statue(string name, float x) => Add<MonkeyStatue>(name, V(x, 1.2, 1.5), setup: m =>
        {
            m.clickable = m.GetComponent<ClickableObject>();
            (m.onCorrectSfx, m.onIncorrectSfx) = (Sfx("monkey/right"), Sfx("monkey/wrong", 300));
            Animator(m.gameObject, m.onTriggerClip = Clip(name + "Yes"), m.onFailClip = Clip(name + "No"));
        }, clickable: true, size: 0.15f);
        monkeys = Add<WiseMonkeys>(setup: w =>
        {
            // Fills every public TapeEvent field still null, so the tests can run
            // startEpisodeEvent and the others directly.
            Events(w);
            w.radio = Add<Radio>("Radio", V(-0.6, 1.2, 1.5), setup: r => r.volumeText = Add<TextMeshPro>("Volume"), clickable: true, size: 0.15f);
            w.lamp = Add<Lamp>("Lamp", V(0.6, 1.2, 1.5), setup: l =>
            {
                (l.clickable, l.light, l.lampLight, l.turnOn, l.turnOff) = (l.GetComponent<ClickableObject>(), l.gameObject.AddComponent<Light>(), Add<Light>("LampLight"), Clip("LampOn"), Clip("LampOff"));
                l.lampModel = Add<MeshRenderer>("Bulb").gameObject;
                Animator(l.gameObject, l.turnOn, l.turnOff);
            }, clickable: true, size: 0.15f);
            (w.hearMonkey, w.speakMonkey, w.seeMonkey) = (Statue("Hear", -0.2f), Statue("Speak", 0), Statue("See", 0.2f));
            w.woolyToy = Prop<WoolyToy>("WoolyToy", V(1, 0.2, 3), t => (t.animator, t.itemInHands) = (t.gameObject.AddComponent<Animator>(), Prop("WoolyTape", V(1, 0.4, 3))));
            w.tapeClickable = Add<ClickableObject>("MonkeyTape", V(-1, 1.2, 1));
            (w.stackedMonkeys, w.originalPoster, w.secretPoster) = (Go("Stacked", V(0, 1, 4), active: false), Go("Poster"), Go("SecretPoster", active: false));
            intro = Scene("MonkeysIntro");
            (w.seeSceneData, w.firstSceneReplacement) = (Scene("See"), new ReplacementSceneInfo { originalScene = Scene("Ep5"), replacementScene = Scene("Ep5First") });
            // While the intro plays, solving the hear step moves the tape to the Hear scene.
            w.hearSceneDatas = new List<WiseMonkeys.InputOutputSceneData> { new() { inputScene = intro, outputScene = Scene("Hear") } };
            // After enough failures the intro is replaced by the Patience scene.
            w.failReplacementScenes.Add(new ReplacementSceneInfo { originalScene = intro, replacementScene = Scene("Patience") });
            w.secretTapePosition = Spot("SecretSpot", V(2, 1, 2));
            (w.cutscene, w.radioSfx) = (Cutscene("monkeys/done"), Sfx("monkeys/radio"));
        });
        // The tape starts on the intro scene that the hear and fail entries refer to.
        tape = Tape("MonkeysTape", Vector3.zero, intro);
        Done();
        // Inserting the tape before any tape event runs gives the WiseMonkeys a playing tape.
        InsertTape(tape);
    }

    [Fact]
    public void ArmedPropsAndStatuesSolveMonkeys()
    {
        Build();
        // Starting the episode adds the first scene replacement to the tape and swaps the posters.
        monkeys.startEpisodeEvent.Run();
        True(Replaces(tape, monkeys.firstSceneReplacement.originalScene, monkeys.firstSceneReplacement.replacementScene) && monkeys.secretPoster.activeSelf && !monkeys.originalPoster.activeSelf);

        monkeys.hearEnableEvent.Run();
        // Five clicks show ten bars on the radio, and the tape moves to the Hear scene.
        for (int i = 0; i < 5; i++)
            Click(monkeys.radio);
        Equal("Volume: IIIIIIIIII", monkeys.radio.volumeText.text);
        Equal(monkeys.hearSceneDatas[0].outputScene, tape.CurrentScene);

        monkeys.seeEnableEvent.Run();
        // Turning the lamp on moves the tape to the See scene.
        Click(monkeys.lamp);
        True(monkeys.lamp.isOn && monkeys.seeSceneData == tape.CurrentScene);

        Click(monkeys.hearMonkey); // not armed yet
        True(Playing("monkey/wrong") && monkeys.hearMonkey.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("HearNo") && !monkeys.hearMonkey.success);
        // Lets the statue's 0.5 s clip play out before the statues are armed.
        Engine.Run(0.3f);

        // All three prepare events arm the statues; clicking them in order solves the puzzle.
        monkeys.hearPrepareEvent.Run();
        monkeys.smellPrepareEvent.Run();
        monkeys.seePrepareEvent.Run();
        foreach (MonkeyStatue m in new[] { monkeys.hearMonkey, monkeys.speakMonkey, monkeys.seeMonkey })
            Click(m);
        True(Playing("monkey/right") && monkeys.seeMonkey.success && !monkeys.seeMonkey.clickable.CanClick);
        True(Playing("monkeys/done") && Playing("monkeys/radio"));

        // Ending the episode restores the poster, hides the wooly tape, sets the save flags and
        // hides the statues.
        monkeys.endEpisodeEvent.Run();
        True(monkeys.originalPoster.activeSelf && !monkeys.secretPoster.activeSelf && !On(monkeys.woolyToy.itemInHands) && Achieved("MONKEYS_ACHIEVEMENT_1_5"));
        True(Flag(DisableWoolyTape) && Flag(TVCentered) && Flag(SaveVariables.BrokenPiggyBank));
        True(Save.CurrentPuzzleSolved && Save.PuzzleIsSolved("Monkeys") && !On(monkeys.hearMonkey));
        // The stacked statues are moved to (-5, 1, 0).
        Equal(V(-5, 1, 0), monkeys.stackedMonkeys.transform.position);

        Engine.Run(0.5f);
        // Clicking the tape centres the TV and hides the lamp.
        Click(monkeys.tapeClickable);
        Equal(TV.Instance.centerPosition.position, TV.Instance.transform.position);
        False(On(monkeys.lamp));
    }

    [Fact]
    public void ThirdFailGivesPatienceTape()
    {
        Build();
        // Two failures, a reset, then two more: the count is back at two, so the secret tape stays
        // hidden.
        foreach (TapeEvent e in new[] { monkeys.incrementFailTapeEvent, monkeys.incrementFailTapeEvent, monkeys.resetFailTapeEvent, monkeys.incrementFailTapeEvent, monkeys.incrementFailTapeEvent })
            e.Run();
        False(On(secretTape));

        // The third failure since the reset swaps in the Patience scene and reveals the secret
        // tape.
        monkeys.incrementFailTapeEvent.Run();
        Engine.Frame();
        Equal(monkeys.failReplacementScenes[0].replacementScene, tape.CurrentScene);
        // The tape is moved onto the SecretSpot position (2, 1, 2), and its index 0 is saved.
        True(On(secretTape) && secretTape.transform.position == V(2, 1, 2) && Save.GetInt(PatienceSecretTapeIndex) == 0);
        True(Achieved("PATIENCE_SECRET_ACHIEVEMENT_1_15") && monkeys.originalPoster.activeSelf);
    }
}
