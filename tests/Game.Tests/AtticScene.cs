using System;
using System.Reflection;
using FMODUnity;
using TalmeRa.Dorvodor.FirstGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

// Builds the attic's objects as its scene holds them (the player's camera at the origin looking
// along +z, boxes 0.2 wide) and clicks as the player does, aiming the mouse through the camera.
static class AtticScene
{
    public static PlayerInputController Player => PlayerInputController.Instance;
    public static SaveData Save => SaveManager.Instance.Data;

    // Gives each tape event and sound field of a script one named after the field, as the scene's assets do.
    public static T Wire<T>(T o)
    {
        foreach (FieldInfo f in o.GetType().GetFields())
            if (f.FieldType == typeof(TapeEvent)) f.SetValue(o, Event(f.Name));
            else if (f.FieldType == typeof(EventReference)) f.SetValue(o, Ev(f.Name));
        return o;
    }

    // A component on a new object, wired, its fields set before it wakes.
    public static T Add<T>(string name, Vector3 pos = default, Action<T> setup = null, Transform parent = null) where T : Component
    {
        var go = Go(name, false);
        go.transform.parent = parent;
        go.transform.position = pos;
        T c = go.AddComponent<T>();
        Wire(c);
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    public static GameObject Go(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        return go;
    }

    public static T Hide<T>(T c) where T : Component
    {
        c.gameObject.SetActive(false);
        return c;
    }

    public static Transform Point(string name, Vector3 pos, Transform parent = null)
    {
        var t = new GameObject(name).transform;
        (t.parent, t.position) = (parent, pos);
        return t;
    }

    // The player (free to move), camera, floor, menu, cursor, save (at the given puzzle, or as loaded), audio and Steam.
    public static void Common(string puzzle = "", bool solved = false)
    {
        GraphicsScreen.cachedResolutions ??= new();
        Add<MenuManager>("Menu");
        Add<CursorManager>("Cursor");
        Add<DorvodorSteamworks>("Steam");
        Add<SaveManager>("Save", setup: s => s.AutoSaveIcon = Add<Image>("AutoSave"));
        if (puzzle != null) (Save.CurrentPuzzle, Save.CurrentPuzzleSolved) = (puzzle, solved);
        Add<AudioManager>("Audio", setup: a => (a.PooledAudioObject, a.DefaultPoolSize) = (Go("PooledAudio", false), 0));
        var player = Go("Player", false);
        player.AddComponent<CharacterController>().enabled = false;
        var cam = new GameObject("Camera") { tag = "MainCamera" };
        cam.transform.parent = player.transform;
        cam.AddComponent<Camera>();
        var pc = player.AddComponent<PlayerCamera>();
        (pc.BlackoutImage, pc.PauseButtonGlow, pc.CameraLerpInTime, pc.CameraLerpOutTime) = (Add<Image>("Blackout"), Add<Image>("Glow"), 0.2f, 0.2f);
        (pc.PauseButton, pc.BackButton, pc.SkipButton) = (Add<Button>("Pause"), Add<Button>("Back"), Add<Button>("Skip"));
        var pic = player.AddComponent<PlayerInputController>();
        (pic.CrosshairImage, pic.ClickableLayerMask, pic.CameraTransform, pic.CameraCrouchTransform) = (Add<Image>("Crosshair"), LayerMask.GetMask("Default", "HeldObject"), cam.transform, cam.transform);
        (pic.HeldObjectHoldTransform, pic.HeldObjectDropTransform) = (Point("Hold", new(0, -0.3f, 0.5f), cam.transform), Point("Drop", new(0, -1, 1), cam.transform));
        player.SetActive(true);
        pic.ToggleMovement(true);
        Add<BoxCollider>("Floor", new(0, -2, 0), f => f.size = new(40, 1, 40));
    }

    // The managers that gather the scene's animators and resettables when they wake: made last.
    public static void Managers()
    {
        Add<AnimationManager>("Animation");
        Add<ItemManager>("Items");
        Engine.Frame();
    }

    // An interactable clicked at its own position and seen from 1.5 nearer the player.
    public static void Zoomable(InteractableObject i)
    {
        i.InteractClickable = Clickable(i.name + "Box", i.transform.position, i.transform);
        (i.AdditionalInteractClickables, i.CameraZoomTransform) = (new ClickableObject[0], Point(i.name + "Zoom", i.transform.position + Vector3.back * 1.5f));
    }

    public static void ZoomIn(InteractableObject i)
    {
        Click(i.InteractClickable);
        Engine.Run(0.3f);
    }

    public static TapeEvent Event(string name)
    {
        var e = ScriptableObject.CreateInstance<TapeEvent>();
        (e.name, e.signals) = (name, new TapeEventSignal[0]);
        return e;
    }

    public static TapeVideo Video(string name)
    {
        var v = ScriptableObject.CreateInstance<TapeVideo>();
        (v.name, v.VideoClip) = (name, new VideoClip(name, 60));
        return v;
    }

    public static SceneData Scene(string name, params TapeEvent[] start)
    {
        var s = ScriptableObject.CreateInstance<SceneData>();
        (s.name, s.IntroVideo, s.SceneStartEvents, s.SceneEndEvents) = (name, Video(name), start, new TapeEvent[0]);
        return s;
    }

    // The video manager, get-up input and the TV with a tape in it.
    public static TV Tv()
    {
        Add<GetUpInput>("GetUp");
        Add<AudioSource>("Video", setup: a => a.gameObject.AddComponent<VideoPlayer>().gameObject.AddComponent<VideoManager>());
        var tape = Add<TapeComponent>("Tape", setup: t => t.DisableOnEvents = new TapeEvent[0]);
        return Add<TV>("TV", new(-3, 0, 3), tv =>
        {
            Zoomable(tv);
            (tv.CurrentTape, tv.BlueScreenVideo, tv.DisablePauseTapeEvent, tv.StaticOverlay) = (tape, Video("BlueScreen"), Event("DisablePause"), Go("Static"));
            (tv.PauseOverlay, tv.PauseButtonAnimTransform) = (Add<MeshRenderer>("PauseOverlay"), Point("PauseButtonSpot", Vector3.zero));
            tv.MainTVMesh = Add<MeshRenderer>("TVMesh", setup: m => m.sharedMaterials = new Material[2]);
        });
    }

    public static EventReference Ev(string path) => new EventReference { Path = "event:/" + path };

    public static bool Playing(string path) => AudioManager.IsPlaying(Ev(path));

    public static bool Achieved(string name) => new Steamworks.Data.Achievement(name).State;

    public static ClickableObject Clickable(string name, Vector3 pos, Transform parent = null)
        => Add<ClickableObject>(name, pos, c => c.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f, parent);

    public static T Holdable<T>(string name, Vector3 pos, Action<T> setup = null, Transform parent = null) where T : HoldableObject
        => Add<T>(name, pos, h =>
        {
            h.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            h.gameObject.AddComponent<Rigidbody>();
            h.gameObject.AddComponent<ClickableObject>();
            setup?.Invoke(h);
        }, parent);

    public static Bucket Bucket(Vector3 pos)
    {
        var splash = Go("SplashPrefab", false);
        splash.AddComponent<WaterSplash>();
        Add<ParticleSystem>("SplashDrops", setup: p => p.duration = 0.3f, parent: splash.transform);
        return Holdable<Bucket>("Bucket", pos, b =>
        {
            (b.BucketSkinnedMesh, b.WaterSplash, b.WaterEffectPos, b.Fish, b.FishSplash) = (b.gameObject.AddComponent<SkinnedMeshRenderer>(), splash, b.transform, Go("Fish", false), Clip("FishJump", 0.3f));
            b.bucketMeshRenderer = b.BucketSkinnedMesh;
            Animate(b.Fish, b.FishSplash);
        });
    }

    // The leak at (0,1,3) dripping every 2 s; its drop prefab lies asleep far below, out of raycasts' way.
    public static WaterSource Leak() => Add<WaterSource>("Leak", new(0, 1, 3), w => w.WaterDropObject = Add<WaterDrop>("DropPrefab", Vector3.down * 100, d =>
    {
        d.gameObject.layer = 2;
        d.gameObject.AddComponent<Rigidbody>();
        SphereCollider c = d.gameObject.AddComponent<SphereCollider>();
        (c.radius, c.isTrigger) = (0.05f, true);
    }).gameObject);

    public static AnimationClip Clip(string name, float length = 0.5f, params (string fn, float t)[] events)
        => new AnimationClip { name = name, length = length, events = Array.ConvertAll(events, e => new AnimationEvent { functionName = e.fn, time = e.t }) };

    public static Animator Animate(GameObject go, params AnimationClip[] clips)
    {
        Animator a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return a;
    }

    public static bool IsPlaying(AnimationClip clip) => AnimationManager.Instance.GetClipAnimator(clip).GetCurrentAnimatorStateInfo(0).IsName(clip.name);

    // Aims the mouse at the point through the camera and clicks with the interact button, then lets the click lockout pass.
    public static void ClickAt(Vector3 point)
    {
        Engine.SetMousePosition(PlayerCamera.Instance.Cam.WorldToScreenPoint(point));
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Engine.Run(0.1f);
    }

    public static void Click(params Component[] targets)
    {
        foreach (Component t in targets) ClickAt(t.transform.position);
    }

    // Clicks the floor: what is held is dropped.
    public static void Drop() => ClickAt(new(0.5f, -1.5f, 1.5f));
}
