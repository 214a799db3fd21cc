/*
 * Tests the rat and two timed attic props. Scurry builds the controller that shows a scurrying
 * rat, with a 0.2 to 0.4 s delay range and one 0.3 s clip. The first test sets cheese on a
 * mousetrap, which springs only after the player looks away. It then checks that the rat is saved
 * as dead, the scurrying stops and the held rat changes mesh. The second test times the scurry, a
 * swinging meat's blend shapes and a leak's drop against engine time.
 */
using System.Collections.Generic;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static AtticScene;

public class AtticRatJobs : EngineTest
{
    // The rat seen scurrying now and then, until the save says it is dead.
    static RatScurryController Scurry(out AnimationClip clip)
    {
        // The clip is copied into a local because the setup lambda cannot use the out parameter.
        AnimationClip c = clip = Clip("Scurry", 0.3f);
        return Add<RatScurryController>("RatScurry", setup: r =>
        {
            (r.RatScurryAnimDelayRange, r.RatScurryClips) = (new Vector2(0.2f, 0.4f), new List<AnimationClip> { c });
            // The scurrying rat is a bare object, not made through Add, with an animator holding
            // the scurry clip.
            r.RatObject = new GameObject("ScurryingRat");
            Animate(r.RatObject, c);
        });
    }

    [Fact]
    public void CheeseOnTheTrapKillsTheRatOnceThePlayerLooksAway()
    {
        Common("Episode 2a - Rat");
        RatScurryController scurry = Scurry(out _);
        HoldableObject cheese = Holdable<HoldableObject>("Cheese", new(0.5f, -0.5f, 2));
        // The rat's mesh filter and held mesh let the test see the swap when it is picked up.
        Rat rat = Holdable<Rat>("Rat", new(-0.3f, -0.5f, 2), r => (r.RatMeshFilter, r.HeldRatMesh) = (r.gameObject.AddComponent<MeshFilter>(), new Mesh()));
        Mousetrap trap = Add<Mousetrap>("Mousetrap", new(0, -0.5f, 2), m =>
        {
            (m.MousetrapMeshFilter, m.TriggeredMousetrapMesh) = (m.gameObject.AddComponent<MeshFilter>(), new Mesh());
            m.gameObject.AddComponent<MeshRenderer>();
            (m.MousetrapClickable, m.CheesePosition) = (Clickable("TrapBox", m.transform.position, m.transform), Point("CheeseSpot", m.transform.position, m.transform));
            (m.Rat, m.Cheese) = (rat, cheese);
        });
        // The rat stays hidden until the trap springs.
        rat.gameObject.SetActive(false);
        Managers();

        // The cheese is held and then placed on the trap's cheese spot.
        Click(cheese, trap.MousetrapClickable);
        Assert.Same(trap.CheesePosition, cheese.transform.parent);
        Assert.True(Playing("TrapSetFmodEvent"));
        Engine.Run(0.5f);
        Assert.False(Save.GetBool(SaveVariables.RatIsDead)); // still in view

        Engine.MoveMouse(3600, 0); // the player turns around
        // 0.1 s after the turn, the trap springs: the rat dies in the save, the mesh changes, the
        // rat appears and the cheese goes.
        Engine.Run(0.1f);
        Assert.True(Save.GetBool(SaveVariables.RatIsDead));
        Assert.True(Playing("TrapSpringFmodEvent"));
        Assert.Same(trap.TriggeredMousetrapMesh, trap.MousetrapMeshFilter.sharedMesh);
        Assert.True(rat.gameObject.activeSelf);
        Assert.False(cheese.gameObject.activeSelf);
        // One more frame passes before the scurry controller is seen disabled.
        Engine.Frame();
        Assert.False(scurry.enabled);

        // Turning the same amount again brings the rat into view so it can be clicked.
        Engine.MoveMouse(3600, 0);
        Engine.Run(0.1f);
        Click(rat);
        Assert.Same(rat, Player.HeldObject);
        Assert.Same(rat.HeldRatMesh, rat.RatMeshFilter.sharedMesh);
        // Holding the rat swaps in the held mesh and adds a MeshCollider.
        Assert.NotNull(rat.GetComponent<MeshCollider>());
    }

    [Fact]
    public void RatScurriesMeatSwingsAndDropsAreReused()
    {
        Common("Episode 3a - Clocks");
        RatScurryController scurry = Scurry(out AnimationClip clip);
        SkinnedMeshRenderer meat = Add<SwingingMeat>("Meat", setup: m =>
        {
            m.gameObject.AddComponent<SkinnedMeshRenderer>();
            (m.SwingSpeed, m.SwingPause) = (2f, 0.5f);
        }).GetComponent<SkinnedMeshRenderer>();
        WaterSource leak = Leak();
        Managers();
        Assert.False(scurry.RatObject.activeSelf);
        // At 0.45 s, past the top of the 0.4 s delay range, the rat is out and scurrying. 0.3 s
        // later its clip has ended and it is hidden.
        Engine.Run(0.45f);
        Assert.True(scurry.RatObject.activeSelf && IsPlaying(clip));
        Engine.Run(0.3f);
        Assert.False(scurry.RatObject.activeSelf);
        // At 0.75 s the meat's first blend shape is full at 100. A second later it is 0 and the
        // second shape has risen.
        Assert.Equal(100f, meat.GetBlendShapeWeight(0));
        Engine.Run(1f);
        Assert.Equal(0f, meat.GetBlendShapeWeight(0));
        Assert.True(meat.GetBlendShapeWeight(1) > 0f);
        // Four seconds cover two of the leak's 2 s drips.
        Engine.Run(4f);
        Assert.Equal(1, leak.transform.childCount); // one drop, pooled on the floor and dripped again
    }
}
