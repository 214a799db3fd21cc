/*
 * Drives the printer, the piggy-bank coin counter and the item deposit through clicks and tape
 * events, then checks animator parameters, textures, coin text, sounds and save data. Each test
 * builds its objects first and calls Ready() last, because the base class gathers the scene's
 * animators and resettables there. Deposit() both returns the deposit and keeps it in the shared
 * field, since the piggy bank builds its deposit inside a setup lambda and the test still needs
 * the deposit's clickable and slots afterwards.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 9-11: the printer's clues, the piggy-bank coin puzzle and the item deposit.</summary>
public class PuzzlesOnePiggyJobs : PuzzlesOneTest
{
    ItemDeposit deposit;

    /// <summary>
    /// Builds a deposit with a single slot 0.3 above its clickable and takes the given items as its
    /// accepted list. With only one slot, a second accepted item has nowhere to go.
    /// </summary>
    ItemDeposit Deposit(params HoldableObject[] accepted)
    {
        Transform slot = Child(null, "Slot", new Vector3(0, 1.9f, 1.5f));
        return deposit = Make<ItemDeposit>(setup: d => { d.clickableObject = Clickable("Deposit", new Vector3(0, 1.6f, 1.5f)); d.slots.Add(new ItemDepositSlot { transform = slot }); d.holdableObjects = new(accepted); });
    }

    /// <summary>
    /// Builds a fresh event that, when run, sends the target the number as a single string value;
    /// Signal(adjust, 3) sends "3" to adjust.
    /// </summary>
    static TapeEvent Signal(TapeEvent target, int value)
    {
        TapeEvent e = Ev("Signal" + value);
        e.signals = new[] { new TapeEventSignal { tapeEvent = target, values = new[] { value.ToString() } } };
        return e;
    }

    [Fact]
    public void PrinterPrintsTheQueuedClue()
    {
        var printer = Box("Printer", new Vector3(0, 1.6f, 2), Vector3.one * 0.3f).AddComponent<Printer>();
        // The animator is added so the PrintInt parameter can be read after the click.
        printer.gameObject.AddComponent<Animator>();
        Texture2D database = new Texture2D(1, 1), piggy = new Texture2D(1, 1);
        TapeEvent piggyClue = Ev("PiggyClue");
        printer.propId = "Printer";
        printer.printerPrint = Sfx("print");
        printer.paperMeshRenderer = Make<SkinnedMeshRenderer>("Paper");
        printer.paperMeshRenderer.sharedMaterial = new Material("Paper");
        // Two queued clues: the database clue is printed first, and the piggy clue only after its
        // tape event has run.
        printer.clues.Add(new Printer.PrinterClue { puzzle = PuzzleId.Database, texture = database });
        printer.clues.Add(new Printer.PrinterClue { puzzle = PuzzleId.PiggyBank, tapeEvent = piggyClue, texture = piggy });
        Ready();
        printer.Initialize();

        Click(printer);
        Assert.Contains("Printer", Data.propsInteracted);
        Assert.Equal(1, printer.GetComponent<Animator>().GetInteger("PrintInt"));
        Assert.True(Played("print"));
        Assert.Same(database, printer.paperMeshRenderer.material.GetTexture("_MainTex"));

        piggyClue.Run();
        Click(printer);
        Assert.Same(piggy, printer.paperMeshRenderer.material.GetTexture("_MainTex"));
    }

    [Fact]
    public void PiggyBankBurstsWhenATapeEndsOnTheGoal()
    {
        TapeEvent adjust = Ev("AdjustCoins"), set = Ev("SetCoins"), tapeEnd = Ev("TapeEnd"), glow = Ev("GlowIfPiggy"), stopGlow = Ev("StopGlow");
        Puzzle database = NewPuzzle("Database", PuzzleId.Database);
        Puzzles(database, NewPuzzle("Piggy", PuzzleId.PiggyBank)).CurrentPuzzle = database;
        HoldableObject tape = Holdable<HoldableObject>("PiggyTape", new Vector3(0.5f, 1.6f, 1.5f));
        tape.gameObject.SetActive(false);
        // An empty array, so the tape lists no events; it stays inactive until the bank bursts.
        tape.gameObject.AddComponent<TapeComponent>().DisableOnEvents = new TapeEvent[0];
        var text = Make<TMPro.TextMeshPro>("CoinText");
        PiggyBank bank = Holdable<PiggyBank>("PiggyBank", new Vector3(0.5f, 1.6f, 1.5f), b =>
        {
            b.text = text; b.defaultTextColor = Color.black; b.overflowTextColor = Color.red;
            // The bank is the deposit's only accepted item, and building the deposit here also
            // sets the deposit field used below.
            b.itemDeposit = Deposit(b);
            b.adjustCoinsEvent = adjust; b.setCoinsEvent = set; b.resetCoinsEvent = Ev("ResetCoins"); b.tapeEndEvent = tapeEnd;
            b.startPauseGlowIfPiggyTapeEvent = glow; b.startPauseGlowIfNoPiggyTapeEvent = Ev("GlowIfNoPiggy"); b.stopPauseGlowTapeEvent = stopGlow;
            b.particleSystem = Make<ParticleSystem>("Burst");
            b.resetCoinsSfx = Sfx("reset"); b.correctCoinsSfx = Sfx("correct");
            // Index 1 is the piggy puzzle's place in the list given to Puzzles above, while the
            // database puzzle stays current.
            b.puzzleIndex = 1;
            b.tape = tape.GetComponent<TapeComponent>();
        });
        Ready();

        // Outside the deposit the coins don't change.
        Signal(adjust, 3).Run();
        Assert.Equal(0, bank.coins);
        Click(bank);
        // Picking up the bank and clicking the deposit puts it in the slot. From then on, adjust
        // adds 3 to 0, shown as two digits over the goal of 10.
        Click(deposit.clickableObject);
        Signal(adjust, 3).Run();
        Assert.Equal("03/10", text.text);
        glow.Run();
        Assert.True(PlayerCamera.Instance.PauseButtonGlow.gameObject.activeSelf);
        stopGlow.Run();
        // The glow is checked only after a second has run, not right after the stop event.
        Engine.Run(1f);
        Assert.False(PlayerCamera.Instance.PauseButtonGlow.gameObject.activeSelf);

        // A tape ending on the wrong count resets the coins.
        tapeEnd.Run();
        Assert.Equal(0, bank.coins);
        Assert.True(Played("reset"));

        // Setting 12 goes past the goal and shows the overflow colour. Setting exactly 10 turns
        // the text green and plays the correct sound.
        Signal(set, 12).Run();
        Assert.Equal(Color.red, text.color);
        Signal(set, 10).Run();
        Assert.Equal(Color.green, text.color);
        Assert.True(Played("correct"));
        tapeEnd.Run();
        // After the tape ends on 10 coins and 3.5 s pass, the bank is hidden, its tape is shown,
        // and the solve is saved with tape index 0.
        Engine.Run(3.5f);
        Assert.False(bank.gameObject.activeSelf);
        Assert.True(bank.tape.gameObject.activeSelf);
        Assert.True(Achieved("PIGGY_ACHIEVEMENT_1_1"));
        Assert.True(Data.GetBool("CompletedPiggyBank") && Data.GetBool("LastPuzzleWasPiggy") && Data.PuzzleIsSolved("Piggy"));
        Assert.Contains("\"CurrentPuzzleSolved\":true,\"CurrentPuzzleSolvedTapeIndex\":0,\"PreviousPuzzleSolvedTapeIndex\":0", SaveFile);
    }

    [Fact]
    public void ItemDepositHoldsAcceptedItemsInFreeSlots()
    {
        HoldableObject cup = Holdable<HoldableObject>("Cup", new Vector3(0.4f, 1.6f, 1.5f)), mug = Holdable<HoldableObject>("Mug", new Vector3(-0.4f, 1.6f, 1.5f));
        HoldableObject plate = Holdable<HoldableObject>("Plate", new Vector3(0.8f, 1.6f, 1.5f));
        Deposit(cup, mug);
        // Counted through the deposit's callbacks: one deposit for the cup, and one removal when
        // it is taken back.
        int deposited = 0, removed = 0;
        deposit.onDepositItem += _ => deposited++;
        deposit.onRemoveItem += _ => removed++;
        Ready();

        // An item it doesn't take: the deposit can't be clicked and refuses it.
        Click(plate);
        Assert.False(deposit.clickableObject.CanClick);
        Assert.False(deposit.TryDepositItem(plate));
        ClickNothing();

        Click(cup);
        Assert.True(deposit.clickableObject.CanClick);
        // Clicking the deposit with the cup in hand empties the hand, parents the cup to the slot
        // and makes its rigidbody kinematic.
        Click(deposit.clickableObject);
        Assert.Null(Player.HeldObject);
        Assert.Same(deposit.slots[0].transform, cup.transform.parent);
        Assert.True(cup.HeldObjRigidbody.isKinematic);
        Assert.Equal(1, deposited);

        // The only slot is taken.
        Click(mug);
        Click(deposit.clickableObject);
        Assert.Same(mug, Player.HeldObject);
        ClickNothing();

        // Clicking the deposited cup puts it back in the hand and frees the slot, firing the
        // removal callback once.
        Click(cup);
        Assert.Same(cup, Player.HeldObject);
        Assert.Null(deposit.slots[0].item);
        Assert.Equal(1, removed);
    }
}
