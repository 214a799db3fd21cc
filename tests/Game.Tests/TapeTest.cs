/*
 * This base class builds the TV room for tests. BuildPlayer creates the menu, save, audio and
 * cursor managers, the player rig with its camera and UI, the VCR animator and the subtitles.
 * BuildTv calls BuildPlayer with the TV's clips, then adds the video manager, the input singletons
 * and the TV itself. The protected fields keep the built parts for assertions. The static helpers
 * make assets such as events, videos, subtitle files, scenes and prompts, and the rest build props
 * and tapes and drive input with clicks, tape insertion and the pause key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The TV room as a scene holds it: managers, the player rig (camera ahead along +z), the VCR's
/// animator, the video and subtitle managers, the input singletons, the TV, and tape assets.
/// </summary>
public abstract class TapeTest : EngineTest
{
    /// <summary>
    /// These fields are null until BuildPlayer or BuildTv runs. Videos and Tv are only set by
    /// BuildTv.
    /// </summary>
    protected SaveManager Save;
    protected PlayerInputController Player;
    protected PlayerCamera PlayerCam;
    protected Animator Vcr;
    protected VideoManager Videos;
    protected SubtitleManager Subtitles;
    protected TV Tv;

    /// <summary>
    /// A clip named after the state the animators are checked against; its length defaults to half
    /// a second.
    /// </summary>
    protected static AnimationClip Clip(string name, float length = .5f) => new AnimationClip { name = name, length = length };

    protected void BuildPlayer(params AnimationClip[] clips)
    {
        // The resolution cache is static and is given an empty list only when it is null.
        GraphicsScreen.cachedResolutions ??= new List<ResolutionOption>();
        Make<MenuManager>();
        Save = Make<SaveManager>(setup: s => s.AutoSaveIcon = Make<Image>("AutoSaveIcon"));
        // A pool size of 0 keeps the audio manager from pre-creating instances.
        Make<AudioManager>(setup: a => a.DefaultPoolSize = 0);
        Make<CursorManager>();

        var rig = new GameObject("Player");
        // The rig stays inactive while its components are added and wired. It is activated at the
        // end so their Awake runs with every reference set.
        rig.SetActive(false);
        var cam = new GameObject("Camera") { tag = "MainCamera" };
        cam.transform.SetParent(rig.transform, false);
        // The camera sits 1.6 above the rig at the origin and looks along +z.
        cam.transform.localPosition = new Vector3(0, 1.6f, 0);
        cam.AddComponent<Camera>();
        rig.AddComponent<CharacterController>().enabled = false;
        Player = rig.AddComponent<PlayerInputController>();
        // The camera, crouch and hold transforms all point at the one camera transform.
        Player.CameraTransform = Player.CameraCrouchTransform = Player.HeldObjectHoldTransform = cam.transform;
        Player.HeldObjectDropTransform = cam.transform;
        Player.CrosshairImage = Make<Image>("Crosshair");
        Player.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
        PlayerCam = rig.AddComponent<PlayerCamera>();
        PlayerCam.BlackoutImage = Make<Image>("Blackout");
        PlayerCam.PauseButton = Make<Button>("PauseButton");
        PlayerCam.BackButton = Make<Button>("BackButton");
        PlayerCam.SkipButton = Make<Button>("SkipButton");
        PlayerCam.PauseButtonGlow = Make<Image>("Glow");
        // Both camera lerps take 0.25 s.
        PlayerCam.CameraLerpInTime = PlayerCam.CameraLerpOutTime = .25f;
        PlayerCam.PauseButton.onClick.AddListener(PlayerCam.Button_PauseButtonPressed);
        PlayerCam.BackButton.onClick.AddListener(PlayerCam.Button_BackButtonPressed);
        PlayerCam.SkipButton.onClick.AddListener(PlayerCam.Button_SkipButtonPressed);
        rig.SetActive(true);

        Vcr = new GameObject("VCR").AddComponent<Animator>();
        // The VCR animator knows only the clips passed in. A test that asserts a state by name
        // must have included that clip.
        Vcr.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        Make<AnimationManager>();
        Subtitles = Make<SubtitleManager>("Subtitles", s => s.gameObject.AddComponent<TextMeshProUGUI>());
    }

    /// <summary>The TV three units ahead, its clickable screen, the video manager and the input singletons.</summary>
    protected void BuildTv(Action<TV> setup = null, params AnimationClip[] more)
    {
        // The order of these clips matches the tuple below: insert, remove, shoot, fail eject,
        // pause added.
        AnimationClip[] clips = { Clip("TapeInsert"), Clip("TapeRemove"), Clip("TapeShoot"), Clip("FailEject"), Clip("PauseAdded") };
        BuildPlayer(clips.Concat(more).ToArray());
        Videos = Make<VideoManager>("VideoManager", v =>
        {
            v.gameObject.AddComponent<VideoPlayer>();
            v.gameObject.AddComponent<AudioSource>();
            v.TVOffMat = new Material("TVOff");
        });
        Make<ClickInput>();
        Make<GetUpInput>();

        // The TV sits at (0, 1.6, 3), three units ahead of the camera at (0, 1.6, 0).
        Tv = Make<TV>("TV", t =>
        {
            t.transform.position = new Vector3(0, 1.6f, 3);
            var screen = new GameObject("Screen");
            screen.transform.SetParent(t.transform, false);
            screen.AddComponent<BoxCollider>();
            t.InteractClickable = screen.AddComponent<ClickableObject>();
            t.AdditionalInteractClickables = new ClickableObject[0];
            // The points are parented with their world positions kept. The zoom point is one unit
            // in front of the screen.
            t.CameraZoomTransform = Point("Zoom", new Vector3(0, 1.6f, 2), t.transform);
            t.CameraTapeAnimTransform = Point("TapeAnim", new Vector3(0, 1.2f, 2.5f), t.transform);
            t.PauseButtonAnimTransform = Point("PauseAnim", new Vector3(.3f, 1.2f, 2.5f), t.transform);
            t.BlueScreenVideo = Video("ATA2_BlueScreen", 4);
            (t.TapeInsertAnimation, t.TapeRemoveAnimation, t.TapeShootAnimation, t.FailEjectAnimation, t.PauseButtonAddedAnimation) = (clips[0], clips[1], clips[2], clips[3], clips[4]);
            t.DisablePauseTapeEvent = Event("DisablePause");
            t.PauseOverlay = new GameObject("PauseOverlay").AddComponent<MeshRenderer>();
            t.PauseOverlay.sharedMaterial = new Material("Paused");
            t.PauseFailMaterials = new[] { new Material("Fail") };
            t.MainTVMesh = t.gameObject.AddComponent<MeshRenderer>();
            t.MainTVMesh.sharedMaterials = new[] { new Material("Case"), new Material("Screen") };
            t.StaticOverlay = new GameObject("Static");
            t.StaticOverlay.SetActive(false);
            t.centerWires = new List<GameObject>();
            t.offsetWires = new List<GameObject>();
            // The caller's setup runs last, so it can override any field set above, such as the
            // center and offset points.
            setup?.Invoke(t);
        });
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>
    /// The loading text and autosave warning start hidden. The delay becomes LoadDelay, which the
    /// load timings in the tests include.
    /// </summary>
    protected static SceneLoadManager Loader(float delay) => Make<SceneLoadManager>(setup: l =>
    {
        (l.LoadingText, l.AutoSaveText, l.LoadDelay) = (Make<TextMeshProUGUI>("Loading"), Make<TextMeshProUGUI>("AutoSaveText"), delay);
        l.LoadingText.gameObject.SetActive(false);
        l.AutoSaveWarning = new GameObject("AutoSaveWarning");
        l.AutoSaveWarning.SetActive(false);
    });

    protected static FMODUnity.EventReference Ref(string path) => FMODUnity.RuntimeManager.PathToEventReference(path);

    /// <summary>A subtitle file of one line shown from the start for the given seconds.</summary>
    protected static TextAsset Srt(string name, int seconds, string text) => new TextAsset($"1\n00:00:00,000 --> 00:00:0{seconds},000\n{text}\n") { name = name };

    protected static Transform Point(string name, Vector3 position, Transform parent = null)
    {
        var t = new GameObject(name).transform;
        t.position = position;
        // SetParent keeps the world position, so the given position holds even under a parent.
        if (parent) t.SetParent(parent, true);
        return t;
    }

    /// <summary>Names of the tracked events, in the order they ran.</summary>
    protected readonly List<string> Ran = new List<string>();

    /// <summary>
    /// The listener appends the name to Ran each time the event is raised.
    /// </summary>
    protected TapeEvent Tracked(string name)
    {
        TapeEvent e = Event(name);
        e.AddListener(() => Ran.Add(name));
        return e;
    }

    protected static TapeEvent Event(string name)
    {
        var e = ScriptableObject.CreateInstance<TapeEvent>();
        e.name = name;
        return e;
    }

    /// <summary>
    /// The video clip and the asset share the name, and the end loop starts at 0.5 s unless another
    /// time is given.
    /// </summary>
    protected static TapeVideo Video(string name, double seconds, float endLoop = .5f)
    {
        var v = ScriptableObject.CreateInstance<TapeVideo>();
        v.name = name;
        v.VideoClip = new VideoClip(name, seconds);
        v.EndLoopTime = endLoop;
        return v;
    }

    protected static T Prompt<T>(SceneData next = null, bool endTape = false, params TapeEvent[] events) where T : InputPrompt, new()
        => new T { NextScene = next, EndTape = endTape, EventsOnInput = events };

    /// <summary>
    /// The x value sets the hit object's sideways offset in front of the camera the prompt is
    /// spawned under.
    /// </summary>
    protected static ClickPrompt ClickOption(string name, float x, SceneData next = null, params TapeEvent[] events)
    {
        ClickPrompt p = Prompt<ClickPrompt>(next, false, events);
        p.ClickPromptPrefab = PromptPrefab(name, x);
        return p;
    }

    /// <summary>The clickable of the spawned prompt of that name under the player's camera.</summary>
    protected ClickableObject Spawned(string name) => PlayerCam.Cam.GetComponentsInChildren<ClickableObject>().FirstOrDefault(c => c.name == name + "Hit");

    /// <summary>A scene asset as the editor saves one: every prompt and array present, if empty.</summary>
    protected static SceneData Scene(string name, InteractionMode mode = InteractionMode.Auto, double seconds = 2)
    {
        var s = ScriptableObject.CreateInstance<SceneData>();
        s.name = name;
        // The intro video is named after the scene with "_Intro" appended and lasts the given
        // seconds, two by default.
        s.IntroVideo = Video(name + "_Intro", seconds);
        s.InteractMode = mode;
        s.SceneStartEvents = new TapeEvent[0];
        s.SceneEndEvents = new TapeEvent[0];
        s.FailureVideos = new TapeVideo[0];
        s.BarkVideos = new TapeVideo[0];
        s.FailurePrompt = Prompt<InputPrompt>();
        s.OtherFailurePrompts = new InputPrompt[0];
        s.TimoutInputPrompt = Prompt<InputPrompt>();
        s.OtherTimoutInputPrompts = new InputPrompt[0];
        s.AutoInputPrompt = Prompt<InputPrompt>();
        s.DefaultTypingPrompt = Prompt<TypingPrompt>();
        s.OtherTypingPrompts = new TypingPrompt[0];
        s.DefaultClickPrompt = Prompt<ClickPrompt>();
        s.OtherClickPrompts = new ClickPrompt[0];
        s.DefaultGetUpPrompt = Prompt<GetUpPrompt>();
        s.OtherGetUpPrompts = new GetUpPrompt[0];
        return s;
    }

    /// <summary>A prop that can be held (collider, kinematic rigidbody, clickable); setup adds its scripts before it wakes.</summary>
    protected static GameObject Holdable(string name, Vector3 position, Action<GameObject> setup = null)
    {
        var go = new GameObject(name);
        // The prop stays inactive until setup has added its scripts, then is activated so they
        // wake with their fields filled.
        go.SetActive(false);
        go.transform.position = position;
        go.transform.localScale = Vector3.one * .3f;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<ClickableObject>();
        setup?.Invoke(go);
        go.SetActive(true);
        return go;
    }

    protected TapeComponent Tape(string id, SceneData start, Action<TapeComponent> setup = null)
    {
        TapeComponent tape = null;
        // Tapes are placed at (-0.6, 1.4, 1.5), below and to the left ahead of the camera.
        Holdable(id, new Vector3(-.6f, 1.4f, 1.5f), go =>
        {
            go.AddComponent<HoldableObject>();
            tape = go.AddComponent<TapeComponent>();
            tape.id = id;
            tape.StartScene = start;
            tape.DisableOnEvents = new TapeEvent[0];
            setup?.Invoke(tape);
        });
        // One frame passes after the tape is built before it is returned.
        Engine.Frame();
        return tape;
    }

    /// <summary>A click prompt prefab: a root with a clickable child that sits ahead of the camera it is spawned under.</summary>
    protected static GameObject PromptPrefab(string name, float x)
    {
        var root = new GameObject(name);
        var hit = new GameObject(name + "Hit");
        hit.transform.SetParent(root.transform, false);
        // The hit box sits 0.8 ahead of the prompt root at the given x offset, scaled to 0.2.
        hit.transform.localPosition = new Vector3(x, 0, .8f);
        hit.transform.localScale = Vector3.one * .2f;
        hit.AddComponent<BoxCollider>();
        hit.AddComponent<ClickableObject>();
        return root;
    }

    /// <summary>Aims the mouse at the object through the player's camera and clicks it with the interact button, then waits out the click lockout.</summary>
    protected void Click(Component target)
    {
        // The target's world position is projected through the player's camera to place the mouse.
        // The button is held for one frame, then 0.15 s passes.
        Engine.SetMousePosition(PlayerCam.Cam.WorldToScreenPoint(target.transform.position));
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Run(.15f);
    }

    /// <summary>Picks the tape up, clicks the TV with it and waits out the insert animation.</summary>
    protected void Insert(TapeComponent tape)
    {
        // The first click picks the tape up and the second clicks the TV while it is held. The
        // extra second covers the insert animation.
        Click(tape);
        Click(Tv.InteractClickable);
        Engine.Run(1);
    }

    /// <summary>Presses the pause key (Escape) for one frame: MenuManager opens or closes the pause menu.</summary>
    protected static void PressPause()
    {
        // The key is held for one frame and released for one more, so the press and the release
        // each fall in their own frame.
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Engine.ReleaseKey(KeyCode.Escape);
        Engine.Frame();
    }

    /// <summary>
    /// This matches by prefix, so a message only needs to start with the given text.
    /// </summary>
    protected static bool Logged(string start) => Engine.Log.Any(l => l.message.StartsWith(start));
}
