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
        HoldableObject tape = Holdable<HoldableObject>("PianoTape", new Vector3(0, -3, 3)), secret = Holdable<HoldableObject>("SecretTape", new Vector3(0, -3, 3));
        Piano piano = Add<Piano>("Piano", new Vector3(0, 0, 3), p =>
        {
            p.InteractClickable = Clickable("PianoBox", p.transform.position, p.transform);
            (p.AdditionalInteractClickables, p.CameraZoomTransform, p.FreeplayMode) = (new ClickableObject[0], Point("PianoZoom", new Vector3(0, 0, 1.5f)), true);
            Key[] keys = { Key.C, Key.D, Key.E, Key.G };
            for (int i = 0; i < keys.Length; i++)
                Clickable("Key" + keys[i], new Vector3(-0.45f + 0.3f * i, -0.3f, 2.5f), p.transform).gameObject.AddComponent<PianoKey>().Key = keys[i];
            (p.DefaultTapeGrabClickable, p.SecretTapeGrabClickable) = (Clickable("Drawer", new Vector3(0.6f, 0.3f, 2.5f), p.transform), Clickable("Lid", new Vector3(-0.6f, 0.3f, 2.5f), p.transform));
            p.DefaultTapeGrabClickable.gameObject.SetActive(false);
            p.SecretTapeGrabClickable.gameObject.SetActive(false);
            (p.DefaultTapeTransform, p.SecretTapeTransform) = (Point("DrawerSpot", new Vector3(0.6f, 0.3f, 2.6f)), Point("LidSpot", new Vector3(-0.6f, 0.3f, 2.6f)));
            (p.DefaultPianoSuccessAnim, p.SecretPianoSuccessAnim) = (Clip("DrawerOpen", 0.3f), Clip("LidOpen", 0.3f));
            Animate(p.gameObject, p.DefaultPianoSuccessAnim, p.SecretPianoSuccessAnim);
            p.PianoSkinnedMesh = Add<SkinnedMeshRenderer>("PianoMesh");
            p.DefaultPianoCode = new PianoCode { Code = new[] { Key.C, Key.E, Key.G }, CodeCorrectHoldable = tape };
            p.SecretPianoCode = new PianoCode { Code = new[] { Key.G, Key.E, Key.C }, CodeCorrectHoldable = secret, UseSecretItemSpot = true };
        });
        Managers();
        PianoKey[] keys = piano.GetComponentsInChildren<PianoKey>();
        void Play(params Key[] code) { foreach (Key k in code) Click(keys.First(p => p.Key == k)); }

        piano.DefaultCodeEnableEvent.Run();
        Click(piano.InteractClickable);
        Engine.Run(0.3f);
        Play(Key.C, Key.E, Key.D); // the last key is wrong
        Assert.Contains(Engine.Log, l => l.message == "Input is wrong! Clearing...");
        Assert.False(Save.CurrentPuzzleSolved);
        Play(Key.C, Key.E, Key.G);
        Assert.True(Achieved("PIANO_ACHIEVEMENT_1_1"));
        Assert.True(Save.CurrentPuzzleSolved);
        Assert.Same(piano.DefaultTapeTransform, tape.transform.parent);
        Assert.True(Playing("PianoDrawerFMODEvent"));
        Engine.Run(0.4f);
        Click(piano.DefaultTapeGrabClickable);
        Assert.Same(tape, Player.HeldObject);
        Engine.Run(0.3f);
        Assert.Null(Player.CurrentInteractable);

        ClickAt(new Vector3(0.5f, -1.5f, 1.5f)); // puts the tape down on the floor
        piano.SecretCodeEnableEvent.Run();
        Click(piano.InteractClickable);
        Engine.Run(0.3f);
        Play(Key.G, Key.E, Key.C);
        Assert.Same(piano.SecretTapeTransform, secret.transform.parent);
        Assert.True(secret.gameObject.activeSelf && Playing("PianoLidFmodEvent"));
        Engine.Run(0.4f);
        Click(piano.SecretTapeGrabClickable);
        Assert.Same(secret, Player.HeldObject);
        piano.SecretCodeDisableEvent.Run();
        Assert.True(piano.FreeplayMode);
    }

    /// <summary>A lock at (0,0,3) seen from (0,0,1.5), with two wheels whose sides are clickables.</summary>
    static T Lock<T>(float[] code, System.Action<T> setup) where T : CombinationLock
        => Add<T>(typeof(T).Name, new Vector3(0, 0, 3), l =>
        {
            CombinationWheel Wheel(string n, float x) => new CombinationWheel
            {
                DialVisual = new GameObject(n),
                LeftSideClickable = Clickable(n + "Left", new Vector3(x - 0.12f, 0, 2.5f), l.transform),
                RightSideClickable = Clickable(n + "Right", new Vector3(x + 0.12f, 0, 2.5f), l.transform),
            };
            l.InteractClickable = Clickable("LockBox", l.transform.position, l.transform);
            (l.AdditionalInteractClickables, l.CameraZoomTransform) = (new ClickableObject[0], Point("LockZoom", new Vector3(0, 0, 1.5f)));
            (l.CombinationWheels, l.CorrectCombination, l.DialTurnSpeed, l.DelayBeforeCorrectCheck) = (new[] { Wheel("Wheel1", -0.3f), Wheel("Wheel2", 0.3f) }, code, 10f, 0.2f);
            setup(l);
        });

    static Safe BuildSafe() => Lock<Safe>(new[] { 1f, 9f }, s =>
    {
        s.SubmitCombinationClickable = Clickable("Submit", new Vector3(0, -0.3f, 2.5f), s.transform);
        (s.SafeOpenAnimation, s.CodeSuccessAnim, s.CodeFailureAnim) = (Clip("SafeDoor"), Clip("CodeRight", 0.3f), Clip("CodeWrong", 0.3f));
        Animate(s.gameObject, s.SafeOpenAnimation, s.CodeSuccessAnim, s.CodeFailureAnim);
        s.SafeReplaceBox = Go("SafeBox");
        s.SafeReplaceBox.SetActive(false);
        (s.GreenLightMat, s.RedLightMat, s.GreenLightOnColor, s.RedLightOnColor) = (new Material("Green"), new Material("Red"), Color.green, Color.red);
    });

    [Fact]
    public void SafeOpensOnTheRightCombination()
    {
        Common("Episode 2c - Safe");
        Safe safe = BuildSafe();
        Managers();
        Engine.Run(0.6f);
        Assert.Equal(Color.red, safe.RedLightMat.GetColor("_EmissionColor")); // blinking until the cipher is pinned
        Click(safe.InteractClickable);
        Engine.Run(0.3f);
        Click(safe.SubmitCombinationClickable);
        Assert.False(safe.LockIsOpen);
        Assert.True(Playing("SafeLockedFmodEvent"));
        Assert.True(IsPlaying(safe.CodeFailureAnim));

        Click(safe.CombinationWheels[0].RightSideClickable);
        Click(safe.CombinationWheels[1].LeftSideClickable); // 1, 9
        Click(safe.SubmitCombinationClickable);
        Assert.True(safe.LockIsOpen && Playing("SafeOpenFmodEvent"));
        Assert.Equal((Color.green, safe.RedLightOffColor), (safe.GreenLightMat.GetColor("_EmissionColor"), safe.RedLightMat.GetColor("_EmissionColor")));
        bool zoomedOut = false;
        safe.onZoomOutEnd += _ => zoomedOut = true;
        Engine.Run(0.8f);
        Assert.True(IsPlaying(safe.SafeOpenAnimation));
        Assert.True(zoomedOut);
        Assert.True(Player.CanDropObjects);

        Engine.Reset();
        Common(null);
        Save.SetVariable(SaveVariables.UnlockedCipher, true);
        safe = BuildSafe();
        Managers();
        Assert.Equal(Color.green, safe.GreenLightMat.GetColor("_EmissionColor"));

        Engine.Reset();
        Common("Episode 3a - Clocks", solved: true);
        safe = BuildSafe();
        Managers();
        Assert.False(safe.gameObject.activeSelf);
        Assert.True(safe.SafeReplaceBox.activeSelf);
    }

    [Fact]
    public void ToolboxOpenedWhileItsEventIsOnSolvesThePuzzle()
    {
        Common("Episode 2b - Jumbo Coloring Book");
        Toolbox box = Lock<Toolbox>(new[] { 0f, 1f }, t =>
        {
            (t.PadlockOpenAnim, t.WardrobeOpenAnim, t.PadlockObj, t.doorCollider) = (Clip("PadlockOpen", 0.3f), Clip("LidOpen"), new GameObject("Padlock"), new GameObject("LidBlocker"));
            Animate(t.gameObject, t.PadlockOpenAnim, t.WardrobeOpenAnim);
        });
        Managers();
        box.CompletePuzzleDisabledEvent.Run();
        box.CompletePuzzleEnabledEvent.Run();
        Click(box.InteractClickable);
        Engine.Run(0.3f);
        Click(box.CombinationWheels[1].RightSideClickable); // 0, 1: checked once the wheels rest
        Engine.Run(0.4f);
        Assert.True(box.LockIsOpen);
        Assert.True(Achieved("COLORING_ACHIEVEMENT_1_4"));
        Assert.True(Save.CurrentPuzzleSolved);
        Engine.Run(0.8f);
        Assert.False(box.PadlockObj.activeSelf);
        Assert.True(Playing("DoorOpenFmodEvent") && IsPlaying(box.WardrobeOpenAnim));
        Assert.False(box.InteractClickable.gameObject.activeSelf || box.doorCollider.activeSelf);
        Assert.Null(Player.CurrentInteractable);
    }
}
