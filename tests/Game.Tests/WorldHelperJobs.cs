/*
 * Exercises the animation helpers and several small world helpers. The animation helpers are a
 * service that plays clips or sets triggers and calls back at the end, animation events routed to
 * handlers on the animated object, and state behaviours on animator states. The world helpers
 * cover tape events that show objects or play sounds, facing, removal out of view, impact sounds,
 * tinting and gaze. Controller and Ev are the builders the animation tests share. Most tests
 * advance the clock with Engine.Run and check state just before and just after thresholds set by
 * clip lengths and event times.
 */
using System.Linq;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class WorldHelperJobs : WorldTest
{
    /// <summary>
    /// Wraps the given clips in a controller, so an animator given it holds exactly those clips.
    /// </summary>
    static RuntimeAnimatorController Controller(params AnimationClip[] clips) => new RuntimeAnimatorController { animationClips = clips };

    /// <summary>
    /// Text and number default to an empty string and zero, so an event with no argument needs only
    /// a time and a function name.
    /// </summary>
    static AnimationEvent Ev(float time, string function, string text = "", float number = 0f) =>
        new AnimationEvent { time = time, functionName = function, stringParameter = text, floatParameter = number };

    // Job 17: the animation service plays a clip on its animator, or sets a trigger, and calls back when the state ends.
    [Fact]
    public void AnimationServicePlaysAndCallsBackAtTheEnd()
    {
        var wave = new AnimationClip { name = "Wave", length = 1.5f };
        // This animator also holds Wave but is inactive. The service logs it, and the asserts
        // expect Wave to play on Puppet.
        Make<Animator>("Asleep", a => a.runtimeAnimatorController = Controller(wave)).gameObject.SetActive(false);
        var puppet = Make<Animator>("Puppet", a => a.runtimeAnimatorController = Controller(wave));
        var service = Make<AnimationManager>();
        int ends = 0;
        service.PlayAnimation(wave, () => ends++);
        Assert.True(Logged("Tried to play animation on disabled object! Asleep"));
        Assert.True(puppet.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
        // Wave is 1.5 s long. At 1.4 s the callback has not fired, and after 0.2 s more (1.6 s) it
        // has fired exactly once.
        Engine.Run(1.4f);
        Assert.Equal(0, ends);
        Engine.Run(0.2f);
        Assert.Equal(1, ends);

        // The name overload sets that bool on the given animator, and its callback has fired
        // within 1.6 s.
        service.PlayAnimation(puppet, "Bow", () => ends++);
        Assert.True(puppet.GetBool("Bow"));
        Engine.Run(1.6f);
        Assert.Equal(2, ends);

        // No animator holds Lost, so the lookup is logged and the callback never runs, leaving the
        // count at 2.
        service.PlayAnimation(new AnimationClip { name = "Lost" }, () => ends++, new GameObject("Nobody"));
        Engine.Run(2f);
        Assert.True(Logged("Cannot find clipOwner for clip: Lost"));
        Assert.Equal(2, ends);
    }

    // Job 18: animation events reach the event handler and the object switcher on the animated object.
    [Fact]
    public void AnimationEventsRunTheirHandlers()
    {
        Scene();
        Make<GameManager>(setup: g => { g.DebugMode = true; g.ObFadeOutTime = 0.5f; });
        var video = Make<VideoManager>(setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>().volume = 1f; });
        var brick = Holdable<HoldableObject>("Brick", new Vector3(3f, 0f, 3f));
        var lamp = Child<Transform>(null, "Lamp").gameObject;
        lamp.SetActive(false);
        Child<Transform>(null, "Radio");
        Engine.AddAudioEvent("event:/Radio", 0, true);
        // Events come in two groups. Those at 0.1 s are checked after 0.5 s, and those at 1 s
        // after a further 0.6 s (1.1 s in all).
        var clip = new AnimationClip
        {
            name = "Cutscene", length = 3f, events = new[]
            {
                Ev(0.1f, "DisablePausing"), Ev(0.1f, "DisablePlayerMovement"), Ev(0.1f, "PutBrickInHand"), Ev(0.1f, "EnableCursorVisibility"),
                Ev(0.1f, "EnableObjects"), Ev(1f, "EnablePausing"), Ev(1f, "EnablePlayerMovement"), Ev(1f, "DisableCursorVisibility"),
                Ev(1f, "DisableObjects"), Ev(1f, "TriggerEvent", "Hit"), Ev(1f, "PlayAudio", "Radio=event:/Radio"),
                Ev(1f, "PlayAudio", "Radio=event:/Radio=Loud"), Ev(1f, "PlayAudio2D", "event:/Bell"), Ev(1f, "DemoFadeAudio"),
            }
        };
        var handler = Make<AnimationEventHandler>("Cutscene", h =>
        {
            h.Brick = brick;
            var switcher = h.gameObject.AddComponent<AnimEvents>();
            // One array serves both lists, so Lamp is shown by EnableObjects at 0.1 s and hidden
            // again by DisableObjects at 1 s.
            switcher.enableObjects = switcher.disableObjects = new[] { lamp };
            h.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controller(clip);
        });
        string hits = "";
        // Both handlers on the one trigger name run, in the order added, giving "ab".
        handler.AddTrigger("Hit", () => hits += "a");
        handler.AddTrigger("Hit", () => hits += "b");
        handler.GetComponent<Animator>().Play("Cutscene");
        Engine.Run(0.5f);
        Assert.False(MenuManager.Instance.CanPause || Player.movementEnabled || Player.CanDropObjects);
        Assert.Same(brick, Player.HeldObject);
        Assert.True(Cursor.visible && lamp.activeSelf);

        Engine.Run(0.6f);
        Assert.True(MenuManager.Instance.CanPause && Player.movementEnabled);
        Assert.False(Cursor.visible || lamp.activeSelf);
        Assert.Equal("ab", hits);
        // The two-part audio string plays Radio once. The three-part one is only logged, so the
        // play count stays 1.
        Assert.Equal(1, Played("Radio"));
        Assert.True(Logged("More than one split found in audio event on Cutscene"));
        Assert.Equal(1, Played("Bell"));
        // With ObFadeOutTime at 0.5, the video audio, which started at volume 1, is expected to
        // reach zero 0.5 s after DemoFadeAudio fired.
        Engine.Run(0.5f);
        Assert.Equal(0f, video.VideoAudio.volume);
    }

    // Job 18: the toy-ripping event, the sub-state click lock and the bookcase spiders' crawls.
    [Fact]
    public void AnimatorStatesDriveRipClickLockAndSpiders()
    {
        var socket = Child<Transform>(null, "Socket");
        // EndRippingToy fires at 0.5 s with a float argument of 1, so 0.6 s of running passes it.
        var rip = new AnimationClip { name = "Rip", events = new[] { Ev(0.5f, "EndRippingToy", number: 1f) } };
        var toy = Make<Animator>("Toy", a =>
        {
            a.runtimeAnimatorController = Controller(rip);
            a.gameObject.AddComponent<RipAnimationEvent>().handSocket = socket.gameObject;
            // The five piece colliders start off so the event's effect shows. Afterwards all of
            // them are on, the animator is off, and Piece0 and Piece4 sit under the socket.
            for (int i = 0; i < 5; i++) Child<BoxCollider>(a.transform, "Piece" + i).enabled = false;
        });
        toy.Play("Rip");
        Engine.Run(0.6f);
        Assert.False(toy.enabled);
        Assert.All(toy.GetComponentsInChildren<BoxCollider>(), c => Assert.True(c.enabled));
        Assert.Equal(new[] { "Piece0", "Piece4" }, socket.Cast<Transform>().Select(t => t.name));

        var door = Make<Animator>("Door");
        // CheckSubstate on Opening clears canClick while a state inside Opening plays, and it is
        // set again once Idle plays.
        door.AddBehaviour("Opening", ScriptableObject.CreateInstance<CheckSubstate>());
        door.Play("Opening.Swing");
        Assert.False(door.GetBool("canClick"));
        door.Play("Idle");
        Assert.True(door.GetBool("canClick"));

        var shelf = Make<Animator>("Bookcase", a =>
        {
            a.AddBehaviour("Crawled", ScriptableObject.CreateInstance<BookSpider>());
            a.gameObject.AddComponent<BookcaseSpiders>();
        });
        // Spider stays 0 through the first 9.9 s. By 80.1 s in total it has been set to 1 or 2.
        Engine.Run(9.9f);
        Assert.Equal(0, shelf.GetInteger("Spider"));
        Engine.Run(70.2f);
        Assert.InRange(shelf.GetInteger("Spider"), 1, 2);
        // Entering Crawled runs BookSpider, which sets Spider to -1. After another 80.1 s it is
        // back at 1 or 2.
        shelf.Play("Crawled");
        Assert.Equal(-1, shelf.GetInteger("Spider"));
        Engine.Run(80.1f);
        Assert.InRange(shelf.GetInteger("Spider"), 1, 2);
    }

    // Job 19: tape events show hidden objects (unless cancelled first) and play sounds; the soul fragment floats.
    [Fact]
    public void TapeEventsShowObjectsPlaySoundsAndFloatTheSoul()
    {
        Scene();
        // The two events play different roles. Shown drives Gift, Spare and Chime, while cancel is
        // only Spare's cancel trigger.
        TapeEvent shown = ScriptableObject.CreateInstance<TapeEvent>(), cancel = ScriptableObject.CreateInstance<TapeEvent>();
        var gift = Make<EnableObjectOnTapeEvent>("Gift", e => e.EventTrigger = shown);
        var spare = Make<EnableObjectOnTapeEvent>("Spare", e => { e.EventTrigger = shown; e.CancelTrigger = cancel; });
        // Loose has no event trigger, and that is logged on the first frame.
        Make<EnableObjectOnTapeEvent>("Loose");
        Make<PlaySFXOnEvent>("Chime", p => { p.EventTrigger = shown; p.FmodAudioEvent = Sfx("Chime"); });
        var fragment = Make<Animator>("Fragment");
        fragment.gameObject.SetActive(false);
        Make<TriggerSoul>("Altar", s => { s.soulFragment = fragment.gameObject; s.transform.localScale = Vector3.one * 2f; s.gameObject.AddComponent<BoxCollider>().isTrigger = true; });
        Engine.Frame();
        Assert.False(gift.gameObject.activeSelf || spare.gameObject.activeSelf);
        Assert.True(Logged("No event trigger specified to enable Loose"));

        // Cancel runs before shown, so Spare stays hidden while Gift, which has no cancel trigger,
        // appears.
        cancel.Run();
        shown.Run();
        Assert.True(gift.gameObject.activeSelf);
        Assert.False(spare.gameObject.activeSelf);
        Assert.Equal(1, Played("Chime"));

        // A body named Stone at the altar's trigger volume leaves the fragment hidden. Only the
        // body named Soul Trigger activates it and sets SoulFloat.
        var stone = Make<Rigidbody>("Stone", r => r.gameObject.AddComponent<BoxCollider>());
        Engine.Frame();
        Assert.False(fragment.gameObject.activeSelf);
        Make<Rigidbody>("Soul Trigger", r => r.gameObject.AddComponent<BoxCollider>());
        Engine.Frame();
        Assert.True(fragment.gameObject.activeSelf && fragment.GetBool("SoulFloat"));
    }

    // Job 20: billboard, removal out of view, impact sounds, disappearing, rotten tint, looking at.
    [Fact]
    public void SmallHelpersFaceHideSoundTintAndLook()
    {
        Scene();
        var noise = new Material("Static");
        Make<GameManager>(setup: g => { g.DebugMode = true; g.staticMaterial = noise; });
        var sprite = Make<BillboardSprite>("Sprite", b => b.transform.position = new Vector3(3f, 0.6f, 3f));
        var ghost = Make<RemoveWhenOutOfView>("Ghost", g => { g.transform.position = new Vector3(0f, 0.6f, 4f); g.gameObject.AddComponent<MeshRenderer>(); });
        // Each body starts at x = speed * 10 on the line z = 5 and moves down at its speed. Ball
        // at x = 10 falls under gravity, while Pebble at x = 1 drifts at 0.1 without it. A single
        // Bounce between the two is expected.
        PhysSounds Ball(string name, float speed, bool falls) => Make<PhysSounds>(name, p =>
        {
            p.transform.position = new Vector3(speed * 10f, 0f, 5f);
            p.gameObject.AddComponent<BoxCollider>();
            var body = p.gameObject.AddComponent<Rigidbody>();
            body.useGravity = falls;
            body.velocity = Vector3.down * speed;
            p.PhysSoundFmodEvent = Sfx("Bounce");
        });
        Ball("Ball", 1f, true);
        Ball("Pebble", 0.1f, false);
        var apple = Holdable<RottenFood>("Apple", new Vector3(-5f, 0f, 5f), f =>
        {
            f.PhysSoundFmodEvent = Sfx("Thud");
            f.visualColor = Color.green;
            f.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("Fruit");
        });
        // The asserts expect an instanced copy of the Fruit material, hence the "(Instance)" name,
        // tinted with visualColor.
        var skin = apple.GetComponent<MeshRenderer>();
        Assert.True(skin.sharedMaterial.color == Color.green);
        Assert.Equal("Fruit (Instance)", skin.sharedMaterial.name);
        apple.HeldObjRigidbody.velocity = Vector3.down;
        ghost.GetComponent<MeshRenderer>().enabled = false;
        Engine.Run(8f);
        // From (3, 3) on the ground plane, a forward of about (-0.7071, 0, -0.7071) points back
        // toward the origin at 45 degrees.
        Near(new Vector3(-0.7071f, 0f, -0.7071f), sprite.transform.forward);
        // The ghost's renderer was turned off, and within 8 s the ghost is destroyed. Comparing
        // with == null is true for a destroyed Unity object.
        Assert.True(ghost == null);
        Assert.Equal(1, Played("Bounce"));
        Assert.Equal(1, Played("Thud"));

        // Disappear blocks pick-up at once. At 1.1 s the skin already has the GameManager's static
        // material but the apple is still active, and by 1.6 s it is inactive.
        apple.Disappear(1f);
        Assert.False(apple.canPickUp);
        Engine.Run(1.1f);
        Assert.Same(noise, skin.sharedMaterial);
        Assert.True(apple.gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.False(apple.gameObject.activeSelf);

        // The first point lies ahead and passes with 0.9. The second lies behind at z = -5 and
        // fails even with 0.5.
        Assert.True(Player.IsLookingAt(new Vector3(1f, 0.6f, 5f), 0.9f));
        Assert.False(Player.IsLookingAt(new Vector3(0f, 0.6f, -5f), 0.5f));
    }
}
