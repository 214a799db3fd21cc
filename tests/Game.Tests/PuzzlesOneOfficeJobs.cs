/*
 * Sets up an office desk with three key locks, a cassette player that plays the true ending, a red
 * button that plays the bunker ending and a secret drawer with a fourth lock, plus the
 * GameManager, cutscene, credits, video and scene-load singletons those endings rely on. Keys are
 * holdables whose code matches a lock's code, and Unlock clicks a key then a keyhole and waits.
 * Cutscene builds clips whose animation events call TriggerEvent with named strings one second
 * apart, so each ending's staged effects are checked by advancing time past those points. Both
 * endings roll the credits and load the Title scene registered in Scene.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 22-25: the office desk's key locks, the bunker and true endings, and the office door.</summary>
public class PuzzlesOneOfficeJobs : PuzzlesOneTest
{
    OfficeDesk desk;
    CassettePlayer player;
    SecretDrawer drawer;
    /// <summary>
    /// Slots 1 to 4 are filled in Scene, so keys[n] is the key with code n; slot 0 stays null.
    /// </summary>
    LockKey[] keys = new LockKey[5];
    HoldableObject cassette;

    /// <summary>
    /// A lock of the given code with its keyhole at height 1.6 and x as given, a hidden key visual
    /// that appears once unlocked, and an Animator.
    /// </summary>
    static KeyLock Lock(int code, float x) => Make<KeyLock>("Lock" + code, k =>
    {
        k.code = code; k.clickableObject = Clickable("Keyhole" + code, new Vector3(x, 1.6f, 1.5f)); k.keyVisual = new GameObject("KeyIn" + code);
        k.keyVisual.SetActive(false); k.animator = k.gameObject.AddComponent<Animator>(); Fill(k, k.gameObject);
    });

    /// <summary>A cutscene whose clip, on an object with an AnimationEventHandler, sends the named triggers at 1 s, 2 s ...</summary>
    static CutsceneData Cutscene(string name, float length, out AnimationEventHandler handler, params string[] triggers)
    {
        // Trigger i fires at i + 1 seconds: with "Soul" and "MM", Soul fires at 1 s and MM at 2 s.
        handler = Make<AnimationEventHandler>(name);
        var data = new CutsceneData { clip = Clip(handler.gameObject, name, length), cameraTransform = Child(null, name + "Cam", new Vector3(0, 3, 0)) };
        var events = new List<AnimationEvent>();
        for (int i = 0; i < triggers.Length; i++) events.Add(new AnimationEvent { functionName = "TriggerEvent", stringParameter = triggers[i], time = i + 1 });
        data.clip.events = events.ToArray();
        return data;
    }

    void Scene()
    {
        Engine.RegisterScene("Title", () => { });
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName("credit speed", 0); // a global parameter of the bank
        Make<GameManager>(setup: g => g.DebugMode = true);
        Make<CutsceneManager>(setup: c => c.container = new GameObject("CutsceneUI"));
        Make<CreditsMenu>(setup: c => c.CreditsRectTransform = Make<Image>("Credits").rectTransform);
        var videos = new GameObject("VideoManager");
        videos.AddComponent<UnityEngine.Video.VideoPlayer>();
        videos.AddComponent<VideoManager>();
        Make<SceneLoadManager>(setup: s => { s.LoadingText = Make<TextMeshProUGUI>(); s.AutoSaveText = Make<TextMeshProUGUI>(); s.AutoSaveWarning = new GameObject("AutoSaveWarning"); });
        // Key i sits at x = 0.4i - 0.8, so keys 1 to 4 are at -0.4, 0, 0.4 and 0.8, below the
        // keyholes at height 1.2.
        for (int i = 1; i < 5; i++) keys[i] = Holdable<LockKey>("Key" + i, new Vector3(0.4f * i - 0.8f, 1.2f, 1.5f), k => k.code = i);
        cassette = Holdable<HoldableObject>("Cassette", new Vector3(-0.8f, 1.2f, 1.5f));
        cassette.gameObject.AddComponent<CassetteTape>();
        // The Confession event is registered so the tape's sound can be played and detected by
        // Played.
        Engine.AddAudioEvent("event:/Confession", 2000);
        // Book gives the player a box with a ClickableObject, which then becomes its clickable.
        player = Book("CassettePlayer", new Vector3(-0.8f, 1.6f, 1.5f)).AddComponent<CassettePlayer>();
        player.clickable = player.GetComponent<ClickableObject>();
        Fill(player, player.gameObject);
        player.displayTape = new GameObject("DisplayTape");
        player.tapeAudio = new AudioCutseneData { sfx = Sfx("Confession") };
        // The true ending runs for 8 s with a Mask trigger at 1 s, plus a 3 s TrueEndFirst clip
        // added to it.
        player.endingCutscene = Cutscene("TrueEnd", 8, out player.endingEventHandler, "Mask");
        player.endingCutscene.additionalClips.Add(Clip(player.gameObject, "TrueEndFirst", 3));
        player.secondCameraPos = Child(null, "SecondCam", Vector3.up);
        player.firstMask = new GameObject("Mask1"); player.secondMask = new GameObject("Mask2"); player.lights = new GameObject("Lights");
        player.joanneProps = new() { new GameObject("JoanneAtDesk") }; player.hideProps = new() { new GameObject("DeskClutter") }; player.animators = new();
        desk = Make<OfficeDesk>(setup: d =>
        {
            d.animator = d.gameObject.AddComponent<Animator>(); d.cassettePlayer = player;
            d.frontLock = Lock(1, -0.4f); d.rightLock = Lock(2, 0); d.leftLock = Lock(3, 0.4f);
            d.buttonClickable = Clickable("RedButton", new Vector3(0.8f, 1.6f, 1.5f));
            // The bunker ending runs for 5 s, with Soul at 1 s and MM at 2 s.
            d.endCutscene = Cutscene("BunkerEnd", 5, out d.soulEventHandler, "Soul", "MM");
            d.soulFragment = new GameObject("Soul"); d.soulClip = Clip(d.soulFragment, "SoulRise");
            d.monstermanda = new GameObject("Monstermanda"); new GameObject("Claw").transform.SetParent(d.monstermanda.transform);
            d.ceiling = new GameObject("Ceiling"); d.brokenCeiling = new GameObject("BrokenCeiling"); d.joanneProps = new(); d.animators = new();
        });
        // These start hidden so the bunker ending can be seen to show them.
        desk.monstermanda.SetActive(false); desk.soulFragment.SetActive(false); desk.brokenCeiling.SetActive(false);
        // The drawer's only lock has code 4, which only keys[4] matches.
        drawer = Make<SecretDrawer>(setup: s => { s.locks.Add(Lock(4, 1.2f)); s.cover = new GameObject("Cover"); });
        Ready();
    }

    static GameObject Book(string name, Vector3 position)
    {
        GameObject go = Box(name, position, Vector3.one * 0.2f);
        go.AddComponent<ClickableObject>();
        return go;
    }

    void Unlock(int code, KeyLock keyLock)
    {
        ClickNothing();
        Click(keys[code]);
        Click(keyLock.clickableObject);
        // 2.5 s lets the unlock finish before anything is checked.
        Engine.Run(2.5f);
    }

    [Fact]
    public void DeskLocksOpenInTurn()
    {
        Scene();
        // The right lock waits for the front one; a key of another code does nothing.
        Click(keys[2]);
        Assert.False(desk.rightLock.clickableObject.CanClick);
        Unlock(3, desk.frontLock);
        // A wrong key leaves the lock locked.
        Assert.False(desk.frontLock.unlocked);

        Unlock(1, desk.frontLock);
        // The right key is used up: it is hidden and the lock shows its own key visual.
        Assert.True(desk.frontLock.unlocked && desk.frontLock.keyVisual.activeSelf && !keys[1].gameObject.activeSelf);
        // Each opened lock opens the next panel: front gives RightPanelOpen, right gives
        // LeftPanelOpen, and left gives TopPanelOpen, the achievement and the player's openClip.
        Assert.True(desk.animator.GetBool("RightPanelOpen") && Played("unlockSfx"));
        Unlock(2, desk.rightLock);
        Assert.True(desk.animator.GetBool("LeftPanelOpen"));
        Unlock(3, desk.leftLock);
        Assert.True(desk.animator.GetBool("TopPanelOpen"));
        Assert.True(Achieved("MICROFICHE_ACHIEVEMENT_1_9"));
        Assert.True(player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("openClip"));
    }

    [Fact]
    public void BunkerEndingRollsTheCreditsAndLoops()
    {
        Scene();
        // The red button needs no key.
        Click(desk.buttonClickable);
        Engine.Run(2.5f);
        // By 2.5 s both triggers, at 1 s and 2 s, have fired.
        Assert.True(desk.soulFragment.activeSelf && desk.brokenCeiling.activeSelf && !desk.ceiling.activeSelf);
        Assert.True(desk.monstermanda.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Data.GetBool("BadEndingObtained"));
        // At 10 s the 5 s cutscene is long over: the achievement is in and credits are up; 5 s
        // later the title loads.
        Engine.Run(7.5f);
        Assert.True(Achieved("BAD_ENDING_ACHIEVEMENT_1_12"));
        Assert.True(CreditsMenu.Instance.gameObject.activeSelf);
        Engine.Run(5f);
        Assert.Equal("Title", Engine.ActiveScene);

        // The secret drawer's lock ends it the same way, without the achievement.
        Restart();
        Scene();
        Unlock(4, drawer.locks[0]);
        Assert.False(drawer.cover.activeSelf);
        Assert.True(Data.GetBool("BadEndingObtained"));
        // 9.5 s after the turn of the key the title is loaded.
        Engine.Run(7f);
        Assert.Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void CassetteTapePlaysTheTrueEnding()
    {
        Scene();
        Click(keys[1]);
        // While a key is held the player can't be clicked; only the cassette is accepted.
        Assert.False(player.clickable.CanClick);
        ClickNothing();
        Click(cassette);
        Click(player);
        // The tape is used up, the display copy appears and the confession plays.
        Assert.False(cassette.gameObject.activeSelf);
        Assert.True(player.displayTape.activeSelf && Played("Confession"));
        // The true ending is checked in stages: at 3.5 s the second mask and Joanne's props, at
        // 5.5 s the lights and the second camera, at 7 s the saved flag.
        Engine.Run(3.5f);
        Assert.True(player.secondMask.activeSelf && player.joanneProps[0].activeSelf && !player.hideProps[0].activeSelf);
        Engine.Run(2f);
        Assert.False(player.lights.activeSelf);
        Assert.Same(player.secondCameraPos, player.endingCutscene.cameraTransform);
        Engine.Run(1.5f);
        Assert.True(Data.GetBool("TrueEndingObtained "));
        // 14.5 s in the achievement is granted, and at 19.5 s the title loads.
        Engine.Run(7.5f);
        Assert.True(Achieved("TRUE_ENDING_ACHIEVEMENT_1_13"));
        Engine.Run(5f);
        Assert.Equal("Title", Engine.ActiveScene);
    }

    [Fact]
    public void OfficeDoorRestoresAndPlaysJoannesCutscene()
    {
        // The door, broken door, Joanne and idle Joanne start in the intact state: everything
        // hidden but the door.
        OfficeDoor door = Make<OfficeDoor>(setup: o =>
        {
            o.door = new GameObject("Door"); o.door.transform.position = new Vector3(0, 1, -8);
            o.brokenDoor = new GameObject("BrokenDoor"); o.joanne = new GameObject("Joanne"); o.idleJoanne = new GameObject("IdleJoanne"); o.toyBin = new GameObject("ToyBin");
            o.brokenDoor.SetActive(false); o.joanne.SetActive(false); o.idleJoanne.SetActive(false);
            o.cutsceneData = new CutsceneData { clip = Clip(o.joanne, "JoanneWaves", 2), cameraTransform = o.door.transform };
        });
        Scene();
        // Setup reads DoorOpened: without it the intact door stays, with it the broken door
        // replaces it.
        door.Setup();
        Assert.True(door.door.activeSelf);
        Data.SetVariable("DoorOpened", true);
        door.Setup();
        Assert.True(door.brokenDoor.activeSelf && !door.door.activeSelf);

        // SetupCutscene shows Joanne; the idle Joanne appears only once time has run well past the
        // 2 s clip.
        door.SetupCutscene();
        Assert.True(door.joanne.activeSelf);
        Engine.Run(1f);
        Assert.False(door.idleJoanne.activeSelf);
        Engine.PressKey(KeyCode.S);
        Engine.Run(0.3f);
        Engine.ReleaseKey(KeyCode.S);
        Engine.Run(3f);
        Assert.True(door.idleJoanne.activeSelf && !door.toyBin.activeSelf);
    }
}
