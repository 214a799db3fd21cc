/*
 * Tests the oven and pie tin. Build lays out a tin with two slots, loose ingredients, hidden
 * dishes and an oven whose dials step through fixed temperature and time lists. BakeHeldTin opens
 * the oven, loads the held tin and shuts it. The tests choose a recipe by how many times each dial
 * is clicked and by what the tin holds. They then check where objects end up, which FMOD events
 * play, which achievements are set and the save's solved flag.
 */
using TalmeRa.Dorvodor.FirstGame;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticKitchenJobs : EngineTest
{
    /// <summary>
    /// Holds what Build makes so the tests can click and inspect it.
    /// </summary>
    class Kitchen
    {
        public Oven Oven;
        public PieTin Tin;
        public PieIngredient Apple, Crust, Peach;
        public HoldableObject Pie, Cake, Tape;
    }

    // The oven (dials 0/350/400 degrees, 0/30/45 minutes), a two-slot tin, ingredients, the dishes and secret tape hidden.
    static Kitchen Build(params TapeEvent[] burningStart)
    {
        // Starts the save at the pie episode, unsolved.
        Common("Episode 1 - Pie");
        TV tv = Tv();
        var k = new Kitchen();
        // Both slots sit at the tin's own position as its children, so a placed ingredient ends up
        // parented to a slot.
        k.Tin = Holdable<PieTin>("Tin", new(1, -0.5f, 2), t => t.PieTinIngredientTransforms = new[] { Point("Slot1", t.transform.position, t.transform), Point("Slot2", t.transform.position, t.transform) });
        (k.Apple, k.Crust, k.Peach) = (Holdable<PieIngredient>("Apple", new(1.4f, -0.5f, 2)), Holdable<PieIngredient>("Crust", new(1.8f, -0.5f, 2)), Holdable<PieIngredient>("Peach", new(0.6f, -0.5f, 2)));
        // Each dish starts hidden at y -3. The tests only check where the oven later parents them.
        HoldableObject Dish(string n) => Hide(Holdable<HoldableObject>(n, new(0, -3, 3)));
        (k.Pie, k.Cake, k.Tape) = (Dish("ApplePie"), Dish("CandleCake"), Dish("SecretTape"));
        k.Oven = Add<Oven>("Oven", new(0, 0, 3), o =>
        {
            // The parts are clickables 0.5 nearer the player than the oven, 0.3 off its centre on
            // each axis.
            ClickableObject Part(string n, float x, float y) => Clickable(n, new(x, y, 2.5f), o.transform);
            (o.OvenDoor, o.OvenInsideClickable, o.OvenTempratureDial, o.OvenTimeDial) = (Part("Door", -0.3f, -0.3f), Part("Inside", 0.3f, -0.3f), Part("TempDial", 0.3f, 0.3f), Part("TimeDial", -0.3f, 0.3f));
            (o.PieInOvenTransform, o.CorrectIngredientTransform) = (Point("PieSpot", new(0.3f, -0.3f, 3.2f), o.transform), Point("Counter", new(1, -1, 3)));
            (o.OvenTempratures, o.OvenTimes, o.DialTurnSpeed) = (new() { 0, 350, 400 }, new() { 0, 30, 45 }, 10f);
            (o.OvenTempratureUI, o.OvenTimeUI, o.TempratureDegrees) = (Add<TextMeshProUGUI>("Temp"), Add<TextMeshProUGUI>("Time"), Add<TextMeshProUGUI>("Degrees"));
            o.ApplePieRecepie = new Recepie { Temprature = 350, Time = 45, Ingredients = new[] { k.Apple, k.Crust }, RecepieSuccessObj = k.Pie, RecepieBakeFmodEvent = Ev("Bake") };
            // Same temperature as the apple pie, but 30 minutes and the crust alone, with no dish
            // to show.
            o.MeatPieRecepie = new Recepie { Temprature = 350, Time = 30, Ingredients = new[] { k.Crust } };
            // The cake recipe lists no ingredients, only 400 degrees and 30 minutes.
            o.CakeCandleRecepie = new Recepie { Temprature = 400, Time = 30, RecepieSuccessObj = k.Cake, RecepieBakeFmodEvent = Ev("BakeCake") };
            (o.TVRef, o.OvenBurningScene, o.Peach, o.SecretTape, o.OvenResetEvents) = (tv, Scene("OvenBurning", burningStart), k.Peach, k.Tape, new[] { Event("OvenReset") });
            (o.OpenOvenAnim, o.CloseOvenAnim, o.BakeAnim) = (Clip("OvenOpen", 0.3f), Clip("OvenClose", 0.3f), Clip("OvenBake", 1f, ("AnimEvent_ToggleItemInOven", 0.5f)));
            Animate(o.gameObject, o.OpenOvenAnim, o.CloseOvenAnim, o.BakeAnim);
        });
        Managers();
        return k;
    }

    // Opens the door, puts the held tin in and shuts the door.
    static void BakeHeldTin(Oven oven)
    {
        // 0.4 s outlasts each 0.3 s door clip before the next click.
        Click(oven.OvenDoor);
        Engine.Run(0.4f);
        Click(oven.OvenInsideClickable, oven.OvenDoor);
        Engine.Run(0.4f);
    }

    [Fact]
    public void RightRecipeBakesThePieAndAWrongOneIsSpatOut()
    {
        Kitchen k = Build();
        // The tin is picked up first, so the apple and crust go into the held tin. Then the dials
        // are set to 350 and 45.
        Click(k.Tin, k.Apple, k.Crust, k.Oven.OvenTempratureDial, k.Oven.OvenTimeDial, k.Oven.OvenTimeDial);
        Assert.Equal(("350", "45"), (k.Oven.OvenTempratureUI.text, k.Oven.OvenTimeUI.text));
        BakeHeldTin(k.Oven);
        Assert.Null(Player.HeldObject);
        Assert.True(Playing("Bake"));
        // After the bake, the pie sits at the oven's pie spot and the tin has moved to the counter
        // spot.
        Engine.Run(1.2f);
        Assert.Same(k.Oven.PieInOvenTransform, k.Pie.transform.parent);
        Assert.Equal(k.Oven.CorrectIngredientTransform.position, k.Tin.transform.position);
        Assert.True(Achieved("PIE_ACHIEVEMENT_1_0") && Save.CurrentPuzzleSolved);
        // Clicking inside again hands the pie to the player.
        Click(k.Oven.OvenInsideClickable);
        Assert.Same(k.Pie, Player.HeldObject);

        // Clears the whole scene so a second kitchen can be built for a wrong recipe.
        Engine.Reset();
        k = Build();
        // A peach alone fits no recipe, so the wrong-recipe sound plays as soon as the door shuts.
        Click(k.Tin, k.Peach);
        BakeHeldTin(k.Oven);
        Assert.True(Playing("IncorrectRecepieFmodEvent"));
        Engine.Run(1.2f);
        // After the bake the oven spits the tin out, empties it, returns the peach to physics and
        // leaves the puzzle unsolved.
        Assert.True(Playing("OvenSpitFmodEvent") && Achieved("PIE_SECRET_ACHIEVEMENT_1_8"));
        Assert.Empty(k.Tin.pieIngredients);
        Assert.False(k.Peach.HeldObjRigidbody.isKinematic || Save.CurrentPuzzleSolved);
        Assert.True(k.Tin.GetComponent<OvenEjectReset>() && k.Tape.GetComponent<OvenEjectReset>());
        // A second later the door takes clicks again.
        Engine.Run(1f);
        Assert.True(k.Oven.OvenDoor.CanClick);
    }

    [Fact]
    public void CandleSettingsBakeTheCakeAndTheBranchPlaysTheBurningScene()
    {
        bool burning = false;
        TapeEvent burningStart = Event("BurningStart");
        // Build hands this event to the oven's burning scene, so the flag shows when that scene
        // starts.
        burningStart.AddListener(() => burning = true);
        Kitchen k = Build(burningStart);
        Click(k.Tin);
        // With the dials at 0, the empty tin gives the spit-out sound within 2.2 s.
        BakeHeldTin(k.Oven); // an empty tin: a failed bake first
        Engine.Run(2.2f);
        Assert.True(Playing("OvenSpitFmodEvent"));

        k.Oven.CandleRecepieEnableEvent.Run();
        // With the candle recipe enabled, two temperature clicks reach 400 and one time click
        // reaches 30.
        Click(k.Oven.OvenTempratureDial, k.Oven.OvenTempratureDial);
        Click(k.Oven.OvenTimeDial); // 400 degrees, 30 minutes, with the door still open
        // Nothing bakes while the door is open; the cake appears only after the door shuts.
        Assert.False(k.Cake.gameObject.activeSelf);
        Click(k.Oven.OvenDoor);
        Engine.Run(0.4f);
        Assert.True(Playing("BakeCake"));
        Engine.Run(1.2f);
        Assert.Same(k.Oven.PieInOvenTransform, k.Cake.transform.parent);
        // The cake does not solve the pie puzzle.
        Assert.False(Save.CurrentPuzzleSolved);
        k.Oven.CandleRecepieEnableEvent.Run();
        Click(k.Oven.OvenDoor); // shut on the cake: the same settings bake with a finished dish inside
        Engine.Run(1.6f);
        // The second bake with the cake still inside must log no exception.
        Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Exception);

        // Enabling the branch sets both displays to OFF and 00. The next temperature click then
        // starts the burning scene on the tape.
        k.Oven.OvenBranchEnableEvent.Run();
        Assert.Equal(("OFF", "00"), (k.Oven.OvenTempratureUI.text, k.Oven.OvenTimeUI.text));
        Click(k.Oven.OvenTempratureDial);
        Assert.True(burning);
        Assert.Same(k.Oven.OvenBurningScene, TV.Instance.CurrentTape.CurrentScene);

        Click(k.Oven.OvenTimeDial);
        // After a time click, the oven's reset event puts both displays back to OFF and 00.
        k.Oven.OvenResetEvents[0].Run();
        Assert.Equal(("OFF", "00"), (k.Oven.OvenTempratureUI.text, k.Oven.OvenTimeUI.text));
    }

    [Fact]
    public void IngredientsFillTheTinSlotBySlotUntilFull()
    {
        Kitchen k = Build();
        bool full = false;
        k.Tin.PieFullEvent += () => full = true;
        // An ingredient flagged as not addable, placed beside the others.
        PieIngredient herb = Holdable<PieIngredient>("Herb", new(2.2f, -0.5f, 2), h => h.CanAddToPie = false);
        Engine.Frame();
        Click(k.Apple);
        // With the apple held, clicking the tin on the counter puts the apple in the first slot.
        Click(k.Tin); // the apple goes into the tin on the counter
        Assert.Same(k.Tin.PieTinIngredientTransforms[0], k.Apple.transform.parent);
        Assert.True(Playing("PlateIngredientInPieTin"));
        Click(herb);
        Click(k.Tin); // an ungrown plant stays an ordinary holdable: dropped
        Assert.DoesNotContain(herb, k.Tin.pieIngredients);
        Assert.Null(Player.HeldObject);

        // Picking the tin back up and clicking the crust fills the second slot, which raises
        // PieFullEvent.
        Click(k.Tin, k.Crust);
        Assert.Same(k.Tin.PieTinIngredientTransforms[1], k.Crust.transform.parent);
        Assert.True(full && k.Tin.IsPieFull);
        Click(k.Peach); // a full tin takes no more: the click drops the tin
        Assert.Equal(new[] { k.Apple, k.Crust }, k.Tin.pieIngredients);
        Assert.Null(Player.HeldObject);
        // With hands empty, the next click on the peach picks it up.
        Click(k.Peach);
        Assert.Same(k.Peach, Player.HeldObject);
    }
}
