using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticClockJobs : EngineTest
{
    // A clock at (x,0,2) under the manager, with four arrows (or digits) around it.
    static Clock MakeClock(string name, float x, Transform manager, System.Action<Clock> setup) => Add<Clock>(name, new(x, 0, 2), c =>
    {
        // Each control is a clickable placed off the clock's centre by (dx, dy) and parented to
        // the clock, with a sprite child named after it; for the radio at x = 1, H+ lands at (1.3,
        // 0.3, 2).
        ClickableObject Ctl(string n, float dx, float dy)
        {
            ClickableObject k = Clickable(n, new(x + dx, dy, 2), c.transform);
            Add<SpriteRenderer>(n + "Arrow", parent: k.transform);
            return k;
        }
        Zoomable(c);
        (c.HourHandObj, c.MinuteHandObj, c.ClockHandTurnSpeed, c.DelayBeforeCorrectCheck) = (Go("Hour"), Go("Minute"), 5f, 0.3f);
        (c.HourForwardClickable, c.HourBackwardClickable, c.MinuteForwardClickable, c.MinuteBackwardClickable) = (Ctl("H+", 0.3f, 0.3f), Ctl("H-", -0.3f, 0.3f), Ctl("M+", 0.3f, -0.3f), Ctl("M-", -0.3f, -0.3f));
        // The caller's settings run last, so they can overwrite the defaults just set and reuse
        // the controls made above.
        setup(c);
    }, manager);

    // The manager with the grandfather clock (3:30, to be 4:30) and a PM radio (01:00 AM, to be 01:05 PM).
    static (Clock gramps, Clock radio, AnimationClip door) BuildClocks(bool missingHand = false)
    {
        // The door clip is returned so tests can check it plays; after a Reset it is fetched again
        // from the rebuilt scene.
        AnimationClip door = Clip("GrandfatherOpen");
        Animate(Go("GrandfatherDoor"), door);
        Clock gramps = null, radio = null;
        Add<ClockManager>("Clocks", setup: m =>
        {
            gramps = MakeClock("Gramps", 0f, m.transform, c => (c.StartingHour, c.StartingMinute, c.CorrectHour, c.CorrectMinute, c.MissingHourHand) = (3, 30, 4, 30, missingHand));
            // The radio reuses the arrow controls as its digits: the first hour digit is the H-
            // control, the second is H+, and likewise M- and M+ for the minutes, so clicking a
            // digit clicks the same object as that arrow.
            radio = MakeClock("Radio", 1f, m.transform, c =>
            {
                (c.IsRadio, c.SpecifyPM, c.StartingHour, c.StartingMinute, c.CorrectHour, c.CorrectMinute) = (true, true, 1, 0, 1, 5);
                (c.HourDigit1Clickable, c.HourDigit2Clickable, c.MinuteDigit1Clickable, c.MinuteDigit2Clickable) = (c.HourBackwardClickable, c.HourForwardClickable, c.MinuteBackwardClickable, c.MinuteForwardClickable);
                (c.AlarmTimeUI, c.AMUI, c.PMUI) = (Add<TextMeshProUGUI>("Alarm"), Add<TextMeshProUGUI>("AM"), Add<TextMeshProUGUI>("PM"));
            });
            (m.GrandfatherClock, m.GrandfatherClockOpen) = (gramps, door);
        });
        Managers();
        return (gramps, radio, door);
    }

    [Fact]
    public void SettingEachClockLocksItAndTheGrandfatherSolvesThePuzzle()
    {
        Common("Episode 3a - Clocks");
        var (gramps, radio, door) = BuildClocks();
        ZoomIn(gramps);
        Click(gramps.MinuteForwardClickable); // 3:35: wrong
        // 0.6 s is past the 0.3 s DelayBeforeCorrectCheck, so the clock still being unlocked means
        // the check ran and found the time wrong.
        Engine.Run(0.6f);
        Assert.False(gramps.IsLocked);
        // Back to 3:30, then one hour forward to the wanted 4:30.
        Click(gramps.MinuteBackwardClickable, gramps.HourForwardClickable);
        Engine.Run(0.6f);
        Assert.True(gramps.IsLocked && Playing("CorrectTimeLoopFmodEvent"));
        Assert.True(Achieved("CLOCK_ACHIEVEMENT_1_2") && Save.CurrentPuzzleSolved);
        // The door is asserted only after a further 0.5 s, so any delay between the lock and the
        // door must stay under 1.1 s from the last click.
        Engine.Run(0.5f);
        Assert.True(IsPlaying(door));
        Assert.Null(Player.CurrentInteractable);

        ZoomIn(radio);
        // Five clicks on the second minute digit take 00 to 05.
        for (int i = 0; i < 5; i++) Click(radio.MinuteDigit2Clickable);
        Engine.Run(0.5f);
        Assert.Equal("01:05", radio.AlarmTimeUI.text);
        Assert.False(radio.IsLocked); // the right digits, but AM
        Click(radio.HourDigit1Clickable);
        Click(radio.HourDigit1Clickable); // 11, then 01 PM
        // A locked radio needs both the digits and PM: the same 01:05 stayed unlocked while AM.
        Engine.Run(0.5f);
        Assert.True(radio.IsLocked && radio.PMUI.gameObject.activeSelf);
        Assert.True(gramps.StopSpinning && radio.StopSpinning);

        // Engine.Reset clears the scene, but the save is expected to outlive it: the rebuilt
        // clocks get no clicks, yet the door plays after one frame.
        Engine.Reset();
        Common(null);
        door = BuildClocks().door;
        Engine.Frame();
        Assert.True(IsPlaying(door)); // the solved save opens the door again
    }

    [Fact]
    public void HourHandFreesTheClippingAndGoesOnTheClockClickedWithIt()
    {
        Common("Episode 3a - Clocks");
        HoldableObject clipping = Holdable<HoldableObject>("Clipping", new(-1, -0.5f, 2));
        // The hand carries the clipping and a separate clickable just left of it at (-1.3, 0, 2);
        // clicking that clickable is how the hand is picked up.
        ClockHand hand = Holdable<ClockHand>("HourHand", new(-1, 0, 2), h => (h.NewspaperClipping, h.AdditionalClickable) = (clipping, Clickable("UnderHand", new(-1.3f, 0, 2))));
        Clock gramps = BuildClocks(missingHand: true).gramps;
        // With missingHand the clock starts without its hour hand shown, and the clipping is held
        // still (kinematic) while the hand lies on it.
        Assert.False(gramps.HourHandObj.activeSelf);
        Assert.True(clipping.HeldObjRigidbody.isKinematic);

        Click(hand.AdditionalClickable);
        Assert.Same(hand, Player.HeldObject);
        // Taking the hand frees the clipping to fall and hides the extra clickable.
        Assert.False(clipping.HeldObjRigidbody.isKinematic || hand.AdditionalClickable.gameObject.activeSelf);
        // Clicking the clock while holding the hand places it: the held hand is hidden and the
        // clock's own hour hand is shown.
        Click(gramps.InteractClickable);
        Assert.Null(Player.HeldObject);
        Assert.False(hand.gameObject.activeSelf);
        Assert.True(gramps.HourHandObj.activeSelf && Playing("PlaceHourHandFmodEvent"));
        Assert.Null(Player.CurrentInteractable);
    }
}
