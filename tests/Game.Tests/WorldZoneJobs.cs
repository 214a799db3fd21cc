/*
 * Tests for item-removal zones, resettable items and player and ambience triggers. Each test
 * builds the player scene with Scene(), adds props with the helpers below, then drives the game by
 * stepping frames and running time on Engine. The zone tests move items in and out by setting
 * their positions and check when each item is listed, what it looks like, where it respawns and
 * what sound plays. The last test walks the player forward with the W key through a room, a hum
 * zone and a doorway, and reads the ambience globals.
 */
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

public class WorldZoneJobs : WorldTest
{
    /// <summary>
    /// Far from the spawn points (x 5 to 8 at z 5), so only moving an item here puts it inside a
    /// zone of side 3.
    /// </summary>
    static readonly Vector3 Zone = new Vector3(10f, 0f, 10f);
    /// <summary>
    /// wood is an item's normal look and noise the static look; checks compare them by reference.
    /// </summary>
    readonly Material wood = new Material("Wood"), noise = new Material("Static");

    /// <summary>A trigger box of the given side at a point, with T added after its collider as the scene holds it.</summary>
    static T Trigger<T>(string name, Vector3 at, float side, System.Action<T> setup) where T : Component
    {
        var go = new GameObject(name);
        // While the object is inactive, T's enable-time code waits until the collider exists and
        // setup has run.
        go.SetActive(false);
        go.transform.position = at;
        // Scaling the collider's default unit box makes the trigger a cube of the given side.
        go.transform.localScale = Vector3.one * side;
        go.AddComponent<BoxCollider>().isTrigger = true;
        T t = go.AddComponent<T>();
        setup(t);
        go.SetActive(true);
        return t;
    }

    /// <summary>
    /// Each item's spawn at (x, 0, 5) is where a respawn is expected to put it back, e.g. (5, 0, 5)
    /// for the cup at x 5.
    /// </summary>
    HoldableObject Item(string name, float x) =>
        Holdable<HoldableObject>(name, new Vector3(x, 0f, 5f), h => h.gameObject.AddComponent<MeshRenderer>().sharedMaterial = wood);

    static Material Look(HoldableObject h) => h.GetComponent<MeshRenderer>().sharedMaterial;

    // Job 13: zooming in clears the batch zone: static look and sound, then respawn, then the look back.
    [Fact]
    public void BatchZoneRespawnsItsItemsBehindStatic()
    {
        Scene();
        // Removal from this zone starts through the TV's interaction, not on its own.
        var zone = Trigger<RemoveHeldObjTrigger>("Zone", Zone, 3f, z => { z.StaticMaterial = noise; z.StaticAudioFmodEvent = Sfx("Static"); });
        var tv = Make<InteractableObject>("TV", i =>
        {
            i.InteractClickable = Clickable("Screen", new Vector3(0f, 0.6f, 3f));
            i.AdditionalInteractClickables = new ClickableObject[0];
            i.CameraZoomTransform = Child<Transform>(i.transform, "Zoom", new Vector3(0f, 0.6f, 2f));
            i.RemoveObjTrigger = zone;
        });
        // Late stays outside until removal is running, so it can test entry mid-removal.
        HoldableObject cup = Item("Cup", 5f), pen = Item("Pen", 6f), key = Item("Key", 7f), late = Item("Late", 8f);
        // The key is ignored, so it is never listed and never respawned; the end of the test
        // checks it still sits at Zone.
        zone.IgnoreObject(key, true);
        Engine.Frame();
        // All three enter on the same frame, yet only cup and pen are listed.
        cup.transform.position = pen.transform.position = key.transform.position = Zone;
        Engine.Frame();
        Assert.Equal(new[] { cup, pen }, zone.objectsInTrigger);
        // Taking an item into the hand drops it from the zone's list.
        Player.PutHoldableObjectIntoPlayersHand(pen);
        Assert.Equal(new[] { cup }, zone.objectsInTrigger);

        // Zooming in on the TV starts removal: cup shows static and one static sound plays.
        tv.Event_OnClick(tv.gameObject);
        Assert.Same(noise, Look(cup));
        Assert.Equal(1, Played("Static"));
        // Gravity off and a velocity set, so the respawn can be seen to clear the velocity.
        cup.HeldObjRigidbody.useGravity = false;
        cup.HeldObjRigidbody.velocity = Vector3.forward;
        // Entering while removal runs is logged and sends the item straight back to its spawn, (8,
        // 0, 5).
        late.transform.position = Zone;
        Engine.Frame();
        Assert.True(Logged("Object 'Late' entered removal trigger while removal was running!"));
        Near(new Vector3(8f, 0f, 5f), late.transform.position);
        // At 0.5 s the cup is back at its spawn and still; static stays until about 0.8 s, then
        // wood returns and the list and coroutine are cleared.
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
        // With removal at once, an item respawns in the same frame it enters.
        late.transform.position = Zone;
        Engine.Frame();
        Near(new Vector3(8f, 0f, 5f), late.transform.position);
    }

    // Job 14: an item left in the timed zone respawns behind static; leaving, picking up and a second collider don't count.
    [Fact]
    public void TimedZoneRespawnsAnItemLeftInIt()
    {
        Scene();
        // Items must stay 2 s in this zone before they reset.
        Trigger<RemoveHeldObjTimerTrigger>("Zone", Zone, 3f, z => { z.DelayBeforeReset = 2f; z.StaticMaterial = noise; });
        HoldableObject cup = Item("Cup", 5f);
        // The handle gives the cup a second collider, linked to it through holdableObject, that
        // enters the zone with it.
        var handle = Child<HoldableObjectTrigger>(cup.transform, "Handle");
        handle.holdableObject = cup;
        handle.gameObject.AddComponent<BoxCollider>();
        Engine.Frame();

        cup.transform.position = Zone;
        Engine.Run(1.5f);
        // Leaving after 1.5 s stops the count, so 1.5 s more outside brings no respawn.
        cup.transform.position = new Vector3(0f, 0f, 10f);
        Engine.Run(1.5f);
        Near(new Vector3(0f, 0f, 10f), cup.transform.position);
        cup.transform.position = Zone;
        Engine.Run(1.5f);
        // Picking up after 1.5 s in the zone also stops it: 3 s pass with no static, and the cup
        // stays in the hand.
        Player.PutHoldableObjectIntoPlayersHand(cup);
        Engine.Run(1.5f);
        Assert.Same(wood, Look(cup));
        Assert.Same(Player.HeldObjectHoldTransform, cup.transform.parent);
        Player.DropHeldObject(false, false);

        cup.transform.position = Zone;
        // 2.1 s, just past the 2 s delay, brings on the static.
        Engine.Run(2.1f);
        Assert.Same(noise, Look(cup));
        cup.HeldObjRigidbody.velocity = Vector3.forward;
        // Same timing as the batch zone: back at spawn and still at 0.5 s, wood again by 0.8 s.
        Engine.Run(0.5f);
        Near(new Vector3(5f, 0f, 5f), cup.transform.position);
        Assert.Equal(Vector3.zero, cup.HeldObjRigidbody.velocity);
        Engine.Run(0.3f);
        Assert.Same(wood, Look(cup));
        Assert.DoesNotContain(Engine.Log, l => l.type == LogType.Exception);
    }

    // Job 15: ItemManager sets up every resettable at load, inactive ones too; later ones set up a frame after enabling.
    [Fact]
    public void ResettablesRecordTheirPoseAndRespawnThere()
    {
        Scene();
        // The cup sits at the shelf's origin, so its pose at load is world (1, 0, 5).
        var shelf = Child<Transform>(null, "Shelf", new Vector3(1f, 0f, 5f));
        var cup = Make<HoldableObject>("Cup", h =>
        {
            h.transform.SetParent(shelf, false);
            h.gameObject.AddComponent<Rigidbody>();
            h.gameObject.AddComponent<ClickableObject>();
        });
        // Made inactive before ItemManager exists, to check that inactive items get set up too.
        cup.gameObject.SetActive(false);
        var poster = Make<WallPoster>("Poster", w =>
        {
            w.clickableObject = Clickable("Sheet", new Vector3(0f, 0f, 9f));
            w.firstPoster = Child<Transform>(w.transform, "First").gameObject;
            w.secondPoster = Child<Transform>(w.transform, "Second").gameObject;
        });
        Make<ItemManager>();
        Assert.Equal(LayerMask.NameToLayer("HeldObject"), cup.gameObject.layer);
        Assert.False(cup.activeByDefault);
        Assert.Same(shelf, cup.respawnPosition.parent);
        // Once set up, calling Initialize again returns false.
        Assert.False(cup.Initialize());

        HoldableObject pen = Item("Pen", 2f);
        // Made after ItemManager; it gets a default respawn point only after a frame.
        var late = Make<HoldableObject>("Late", h => { h.gameObject.AddComponent<Rigidbody>(); h.gameObject.AddComponent<ClickableObject>(); });
        Assert.Null(late.defaultRespawnPosition);
        Engine.Frame();
        Assert.NotNull(late.defaultRespawnPosition);

        // Resettables follow the hand: the poster can't be torn while an item is held.
        Player.PutHoldableObjectIntoPlayersHand(pen);
        Assert.False(poster.clickableObject.CanClick);
        Player.DropHeldObject();
        Assert.True(poster.clickableObject.CanClick);

        cup.gameObject.SetActive(true);
        cup.transform.position = new Vector3(9f, 9f, 9f);
        cup.Respawn();
        Near(new Vector3(1f, 0f, 5f), cup.transform.position);
        var desk = Child<Transform>(null, "Desk");
        // An override moves respawns to the desk parent and pose until it is removed.
        cup.SetOverrideRespawnPosition(desk, new Vector3(3f, 1f, 3f), Quaternion.identity);
        cup.Respawn();
        Assert.Same(desk, cup.transform.parent);
        Near(new Vector3(3f, 1f, 3f), cup.transform.position);
        cup.RemoveOverrideRespawnPosition();
        cup.Respawn();
        Assert.Same(shelf, cup.transform.parent);
        Near(new Vector3(1f, 0f, 5f), cup.transform.position);
        cup.EnableTrigger();
        Assert.True(cup.isTriggered);
        cup.DisableTrigger();
        Assert.False(cup.isTriggered);
    }

    // Job 16: walking through a player trigger, an ambience zone and a doorway sets the ambience parameters.
    [Fact]
    public void WalkingThroughTriggersSetsAmbience()
    {
        Scene();
        Make<VideoManager>(setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); });
        // A small kinematic collider on the camera lets the head enter triggers at eye height.
        var head = Eye.gameObject.AddComponent<SphereCollider>();
        head.radius = 0.1f;
        Eye.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var room = Trigger<PlayerTrigger>("Room", new Vector3(0f, 0f, 5f), 2f, t => { });
        // The head is kept out of the room trigger, so only the body counts for the room.
        Physics.IgnoreCollision(head, room.GetComponent<Collider>());
        string seen = "";
        room.onPlayerEnterTrigger = () => seen += "in ";
        room.onPlayerExitTrigger = () => seen += "out ";
        // Set at camera height, 0.6, so the head passes through it.
        var hum = Trigger<AmbienceTrigger>("Hum", new Vector3(0f, 0.6f, 5f), 2f, a => { a.parameter = "Hum"; a.maxValue = 0.8f; });
        Make<AmbienceTransitionTrigger>("Doorway", d =>
        {
            d.transform.position = new Vector3(0f, 0f, 10f);
            d.parameter = "Blend";
            d.maxValue = 1f;
            d.doorwaySize = new Vector2(2f, 3f);
            d.occlusionSourceDistance = 1f;
            d.occlusionFadeDistance = 4f;
            // The editor adds the doorway's box when it draws the selected doorway's gizmos.
            d.GetType().GetMethod("OnDrawGizmosSelected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(d, null);
        });
        // A player trigger moves itself to the PlayerOnly layer.
        Assert.Equal(LayerMask.NameToLayer("PlayerOnly"), room.gameObject.layer);
        Player.ToggleMovement(true);

        // 0.3 s of walking takes the player into the room and the hum zone.
        Hold(KeyCode.W, 0.3f);
        Engine.Frame();
        Assert.True(room.IsPlayerInTrigger);
        Assert.Equal(0.8f, Global("Hum"), 4);
        // The hum global scales with volume: 0.8 × 0.5 = 0.4.
        AudioManager.SetVolume(0.5f);
        Assert.Equal(0.4f, Global("Hum"), 4);
        // Once the zone is destroyed, volume changes no longer reach the hum global, which stays
        // at 0.4 at 0.2 and at 1.
        Object.Destroy(hum.gameObject);
        Engine.Frame();
        AudioManager.SetVolume(0.2f);
        Assert.Equal(0.4f, Global("Hum"), 4);
        // 0.4 s more walking leaves the room, so seen records one entry and one exit, in that
        // order.
        Hold(KeyCode.W, 0.4f);
        AudioManager.SetVolume(1f);
        Engine.Frame();
        Assert.False(room.IsPlayerInTrigger);
        Assert.Equal("in out ", seen);
        Assert.Equal(0.4f, Global("Hum"), 4);

        // 0.5 and 1.5 past the doorway, of a fade that ends 4 / |(-1, 1.5, 1)| = 1.94 past it.
        Assert.Equal(0.7423f, Global("Blend"), 3);
        // A further 1/15 s of walking takes the player deeper past the doorway, and the blend
        // falls.
        Hold(KeyCode.W, 1f / 15f);
        Engine.Frame();
        Assert.Equal(0.2269f, Global("Blend"), 3);
    }
}
