/*
 * Tests two puzzle scripts built without the usual attic managers. Box adds a component carrying a
 * 0.2 box collider, and Set writes the private fields the scene would. Clefs are dragged by moving
 * them onto a target and running one frame so the trigger overlap registers. The second test
 * builds the common player, clicks the hallway door, then clicks the husk, bench and string
 * receiver in turn and checks what each shows.
 */
using System.Reflection;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static AtticScene;

public class AtticForeignJobs : EngineTest
{
    // Sets private serialized fields, as the scene file does.
    static void Set(object o, params (string field, object value)[] fields)
    {
        // Looks up only private instance fields. A wrong name makes GetField return null, and
        // SetValue then throws.
        foreach (var (field, value) in fields) o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }

    static T Box<T>(string name, Vector3 pos, System.Action<T> setup = null, bool trigger = false) where T : Component
        => Add<T>(name, pos, c =>
        {
            // Added inside Add's setup, before the object is activated, so the collider exists
            // when the component wakes.
            BoxCollider box = c.gameObject.AddComponent<BoxCollider>();
            (box.size, box.isTrigger) = (Vector3.one * 0.2f, trigger);
            setup?.Invoke(c);
        });

    [Fact]
    public void ClefOfTheSheetsKeySolvesItAndAWrongOneShowsRed()
    {
        Text display = Add<Text>("MusicDisplay");
        GameObject placedClef = Go("PlacedClef");
        bool clicked = false;
        // The sheet is a trigger; its ClickableObject's click-up event is how the test sees the
        // sheet report a solve.
        FinalPuzzle sheet = Box<FinalPuzzle>("SheetMusic", new(0, 0, 5), f =>
        {
            f.gameObject.AddComponent<ClickableObject>().OnClickUpEvent += _ => clicked = true;
            Set(f, ("clefKey", Key.C), ("musicDisplay", display), ("clefToDisappear", placedClef));
        }, true);
        LookUntilHit album = Box<LookUntilHit>("Album", new(3, 0, 5), l => Set(l, ("keyBeStruck", Key.G)), true);
        // All three clefs start at x -3, tagged Clef, each with a Rigidbody so its collider raises
        // trigger contacts.
        Clef Clef(Key key) => Box<Clef>("Clef" + key, new(-3, 0, 5), c =>
        {
            (c.gameObject.tag, c.GetMusic().clefKey) = ("Clef", key);
            c.gameObject.AddComponent<Rigidbody>();
        });
        Clef a = Clef(Key.A), c = Clef(Key.C), g = Clef(Key.G);
        // Teleports the clef onto the target, then one frame lets the overlap be seen.
        void Drag(Clef clef, Component onto) { clef.transform.position = onto.transform.position; Engine.Frame(); }

        // A clef in A on the C sheet shows the red message. Dropped on the album, it leaves the
        // album up, and the message clears within 3 s.
        Drag(a, sheet);
        Assert.Equal(("Your music doesn't add up!", Color.red), (display.text, display.color));
        Drag(a, album);
        Assert.True(album.gameObject.activeSelf);
        Engine.Run(3f);
        Assert.Equal("", display.text);
        // The C clef solves the sheet: the click-up event fires and both the sheet and the placed
        // clef are hidden.
        Drag(c, sheet);
        Assert.True(clicked && !sheet.gameObject.activeSelf && !placedClef.activeSelf);
        Drag(g, album);
        Assert.False(album.gameObject.activeSelf);
    }

    [Fact]
    public void HallwayDoorLoadsItsMissingSceneAndTheBenchShowsThePuzzle()
    {
        Common();
        bool doorClicked = false;
        HallwayDoor door = Box<HallwayDoor>("HallwayDoor", new(-0.5f, 0, 3), d => d.OnClickUpEvent += _ => doorClicked = true);
        // The husk carries a disabled HallwayDoor; the test expects the husk click to enable it
        // and hide the husk.
        IncomingHuskIntro husk = Box<IncomingHuskIntro>("Husk", new(0.5f, 0, 3), h => h.gameObject.AddComponent<HallwayDoor>().enabled = false);
        GameObject hyperRain = Go("HyperRain"), sheet = Go("MusicSheet"), future = Go("HyperRainPuzzle", false);
        ParkBench bench = Box<ParkBench>("ParkBench", new(0, 0.5f, 3), b => Set(b, ("futurePuzzle", future)));
        Text objective = Add<Text>("Objective");
        StringReceiver receiver = Box<StringReceiver>("StringReceiver", new(0, -0.5f, 3), r => Set(r, ("hyperRainObject", hyperRain), ("albumObjective", objective), ("musicSheet", sheet)));
        // Before any click, the receiver has already hidden the hyper rain and sheet and set the
        // first objective.
        Assert.False(hyperRain.activeSelf || sheet.activeSelf);
        Assert.Equal("Find the album to play me", objective.text);

        Click(door);
        Assert.True(doorClicked);
        // No HallwayScene is registered with the engine here, so the door's load logs this error.
        Assert.Contains(Engine.Log, l => l.type == LogType.Error && l.message.StartsWith("Scene 'HallwayScene' couldn't be loaded"));
        Click(husk, bench, receiver);
        Assert.True(husk.GetComponent<HallwayDoor>().enabled && !husk.gameObject.activeSelf);
        Assert.True(future.activeSelf && hyperRain.activeSelf);
        Assert.Equal("Now reveal the cards you've won with Hyper Rain", objective.text);
    }
}
