/*
 * Checks library props, books and the Steam client against save data and achievements. Save
 * creates the save manager and hands back its data. Prop parks a prop at x = 50 with an animator
 * and a collider, and binds its sound fields to an event named after its type. ClickOn brings one
 * prop in front of the player for a single click and parks it again. Counts from earlier play are
 * seeded into the save data first, so one more distinct prop or book crosses the achievement line.
 */
using System.Linq;
using FMODUnity;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class WorldPropJobs : WorldTest
{
    /// <summary>
    /// Creates the save manager with the auto-save icon it uses and returns its save data.
    /// </summary>
    SaveData Save() => Make<SaveManager>(setup: s => s.AutoSaveIcon = Child<Image>(s.transform, "AutoSaveIcon")).Data;

    /// <summary>A library prop out of the way, with its animator in its default state and its sounds named after it.</summary>
    static T Prop<T>(string collider = null) where T : LibraryProp => Make<T>(typeof(T).Name, p =>
    {
        p.propId = typeof(T).Name;
        p.transform.position = new Vector3(50f, 0f, 0f);
        p.gameObject.AddComponent<Animator>().Play("New State");
        // Given a child name, the collider goes on a child of that name, otherwise on the prop
        // itself. The chair and the display keep it in their own fields.
        Collider c = collider == null ? p.gameObject.AddComponent<BoxCollider>() : Child<BoxCollider>(p.transform, collider);
        if (p is OfficeChair chair) chair.chairCollider = c;
        if (p is RevolvingDisplay display) display.leftCollider = c;
        // Reflection points every public EventReference field at the one sound named after the
        // type, so Played(propId) counts any of them.
        foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(EventReference))) f.SetValue(p, Sfx(typeof(T).Name));
        Engine.AddAudioEvent("event:/" + typeof(T).Name, 0, true);
    });

    static void ClickOn(LibraryProp prop)
    {
        // Only the prop being clicked stands 2 units ahead at eye height. The rest stay out of
        // reach at x = 50, so each click lands on one prop.
        prop.transform.position = new Vector3(0f, 0.6f, 2f);
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        prop.transform.position = new Vector3(50f, 0f, 0f);
    }

    // Job 10: each library prop animates on a click and counts once; 29 distinct props unlock the achievement.
    [Fact]
    public void ClickingLibraryPropsAnimatesThemAndCountsThem()
    {
        Scene();
        SaveData save = Save();
        Make<DorvodorSteamworks>();
        // The 16 earlier props plus the 13 below make 29. The achievement must stay locked before
        // every click and be unlocked after the last one.
        for (int i = 0; i < 16; i++) save.InteractWithProp("Earlier" + i);
        var props = new (LibraryProp prop, string param)[]
        {
            (Prop<BathroomDoor>(), "JiggleHandle"), (Prop<BeadMaze>("S_Bead_01"), "MoveBead01"), (Prop<ClockSpin>(), "SpinClock"),
            (Prop<Extinguisher>(), "Extinguish"), (Prop<Globe>("S_Globe_Sphere_01"), "Spin Globe"), (Prop<Keyboard>(), "Click"),
            (Prop<MoveMouse>(), "MoveMouse"), (Prop<OfficeChair>("Seat"), "SpinChair"), (Prop<RevolvingDisplay>("Left"), "SpinLeft"),
            (Prop<StartUpScreen>(), "TurnOn"), (Prop<TurnPage>(), "PageTurned"), (Prop<WaterCooler>("WCCollider"), "WaterCooler"),
            (Prop<Waterfountain>("FountainL_MC"), "TallFountain"),
        };
        Engine.Run(1.1f);
        foreach (var (prop, param) in props)
        {
            Assert.False(new Achievement("INTERACT_ACHIEVEMENT_1_18").State);
            ClickOn(prop);
            Assert.True(prop.GetComponent<Animator>().GetBool(param), param);
            Assert.NotEqual(0, Played(prop.propId));
        }
        Assert.Equal(29, save.propsInteracted.Count);
        Assert.True(new Achievement("INTERACT_ACHIEVEMENT_1_18").State);

        // A bead just moved is locked for four seconds.
        var beads = props[1].prop.GetComponent<Animator>();
        // The bead was already clicked in the loop. A second click now sets MoveBead01 again, but
        // a click 4 s later leaves it unset.
        ClickOn(props[1].prop);
        Assert.True(beads.GetBool("MoveBead01"));
        Engine.Run(4f);
        ClickOn(props[1].prop);
        Assert.False(beads.GetBool("MoveBead01"));

        // A click while the spin plays only clears the trigger.
        var clock = props[2].prop.GetComponent<Animator>();
        // With the Clock state already playing, the click leaves SpinClock clear and plays no new
        // sound. Being a repeat, it does not change the prop count.
        clock.Play("Clock");
        ClickOn(props[2].prop);
        Assert.False(clock.GetBool("SpinClock"));
        Assert.Equal(1, Played("ClockSpin"));
        Assert.Equal(29, save.propsInteracted.Count);
    }

    // Job 11: picking up a book counts it (barcode copies aside), opens it, and dropping closes it.
    [Fact]
    public void PickingUpBooksCountsThemAndOpensAndClosesThem()
    {
        Scene();
        SaveData save = Save();
        Make<DorvodorSteamworks>();
        // The 21 earlier books plus Atlas make 22, the count at which the book achievement
        // unlocks.
        for (int i = 0; i < 21; i++) save.PickUpBook("Earlier" + i);
        var cover = new Texture2D(1, 1);
        var clips = new[] { new AnimationClip { name = "Open" }, new AnimationClip { name = "Close" } };
        BookProp Book(string name, Vector3 at, bool barcode) => Holdable<BookProp>(name, at, b =>
        {
            b.info = ScriptableObject.CreateInstance<BookInfo>();
            b.info.name = name;
            b.isBarcode = barcode;
            b.meshRenderer = b.gameObject.AddComponent<SkinnedMeshRenderer>();
            b.meshRenderer.sharedMaterial = new Material("Cover");
            b.coverTexture = cover;
            b.openAnim = clips[0];
            b.closeAnim = clips[1];
            b.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        });
        BookProp atlas = Book("Atlas", new Vector3(0f, 0.6f, 2f), false), copy = Book("Atlas copy", new Vector3(1f, 0.6f, 2f), true);
        Make<AnimationManager>();
        // The cover texture goes into the main texture slot, and the detail slot stays empty.
        Assert.Same(cover, atlas.meshRenderer.material.GetTexture("_MainTex"));
        Assert.Null(atlas.meshRenderer.material.GetTexture("_DetailAlbedoMap"));
        Player.ToggleMovement(true);
        Engine.Frame();

        Assert.False(new Achievement("BOOKS_ACHIEVEMENT_1_19").State);
        Click();
        Assert.Same(atlas, Player.HeldObject);
        Assert.True(atlas.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Assert.Contains("Atlas", save.booksPickedUp);
        Assert.True(new Achievement("BOOKS_ACHIEVEMENT_1_19").State);
        Click();
        Assert.Null(Player.HeldObject);
        Assert.True(atlas.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Close"));

        // The barcode copy takes the Atlas's place. Picking it up adds nothing, so the count stays
        // at 22.
        copy.transform.position = new Vector3(0f, 0.6f, 2f);
        atlas.transform.position = new Vector3(5f, 0f, 5f);
        Click();
        Assert.Same(copy, Player.HeldObject);
        Assert.Equal(22, save.booksPickedUp.Count);
    }

    // Job 12: the Steam client starts with the game, outlives scene loads, unlocks and clears achievements, and shuts down on quit.
    [Fact]
    public void SteamAchievementsUnlockClearAndStopAtQuit()
    {
        // The client is created before a scene load and must still exist and be valid after it.
        var steam = Make<DorvodorSteamworks>();
        Engine.RegisterScene("Next", () => { });
        SceneManager.LoadScene("Next");
        Engine.Frame();
        Assert.True(steam != null && Steamworks.SteamClient.IsValid);
        steam.UnlockAchievement("FROG_ACHIEVEMENT_1_8");
        // Unlocking the same achievement twice leaves it simply reading as unlocked.
        steam.UnlockAchievement("FROG_ACHIEVEMENT_1_8");
        Assert.True(new Achievement("FROG_ACHIEVEMENT_1_8").State);
        // Clearing logs each achievement by name. The book one is among them, though it was never
        // unlocked here.
        steam.ClearAchievements();
        Assert.False(new Achievement("FROG_ACHIEVEMENT_1_8").State);
        Assert.True(Logged("Clear achievement: BOOKS_ACHIEVEMENT_1_19"));

        // After quit the client is no longer valid, so an unlock is still logged but no longer
        // changes the state.
        Application.Quit();
        Assert.False(Steamworks.SteamClient.IsValid);
        steam.UnlockAchievement("FROG_ACHIEVEMENT_1_8");
        Assert.True(Logged("Unlock achievement: FROG_ACHIEVEMENT_1_8"));
        Assert.False(new Achievement("FROG_ACHIEVEMENT_1_8").State);
    }
}
