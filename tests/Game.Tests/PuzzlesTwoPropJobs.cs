using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static PuzzlesTwoScene;

public class PuzzlesTwoPropJobs : EngineTest
{
    [Fact]
    public void OpenedTerrariumGivesItsTrainPieceToEmptyHands()
    {
        Library();
        var book = Prop<HoldableObject>("Book", new Vector3(-0.6f, 1.2f, 1.5f));
        var terrarium = Add<Terrarium>("Terrarium", new Vector3(0, 1.2f, 1.5f), setup: t =>
        {
            t.clickable = Add<ClickableObject>("TerrariumInside", new Vector3(0, 1.2f, 1.5f));
            t.clickable.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
            t.trainPiece = Prop<HoldableObject>("TrainPiece", new Vector3(0, 1.2f, 1.6f));
            t.lid = Go("Lid", new Vector3(0, 1.5f, 1.5f));
            t.frog = Go("TerrariumFrog");
            t.openLidPosition = Go("LidOpen", new Vector3(0.5f, 1.6f, 1.5f)).transform;
        });
        Done();
        Assert.False(terrarium.clickable.CanClick);

        terrarium.Open(false); // as GameManager restores it from the save
        Assert.Equal(new Vector3(0.5f, 1.6f, 1.5f), terrarium.lid.transform.position);
        Assert.False(terrarium.frog.activeSelf);
        Assert.False(Save.GetBool(SaveVariables.TerrariumOpened));
        Assert.True(terrarium.clickable.CanClick);

        Click(book);
        Assert.False(terrarium.clickable.CanClick);
        Click(terrarium.clickable, 1.5f); // not clickable: the release drops the book instead
        Assert.Null(PlayerInputController.Instance.HeldObject);

        Click(terrarium.clickable);
        Assert.Equal(terrarium.trainPiece, PlayerInputController.Instance.HeldObject);
        Assert.False(terrarium.clickable.CanClick);
    }

    [Fact]
    public void WoolyToyFirstGivesItsTapeThenIsHeldAndHidesWhenTheDoorIsOpen()
    {
        WoolyToy Toy()
        {
            Library();
            var toy = Prop<WoolyToy>("Wooly", new Vector3(0, 1.2f, 1.5f), t => (t.animator, t.itemInHands) = (t.gameObject.AddComponent<Animator>(), Prop<HoldableObject>("WoolyTape", new Vector3(0, 1.2f, 1.7f))));
            Done();
            Engine.Frame();
            return toy;
        }
        WoolyToy toy = Toy();
        Click(toy);
        Assert.Equal(toy.itemInHands, PlayerInputController.Instance.HeldObject);
        Click(null, 1.5f);
        Click(toy);
        Assert.Equal(toy, PlayerInputController.Instance.HeldObject);
        Assert.True(toy.animator.enabled && toy.animator.GetBool("Held"));

        Save.SetVariable(SaveVariables.DoorOpened, true);
        SaveManager.Instance.Save();
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        toy = Toy();
        Assert.False(toy.gameObject.activeSelf || toy.itemInHands.gameObject.activeSelf);
    }

    [Fact]
    public void PosterTornDownWithEmptyHandsShowsTheKeyWhosePickupHidesItsTape()
    {
        Library();
        var key = Prop<HoldableObject>("Key", new Vector3(0.4f, 1.2f, 1.5f));
        key.gameObject.SetActive(false);
        bool torn = false;
        var poster = Add<WallPoster>("Poster", new Vector3(0, 1.4f, 2), setup: w =>
            (w.clickableObject, w.firstPoster, w.secondPoster, w.tornPoster, w.key, w.keyTape, w.OnTearDownEvent) = (w.GetComponent<ClickableObject>(), Go("First"), Go("Second"), Go("Torn", active: false), key, Go("KeyTape"), () => torn = true), clickable: true);
        Done();
        Click(poster);
        Assert.True(poster.tornDown && torn);
        Assert.False(poster.gameObject.activeSelf || poster.secondPoster.activeSelf);
        Assert.True(poster.tornPoster.activeSelf && key.gameObject.activeSelf);
        Click(key);
        Assert.Equal(key, PlayerInputController.Instance.HeldObject);
        Assert.False(poster.keyTape.activeSelf);
    }

    [Fact]
    public void LeverSpinsTheArrowToActivePanelsUntilTheLidPops()
    {
        Library();
        var seeNSay = Add<SeeNSay>("SeeNSay", new Vector3(0, 1.2f, 1.5f), setup: s =>
        {
            s.LeverClickable = Add<ClickableObject>("Lever", new Vector3(0.3f, 1.2f, 1.5f), s.transform);
            s.Arrow = Go("Arrow", parent: s.transform);
            (s.LidRenderer = Add<MeshRenderer>("Lid", parent: s.transform)).sharedMaterials = new[] { new Material("0"), new Material("1"), new Material("2"), new Material("3") };
            s.LidRenderer.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            (s.GlowMaterial, s.ArrowFastSpinTime, s.LeverAnimation, s.SpiderScurryClip) = (new Material("Glow"), 0.2f, Clip("Lever"), Clip("Spiders"));
            s.LeverAnimation.events = new[] { new AnimationEvent { functionName = "AnimEvent_SpinArrow", time = 0.1f } };
            Animator(s.gameObject, s.LeverAnimation, s.SpiderScurryClip);
            (s.SeeNSayLeverFmodEvent, s.SeeNSayWrongSoundFmodEvent, s.SeeNSayPopSound) = (Sfx("event:/sns/lever"), Sfx("event:/sns/wrong"), Sfx("event:/sns/pop"));
            s.Panels = new SeeNSayPanel[3];
            for (int i = 0; i < 3; i++)
                s.Panels[i] = new SeeNSayPanel { Name = "Panel" + i, PanelEnableEvent = Ev("On" + i), PanelDisableEvent = Ev("Off" + i), SeeNSayPanelSoundFmodEvent = Sfx("event:/sns/panel" + i, 200) };
        });
        Done();
        Click(seeNSay.LeverClickable);
        Assert.True(Playing("event:/sns/lever"));
        Assert.False(seeNSay.LeverClickable.CanClick);
        Engine.Run(0.5f);
        Assert.True(Playing("event:/sns/wrong"));
        Assert.True(seeNSay.LeverClickable.CanClick);

        foreach (SeeNSayPanel panel in seeNSay.Panels)
            panel.PanelEnableEvent.Run();
        Click(seeNSay.LeverClickable, 0.4f);
        Assert.True(Playing("event:/sns/panel0"));
        Assert.Equal(seeNSay.GlowMaterial, seeNSay.LidRenderer.sharedMaterials[2]);
        Engine.Run(1.5f);
        Assert.Equal(new[] { "0", "Glow", "Glow", "Glow" }, System.Array.ConvertAll(seeNSay.LidRenderer.sharedMaterials, m => m.name));
        Assert.False(seeNSay.LidRenderer.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Playing("event:/sns/pop"));
        Assert.True(new Steamworks.Data.Achievement("WEATHER_ACHIEVEMENT_1_5").State);
        Assert.True(Save.CurrentPuzzleSolved);
        Assert.False(seeNSay.LeverClickable.CanClick);
    }

    [Fact]
    public void ParkBenchDebugKeysPushItsBodyAndLogTheCount()
    {
        var bench = Add<CallingAtParkBench>("ParkBench", setup: b =>
        {
            b.gameObject.AddComponent<Rigidbody>();
            typeof(CallingAtParkBench).GetField("playerCamera", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(b, Add<Camera>("Camera"));
            typeof(CallingAtParkBench).GetField("noOfCardsRevealed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(b, 3);
        });
        Engine.PressKey(KeyCode.T);
        Engine.PressMouse(0);
        Engine.Frame();
        Assert.True(bench.GetComponent<Rigidbody>().velocity.z > 0);
        Engine.PressKey(KeyCode.Q);
        Engine.Frame();
        Assert.True(Logged("The no of cards revealed are 3"));
    }
}
