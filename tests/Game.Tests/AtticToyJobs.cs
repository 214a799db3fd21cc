/*
 * Builds attic puzzle objects by hand, assigning their fields in setup callbacks. Each test then
 * drives those objects with clicks and timed engine runs, and asserts on audio events, save flags,
 * animations and the held object. The Blabbot test follows one object through its whole chain: a
 * battery goes in, button codes are entered, a code that only matches once enabled switches the TV
 * scene, and a splash finally drops the key. The chest and cake tests each check that using held
 * items solves the current puzzle and unlocks an achievement. Each test calls Common with an
 * episode name first, and calls Managers only after every object is set up.
 */
using System.Linq;
using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticToyJobs : EngineTest
{
    [Fact]
    public void BlabbotTakesTheBatteryAnswersCodesAndDrownsForTheKey()
    {
        Common("Episode 3b - Splice Mixtape");
        // The trailing false is the same flag that makes the Door event in the menu audio tests
        // warn about a missing transform. The 2000 ms die sound lasts long enough to still be
        // playing when it is checked right after the splash click.
        Engine.AddAudioEvent("event:/ButtonPressedFmodEvent", 100, false, "batteries");
        Engine.AddAudioEvent("event:/InvalidInputFmodEvent", 200);
        Engine.AddAudioEvent("event:/BlabbotDieFmodEvent", 2000);
        TV tv = Tv();
        Battery battery = Holdable<Battery>("Battery", new(1, -0.5f, 2));
        Bucket bucket = Bucket(new(-1, -0.5f, 2));
        // Set only by the Hello code's own TapeEvent listener, so it proves that entering One, Two
        // ran that code's event.
        bool hello = false;
        Blabbot blab = Add<Blabbot>("Blabbot", new(0, 0, 3), b =>
        {
            Transform t = b.transform;
            (b.BackDoorClickable, b.BatteryCompartmentClickable) = (Clickable("BackDoor", new(0.5f, 0.3f, 2.8f), t), Clickable("Compartment", new(0.5f, -0.3f, 2.8f), t));
            (b.SplashBlabbotClickable, b.BlabbotBodyClickable, b.BlabbotHeadClickable) = (Hide(Clickable("Splash", new(0, 0, 2.6f), t)), Clickable("Body", new(0, -0.3f, 2.6f), t), Hide(Clickable("Head", new(0, 0.6f, 3), t)));
            (b.BlabbotBodyClickable.CanClick, b.BlabbotHeadVisual, b.BlabbotHeadRB) = (false, Go("HeadVisual"), b.BlabbotHeadClickable.gameObject.AddComponent<Rigidbody>());
            b.BlabbotHeadRB.isKinematic = true;
            // The key is parented under Blabbot and must end up as the player's held object.
            b.Key = Holdable<HoldableObject>("ChestKey", new(0, -0.3f, 3.2f), parent: t);
            // Four buttons spaced 0.2 apart along x from -0.4, giving -0.4, -0.2, 0 and 0.2. The
            // Button helper below finds each one by its ButtonType.
            BlabButtonType[] types = { BlabButtonType.One, BlabButtonType.Two, BlabButtonType.Three, BlabButtonType.Enter };
            for (int i = 0; i < types.Length; i++)
                Wire(Clickable(types[i].ToString(), new(-0.4f + 0.2f * i, 0.3f, 2.6f), t).gameObject.AddComponent<BlabbotButton>()).ButtonType = types[i];
            // The scroll's text is the only TextMeshProUGUI added under Blabbot, because Input has
            // no parent. So the Hello check reads the scroll, not the input line.
            var scroll = new GameObject("Scroll", typeof(RectTransform));
            scroll.transform.parent = Add<Canvas>("Screen", parent: t).transform;
            scroll.AddComponent<TextMeshProUGUI>();
            scroll.AddComponent<BlabbotTextScroll>();
            Add<SkinnedMeshRenderer>("BlabMesh", parent: t);
            (b.InputTextUI, b.DummyBatteries, b.HeadOnMat, b.MeshRend) = (Add<TextMeshProUGUI>("Input"), new[] { Go("Dummy", false) }, new Material("HeadOn"), Add<MeshRenderer>("BlabBody", setup: m => m.sharedMaterials = new Material[3]));
            (b.BackDoorOpenClip, b.BackDoorCloseClip, b.BlabbotDieAnim, b.PleadDistance, b.TVRef, b.CondolencesScene) = (Clip("BackOpen", 0.3f), Clip("BackClose", 0.3f), Clip("BlabDie"), 5, tv, Scene("Condolences"));
            Animate(b.gameObject, b.BackDoorOpenClip, b.BackDoorCloseClip, b.BlabbotDieAnim);
            TapeEvent helloEvent = Event("Hello");
            helloEvent.AddListener(() => hello = true);
            // One, Two matches Hello, which has voice and text. Three matches the condolences
            // event, which has no text.
            b.BlabbotCodes = new[]
            {
                new BlabbotCode { CodeEvent = helloEvent, CodeVoiceLine = Ev("Hello"), VoiceLineText = "Hello", Code = new[] { BlabButtonType.One, BlabButtonType.Two } },
                new BlabbotCode { CodeEvent = b.CondolencesEvent, CodeVoiceLine = Ev("Sorry"), Code = new[] { BlabButtonType.Three } },
            };
        });
        Managers();
        ClickableObject Button(BlabButtonType type) => blab.GetComponentsInChildren<BlabbotButton>().First(b => b.ButtonType == type).Clickable;

        Click(blab.BackDoorClickable);
        Assert.True(Playing("BackDoorOpenFmodEvent"));
        Engine.Run(0.5f);
        // Carries the battery to the compartment. The real battery must hide while the dummy
        // inside Blabbot shows.
        Click(battery, blab.BatteryCompartmentClickable);
        Assert.True(blab.DummyBatteries[0].activeSelf && !battery.gameObject.activeSelf);
        Assert.Same(blab.HeadOnMat, blab.MeshRend.sharedMaterials[2]);
        Assert.True(Save.GetBool(SaveVariables.BlabbotTurnedOn));
        Click(blab.BackDoorClickable);
        Assert.True(Playing("BackDoorCloseFmodEvent"));

        // Pressed digits show in the input line joined by spaces.
        Click(Button(BlabButtonType.One), Button(BlabButtonType.Two));
        Assert.Equal("1 2", blab.InputTextUI.text);
        Click(Button(BlabButtonType.Enter));
        Engine.Run(0.5f);
        Assert.True(hello && Playing("Hello"));
        Assert.Equal("Hello", blab.GetComponentInChildren<TextMeshProUGUI>().text);
        Click(Button(BlabButtonType.Three));
        Click(Button(BlabButtonType.Enter)); // condolences is not on: no code matches
        Assert.True(Playing("InvalidInputFmodEvent"));
        // Longer than the 200 ms invalid-input sound, so it has ended before the next entry.
        Engine.Run(0.3f);
        // After this the Three code matches, and entering it must switch the TV tape to the
        // Condolences scene.
        blab.CondolencesEnableEvent.Run();
        Click(Button(BlabButtonType.Three), Button(BlabButtonType.Enter));
        Engine.Run(0.4f);
        Assert.Same(blab.CondolencesScene, tv.CurrentTape.CurrentScene);

        // The drop starts 0.3 above the bucket and has 0.2 s to fall into it.
        Drip(bucket.transform.position);
        Engine.Run(0.2f);
        Click(bucket);
        Assert.True(blab.SplashBlabbotClickable.gameObject.activeSelf && Playing("BlabbotPleadFmodLoopFmodEvent"));
        // Clicking the splash must swap the plead loop for the die sound.
        Click(blab.SplashBlabbotClickable);
        Assert.True(Playing("BlabbotDieFmodEvent") && !Playing("BlabbotPleadFmodLoopFmodEvent"));
        // After 0.6 s the head must be clickable, with its visual hidden and its rigidbody no
        // longer kinematic.
        Engine.Run(0.6f);
        Assert.True(blab.BlabbotHeadClickable.gameObject.activeSelf);
        Assert.False(blab.BlabbotHeadVisual.activeSelf || blab.BlabbotHeadRB.isKinematic);
        Click(blab.BlabbotBodyClickable);
        Assert.Same(blab.Key, Player.HeldObject);
    }

    [Fact]
    public void KeyUnlocksTheChestAndSolvesTheSpliceMixtape()
    {
        Common("Episode 3b - Splice Mixtape");
        HoldableObject key = Holdable<HoldableObject>("ChestKey", new(0.6f, -0.5f, 2));
        Chest chest = Add<Chest>("Chest", new(0, 0, 3), c =>
        {
            (c.ClickableColliders, c.Key, c.UnlockAnimation, c.OpenAnimation) = (new[] { Clickable("Lid", c.transform.position, c.transform) }, key, Clip("Unlock", 0.3f), Clip("ChestOpen"));
            c.ClickableColliders[0].CanClick = false; // until the key is held
            Animate(c.gameObject, c.OpenAnimation);
            // The lock is a kinematic child rigidbody whose animator plays the 0.3 s unlock clip.
            // The 0.4 s run later must leave it dynamic, with its animator disabled.
            c.LockRB = Add<Rigidbody>("Lock", new(0, 0.3f, 2.9f), l => c.LockAnimator = Animate(l.gameObject, c.UnlockAnimation), c.transform);
            c.LockRB.isKinematic = true;
        });
        Managers();
        // Using the key on the lid must hide both at once, play the lock sound and unlock
        // animation, and mark the puzzle solved with its achievement.
        Click(key, chest.ClickableColliders[0]);
        Assert.False(key.gameObject.activeSelf || chest.ClickableColliders[0].gameObject.activeSelf);
        Assert.True(Playing("LockOpenFmodEvent") && IsPlaying(chest.UnlockAnimation));
        Assert.True(Achieved("BLABBOT_ACHIEVEMENT_1_7") && Save.CurrentPuzzleSolved);
        Engine.Run(0.4f);
        Assert.False(chest.LockRB.isKinematic || chest.LockAnimator.enabled);
        Assert.True(Playing("ChestOpenFmodEvent") && IsPlaying(chest.OpenAnimation));
    }

    [Fact]
    public void CandlesOnTheCakeMeltItForTheBirthdayTape()
    {
        Common("Episode 4 - Birthday");
        Candle[] candles = { Holdable<Candle>("Candle1", new(0.5f, -0.5f, 2)), Holdable<Candle>("Candle2", new(0.8f, -0.5f, 2)) };
        Cake cake = Add<Cake>("Cake", new(0, 0, 3), c =>
        {
            Transform t = c.transform;
            (c.CakeClickable, c.MeltedCakeClickable, c.CakeMeltTime) = (Clickable("CakeBox", t.position, t), Hide(Clickable("MeltedCake", new(0, 0, 2.8f), t)), 0.3f);
            (c.TapeClickable, c.CakeSkinnedMesh) = (Holdable<HoldableObject>("BirthdayTape", new(0, 0, 3.3f), parent: t).Clickable, Add<SkinnedMeshRenderer>("MeltingCake", parent: t));
            (c.CandlePositions, c.CakeNoCandles, c.StartingCandle) = (new[] { Point("Spot1", t.position, t), Point("Spot2", t.position, t) }, Go("Cake"), Go("FirstCandle"));
            c.Singers = new[] { new BirthdaySingers { SingerPosition = t, SingerFmodEvent = Ev("Singer") } };
        });
        Managers();
        Click(candles[0], cake.CakeClickable);
        Assert.Same(cake.CandlePositions[0], candles[0].transform.parent);
        // The second candle fills the last spot and starts the melt. The candle-free cake and the
        // second spot are hidden, and the melting mesh and singer sound appear.
        Click(candles[1], cake.CakeClickable);
        Assert.Same(cake.CandlePositions[1], candles[1].transform.parent);
        Assert.True(Playing("CakeMeltFmodEvent") && Playing("Singer") && cake.CakeSkinnedMesh.gameObject.activeSelf);
        Assert.False(cake.CakeNoCandles.activeSelf || cake.CandlePositions[1].gameObject.activeSelf);
        // Longer than the 0.3 s CakeMeltTime, so the blend shape must have reached 100.
        Engine.Run(0.4f);
        Assert.Equal(100f, cake.CakeSkinnedMesh.GetBlendShapeWeight(0), 0);
        Assert.True(Achieved("BIRTHDAY_ACHIEVEMENT_1_6") && Save.CurrentPuzzleSolved);
        Click(cake.MeltedCakeClickable);
        Assert.Same(cake.TapeClickable.gameObject, Player.HeldObject.gameObject);
    }

    // A drop of water falling from just above pos.
    static void Drip(Vector3 pos) => Add<WaterDrop>("Drop", pos + Vector3.up * 0.3f, d =>
    {
        // The drop falls from rest, and its trigger collider overlaps what it lands in rather than
        // bouncing off it.
        d.gameObject.AddComponent<Rigidbody>().velocity = Vector3.zero;
        d.gameObject.AddComponent<SphereCollider>().isTrigger = true;
    });
}
