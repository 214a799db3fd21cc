using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class WorldZoneJobs : WorldTest
{
    static readonly Vector3 Zone = new Vector3(10f, 0f, 10f);
    readonly Material wood = new Material("Wood"), noise = new Material("Static");

    /// <summary>A trigger box of side 3 around Zone with T on it.</summary>
    static T ZoneOf<T>(System.Action<T> setup) where T : Component => Make<T>("Zone", z =>
    {
        z.transform.position = Zone;
        z.transform.localScale = Vector3.one * 3f;
        z.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        setup(z);
    });

    HoldableObject Item(string name, float x) =>
        Holdable<HoldableObject>(name, new Vector3(x, 0f, 5f), h => h.gameObject.AddComponent<MeshRenderer>().sharedMaterial = wood);

    static Material Look(HoldableObject h) => h.GetComponent<MeshRenderer>().sharedMaterial;

    // Job 13: zooming in clears the batch zone: static look and sound, then respawn, then the look back.
    [Fact]
    public void BatchZoneRespawnsItsItemsBehindStatic()
    {
        Scene();
        var zone = ZoneOf<RemoveHeldObjTrigger>(z => { z.StaticMaterial = noise; z.StaticAudioFmodEvent = Sfx("Static"); });
        var tv = Make<InteractableObject>("TV", i =>
        {
            i.InteractClickable = Clickable("Screen", new Vector3(0f, 0.6f, 3f));
            i.AdditionalInteractClickables = new ClickableObject[0];
            i.CameraZoomTransform = Child<Transform>(i.transform, "Zoom", new Vector3(0f, 0.6f, 2f));
            i.RemoveObjTrigger = zone;
        });
        HoldableObject cup = Item("Cup", 5f), pen = Item("Pen", 6f), key = Item("Key", 7f), late = Item("Late", 8f);
        zone.IgnoreObject(key, true);
        Engine.Frame();
        cup.transform.position = pen.transform.position = key.transform.position = Zone;
        Engine.Frame();
        Assert.Equal(new[] { cup, pen }, zone.objectsInTrigger);
        Player.PutHoldableObjectIntoPlayersHand(pen);
        Assert.Equal(new[] { cup }, zone.objectsInTrigger);

        tv.Event_OnClick(tv.gameObject);
        Assert.Same(noise, Look(cup));
        Assert.Equal(1, Played("Static"));
        cup.HeldObjRigidbody.useGravity = false;
        cup.HeldObjRigidbody.velocity = Vector3.forward;
        late.transform.position = Zone;
        Engine.Frame();
        Assert.True(Logged("Object 'Late' entered removal trigger while removal was running!"));
        Near(new Vector3(8f, 0f, 5f), late.transform.position);
        Engine.Run(0.5f);
        Near(new Vector3(5f, 0f, 5f), cup.transform.position);
        Assert.Equal(Vector3.zero, cup.HeldObjRigidbody.velocity);
        Assert.Same(noise, Look(cup));
        Engine.Run(0.3f);
        Assert.Same(wood, Look(cup));
        Assert.Empty(zone.objectsInTrigger);
        Assert.Null(zone.ResetHoldableCoroutine);
        Near(Zone, key.transform.position);

        // A zone that removes at once respawns an item as it enters.
        zone.RemoveImmedeately = true;
        late.transform.position = Zone;
        Engine.Frame();
        Near(new Vector3(8f, 0f, 5f), late.transform.position);
    }

    // Job 14: an item left in the timed zone respawns behind static; leaving, picking up and a second collider don't count.
    [Fact]
    public void TimedZoneRespawnsAnItemLeftInIt()
    {
        Scene();
        ZoneOf<RemoveHeldObjTimerTrigger>(z => { z.DelayBeforeReset = 2f; z.StaticMaterial = noise; });
        HoldableObject cup = Item("Cup", 5f);
        var handle = Child<HoldableObjectTrigger>(cup.transform, "Handle");
        handle.holdableObject = cup;
        handle.gameObject.AddComponent<BoxCollider>();
        Engine.Frame();

        cup.transform.position = Zone;
        Engine.Run(1.5f);
        cup.transform.position = new Vector3(0f, 0f, 10f);
        Engine.Run(1.5f);
        Near(new Vector3(0f, 0f, 10f), cup.transform.position);
        cup.transform.position = Zone;
        Engine.Run(1.5f);
        Player.PutHoldableObjectIntoPlayersHand(cup);
        Engine.Run(1.5f);
        Assert.Same(wood, Look(cup));
        Assert.Same(Player.HeldObjectHoldTransform, cup.transform.parent);
        Player.DropHeldObject(false, false);

        cup.transform.position = Zone;
        Engine.Run(2.1f);
        Assert.Same(noise, Look(cup));
        cup.HeldObjRigidbody.velocity = Vector3.forward;
        Engine.Run(0.5f);
        Near(new Vector3(5f, 0f, 5f), cup.transform.position);
        Assert.Equal(Vector3.zero, cup.HeldObjRigidbody.velocity);
        Engine.Run(0.3f);
        Assert.Same(wood, Look(cup));
        Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Exception);
    }
}
