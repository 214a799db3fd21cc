/*
 * Builds a two-wheel padlock and a front desk that refers to it, then plays the padlock by zooming
 * in and clicking wheel sides. Scene sets the wheels, the correct combination, the open and door
 * sounds, the lock object with its opening animation and the door collider the lock clears. One
 * test walks the wrong code, the right code, the timed opening and the achievement, then restarts
 * to show a pending check still runs after backing out. The other checks FrontDesk.Setup before
 * and after Data.CurrentPuzzle is set.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Jobs 4-5: the front-desk padlock and the front desk restored from a save.</summary>
public class PuzzlesOnePadlockJobs : PuzzlesOneTest
{
    Padlock padlock;
    FrontDesk desk;
    GameObject lockObj, door, drawerProps;

    void Scene()
    {
        var wheels = new CombinationWheel[2];
        for (int i = 0; i < 2; i++)
            wheels[i] = new CombinationWheel { DialVisual = new GameObject("Dial" + i), LeftSideClickable = Clickable("Left" + i, new Vector3(i - 0.5f, 1.8f, 2)), RightSideClickable = Clickable("Right" + i, new Vector3(i - 0.5f, 1.4f, 2)) };
        lockObj = new GameObject("PadlockObj");
        door = new GameObject("DoorCollider");
        padlock = Make<Padlock>(setup: p =>
        {
            p.InteractClickable = Clickable("Padlock", new Vector3(0, 1.6f, 2));
            p.AdditionalInteractClickables = new ClickableObject[0];
            p.CameraZoomTransform = Child(null, "PadlockZoom", new Vector3(0, 1.6f, 1.2f));
            p.CombinationWheels = wheels;
            // The tests reach this combination with one right-side click on wheel 0 and one
            // left-side click on wheel 1.
            p.CorrectCombination = new float[] { 1, 9 };
            p.LockOpenFmodEvent = Sfx("lockOpen");
            p.DoorOpenFmodEvent = Sfx("doorOpen");
            p.PadlockObj = lockObj;
            p.PadlockOpenAnim = Clip(lockObj, "PadlockOpen");
            p.doorCollider = door;
        });
        drawerProps = new GameObject("DeskClutter");
        // A desk that starts open hides hideGameObjects and plays preOpenAnimationClip.
        desk = Make<FrontDesk>(setup: d => { d.padlock = padlock; d.hideGameObjects = new() { drawerProps }; d.preOpenAnimationClip = Clip(d.gameObject, "DeskPreOpen"); });
        Ready();
    }

    [Fact]
    public void PadlockOpensOnTheRightCodeAndUnlocksTheDatabaseAchievement()
    {
        Scene();
        Click(padlock.InteractClickable);
        // 2.5 s lets the camera finish zooming in.
        Engine.Run(2.5f);
        Assert.True(PlayerCamera.Instance.CameraZoomedIn);

        // Wrong code: the delayed check leaves it shut, with no feedback.
        Click(padlock.CombinationWheels[0].RightSideClickable);
        // Two seconds is enough for the delayed check to have run.
        Engine.Run(2f);
        Assert.False(padlock.LockIsOpen);
        Assert.True(lockObj.activeSelf);

        Click(padlock.CombinationWheels[1].LeftSideClickable);
        Engine.Run(2f);
        // Opening is timed: the lock sound at 2 s, the lock object gone and the door sound 1.5 s
        // later, then the zoom-out, hidden clickable, removed collider and achievement after 2.5 s
        // more.
        Assert.True(padlock.LockIsOpen);
        Assert.True(Played("lockOpen"));
        Engine.Run(1.5f);
        Assert.False(lockObj.activeSelf);
        Assert.True(Played("doorOpen"));
        Engine.Run(2.5f);
        Assert.False(PlayerCamera.Instance.CameraZoomedIn);
        Assert.False(padlock.InteractClickable.gameObject.activeSelf || door.activeSelf);
        Assert.True(Achieved("DATABASE_ACHIEVEMENT_1_0"));

        // Leaving with the check still pending runs it at once.
        Restart();
        Scene();
        Click(padlock.InteractClickable);
        Engine.Run(2.5f);
        Click(padlock.CombinationWheels[0].RightSideClickable);
        Click(padlock.CombinationWheels[1].LeftSideClickable);
        PlayerCamera.Instance.Button_BackButtonPressed();
        Engine.Run(0.6f);
        Assert.False(padlock.CombinationWheels[1].LeftSideClickable.CanClick); // the dial stopped turning after the back
        // Four seconds after the back press the check has run and the padlock is open.
        Engine.Run(3.4f);
        Assert.True(padlock.LockIsOpen);
        Assert.False(door.activeSelf);
        Assert.True(Achieved("DATABASE_ACHIEVEMENT_1_0"));
    }

    [Fact]
    public void FrontDeskStartsOpenOnceAPuzzleIsSaved()
    {
        Scene();
        // With no saved puzzle the desk starts closed and its props stay visible.
        desk.Setup();
        Assert.True(drawerProps.activeSelf);

        // With a puzzle saved, Setup starts the desk open; one frame lets the animator enter
        // DeskPreOpen.
        Data.CurrentPuzzle = "Piggy";
        desk.Setup();
        Engine.Frame();
        Assert.True(desk.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("DeskPreOpen"));
        Assert.False(drawerProps.activeSelf);
    }
}
