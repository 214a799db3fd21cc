/*
 * Tests the piano's codes and two combination locks built on the Lock helper. The piano test
 * enables a code by its event, zooms in, and plays keys by clicking PianoKey clickables. A wrong
 * sequence clears the input; the right one places a tape that the player can grab. Lock gives any
 * CombinationLock two wheels whose sides are clickables. The safe and toolbox tests turn wheels by
 * clicking those sides, then check the open state, lights, sounds, achievements and the solved
 * flag.
 */
using System.Linq;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticLockJobs : EngineTest
{
    [Fact]
    public void PlayingTheActiveCodeOnThePianoGivesItsTape()
    {
        Common("Episode 2b - Piano");
        HoldableObject tape = Holdable<HoldableObject>("PianoTape", new(0, -3, 3)), secret = Holdable<HoldableObject>("SecretTape", new(0, -3, 3));
        Piano piano = Add<Piano>("Piano", new(0, 0, 3), p =>
        {
            // Gives the piano an interact box at its centre and a zoom spot 1.5 nearer the player.
            Zoomable(p);
            p.FreeplayMode = true;
            // Four keys in a row 0.3 apart from x -0.45, each a clickable carrying its PianoKey.
            Key[] keys = { Key.C, Key.D, Key.E, Key.G };
            for (int i = 0; i < keys.Length; i++)
                Clickable("Key" + keys[i], new(-0.45f + 0.3f * i, -0.3f, 2.5f), p.transform).gameObject.AddComponent<PianoKey>().Key = keys[i];
            (p.DefaultTapeGrabClickable, p.SecretTapeGrabClickable) = (Hide(Clickable("Drawer", new(0.6f, 0.3f, 2.5f), p.transform)), Hide(Clickable("Lid", new(-0.6f, 0.3f, 2.5f), p.transform)));
            (p.DefaultTapeTransform, p.SecretTapeTransform, p.PianoSkinnedMesh) = (Point("DrawerSpot", new(0.6f, 0.3f, 2.6f)), Point("LidSpot", new(-0.6f, 0.3f, 2.6f)), Add<SkinnedMeshRenderer>("PianoMesh"));
            Animate(p.gameObject, p.DefaultPianoSuccessAnim = Clip("DrawerOpen", 0.3f), p.SecretPianoSuccessAnim = Clip("LidOpen", 0.3f));
            // The secret code is the default code reversed, and its tape goes to the secret spot.
            p.DefaultPianoCode = new PianoCode { Code = new[] { Key.C, Key.E, Key.G }, CodeCorrectHoldable = tape };
            p.SecretPianoCode = new PianoCode { Code = new[] { Key.G, Key.E, Key.C }, CodeCorrectHoldable = secret, UseSecretItemSpot = true };
        });
        Managers();
        PianoKey[] keys = piano.GetComponentsInChildren<PianoKey>();
        // For each note, clicks the first key whose Key matches.
        void Play(params Key[] code) { foreach (Key k in code) Click(keys.First(p => p.Key == k)); }

        // The default code is only accepted once its event has run, so it is enabled before
        // zooming in.
        piano.DefaultCodeEnableEvent.Run();
        ZoomIn(piano);
        Play(Key.C, Key.E, Key.D); // the last key is wrong
        Assert.Contains(Engine.Log, l => l.message == "Input is wrong! Clearing...");
        Assert.False(Save.CurrentPuzzleSolved);
        // The right sequence solves the puzzle, plays the drawer sound and puts the tape at the
        // drawer spot.
        Play(Key.C, Key.E, Key.G);
        Assert.True(Achieved("PIANO_ACHIEVEMENT_1_1") && Save.CurrentPuzzleSolved && Playing("PianoDrawerFMODEvent"));
        Assert.Same(piano.DefaultTapeTransform, tape.transform.parent);
        // Waits out the 0.3 s drawer clip before the grab click.
        Engine.Run(0.4f);
        Click(piano.DefaultTapeGrabClickable);
        Assert.Same(tape, Player.HeldObject);
        Engine.Run(0.3f);
        // 0.3 s after the grab, the player is no longer in any interactable.
        Assert.Null(Player.CurrentInteractable);

        piano.SecretCodeEnableEvent.Run();
        Assert.True(tape.gameObject.activeSelf && Player.HeldObject == tape); // the taken tape stays in hand
        // Drops the tape on the floor so the secret tape can be taken.
        Drop();
        ZoomIn(piano);
        Play(Key.G, Key.E, Key.C);
        Assert.Same(piano.SecretTapeTransform, secret.transform.parent);
        Assert.True(secret.gameObject.activeSelf && Playing("PianoLidFmodEvent"));
        Engine.Run(0.4f);
        Click(piano.SecretTapeGrabClickable);
        Assert.Same(secret, Player.HeldObject);
        // Turning the secret code off leaves freeplay on.
        piano.SecretCodeDisableEvent.Run();
        Assert.True(piano.FreeplayMode);
    }

    // A lock at (0,0,3) with two wheels whose sides are clickables.
    static T Lock<T>(float[] code, System.Action<T> setup) where T : CombinationLock
        => Add<T>(typeof(T).Name, new(0, 0, 3), l =>
        {
            // Each wheel's sides sit 0.12 either side of its x, 0.5 nearer the player. With wheels
            // at -0.3 and 0.3, the four 0.2-wide boxes are centred at -0.42, -0.18, 0.18 and 0.42,
            // so none overlap.
            CombinationWheel Wheel(string n, float x) => new CombinationWheel { DialVisual = Go(n), LeftSideClickable = Clickable(n + "L", new(x - 0.12f, 0, 2.5f), l.transform), RightSideClickable = Clickable(n + "R", new(x + 0.12f, 0, 2.5f), l.transform) };
            Zoomable(l);
            (l.CombinationWheels, l.CorrectCombination, l.DialTurnSpeed, l.DelayBeforeCorrectCheck) = (new[] { Wheel("Wheel1", -0.3f), Wheel("Wheel2", 0.3f) }, code, 10f, 0.2f);
            // Runs after the wheels exist, so each lock's own parts are added on top.
            setup(l);
        });

    /// <summary>
    /// The safe's code is 1 then 9.
    /// </summary>
    static Safe Safe() => Lock<Safe>(new[] { 1f, 9f }, s =>
    {
        (s.SubmitCombinationClickable, s.SafeReplaceBox) = (Clickable("Submit", new(0, -0.3f, 2.5f), s.transform), Go("SafeBox", false));
        // The door clip takes Clip's 0.5 s default; the two code clips last 0.3 s.
        Animate(s.gameObject, s.SafeOpenAnimation = Clip("SafeDoor"), s.CodeSuccessAnim = Clip("CodeRight", 0.3f), s.CodeFailureAnim = Clip("CodeWrong", 0.3f));
        (s.GreenLightMat, s.RedLightMat, s.GreenLightOnColor, s.RedLightOnColor) = (new Material("Green"), new Material("Red"), Color.green, Color.red);
    });

    [Fact]
    public void SafeOpensOnTheRightCombination()
    {
        Common("Episode 2c - Safe");
        Safe safe = Safe();
        Managers();
        Engine.Run(0.6f);
        Assert.Equal(Color.red, safe.RedLightMat.GetColor("_EmissionColor")); // blinking until the cipher is pinned
        ZoomIn(safe);
        // Submitting before any wheel is turned fails, playing the locked sound and the failure
        // clip.
        Click(safe.SubmitCombinationClickable);
        Assert.True(!safe.LockIsOpen && Playing("SafeLockedFmodEvent") && IsPlaying(safe.CodeFailureAnim));

        // From that failing start, a right-side click on the first wheel and a left-side click on
        // the second reach the code.
        Click(safe.CombinationWheels[0].RightSideClickable);
        Click(safe.CombinationWheels[1].LeftSideClickable); // 1, 9
        Click(safe.SubmitCombinationClickable);
        Assert.True(safe.LockIsOpen && Playing("SafeOpenFmodEvent"));
        Assert.Equal((Color.green, safe.RedLightOffColor), (safe.GreenLightMat.GetColor("_EmissionColor"), safe.RedLightMat.GetColor("_EmissionColor")));
        bool zoomedOut = false;
        safe.onZoomOutEnd += _ => zoomedOut = true;
        // 0.8 s later the safe has zoomed out, the door clip is playing and the player can drop
        // objects again.
        Engine.Run(0.8f);
        Assert.True(IsPlaying(safe.SafeOpenAnimation) && zoomedOut && Player.CanDropObjects);

        Engine.Reset();
        Common(null);
        // With the cipher unlocked in the save before the safe wakes, the green light is lit
        // without any input.
        Save.SetVariable(SaveVariables.UnlockedCipher, true);
        safe = Safe();
        Managers();
        Assert.Equal(Color.green, safe.GreenLightMat.GetColor("_EmissionColor"));

        Engine.Reset();
        // With the clocks episode already solved, the safe hides itself and shows its replacement
        // box.
        Common("Episode 3a - Clocks", solved: true);
        safe = Safe();
        Managers();
        Assert.True(safe.SafeReplaceBox.activeSelf && !safe.gameObject.activeSelf);
    }

    [Fact]
    public void ToolboxOpenedWhileItsEventIsOnSolvesThePuzzle()
    {
        Common("Episode 2b - Jumbo Coloring Book");
        // The toolbox's code is 0 then 1.
        Toolbox box = Lock<Toolbox>(new[] { 0f, 1f }, t =>
        {
            (t.PadlockObj, t.doorCollider) = (Go("Padlock"), Go("LidBlocker"));
            Animate(t.gameObject, t.PadlockOpenAnim = Clip("PadlockOpen", 0.3f), t.WardrobeOpenAnim = Clip("LidOpen"));
        });
        Managers();
        // The completion event is turned off and then on before the lock is opened.
        box.CompletePuzzleDisabledEvent.Run();
        box.CompletePuzzleEnabledEvent.Run();
        ZoomIn(box);
        Click(box.CombinationWheels[1].RightSideClickable); // 0, 1: checked once the wheels rest
        // 0.4 s covers the 0.2 s delay before the combination is checked.
        Engine.Run(0.4f);
        Assert.True(box.LockIsOpen && Achieved("COLORING_ACHIEVEMENT_1_4") && Save.CurrentPuzzleSolved);
        Engine.Run(0.8f);
        Assert.True(Playing("DoorOpenFmodEvent") && IsPlaying(box.WardrobeOpenAnim));
        // Once open, the padlock, the interact box and the lid blocker are all hidden.
        Assert.False(box.PadlockObj.activeSelf || box.InteractClickable.gameObject.activeSelf || box.doorCollider.activeSelf);
        Assert.Null(Player.CurrentInteractable);
    }
}
