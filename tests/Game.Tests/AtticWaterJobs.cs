using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticWaterJobs : EngineTest
{
    [Fact]
    public void DripsGrowThePlantAndFillTheBucketUnderTheLeak()
    {
        Common("Episode 2a - Doll");
        Leak();
        WaterPuddle puddle = Add<WaterPuddle>("Puddle", new Vector3(0, -1.38f, 3), p =>
        {
            p.PuddleClickable = Clickable("PuddleBox", new Vector3(0, -1.49f, 3), p.transform);
            p.PuddleClickable.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.02f, 0.4f);
        });
        PieIngredient flower = null;
        PottedPlant plant = Holdable<HoldableObject>("SecretPlant", new Vector3(0.6f, -0.5f, 2), h =>
        {
            Add<Animator>("PlantAnim", parent: h.transform);
            flower = Holdable<PieIngredient>("Flower", h.transform.position, f => f.CanAddToPie = false, h.transform);
            flower.GetComponent<BoxCollider>().size = Vector3.one * 0.05f;
            var p = h.gameObject.AddComponent<PottedPlant>();
            (p.IsSecretPlant, p.WateringsTillGrown, p.PlantGrowTime) = (true, 2, 0.3f);
        }).GetComponent<PottedPlant>();
        Bucket bucket = Bucket(new Vector3(-0.6f, -0.5f, 2));
        HoldableObject cup = Holdable<HoldableObject>("Cup", new Vector3(-1, -0.5f, 2));
        Managers();

        Click(plant);
        Click(puddle.PuddleClickable);
        Assert.Equal(puddle.transform.position.x, plant.transform.position.x);
        Engine.Run(4f); // one drop grows it a step: a secret plant once a puzzle
        Assert.Equal(0.5f, plant.GetComponentInChildren<Animator>().GetFloat("Time"), 2);
        Assert.False(plant.IsGrown);
        Save.CurrentPuzzle = "Episode 2b - Piano";
        Engine.Run(2f);
        Assert.True(plant.IsGrown && flower.CanAddToPie);

        Click(plant);
        Engine.MoveMouse(-1200, 0); // turns left to put the plant down
        ClickAt(new Vector3(0, -1.5f, 1.5f));
        Engine.MoveMouse(1200, 0);
        Engine.Frame();
        Click(bucket);
        Click(puddle.PuddleClickable);
        Engine.Run(2f);
        Assert.True(bucket.BucketFull);
        Click(cup);
        ClickAt(new Vector3(0.5f, -1.5f, 1.5f)); // any drop beside the full bucket spills it
        Assert.False(bucket.BucketFull);
        Assert.True(bucket.Fish.activeSelf && Achieved("FISH_ACHIEVEMENT_1_18"));
        WaterSplash splash = bucket.GetComponentInChildren<WaterSplash>();
        Assert.Equal(bucket.WaterEffectPos.position, splash.transform.position);
        Engine.Run(0.4f);
        Assert.False(bucket.Fish.activeSelf);
        Assert.True(splash.IsPooled);
    }
}
