/*
 * Builds one pop-up books scene and checks the puzzle's answer override, its counter endings and
 * the monster's attack ending. It also checks the hammer's use on the big book, barcode poster,
 * display case, broken piggy bank and wall. Scene() wires every object into the shared fields,
 * links the TV and tape both ways, starts the tape on its 1 s question scene and runs a second, so
 * each test begins there. Fill() names the props' tape events, sounds and clips after their
 * fields, which is why tests run puzzle.goodEndTapeEvent or check Played("openSfx") directly. The
 * display-case test restarts and rebuilds on the same save to check what is restored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// Jobs 12-21: the pop-up books puzzle and its endings, then the hammer's props (big book,
/// barcode poster, display case, broken piggy bank, breakable wall) and the hammer's restore.
/// </summary>
public class PuzzlesOnePopUpJobs : PuzzlesOneTest
{
    PopUpBooksPuzzle puzzle;
    PopUpBook fox, owl;
    /// <summary>
    /// foxAnswer is both the question scene's default prompt and the fox combination's prompt.
    /// nonsense is what the override holds when no combination matches.
    /// </summary>
    GetUpPromptData foxAnswer = ScriptableObject.CreateInstance<GetUpPromptData>(), nonsense = ScriptableObject.CreateInstance<GetUpPromptData>();
    GetUpAnswerOverride answer;
    TV tv;
    TapeComponent tape;
    SceneData answered;
    GameObject monster, chairs;
    BigPopUpBook bigBook;
    Hammer hammer;
    BarcodePoster poster;
    DisplayCase displayCase;
    BrokenPiggyBank brokenBank;
    BreakableWall wall;

    static TapeVideo Video(string name, double seconds)
    {
        var video = ScriptableObject.CreateInstance<TapeVideo>();
        video.name = name;
        video.VideoClip = new VideoClip(name, seconds);
        return video;
    }

    /// <summary>
    /// A scene with empty start, end, prompt and bark lists, so only its intro video drives it. The
    /// default 60 s keeps a scene playing through a test.
    /// </summary>
    static SceneData TapeScene(string name, double seconds = 60)
    {
        var scene = ScriptableObject.CreateInstance<SceneData>();
        scene.name = name;
        scene.IntroVideo = Video(name, seconds);
        scene.SceneStartEvents = scene.SceneEndEvents = new TapeEvent[0];
        scene.TimoutInputPrompt = new InputPrompt();
        scene.OtherGetUpPrompts = new GetUpPrompt[0];
        scene.BarkVideos = new TapeVideo[0];
        return scene;
    }

    /// <summary>A clickable box holding closed and open colliders, with the script T on it.</summary>
    static T Book<T>(string name, float x, float y) where T : Component
    {
        // Box already adds one BoxCollider, so the one added here is the second. GetComponent
        // returns the closed collider and GetComponents()[1] the open one.
        GameObject go = Box(name, new Vector3(x, y, 1.5f), Vector3.one * 0.2f);
        go.AddComponent<BoxCollider>();
        go.AddComponent<ClickableObject>();
        return go.AddComponent<T>();
    }

    void Scene()
    {
        var videos = new GameObject("VideoManager");
        // The object stays inactive while the components go on, so VideoManager becomes active
        // with its VideoPlayer and AudioSource already present.
        videos.SetActive(false);
        videos.AddComponent<VideoPlayer>(); videos.AddComponent<AudioSource>(); videos.AddComponent<VideoManager>();
        videos.SetActive(true);
        Make<GetUpInput>();
        tv = Make<TV>("TV", t =>
        {
            t.InteractClickable = Clickable("Screen", new Vector3(0, 1.6f, 3)); t.AdditionalInteractClickables = new ClickableObject[0];
            t.CameraZoomTransform = Child(null, "TVZoom", new Vector3(0, 1.6f, 2.2f)); t.PauseOverlay = Make<MeshRenderer>("Overlay");
            t.BlueScreenVideo = Video("BlueScreen", 5); t.DisablePauseTapeEvent = Ev("DisablePause");
            // The TV's center lies one unit to the right; smashing the display case moves the TV
            // there.
            t.centerPosition = Child(null, "TVCenter", Vector3.right); t.centerWires = new(); t.offsetWires = new();
        });
        answered = TapeScene("Answered");
        // With a 1 s intro, the question's get-up input is awaited soon after the tape starts, and
        // answering it leads to the answered scene.
        SceneData question = TapeScene("Question", 1);
        question.InteractMode = InteractionMode.GetUp;
        question.DefaultGetUpPrompt = new GetUpPrompt { data = foxAnswer, NextScene = answered, EventsOnInput = new TapeEvent[0] };
        tape = Make<TapeComponent>("PopUpTape", t => { t.id = "PopUpTape"; t.StartScene = question; t.DisableOnEvents = new TapeEvent[0]; });

        // The spawn spot is where the hammer appears when it is restored with HasHammer set.
        hammer = Holdable<Hammer>("Hammer", new Vector3(0.6f, 1.6f, 1.5f), h => h.spawnPosition = Child(null, "HammerSpawn", new Vector3(2, 0.1f, 2)));
        bigBook = Book<BigPopUpBook>("BigBook", 0.3f, 1.6f);
        bigBook.closedCollider = bigBook.GetComponent<BoxCollider>(); bigBook.openCollider = bigBook.GetComponents<BoxCollider>()[1];
        bigBook.clickable = bigBook.GetComponent<ClickableObject>(); bigBook.rewardItem = hammer;
        // The clips go on the big book's own object, so its animator plays openClip.
        Fill(bigBook, bigBook.gameObject);
        // Hidden until the good ending reveals it.
        bigBook.gameObject.SetActive(false);
        poster = Make<BarcodePoster>(setup: p =>
        {
            p.clickable = Clickable("Poster", new Vector3(0.3f, 1.2f, 1.5f)); p.barcode = Holdable<HoldableObject>("Barcode", new Vector3(3, 0.1f, 3));
            p.originalPoster = new GameObject("Original"); p.tearablePoster = new GameObject("Tearable"); p.tornPoster = new GameObject("Torn");
            // The barcode and the torn and tearable posters start hidden; only the original shows
            // until the poster is set up.
            p.barcode.gameObject.SetActive(false); p.tearablePoster.SetActive(false); p.tornPoster.SetActive(false);
            Fill(p);
        });
        // GameManager holds the poster, so the good ending can make it tearable and clickable.
        Make<GameManager>(setup: g => { g.DebugMode = true; g.barcodePoster = poster; });
        chairs = new GameObject("Chairs");
        chairs.SetActive(false);
        Make<FurnitureManager>(setup: f => f.longTableChairs = new() { chairs });
        Puzzles(NewPuzzle("PopUp", PuzzleId.PopUpBook));
        displayCase = Make<DisplayCase>(setup: d =>
        {
            d.clickable = Clickable("Case", new Vector3(-0.6f, 1.2f, 1.5f)); d.woolyToy = Holdable<HoldableObject>("Wooly", new Vector3(-3, 0.1f, 3));
            // The toy is kinematic while behind glass; smashing the case lets it fall freely.
            d.woolyToy.HeldObjRigidbody.isKinematic = true;
            d.glass = new GameObject("Glass"); d.brokenGlassContainer = new GameObject("Shards");
            // One shard sits under the container; five seconds after the smash it has none left.
            new GameObject("Shard").transform.SetParent(d.brokenGlassContainer.transform);
            d.brokenGlassContainer.SetActive(false);
            Fill(d);
        });
        // Built like a book for its colliders and clickable, and hidden until the good ending.
        brokenBank = Book<BrokenPiggyBank>("BrokenBank", -0.3f, 1.2f);
        brokenBank.clickable = brokenBank.GetComponent<ClickableObject>(); brokenBank.particleSystem = Make<ParticleSystem>("Coins");
        brokenBank.trainPiece = Holdable<HoldableObject>("TrainPiece", new Vector3(-3, 0.1f, 2));
        brokenBank.trainPiece.gameObject.SetActive(false);
        Fill(brokenBank);
        brokenBank.gameObject.SetActive(false);
        wall = Make<BreakableWall>(setup: w =>
        {
            w.clickableObject = Clickable("Wall", new Vector3(0.6f, 1.2f, 1.5f));
            // The wall's cover poster must be torn down before the hammer can break the wall.
            w.coverPoster = Make<WallPoster>(setup: p =>
            {
                p.clickableObject = Clickable("WallPoster", new Vector3(0.9f, 1.2f, 1.5f)); p.key = Holdable<HoldableObject>("Key", new Vector3(-2, 0.1f, 3));
                p.firstPoster = new GameObject("First"); p.secondPoster = new GameObject("Second"); p.tornPoster = new GameObject("TornWall"); p.keyTape = new GameObject("KeyTape");
            });
            Fill(w);
        });
        monster = new GameObject("Monstermanda");
        puzzle = Make<PopUpBooksPuzzle>(setup: p =>
        {
            p.books = new() { (fox = Book<PopUpBook>("Fox", -0.6f, 1.6f)), (owl = Book<PopUpBook>("Owl", -0.3f, 1.6f)) };
            // One input, switched on by AskAnimal, with one combination: only books of type 1
            // open, which is fox's type, gives foxAnswer.
            p.inputs = new() { new PopUpBookInput { activateOnTapeEvent = Ev("AskAnimal"), combinations = new() { new PopUpBookCombination { promptData = foxAnswer, types = new() { (PopUpBookType)1 } } } } };
            p.answerOverride = answer = Make<GetUpAnswerOverride>();
            p.nonsenseGetUpPromptData = nonsense;
            // Two increments on one side reach the counter and pick that side's success scene; one
            // increment gives the partial scene.
            p.requiredCounter = 2;
            p.dorvodorSuccessSceneData = TapeScene("DorvodorWins"); p.woolySuccessSceneData = TapeScene("WoolyWins"); p.partialSuccessSceneData = TapeScene("Partial");
            p.bigBook = bigBook; p.displayCase = displayCase;
            // The monster's transform serves as both camera target and audio source.
            p.monsterAnimator = monster.AddComponent<Animator>(); p.monsterCamTarget = p.audioSource = monster.transform;
            p.cameraCutscenePosition = Child(null, "MonsterCam", new Vector3(0, 2, 0.5f));
            // The monster's clips and the puzzle's sounds are named after the puzzle's fields, for
            // example idle2Clip and attack1Sfx.
            Fill(p, monster);
        });
        monster.SetActive(false);
        // The books are made inside the puzzle's setup, so their colliders, clickable, animator
        // and text are wired here, afterwards.
        foreach (PopUpBook book in puzzle.books)
        {
            book.closedCollider = book.GetComponent<BoxCollider>(); book.openCollider = book.GetComponents<BoxCollider>()[1];
            book.clickable = book.GetComponent<ClickableObject>(); book.animator = book.gameObject.AddComponent<Animator>(); book.text = Make<TextMeshPro>();
        }
        fox.type = (PopUpBookType)1; owl.type = (PopUpBookType)2;
        Ready();
        tv.CurrentTape = tape;
        tape.CurrentTV = tv;
        // The TV and tape point at each other before the tape starts, and one second runs so the
        // question scene is under way.
        tape.StartTape();
        Engine.Run(1f);
    }

    [Fact]
    public void OpenBooksAnswerTheTapeThroughTheTV()
    {
        Scene();
        // With the input active and no book open, the override already holds the nonsense prompt.
        puzzle.inputs[0].activateOnTapeEvent.Run();
        Assert.True(answer.active);
        Assert.Same(nonsense, answer.currentPromptData);

        Click(fox);
        Assert.True(fox.isOpen);
        Assert.Same(foxAnswer, answer.currentPromptData);

        // Fox and owl open together match no combination.
        Click(owl);
        Assert.Same(nonsense, answer.currentPromptData);
        Engine.Run(1f);
        // A second click closes owl, leaving only fox open, which matches again.
        Click(owl);
        Assert.False(owl.isOpen);
        Assert.Same(foxAnswer, answer.currentPromptData);

        Assert.True(GetUpInput.Instance.AwaitingInput);
        // Clicking the screen gives the awaited answer; 2.5 s later the tape has moved to the
        // default prompt's next scene.
        Click(tv.InteractClickable);
        Engine.Run(2.5f);
        Assert.False(GetUpInput.Instance.AwaitingInput);
        Assert.Same(answered, tape.CurrentScene);
    }

    [Fact]
    public void CounterPicksTheOutcomeScene()
    {
        Scene();
        // Resets the counter, runs one increment event the given number of times, checks the
        // counter and lets a frame pass before reading the tape's scene.
        void Answer(TapeEvent answerEvent, int times, SceneData expected)
        {
            puzzle.resetCounterTapeEvent.Run();
            for (int i = 0; i < times; i++) answerEvent.Run();
            puzzle.checkCounterTapeEvent.Run();
            Engine.Frame();
            Assert.Same(expected, tape.CurrentScene);
        }
        Answer(puzzle.incrementDorvodorTapeEvent, 2, puzzle.dorvodorSuccessSceneData);
        Answer(puzzle.incrementWoolyTapeEvent, 2, puzzle.woolySuccessSceneData);
        // One increment stays under requiredCounter 2 and gives the partial scene.
        Answer(puzzle.incrementDorvodorTapeEvent, 1, puzzle.partialSuccessSceneData);
    }

    [Fact]
    public void GoodEndRevealsTheHammerPropsAndSaves()
    {
        Scene();
        monster.SetActive(true);
        // The good ending swaps the small books for the big book, broken bank and chairs, readies
        // the poster and saves the solve.
        puzzle.goodEndTapeEvent.Run();
        Assert.True(brokenBank.gameObject.activeSelf && bigBook.gameObject.activeSelf && chairs.activeSelf);
        Assert.False(fox.gameObject.activeSelf || owl.gameObject.activeSelf);
        Assert.True(Achieved("POPUP_ACHIEVEMENT_1_6"));
        Assert.True(poster.tearablePoster.activeSelf && poster.clickable.CanClick);
        Assert.True(Data.GetBool("ReleaseWoolyTape") && Data.GetBool("HasHammer") && Data.GetBool("BrokenPiggyBank"));
        Assert.True(Data.PuzzleIsSolved("PopUp"));
        Assert.Contains("\"CurrentPuzzleSolved\":true,\"CurrentPuzzleSolvedTapeIndex\":0,\"PreviousPuzzleSolvedTapeIndex\":0", SaveFile);
    }

    [Fact]
    public void MonstermandaAttacksAndTheKillEndsOnTheTitle()
    {
        Scene();
        Engine.RegisterScene("Title", () => { });
        // The kill ending loads the Title scene registered above through this manager.
        Make<SceneLoadManager>(setup: s => { s.LoadingText = Make<TextMeshProUGUI>(); s.AutoSaveText = Make<TextMeshProUGUI>(); s.AutoSaveWarning = new GameObject("AutoSaveWarning"); });
        puzzle.pauseTVTapeEvent.Run();
        Assert.True(tv.TVIsPaused);
        puzzle.attackWarnTapeEvent.Run();
        Assert.True(monster.activeSelf && Played("attack1Sfx"));
        // 0.6 s into the attack the camera sits at the cutscene spot. A second later the TV is no
        // longer paused and the first idle plays.
        Engine.Run(0.6f);
        Assert.Equal(puzzle.cameraCutscenePosition.position, Cam.transform.position);
        Engine.Run(1f);
        Assert.False(tv.TVIsPaused);
        Assert.True(Played("idle1Sfx"));
        puzzle.agitate1TapeEvent.Run();
        // The second agitation stops idle1Sfx while starting idle2Sfx and the idle2Clip state.
        Assert.True(Played("idle2Sfx") && !Played("idle1Sfx"));
        Assert.True(monster.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle2Clip"));

        puzzle.attackKillTapeEvent.Run();
        Engine.Run(1.5f);
        Assert.True(Achieved("POPUP_ENDING_ACHIEVEMENT_1_11"));
        Assert.Contains("PopUpTape", Data.WatchedTapes);
        Assert.Contains("Question", Data.WatchedVideos);
        Assert.True(Data.GetBool("PopUpEndingObtained"));
        Assert.Contains("PopUpEndingObtained\",\"value\":\"True", SaveFile);
        // About 3.5 s after the ending is saved, the Title scene is active.
        Engine.Run(3.5f);
        Assert.Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void BigPopUpBookOpensThenHandsOverTheHammer()
    {
        Scene();
        bigBook.gameObject.SetActive(true);
        // The first click opens the book and swaps its colliders. The second hands over the hammer
        // and leaves the book unclickable.
        Click(bigBook);
        Assert.True(bigBook.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("openClip"));
        Assert.True(bigBook.openCollider.enabled && !bigBook.closedCollider.enabled);
        Assert.True(Played("openSfx"));
        Click(bigBook);
        Assert.Same(hammer, Player.HeldObject);
        Assert.False(bigBook.clickable.CanClick);
    }

    [Fact]
    public void BarcodePosterTearsIntoTheHand()
    {
        Scene();
        // Setting up hides the original poster; clicking then tears it and puts the barcode in the
        // hand.
        poster.SetupTearablePoster();
        Assert.False(poster.originalPoster.activeSelf);
        Click(poster.clickable);
        Assert.True(poster.tornPoster.activeSelf && !poster.tearablePoster.activeSelf);
        Assert.Same(poster.barcode, Player.HeldObject);
        Assert.True(poster.barcode.gameObject.activeSelf && Played("tearSfx"));
    }

    [Fact]
    public void HammerSmashesTheDisplayCase()
    {
        Scene();
        Click(hammer);
        // With the hammer held, clicking the case shatters it, frees the toy, hides the monster,
        // centers the TV and saves both states.
        Click(displayCase.clickable);
        Assert.False(displayCase.glass.activeSelf);
        Assert.False(displayCase.woolyToy.HeldObjRigidbody.isKinematic);
        Assert.True(Played("smashSfx") && displayCase.brokenGlassContainer.activeSelf);
        Assert.False(monster.activeSelf);
        Assert.Equal(tv.centerPosition.position, tv.transform.position);
        Assert.True(Data.GetBool("TVCentered"));
        Assert.Contains("DisplayCaseBroken\",\"value\":\"True", SaveFile);
        Engine.Run(5f);
        Assert.Equal(0, displayCase.brokenGlassContainer.transform.childCount);

        // Without the hammer it can't be clicked.
        ClickNothing();
        Assert.False(displayCase.clickable.CanClick);

        // A scene rebuilt on the same save shows the case already broken.
        Restart();
        Scene();
        Assert.False(displayCase.glass.activeSelf);
        Assert.False(displayCase.woolyToy.HeldObjRigidbody.isKinematic);
    }

    [Fact]
    public void HammerBreaksTheBrokenPiggyBank()
    {
        Scene();
        brokenBank.gameObject.SetActive(true);
        // A frame after the bank is shown, it still can't be clicked with empty hands.
        Engine.Frame();
        Assert.False(brokenBank.clickable.CanClick);
        Click(hammer);
        // The mouse is pressed but not released. The hammer keeps holdRelease set, the bank breaks
        // into its train piece, and after the release the hammer is still in hand.
        Press(brokenBank);
        Assert.True(hammer.holdRelease);
        Assert.True(brokenBank.particleSystem.isPlaying && Played("breakSfx"));
        Assert.True(brokenBank.trainPiece.gameObject.activeSelf);
        Assert.False(brokenBank.gameObject.activeSelf);
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Assert.Same(hammer, Player.HeldObject);
    }

    [Fact]
    public void HammerBreaksTheWallOnceItsPosterIsDown()
    {
        Scene();
        Click(hammer);
        // While the cover poster is up, the wall can't be clicked even with the hammer held. The
        // hand is emptied to tear the poster, then the hammer is taken again.
        Assert.False(wall.clickableObject.CanClick);
        ClickNothing();
        Click(wall.coverPoster.clickableObject);
        Assert.True(wall.coverPoster.tornDown);
        Click(hammer);
        Click(wall.clickableObject);
        Assert.False(wall.clickableObject.gameObject.activeSelf);
        Assert.True(Played("smashWallSfx"));
    }

    [Fact]
    public void HammerIsRestoredFromTheSave()
    {
        Scene();
        hammer.gameObject.SetActive(false);
        // Without HasHammer, Setup leaves the hammer hidden and kinematic; with it set, Setup
        // shows the hammer at its spawn spot.
        hammer.Setup();
        Assert.False(hammer.gameObject.activeSelf);
        Assert.True(hammer.HeldObjRigidbody.isKinematic);

        Data.SetVariable("HasHammer", true);
        hammer.Setup();
        Assert.True(hammer.gameObject.activeSelf);
        Assert.Equal(hammer.spawnPosition.position, hammer.transform.position);
    }
}
