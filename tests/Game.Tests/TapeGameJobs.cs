/*
 * These tests build the library scene around GameManager and TapeManager from a JSON save written
 * before each setup. Library resets the engine, clears the data folder and recreates every prop.
 * It registers props by name in the named map so that assertions can read their active flags.
 * Because each Library call starts from scratch, one test runs several save scenarios in turn:
 * restoring a save, playing the new-game intro, later playthroughs and debug mode. Other tests
 * drive the loop back to the title screen, and secret-tape unlocking with scene replacement
 * through a local Tapes builder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Vars = TalmeRa.Dorvodor.SecondGame.SaveVariables;

public class TapeGameJobs : TapeTest
{
    /// <summary>
    /// This map links the names given to O to their objects. Library clears it, so it only holds
    /// props from the current setup.
    /// </summary>
    readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
    /// <summary>
    /// This holds the GameManager from the latest Library call. The loop test calls Loop on it.
    /// </summary>
    GameManager game;

    /// <summary>
    /// The new object is stored under its name, replacing any earlier entry of the same name. Its
    /// active flag is set before any component is added.
    /// </summary>
    GameObject O(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        return named[name] = go;
    }

    /// <summary>
    /// activeSelf reads the object's own flag, whatever its parents' state. An unregistered name
    /// throws KeyNotFoundException from the dictionary.
    /// </summary>
    bool On(string name) => named[name].activeSelf;

    /// <summary>
    /// For example, SaveWith("Frog", "HasHammer") gives
    /// {"CurrentPuzzle":"Frog","variables":[{"name":"HasHammer","value":"True"}]}, and with no
    /// names the variables array is empty. Names are inserted unescaped, so they must be plain
    /// identifiers.
    /// </summary>
    static string SaveWith(string puzzle, params string[] trueVars) =>
        "{\"CurrentPuzzle\":\"" + puzzle + "\",\"variables\":[" + string.Join(",", trueVars.Select(v => "{\"name\":\"" + v + "\",\"value\":\"True\"}")) + "]}";

    /// <summary>The library scene's props that GameManager restores, over a fresh engine reading the given save.</summary>
    void Library(string save, PuzzleId puzzle, bool debug = false)
    {
        // A fresh engine is created, and the data path must be set again after the reset before
        // any file is written.
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        named.Clear();
        // Emptying the folder means a null save leaves no save file at all. This is the new-game
        // case that plays the intro.
        foreach (string file in Directory.GetFiles(DataPath)) File.Delete(file);
        if (save != null) File.WriteAllText(DataPath + "/save.sav", save);
        AnimationClip open = Clip("DeskOpen"), intro = Clip("Intro", 2);
        // The desk starts inactive and is activated once its clip, hidden objects and padlock are
        // assigned, so its Awake runs with those fields set.
        GameObject desk = O("FrontDesk", false);
        desk.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { open } };
        FrontDesk frontDesk = desk.AddComponent<FrontDesk>();
        (frontDesk.preOpenAnimationClip, frontDesk.hideGameObjects, frontDesk.padlock) = (open, new List<GameObject> { O("DeskLock") }, O("Padlock", false).AddComponent<Padlock>());
        desk.SetActive(true);
        // The TV gets center and offset points, and the intro clip is appended to the VCR
        // animator's clips so the intro state can be asserted.
        BuildTv(t => (t.centerPosition, t.offsetPosition) = (Point("Center", new Vector3(0, 1.6f, 3)), Point("Offset", new Vector3(1, 1.6f, 3))), intro);
        Make<CutsceneManager>();
        // There are no puzzles to pick from; only the current puzzle, carrying the requested id,
        // is set.
        Make<PuzzleManager>(setup: p => (p.Puzzles, p.CurrentPuzzle) = (new Puzzle[0], new Puzzle { Id = puzzle, PuzzleItems = new PuzzleItem[0] }));
        // The starting states are Left and YellowTape on, Right and Chairs off. The tests then
        // check which of these GameManager flips.
        Make<FurnitureManager>(setup: f => (f.leftTableProps, f.rightTableProps, f.longTableChairs, f.yellowTape) =
            (new List<GameObject> { O("Left") }, new List<GameObject> { O("Right", false) }, new List<GameObject> { O("Chairs", false) }, new List<GameObject> { O("YellowTape") }));
        Make<WoodenActivityBlock>(setup: b =>
        {
            // Reflection fills every public TapeEvent field with an event named after the field,
            // so none of them is null when the block runs.
            foreach (FieldInfo f in typeof(WoodenActivityBlock).GetFields().Where(f => f.FieldType == typeof(TapeEvent))) f.SetValue(b, Event(f.Name));
            b.key = Holdable("BlockKey", Vector3.down).AddComponent<HoldableObject>();
            b.resetNightlightSfx = Ref("event:/SFX/ResetNightlight");
        });
        Make<Terrarium>(setup: t => (t.clickable, t.trainPiece, t.lid, t.frog, t.openLidPosition) =
            (t.gameObject.AddComponent<ClickableObject>(), Holdable("TrainPiece", Vector3.down).AddComponent<HoldableObject>(), O("Lid"), O("Frog"), Point("LidOpen", Vector3.up * 3)));
        // The broken piggy bank starts hidden; the BrokenPiggyBank save flag should turn it on.
        GameObject piggy = O("BrokenPiggy", false);
        piggy.AddComponent<BrokenPiggyBank>().clickable = piggy.AddComponent<ClickableObject>();
        GameObject train = O("TrainSet", false);
        TrainSet trainSet = train.AddComponent<TrainSet>();
        (trainSet.saveData, trainSet.canInteractIndicator) = (new TrainSetSaveData(), train.AddComponent<MeshRenderer>());
        trainSet.canInteractIndicator.sharedMaterial = new Material("Indicator");
        // Holdable activates the hammer. It is then registered and hidden, so only a restored
        // HasHammer flag can show it again, at its spawn point (2, 1, 0).
        Hammer hammer = Holdable("Hammer", Vector3.down, go => go.AddComponent<Hammer>().spawnPosition = Point("HammerSpot", new Vector3(2, 1, 0))).GetComponent<Hammer>();
        (named["Hammer"] = hammer.gameObject).SetActive(false);
        TapeComponent frogTape = Tape("FrogTape", Scene("Frog"));
        named["FrogTape"] = frogTape.gameObject;
        // centerTVPuzzles lists TrainSet, and the first save also sets TVCentered. After a restore
        // the TV sits at the center point (0, 1.6, 3), not the offset one.
        game = Make<GameManager>(setup: g =>
        {
            (g.DebugMode, g.frontDesk, g.hammer, g.trainSet, g.frogTape, g.centerTVPuzzles) = (debug, frontDesk, hammer, trainSet, frogTape, new[] { "TrainSet" });
            g.officeDoor = Make<OfficeDoor>(setup: d => (d.door, d.brokenDoor) = (O("Door"), O("BrokenDoor", false)));
            g.barcodePoster = Make<BarcodePoster>(setup: p => (p.clickable, p.originalPoster, p.tearablePoster) = (p.gameObject.AddComponent<ClickableObject>(), O("Poster"), O("Tearable", false)));
            g.introCutscene = new CutsceneData { clip = intro, cameraTransform = Point("IntroShot", new Vector3(0, 2, 1)), hideOnEnd = O("IntroProps") };
        });
    }

    [Fact]
    public void GameStartRestoresSaveOrPlaysIntroThenSetsFurniture()
    {
        // This save resumes the Frog puzzle with the hammer taken, the door and piggy bank broken,
        // the TV centered, the frog done and the terrarium opened.
        Library(SaveWith("Frog", "HasHammer", "DoorOpened", "BrokenPiggyBank", "TVCentered", "CompletedFrog", "TerrariumOpened"), PuzzleId.Frog);
        Engine.Run(.5f);
        // Half a second in, the blackout alpha is between 0.6 and 0.9, so the screen is still
        // fading in.
        Assert.InRange(PlayerCam.BlackoutImage.color.a, .6f, .9f);
        Assert.True(AudioManager.IsPlaying(WoodenActivityBlock.Instance.resetNightlightSfx));
        Assert.True(On("Hammer") && On("BrokenDoor") && On("BrokenPiggy") && On("Tearable") && On("Right") && On("TrainSet") && On("Chairs"));
        Assert.False(On("Door") || On("DeskLock") || On("FrogTape") || On("Frog") || On("Poster") || On("IntroProps") || On("Left") || On("YellowTape"));
        Assert.Equal(new Vector3(2, 1, 0), named["Hammer"].transform.position);
        Assert.Equal(new Vector3(0, 1.6f, 3), Tv.transform.position);
        Assert.Equal(Vector3.up * 3, named["Lid"].transform.position);
        // The desk's animator is left on its DeskOpen clip, and the desk lock is hidden.
        Assert.True(named["FrontDesk"].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DeskOpen"));
        Assert.True(Save.Data.GetBool(Vars.LockTrainSetForPlaythrough));
        Assert.True(Player.movementEnabled);

        // With no save, the game starts with the intro cutscene. Movement stays off and the intro
        // props, door and desk lock stay visible while it plays.
        Library(null, PuzzleId.Database);
        Engine.Run(.5f);
        Assert.True(Vcr.GetCurrentAnimatorStateInfo(0).IsName("Intro"));
        Assert.False(Player.movementEnabled);
        Assert.True(On("IntroProps") && On("Door") && On("DeskLock"));
        // By three seconds the two-second intro has ended. Playthrough is 1, the intro props and
        // train set are hidden, both tables show and movement is back.
        Engine.Run(2.5f);
        Assert.Equal(1, Global("Playthrough"));
        Assert.False(On("IntroProps") || On("TrainSet"));
        Assert.True(On("Left") && On("Right") && Player.movementEnabled);

        // A save with ToyEndingObtained and no current puzzle skips the intro and counts as the
        // second playthrough.
        Library(SaveWith("", "ToyEndingObtained"), PuzzleId.Database);
        Engine.Run(.5f);
        Assert.Equal(2, Global("Playthrough"));
        Assert.False(On("IntroProps"));
        Assert.True(Player.movementEnabled);

        // In debug mode, one frame is enough to enable movement. The intro props stay visible and
        // the chairs stay hidden.
        Library(null, PuzzleId.Database, debug: true);
        Engine.Frame();
        Assert.True(Player.movementEnabled);
        Assert.True(On("IntroProps"));
        Assert.False(On("Chairs"));
    }

    [Fact]
    public void LoopSavesWatchedVideosResetsPlaythroughAndGoesToTitle()
    {
        // The save holds the hammer in the Frog puzzle, so the assertions can show that the loop
        // clears both.
        Library(SaveWith("Frog", "HasHammer"), PuzzleId.Frog);
        Loader(.5f);
        Engine.RegisterScene("Title", () => new GameObject("TitleMenu"));
        var ambience = new GameObject("Ambience").AddComponent<StudioEventEmitter>();
        ambience.EventReference = Ref("event:/Ambience/Library");
        ambience.Play();
        EventInstance sound = ambience.EventInstance;
        // The ambience emitter is added to the game's list so the loop can be seen to stop its
        // sound.
        game.libraryAmbienceEmitters.Add(ambience);
        TapeEvent kept = Tracked("Kept");
        Engine.Run(.5f);

        // The loop blacks out the screen at once and saves straight away. CurrentPuzzle is empty,
        // HasHammer is written as False and the TV's blue-screen video is recorded as watched.
        game.Loop(false, true);
        Assert.Equal(Color.black, PlayerCam.BlackoutImage.color);
        string saved = File.ReadAllText(DataPath + "/save.sav");
        Assert.Contains("\"CurrentPuzzle\":\"\"", saved);
        Assert.Contains("{\"name\":\"HasHammer\",\"value\":\"False\"}", saved);
        Assert.Contains("\"WatchedVideos\":[\"ATA2_BlueScreen\"]", saved);
        // One second covers the loader's 0.5 s delay, after which the Title scene is active and
        // the ambience instance is stopped.
        Engine.Run(1);
        Assert.Equal("Title", Engine.ActiveScene);
        sound.getPlaybackState(out PLAYBACK_STATE state);
        Assert.Equal(PLAYBACK_STATE.STOPPED, state);
        // Running the tracked event after the loop records nothing, so its listener no longer
        // fires.
        kept.Run();
        Assert.Empty(Ran);
    }

    [Fact]
    public void SecretTapesRestoreAndUnlockInOrderAndEpisodeOneReplacesScenes()
    {
        HoldableObject[] secrets = null;
        TapeEvent episode1 = null;
        SceneData a = null, b = null, c = null, d = null, e = null, f = null, g = null;
        // This rebuilds the TV room, four hidden secret tapes and a TapeManager over the given
        // save. Episode 1 replaces scene B with C, the train suggestion replaces D with E and the
        // piggy suggestion replaces F with G.
        TapeManager Tapes(string save)
        {
            Engine.Reset();
            Engine.PersistentDataPath = DataPath;
            File.WriteAllText(DataPath + "/save.sav", save);
            BuildTv();
            Make<DorvodorSteamworks>();
            episode1 = Event("Episode1");
            (a, b, c, d, e, f, g) = (Scene("A"), Scene("B"), Scene("C"), Scene("D"), Scene("E"), Scene("F"), Scene("G"));
            secrets = Enumerable.Range(0, 4).Select(i => Holdable("Secret" + i, new Vector3(i, 0, 5)).AddComponent<HoldableObject>()).ToArray();
            foreach (HoldableObject secret in secrets) secret.gameObject.SetActive(false);
            return Make<TapeManager>(setup: m =>
            {
                (m.SecretTapes, m.Mixtapes, m.SetupEpisode1TapeEvent) = (secrets, new HoldableObject[0], episode1);
                (m.deskSecretTapePosition, m.ContinueTapeTransform) = (Point("Desk", new Vector3(2, 1, 2)), Point("Continue", new Vector3(2, 1, 1)));
                m.Episode1ReplacementScenes = new List<ReplacementSceneInfo> { new ReplacementSceneInfo { originalScene = b, replacementScene = c } };
                m.suggestTrainReplacementScenes.Add(new ReplacementSceneInfo { originalScene = d, replacementScene = e });
                m.suggestPiggyReplacementScenes.Add(new ReplacementSceneInfo { originalScene = f, replacementScene = g });
            });
        }
        // The save claims five unlocked tapes while only four exist, so a message is logged and
        // all four are shown.
        Tapes("{\"variables\":[{\"name\":\"SecretTapesUnlocked\",\"value\":\"5\"}]}");
        Engine.Frame();
        Assert.True(Logged("More secret tapes found than there are secret tapes!"));
        Assert.True(secrets.All(s => s.gameObject.activeSelf));

        // One tape is unlocked and the database tape is index 0. The ending and piggy-bank flags
        // are also true when the manager starts.
        TapeManager tapes = Tapes(SaveWith("", "BadEndingObtained", "ToyEndingObtained", "CompletedPiggyBank").Replace("]}", ",{\"name\":\"SecretTapesUnlocked\",\"value\":\"1\"},{\"name\":\"DatabaseSecretTapeIndex\",\"value\":\"0\"}]}"));
        Engine.Frame();
        // After one frame, tape 1 is also shown. It becomes the patience tape at the desk point
        // (2, 1, 2), its achievement is set and its index 1 is written to the save.
        Assert.Equal(new[] { true, true, false, false }, secrets.Select(s => s.gameObject.activeSelf));
        Assert.Same(secrets[0], tapes.databaseSecretTape);
        Assert.Same(secrets[1], tapes.patienceSecretTape);
        Assert.Equal(new Vector3(2, 1, 2), secrets[1].transform.position);
        Assert.True(new Steamworks.Data.Achievement("PATIENCE_SECRET_ACHIEVEMENT_1_15").State);
        Assert.Contains("{\"name\":\"PatienceSecretTapeIndex\",\"value\":\"1\"}", File.ReadAllText(DataPath + "/save.sav"));

        // Each getter hands out the next unused tape: train gets 2 and cassette gets 3. The
        // database getter returns the tape it already has (0) without setting the database
        // achievement, and the unlocked count reaches 4.
        Assert.Same(secrets[2], tapes.GetTrainSecretTape());
        Assert.True(new Steamworks.Data.Achievement("TRAIN_SECRET_ACHIEVEMENT_1_16").State);
        Assert.Same(secrets[3], tapes.GetCassetteSecretTape());
        Assert.Same(secrets[0], tapes.GetDatabaseSecretTape());
        Assert.False(new Steamworks.Data.Achievement("DATABASE_SECRET_ACHIEVEMENT_1_14").State);
        Assert.Equal(4, Save.Data.GetInt(Vars.SecretTapesUnlocked));
        Assert.True(secrets[3].gameObject.activeSelf);
        Assert.Contains("{\"name\":\"CassetteSecretTapeIndex \",\"value\":\"3\"}", File.ReadAllText(DataPath + "/save.sav"));

        // Scene A raises the Episode 1 event at its start and moves on to B by itself.
        a.SceneStartEvents = new[] { episode1 };
        a.AutoInputPrompt.NextScene = b;
        TapeComponent tape = Tape("Tape1", a);
        Insert(tape);
        // The inserted tape carries the Episode 1 and train replacements (B to C, D to E) but not
        // the piggy one. When A ends, playback goes to C in place of B.
        Assert.Equal(new[] { c, e }, tape.replacementScenes.Select(r => r.replacementScene));
        Engine.Run(1.5f);
        Assert.Same(c, tape.CurrentScene);
    }
}
