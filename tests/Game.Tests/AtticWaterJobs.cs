/*
 * Checks that drops from the leak reach whatever stands at the puddle spot. A secret plant grows
 * one step per drop, but finishes only once the current puzzle changes. A bucket fills there, and
 * any drop near it when full spills the water and briefly shows the fish.
 */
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
        WaterPuddle puddle = Add<WaterPuddle>("Puddle", new(0, -1.38f, 3), p =>
        {
            p.PuddleClickable = Clickable("PuddleBox", new(0, -1.49f, 3), p.transform);
            // A thin box just under the puddle, so objects put on it line up with the puddle's x.
            p.PuddleClickable.GetComponent<BoxCollider>().size = new(0.4f, 0.02f, 0.4f);
        });
        PieIngredient flower = null;
        PottedPlant plant = Holdable<HoldableObject>("SecretPlant", new(0.6f, -0.5f, 2), h =>
        {
            Add<Animator>("PlantAnim", parent: h.transform);
            // The flower cannot go into a pie until the plant is fully grown.
            flower = Holdable<PieIngredient>("Flower", h.transform.position, f => f.CanAddToPie = false, h.transform);
            flower.GetComponent<BoxCollider>().size = Vector3.one * 0.05f;
            var p = h.gameObject.AddComponent<PottedPlant>();
            (p.IsSecretPlant, p.WateringsTillGrown, p.PlantGrowTime) = (true, 2, 0.3f);
        }).GetComponent<PottedPlant>();
        Bucket bucket = Bucket(new(-0.6f, -0.5f, 2));
        HoldableObject cup = Holdable<HoldableObject>("Cup", new(-1, -0.5f, 2));
        Managers();

        Click(plant, puddle.PuddleClickable);
        Assert.Equal(puddle.transform.position.x, plant.transform.position.x);
        Engine.Run(4f); // one drop grows it a step: a secret plant once a puzzle
        // With WateringsTillGrown at 2, one drop sets Time to 1/2 = 0.5.
        Assert.True(plant.GetComponentInChildren<Animator>().GetFloat("Time") == 0.5f && !plant.IsGrown);
        // Only after the puzzle changes does the second step complete growth.
        Save.CurrentPuzzle = "Episode 2b - Piano";
        Engine.Run(2f);
        Assert.True(plant.IsGrown && flower.CanAddToPie);

        // The plant is carried off and dropped out of view, so the puddle spot is free for the
        // bucket.
        Click(plant);
        Engine.MoveMouse(-1200, 0); // turns left to put the plant down
        Drop();
        Engine.MoveMouse(1200, 0);
        Engine.Frame();
        Click(bucket, puddle.PuddleClickable);
        Engine.Run(2f);
        Assert.True(bucket.BucketFull);
        Click(cup);
        Drop(); // any drop beside the full bucket spills it
        Assert.True(!bucket.BucketFull && bucket.Fish.activeSelf && Achieved("FISH_ACHIEVEMENT_1_18"));
        WaterSplash splash = bucket.GetComponentInChildren<WaterSplash>();
        // The splash effect is placed at the bucket's water effect point.
        Assert.Equal(bucket.WaterEffectPos.position, splash.transform.position);
        Engine.Run(0.4f);
        // After 0.4 s the splash has gone back to its pool and the fish is hidden again.
        Assert.True(splash.IsPooled && !bucket.Fish.activeSelf);
    }
}
