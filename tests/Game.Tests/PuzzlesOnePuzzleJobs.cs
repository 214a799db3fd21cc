/*
 * Runs the frog and piggy puzzles' enable and disable events and reloads saves to check how
 * PuzzleManager moves puzzle items, tapes and furniture. Scene() builds both puzzles, with one
 * frog item and three kinds of frog tape. It also builds a TV trigger, a train set and the game,
 * furniture and tape managers, then calls Ready(). Each test calls Scene() first and again after
 * Restart(), so a reloaded save is applied to a fresh scene.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 1-3: enabling, disabling and resuming a library puzzle.</summary>
public class PuzzlesOnePuzzleJobs : PuzzlesOneTest
{
    Puzzle frog, piggy;
    HoldableObject jar, prevTape, otherTape, solvedTape;
    Transform spot, continueSpot;
    GameObject startTape, rightTable;

    void Scene()
    {
        // The jar starts hidden at (3, 0.1, 3). Enabling moves it to the spot, and disabling hides
        // it back at its start.
        jar = Holdable<HoldableObject>("Jar", new Vector3(3, 0.1f, 3));
        jar.gameObject.SetActive(false);
        spot = Child(null, "JarSpot", new Vector3(0, 0.1f, 2));
        prevTape = Holdable<HoldableObject>("PrevTape", new Vector3(1, 0.1f, 3));
        otherTape = Holdable<HoldableObject>("OtherTape", new Vector3(2, 0.1f, 3));
        solvedTape = Holdable<HoldableObject>("SolvedTape", new Vector3(-2, 0.1f, 3));
        solvedTape.gameObject.SetActive(false);
        frog = NewPuzzle("Frog", PuzzleId.Frog);
        frog.startSfx = Sfx("frogStart");
        frog.PreviousPuzzleTapes.Add(prevTape);
        frog.OtherTapesToDisable.Add(otherTape);
        frog.SolvedPuzzleTapes.Add(solvedTape);
        frog.PuzzleDisabledEvents = new[] { Ev("DisableFrog") };
        frog.PuzzleItems = new[] { new PuzzleItem { Name = "Jar", Item = jar, ActiveTransform = spot, HideOnDisable = true } };
        piggy = NewPuzzle("Piggy", PuzzleId.PiggyBank);
        piggy.lockPuzzleVariables.Add("LockPiggy");
        // A unit trigger box at (0, 0.5, 5). An item moved into it is sent back to where it was
        // made when the puzzle is disabled.
        GameObject tv = Box("TVTrigger", new Vector3(0, 0.5f, 5), Vector3.one);
        tv.GetComponent<BoxCollider>().isTrigger = true;
        Puzzles(frog, piggy).TVRemoveObjTrigger = tv.AddComponent<RemoveHeldObjTrigger>();
        rightTable = new GameObject("RightTable");
        rightTable.SetActive(false);
        TrainSet train = Make<TrainSet>(setup: t => { t.saveData = new(); t.canInteractIndicator = Make<MeshRenderer>(); t.canInteractIndicator.sharedMaterial = new Material("Lamp"); });
        Make<GameManager>(setup: g => { g.DebugMode = true; g.trainSet = train; });
        // Enabling the frog puzzle shows rightTable, the only right-table prop.
        Make<FurnitureManager>(setup: f => { f.leftTableProps = new(); f.rightTableProps = new() { rightTable }; f.longTableChairs = new(); f.yellowTape = new(); });
        startTape = new GameObject("StartTape");
        continueSpot = Child(null, "ContinueSpot", new Vector3(-1, 0.1f, 2));
        // StartTape and the continue spot show whether a saved puzzle was resumed: the start tape
        // is hidden and the resumed tape is placed on the spot.
        Make<TapeManager>(setup: t => { t.StartTape = startTape; t.ContinueTapeTransform = continueSpot; t.SetupEpisode1TapeEvent = Ev("Episode1"); t.SecretTapes = new HoldableObject[0]; });
        Ready();
    }

    [Fact]
    public void EnablePuzzleMovesItemsSavesAndSetsFurniture()
    {
        Scene();
        frog.PuzzleEnabledEvents[0].Run();

        Assert.Same(frog, PuzzleManager.Instance.CurrentPuzzle);
        Assert.True(frog.isActive && jar.gameObject.activeSelf);
        Assert.Equal(spot.position, jar.transform.position);
        Assert.True(Played("frogStart"));
        // The enable is saved with the frog as the current, unsolved puzzle.
        Assert.Contains("\"CurrentPuzzle\":\"Frog\",\"CurrentPuzzleSolved\":false", SaveFile);
        Assert.True(rightTable.activeSelf);

        // Already active, locked by a save variable, or solved this session: ignored.
        frog.PuzzleEnabledEvents[0].Run();
        Assert.True(Logged("puzzle 'Frog' was run, but puzzle is already enabled"));
        // Only the repeated enable is checked by its log; the locked and solved enables are
        // checked by piggy staying inactive.
        Data.SetVariable("LockPiggy", true);
        piggy.PuzzleEnabledEvents[0].Run();
        Data.SetVariable("LockPiggy", false);
        Data.AddSolvedPuzzle("Piggy");
        piggy.PuzzleEnabledEvents[0].Run();
        Assert.False(piggy.isActive);
        Assert.Same(frog, PuzzleManager.Instance.CurrentPuzzle);
    }

    [Fact]
    public void DisablePuzzleResetsItemsEmptiesTvAndHidesTapes()
    {
        Scene();
        frog.PuzzleEnabledEvents[0].Run();
        HoldableObject toy = Holdable<HoldableObject>("Toy", new Vector3(-3, 0.1f, 3));
        Engine.Frame();
        // The toy is made after Ready and moved into the TV trigger, with a frame on each side of
        // the move.
        toy.transform.position = new Vector3(0, 0.5f, 5);
        Engine.Frame();

        frog.PuzzleDisabledEvents[0].Run();
        Assert.False(frog.isActive);
        // One second after disabling, the toy is back where it was made and the jar is hidden at
        // its start.
        Engine.Run(1f);

        Assert.Equal(new Vector3(-3, 0.1f, 3), toy.transform.position);
        Assert.False(jar.gameObject.activeSelf);
        Assert.Equal(new Vector3(3, 0.1f, 3), jar.transform.position);
        Assert.False(prevTape.gameObject.activeSelf || otherTape.gameObject.activeSelf);
    }

    [Fact]
    public void ResumeSavedPuzzleReentersItOrSetsSolvedTape()
    {
        Scene();
        frog.PuzzleEnabledEvents[0].Run();
        // Previous-tape index 0 is saved, so the unsolved resume places prevTape, the only
        // previous tape.
        Data.PreviousPuzzleSolvedTapeIndex = 0;
        SaveManager.Instance.Save();

        // Unsolved: the first enable event runs again and the previous tape waits at the continue spot.
        Restart();
        Scene();
        Assert.True(frog.isActive && jar.gameObject.activeSelf);
        Assert.False(startTape.activeSelf);
        Assert.Equal(continueSpot.position, prevTape.transform.position);

        // Solved, with a tape index past the list's end: tape 0, and the save corrected.
        Data.CurrentPuzzleSolved = true;
        // With a single solved tape, index 4 points past the list; after the reload the index
        // reads 0.
        Data.CurrentPuzzleSolvedTapeIndex = 4;
        SaveManager.Instance.Save();
        Restart();
        Scene();
        Assert.False(frog.isActive);
        Assert.Equal(0, Data.CurrentPuzzleSolvedTapeIndex);
        Assert.False(startTape.activeSelf);
        // Solved, so the puzzle stays off and the solved tape waits at the continue spot instead
        // of the start tape.
        Assert.True(solvedTape.gameObject.activeSelf);
        Assert.Equal(continueSpot.position, solvedTape.transform.position);
    }
}
