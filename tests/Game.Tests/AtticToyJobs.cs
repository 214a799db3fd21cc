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
        Engine.AddAudioEvent("event:/BlabButton", 100, false, "batteries");
        Engine.AddAudioEvent("event:/Invalid", 200);
        Engine.AddAudioEvent("event:/BlabDie", 2000);
        TV tv = Tv();
        Battery battery = Holdable<Battery>("Battery", new Vector3(1, -0.5f, 2));
        Bucket bucket = Bucket(new Vector3(-1, -0.5f, 2));
        bool hello = false;
        Blabbot blab = Add<Blabbot>("Blabbot", new Vector3(0, 0, 3), b =>
        {
            Transform t = b.transform;
            ClickableObject Hidden(ClickableObject c) { c.gameObject.SetActive(false); return c; }
            (b.BackDoorClickable, b.BatteryCompartmentClickable) = (Clickable("BackDoor", new Vector3(0.5f, 0.3f, 2.8f), t), Clickable("Compartment", new Vector3(0.5f, -0.3f, 2.8f), t));
            (b.SplashBlabbotClickable, b.BlabbotBodyClickable, b.BlabbotHeadClickable) = (Hidden(Clickable("Splash", new Vector3(0, 0, 2.6f), t)), Clickable("Body", new Vector3(0, -0.3f, 2.6f), t), Hidden(Clickable("Head", new Vector3(0, 0.6f, 3), t)));
            b.BlabbotBodyClickable.CanClick = false;
            (b.BlabbotHeadRB, b.BlabbotHeadVisual) = (b.BlabbotHeadClickable.gameObject.AddComponent<Rigidbody>(), new GameObject("HeadVisual"));
            b.BlabbotHeadRB.isKinematic = true;
            b.Key = Holdable<HoldableObject>("ChestKey", new Vector3(0, -0.3f, 3.2f), parent: t);
            BlabButtonType[] types = { BlabButtonType.One, BlabButtonType.Two, BlabButtonType.Three, BlabButtonType.Enter };
            for (int i = 0; i < types.Length; i++)
            {
                BlabbotButton button = Clickable(types[i].ToString(), new Vector3(-0.4f + 0.2f * i, 0.3f, 2.6f), t).gameObject.AddComponent<BlabbotButton>();
                (button.ButtonType, button.ButtonPressedFmodEvent) = (types[i], Ev("BlabButton"));
            }
            var scroll = new GameObject("Scroll", typeof(RectTransform));
            scroll.transform.parent = Add<Canvas>("Screen", parent: t).transform;
            scroll.AddComponent<TextMeshProUGUI>();
            scroll.AddComponent<BlabbotTextScroll>();
            Add<SkinnedMeshRenderer>("BlabMesh", parent: t);
            (b.InputTextUI, b.DummyBatteries, b.HeadOnMat) = (Add<TextMeshProUGUI>("Input"), new[] { new GameObject("Dummy") }, new Material("HeadOn"));
            b.MeshRend = Add<MeshRenderer>("BlabBody", setup: m => m.sharedMaterials = new Material[3]);
            (b.BackDoorOpenFmodEvent, b.BackDoorCloseFmodEvent, b.InvalidInputFmodEvent, b.BlabbotDieFmodEvent, b.BlabbotPleadFmodLoopFmodEvent) = (Ev("DoorOpen"), Ev("DoorClose"), Ev("Invalid"), Ev("BlabDie"), Ev("Plead"));
            (b.BackDoorOpenClip, b.BackDoorCloseClip, b.BlabbotDieAnim, b.PleadDistance) = (Clip("BackOpen", 0.3f), Clip("BackClose", 0.3f), Clip("BlabDie"), 5);
            Animate(b.gameObject, b.BackDoorOpenClip, b.BackDoorCloseClip, b.BlabbotDieAnim);
            (b.TVRef, b.CondolencesScene, b.CondolencesEvent, b.CondolencesEnableEvent, b.CondolencesDisableEvent) = (tv, Scene("Condolences"), Event("Condolences"), Event("CondolencesOn"), Event("CondolencesOff"));
            TapeEvent helloEvent = Event("Hello");
            helloEvent.AddListener(() => hello = true);
            b.BlabbotCodes = new[]
            {
                new BlabbotCode { CodeEvent = helloEvent, CodeVoiceLine = Ev("Hello"), VoiceLineText = "Hello", Code = new[] { BlabButtonType.One, BlabButtonType.Two } },
                new BlabbotCode { CodeEvent = b.CondolencesEvent, CodeVoiceLine = Ev("Sorry"), Code = new[] { BlabButtonType.Three } },
            };
        });
        Managers();
        ClickableObject Button(BlabButtonType type) => blab.GetComponentsInChildren<BlabbotButton>().First(b => b.ButtonType == type).Clickable;

        Click(blab.BackDoorClickable);
        Assert.True(Playing("DoorOpen"));
        Engine.Run(0.5f);
        Click(battery);
        Click(blab.BatteryCompartmentClickable);
        Assert.False(battery.gameObject.activeSelf);
        Assert.True(blab.DummyBatteries[0].activeSelf);
        Assert.Same(blab.HeadOnMat, blab.MeshRend.sharedMaterials[2]);
        Assert.True(Save.GetBool(SaveVariables.BlabbotTurnedOn));
        Click(blab.BackDoorClickable);
        Assert.True(Playing("DoorClose"));

        Click(Button(BlabButtonType.One));
        Click(Button(BlabButtonType.Two));
        Assert.Equal("1 2", blab.InputTextUI.text);
        Click(Button(BlabButtonType.Enter));
        Engine.Run(0.5f);
        Assert.True(hello && Playing("Hello"));
        Assert.Equal("Hello", blab.GetComponentInChildren<TextMeshProUGUI>().text);
        Click(Button(BlabButtonType.Three));
        Click(Button(BlabButtonType.Enter)); // condolences is not on: no code matches
        Assert.True(Playing("Invalid"));
        Engine.Run(0.3f);
        blab.CondolencesEnableEvent.Run();
        Click(Button(BlabButtonType.Three));
        Click(Button(BlabButtonType.Enter));
        Engine.Run(0.4f);
        Assert.Same(blab.CondolencesScene, tv.CurrentTape.CurrentScene);

        Drip(bucket.transform.position);
        Engine.Run(0.2f);
        Click(bucket);
        Assert.True(blab.SplashBlabbotClickable.gameObject.activeSelf);
        Assert.True(Playing("Plead"));
        Click(blab.SplashBlabbotClickable);
        Assert.True(Playing("BlabDie"));
        Assert.False(Playing("Plead"));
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
        HoldableObject key = Holdable<HoldableObject>("ChestKey", new Vector3(0.6f, -0.5f, 2));
        Chest chest = Add<Chest>("Chest", new Vector3(0, 0, 3), c =>
        {
            (c.ClickableColliders, c.Key) = (new[] { Clickable("Lid", c.transform.position, c.transform) }, key);
            c.ClickableColliders[0].CanClick = false; // until the key is held
            (c.UnlockAnimation, c.OpenAnimation, c.LockOpenFmodEvent, c.ChestOpenFmodEvent) = (Clip("Unlock", 0.3f), Clip("ChestOpen"), Ev("Unlock"), Ev("ChestOpen"));
            Animate(c.gameObject, c.OpenAnimation);
            c.LockRB = Add<Rigidbody>("Lock", new Vector3(0, 0.3f, 2.9f), l => c.LockAnimator = Animate(l.gameObject, c.UnlockAnimation), c.transform);
            c.LockRB.isKinematic = true;
        });
        Managers();
        Click(key);
        Click(chest.ClickableColliders[0]);
        Assert.False(key.gameObject.activeSelf || chest.ClickableColliders[0].gameObject.activeSelf);
        Assert.True(Playing("Unlock") && IsPlaying(chest.UnlockAnimation));
        Assert.True(Achieved("BLABBOT_ACHIEVEMENT_1_7"));
        Assert.True(Save.CurrentPuzzleSolved);
        Engine.Run(0.4f);
        Assert.False(chest.LockRB.isKinematic || chest.LockAnimator.enabled);
        Assert.True(Playing("ChestOpen") && IsPlaying(chest.OpenAnimation));
    }

    [Fact]
    public void CandlesOnTheCakeMeltItForTheBirthdayTape()
    {
        Common("Episode 4 - Birthday");
        Candle[] candles = { Holdable<Candle>("Candle1", new Vector3(0.5f, -0.5f, 2)), Holdable<Candle>("Candle2", new Vector3(0.8f, -0.5f, 2)) };
        Cake cake = Add<Cake>("Cake", new Vector3(0, 0, 3), c =>
        {
            Transform t = c.transform;
            (c.CakeClickable, c.MeltedCakeClickable) = (Clickable("CakeBox", t.position, t), Clickable("MeltedCake", new Vector3(0, 0, 2.8f), t));
            c.MeltedCakeClickable.gameObject.SetActive(false);
            (c.TapeClickable, c.CakeSkinnedMesh) = (Holdable<HoldableObject>("BirthdayTape", new Vector3(0, 0, 3.3f), parent: t).Clickable, Add<SkinnedMeshRenderer>("MeltingCake", parent: t));
            (c.CandlePositions, c.CakeNoCandles, c.StartingCandle) = (new[] { Point("Spot1", t.position, t), Point("Spot2", t.position, t) }, new GameObject("Cake"), new GameObject("FirstCandle"));
            (c.CakeMeltFmodEvent, c.CakeMeltTime) = (Ev("Melt"), 0.3f);
            c.Singers = new[] { new BirthdaySingers { SingerPosition = t, SingerFmodEvent = Ev("Singer") } };
        });
        Managers();
        Click(candles[0]);
        Click(cake.CakeClickable);
        Assert.Same(cake.CandlePositions[0], candles[0].transform.parent);
        Click(candles[1]);
        Click(cake.CakeClickable);
        Assert.Same(cake.CandlePositions[1], candles[1].transform.parent);
        Assert.True(Playing("Melt") && Playing("Singer"));
        Assert.True(cake.CakeSkinnedMesh.gameObject.activeSelf);
        Assert.False(cake.CakeNoCandles.activeSelf || cake.CandlePositions[1].gameObject.activeSelf);
        Engine.Run(0.4f);
        Assert.Equal(100f, cake.CakeSkinnedMesh.GetBlendShapeWeight(0), 0);
        Assert.True(Achieved("BIRTHDAY_ACHIEVEMENT_1_6"));
        Assert.True(Save.CurrentPuzzleSolved);
        Click(cake.MeltedCakeClickable);
        Assert.Same(cake.TapeClickable.gameObject, Player.HeldObject.gameObject);
    }

    /// <summary>A drop of water falling from just above pos.</summary>
    static void Drip(Vector3 pos) => Add<WaterDrop>("Drop", pos + Vector3.up * 0.3f, d =>
    {
        d.gameObject.AddComponent<Rigidbody>().velocity = Vector3.zero;
        d.gameObject.AddComponent<SphereCollider>().isTrigger = true;
    });
}
