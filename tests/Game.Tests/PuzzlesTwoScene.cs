/*
 * Builds the shared scene objects for the PuzzlesTwo tests and drives the player's mouse. Add
 * creates an object inactive, adds its collider, body and component, runs the setup callback and
 * only then activates it, so fields are set before the component wakes. Prop, Tape and most other
 * builders go through Add. Tests call Library for managers, player, puzzles and TV, add their
 * props, then call Done to add the animation and item managers and run a frame. Click, Press,
 * Release, UI and DragTo aim at screen points and feed input to Engine, advancing frames or time
 * after each step.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>The library scene's objects for the PuzzlesTwo tests, and the player's mouse.</summary>
static class PuzzlesTwoScene
{
    /// <summary>T on a new object (a box collider for clickables), set up before Awake.</summary>
    public static T Add<T>(string name = null, Vector3 pos = default, Transform parent = null, Action<T> setup = null, bool clickable = false, float size = 0.3f, bool body = false) where T : Component
    {
        // The object is built inactive; it is activated only after setup.
        GameObject go = Go(name ?? typeof(T).Name, pos, parent, false);
        // Clickable objects get a cube collider of the given size per side, 0.3 by default.
        if (clickable || typeof(ClickableObject).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>().size = Vector3.one * size;
        if (body) go.AddComponent<Rigidbody>().isKinematic = true;
        // The ClickableObject is added before T, so GetComponent calls in setup find it.
        if (clickable) go.AddComponent<ClickableObject>();
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        // Activating only after setup means the component wakes with its fields already assigned.
        go.SetActive(true);
        return c;
    }

    public static GameObject Go(string name, Vector3 pos = default, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        // Parenting keeps local values, and the position is then set in world space, so pos is
        // always a world position, even under a parent.
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    public static T Prop<T>(string name, Vector3 pos, Action<T> setup = null, Transform parent = null, bool active = true, float size = 0.3f) where T : HoldableObject
    {
        // A prop is always clickable and carries a kinematic body.
        T h = Add(name, pos, parent, setup, true, size, true);
        // An inactive prop has already woken once in Add before it is hidden here.
        h.gameObject.SetActive(active);
        return h;
    }

    /// <summary>
    /// Non-generic form for plain holdable props.
    /// </summary>
    public static HoldableObject Prop(string name, Vector3 pos, Action<HoldableObject> setup = null, Transform parent = null, bool active = true) => Prop<HoldableObject>(name, pos, setup, parent, active);

    public static Transform Spot(string name, Vector3 pos = default, Transform parent = null) => Go(name, pos, parent).transform;

    public static Material Mat(string name) => new Material(name);

    public static TapeEvent Ev(string name)
    {
        var e = ScriptableObject.CreateInstance<TapeEvent>();
        e.name = name;
        return e;
    }

    /// <summary>
    /// Fills each public TapeEvent field that is null with an event named after the field, and
    /// leaves set fields alone.
    /// </summary>
    public static void Events(object o)
    {
        foreach (var f in o.GetType().GetFields())
            if (f.FieldType == typeof(TapeEvent) && f.GetValue(o) == null) f.SetValue(o, Ev(f.Name));
    }

    public static EventReference Sfx(string name, int lengthMs = 0)
    {
        // A positive length registers the event with Engine; at zero only the reference is made.
        if (lengthMs > 0) Engine.AddAudioEvent("event:/" + name, lengthMs);
        // Both forms use the same "event:/" path, so Playing can look the event up by its short
        // name.
        return RuntimeManager.PathToEventReference("event:/" + name);
    }

    public static bool Playing(string path) => AudioManager.IsPlaying(Sfx(path));

    public static bool Achieved(string name) => new Steamworks.Data.Achievement(name).State;

    public static TapeVideo Video(string name, float seconds)
    {
        var v = ScriptableObject.CreateInstance<TapeVideo>();
        (v.name, v.VideoClip) = (name, new VideoClip(name, seconds, 30));
        return v;
    }

    public static SceneData Scene(string name, InteractionMode mode = InteractionMode.Auto, float seconds = 60)
    {
        var s = ScriptableObject.CreateInstance<SceneData>();
        (s.name, s.IntroVideo, s.InteractMode, s.SceneStartEvents, s.SceneEndEvents) = (name, Video(name, seconds), mode, new TapeEvent[0], new TapeEvent[0]);
        return s;
    }

    /// <summary>
    /// The TapeComponent is added in setup, before the prop activates, and fetched from the
    /// holdable that Prop returns.
    /// </summary>
    public static TapeComponent Tape(string name, Vector3 pos, SceneData start = null) =>
        Prop<HoldableObject>(name, pos, h =>
        {
            TapeComponent t = h.gameObject.AddComponent<TapeComponent>();
            (t.DisableOnEvents, t.StartScene, t.id) = (new TapeEvent[0], start, name);
        }).GetComponent<TapeComponent>();

    /// <summary>
    /// Every clip lasts 0.5 s.
    /// </summary>
    public static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 0.5f };

    public static Animator Animator(GameObject go, params AnimationClip[] clips)
    {
        Animator a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return a;
    }

    public static TapeManager Tapes(params HoldableObject[] secretTapes) =>
        Add<TapeManager>(setup: m => (m.SecretTapes, m.Mixtapes, m.SetupEpisode1TapeEvent) = (secretTapes, new HoldableObject[0], Ev("SetupEpisode1")));

    /// <summary>
    /// Cutscene sounds are registered at 500 ms.
    /// </summary>
    public static AudioCutseneData Cutscene(string sfx) => new AudioCutseneData { sfx = Sfx(sfx, 500) };

    /// <summary>Managers, player (at the origin, facing +z, free to move), floor, puzzles, TV.</summary>
    public static void Library(params string[] puzzles)
    {
        var cache = GraphicsScreen.cachedResolutions; // spares MenuManager a GraphicsScreen
        // MenuManager gets an empty list when none is cached; the earlier value, even null, is put
        // back afterwards.
        GraphicsScreen.cachedResolutions ??= new List<ResolutionOption>();
        Add<MenuManager>();
        GraphicsScreen.cachedResolutions = cache;
        Add<CursorManager>();
        Add<AudioManager>(setup: a => a.DefaultPoolSize = 0);
        Add<SaveManager>(setup: s => s.AutoSaveIcon = Add<Image>("AutoSaveIcon"));
        Add<DorvodorSteamworks>("Steamworks");
        Add<GetUpInput>();
        Add<TextMeshProUGUI>("Subtitles").gameObject.AddComponent<SubtitleManager>();
        Add<CutsceneManager>(setup: c => c.container = Go("CutsceneText"));
        // The floor's top is at y 0.
        Add<BoxCollider>("Floor", V(0, -0.5, 0)).size = V(40, 1, 40);

        // The player stays inactive while its parts are wired; the camera sits at eye height 1.6.
        GameObject player = Go("Player", active: false), cam = Go("Camera", V(0, 1.6, 0), player.transform);
        (player.layer, cam.tag) = (11, "MainCamera");
        cam.AddComponent<Camera>();
        player.AddComponent<CharacterController>();
        var input = player.AddComponent<PlayerInputController>();
        (input.ClickableLayerMask, input.CrosshairImage) = (LayerMask.GetMask("Default", "HeldObject"), Add<Image>("Crosshair"));
        // The hold and drop spots follow the camera; their positions are given in world space.
        input.HeldObjectHoldTransform = Spot("Hold", V(0.3, 1.3, 0.6), cam.transform);
        input.HeldObjectDropTransform = Spot("Drop", V(0, 1.6, 1), cam.transform);
        input.CameraTransform = Spot("Stand", V(0, 1.6, 0), player.transform);
        input.CameraCrouchTransform = Spot("Crouch", V(0, 1, 0), player.transform);
        var pc = player.AddComponent<PlayerCamera>();
        // Camera moves in and out take 0.5 s, which the 1.5 s TV click wait covers.
        pc.CameraLerpInTime = pc.CameraLerpOutTime = 0.5f;
        (pc.BlackoutImage, pc.PauseButtonGlow, pc.SkipButton) = (Add<Image>("Blackout"), Add<Image>("PauseGlow"), Add<Button>("SkipButton"));
        (pc.PauseButton, pc.BackButton) = (Add<Button>("PauseButton"), Add<Button>("BackButton"));
        pc.PauseButton.onClick.AddListener(pc.Button_PauseButtonPressed);
        pc.BackButton.onClick.AddListener(pc.Button_BackButtonPressed);
        player.SetActive(true);
        input.ToggleMovement(true);

        // One puzzle per name, each with a single enable event named name + "Enable" and empty
        // lists.
        Add<PuzzleManager>(setup: m => m.Puzzles = Array.ConvertAll(puzzles, n => new Puzzle
        {
            Name = n, PuzzleItems = new PuzzleItem[0], PuzzleEnabledEvents = new List<TapeEvent> { Ev(n + "Enable") },
            PuzzleDisabledEvents = new TapeEvent[0], lockPuzzleVariables = new List<string>(), onEnableVariables = new List<string>(),
        }));
        Add<VideoManager>(setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); });

        // The TV stays inactive until all its parts are assigned.
        GameObject go = Go("TV", V(-1.5, 1, 2.5), active: false);
        var tv = go.AddComponent<TV>();
        (tv.InteractClickable, tv.InteractClickableIsVisual, tv.AdditionalInteractClickables) = (Add<ClickableObject>("TVScreen", go.transform.position, go.transform), true, new ClickableObject[0]);
        tv.CameraZoomTransform = Spot("TVZoom", V(-1.5, 1, 1.8), go.transform);
        tv.CameraTapeAnimTransform = Spot("TapeAnim", V(-1.5, 0.7, 2.3), go.transform);
        (tv.PauseOverlay, tv.MainTVMesh) = (Add<MeshRenderer>("PauseOverlay", parent: go.transform), Add<MeshRenderer>("TVMesh", parent: go.transform));
        tv.MainTVMesh.sharedMaterials = new[] { Mat("Screen"), Mat("Reflection") };
        (tv.StaticOverlay, tv.BlueScreenVideo) = (Go("Static", parent: go.transform, active: false), Video("ATA2_BlueScreen", 10));
        // Gives each of the TV's null tape events a fresh event.
        Events(tv);
        tv.RemoveObjTrigger = Add<RemoveHeldObjTrigger>("TVTrigger", parent: go.transform);
        tv.centerPosition = Spot("Center", V(0, 1, 2.5));
        (tv.centerWires, tv.offsetWires) = (new List<GameObject>(), new List<GameObject>());
        Animator(go, tv.TapeInsertAnimation = Clip("TapeInsert"), tv.TapeRemoveAnimation = Clip("TapeRemove"), tv.TapeShootAnimation = Clip("TapeShoot"), tv.VCRShakeAnimation = Clip("VCRShake"));
        go.SetActive(true);
    }

    /// <summary>Once all is built: the animation registry, the item manager that initializes every Resettable, a frame.</summary>
    public static void Done()
    {
        Add<AnimationManager>();
        Add<ItemManager>();
        Engine.Frame();
    }

    /// <summary>A tape left in the TV playing, the player not zoomed in.</summary>
    public static void InsertTape(TapeComponent tape)
    {
        (TV.Instance.CurrentTape, tape.CurrentTV) = (tape, TV.Instance);
        tape.GetComponent<HoldableObject>().TogglePhysics(false);
        // Parenting keeps local values, so a tape built at the origin sits exactly on the tape
        // animation spot.
        tape.transform.SetParent(TV.Instance.CameraTapeAnimTransform, false);
        tape.StartTape();
    }

    /// <summary>The player puts the tape in the TV (zoom, insert, play), maybe then pauses.</summary>
    public static void PlayOnTV(TapeComponent tape, bool thenPause = false)
    {
        // Picks up the tape, then clicks the screen and waits 1.5 s for the zoom and insert.
        Click(tape);
        Click(TV.Instance.InteractClickable, 1.5f);
        // Waits 1 s after pressing pause.
        if (thenPause) UI(Pause, 1);
    }

    public static TypingInput Typing() => Add<TypingInput>(setup: t => (t.inputField, t.PlaceholderLines, t.InputText) = (Add<TMP_InputField>("Field"), Add<TextMeshProUGUI>("Lines"), Add<TextMeshProUGUI>("Typed")));

    public static void TitleScene()
    {
        // Loading "Title" creates a TitleScreen object.
        Engine.RegisterScene("Title", () => Go("TitleScreen"));
        Add<SceneLoadManager>(setup: l => (l.LoadingText, l.AutoSaveText, l.AutoSaveWarning, l.LoadDelay) = (Add<TextMeshProUGUI>("Loading"), Add<TextMeshProUGUI>("AutoSave"), Go("AutoSaveWarning"), 0.1f));
    }

    public static bool Replaces(TapeComponent tape, SceneData original, SceneData replacement) =>
        tape.replacementScenes.Exists(r => r.originalScene == original && r.replacementScene == replacement);

    /// <summary>Aims the mouse at the object, or with null at the ceiling, where nothing is.</summary>
    public static void Aim(GameObject target) =>
        Engine.SetMousePosition(target != null ? Camera.main.WorldToScreenPoint(target.transform.position) : V(960, 1070, 0));

    /// <summary>
    /// A full click: aim, press, release, then wait 0.2 s by default; a null target clicks on
    /// nothing.
    /// </summary>
    public static void Click(Component target, float wait = 0.2f)
    {
        Press(target);
        Release();
        Engine.Run(wait);
    }

    public static void Press(Component target)
    {
        Aim(target != null ? target.gameObject : null);
        Engine.PressMouse(0);
        // Each press or release is followed by one frame so input handlers see it.
        Engine.Frame();
    }

    public static void Release()
    {
        Engine.ReleaseMouse(0);
        Engine.Frame();
    }

    public static void UI(Component button, float wait = 0)
    {
        // Clicks a UI element directly, without aiming the mouse.
        Engine.ClickUI(button.gameObject);
        Engine.Run(wait);
    }

    public static void DragTo(Vector3 world)
    {
        // Starts from the current mouse position, not from any object.
        Vector3 from = Input.mousePosition, to = Camera.main.WorldToScreenPoint(world);
        // Moves 1/30 of the way per frame, so the drag takes 30 frames.
        for (int i = 1; i <= 30; i++)
        {
            Engine.SetMousePosition(Vector3.Lerp(from, to, i / 30f));
            Engine.Frame();
        }
    }

    /// <summary>
    /// Lets tests write double literals without f suffixes.
    /// </summary>
    public static Vector3 V(double x, double y, double z) => new Vector3((float)x, (float)y, (float)z);
    /// <summary>
    /// Checks activeSelf, so an inactive parent does not make this false.
    /// </summary>
    public static bool On(Component c) => c.gameObject.activeSelf;
    public static bool Flag(SaveDataVariable v) => Save.GetBool(v);
    public static Button Back => PlayerCamera.Instance.BackButton;
    public static Button Pause => PlayerCamera.Instance.PauseButton;
    public static SaveData Save => SaveManager.Instance.Data;
    public static HoldableObject Held => PlayerInputController.Instance.HeldObject;
    public static InteractableObject Zoomed => PlayerInputController.Instance.CurrentInteractable;

    /// <summary>
    /// Substring match on any log message seen so far.
    /// </summary>
    public static bool Logged(string text) => Engine.Log.Exists(l => l.message.Contains(text));
}
