using System;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds what the library scene holds for the PuzzlesTwo tests (managers, the player looking
/// along +z from the origin, a floor, the TV) and drives the player's mouse.
/// </summary>
static class PuzzlesTwoScene
{
    /// <summary>T on a new object, with a box collider for clickables (or a ClickableObject when asked), set up before Awake.</summary>
    public static T Add<T>(string name, Vector3 pos = default, Transform parent = null, Action<T> setup = null, bool clickable = false, float size = 0.3f, bool body = false) where T : Component
    {
        GameObject go = Go(name, pos, parent, false);
        if (clickable || typeof(ClickableObject).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>().size = Vector3.one * size;
        if (body) go.AddComponent<Rigidbody>().isKinematic = true;
        if (clickable) go.AddComponent<ClickableObject>();
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    public static GameObject Go(string name, Vector3 pos = default, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    /// <summary>A holdable prop: collider, rigidbody, clickable.</summary>
    public static T Prop<T>(string name, Vector3 pos, Action<T> setup = null, Transform parent = null, bool active = true) where T : HoldableObject
    {
        T h = Add(name, pos, parent, setup, true, body: true);
        h.gameObject.SetActive(active);
        return h;
    }

    public static TapeEvent Ev(string name)
    {
        var e = ScriptableObject.CreateInstance<TapeEvent>();
        e.name = name;
        return e;
    }

    public static EventReference Sfx(string path, int lengthMs = 0)
    {
        if (lengthMs > 0) Engine.AddAudioEvent(path, lengthMs);
        return RuntimeManager.PathToEventReference(path);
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

    public static TapeComponent Tape(string name, Vector3 pos, SceneData start = null) =>
        Prop<HoldableObject>(name, pos, h =>
        {
            TapeComponent t = h.gameObject.AddComponent<TapeComponent>();
            (t.DisableOnEvents, t.StartScene, t.id) = (new TapeEvent[0], start, name);
        }).GetComponent<TapeComponent>();

    public static AnimationClip Clip(string name) => new AnimationClip { name = name, length = 0.5f };

    public static Animator Animator(GameObject go, params AnimationClip[] clips)
    {
        Animator a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return a;
    }

    public static TapeManager Tapes(params HoldableObject[] secretTapes) =>
        Add<TapeManager>("TapeManager", setup: m => (m.SecretTapes, m.Mixtapes, m.SetupEpisode1TapeEvent) = (secretTapes, new HoldableObject[0], Ev("SetupEpisode1")));

    public static AudioCutseneData Cutscene(string sfx) => new AudioCutseneData { sfx = Sfx(sfx, 500) };

    /// <summary>Managers, player, floor, puzzles of those names and the TV; movement is on, as after the intro.</summary>
    public static void Library(params string[] puzzles)
    {
        GraphicsScreen.cachedResolutions ??= new List<ResolutionOption>(); // as the title scene's menus leave it
        Add<MenuManager>("MenuManager");
        Add<CursorManager>("CursorManager");
        Add<AudioManager>("AudioManager", setup: a => a.DefaultPoolSize = 0);
        Add<SaveManager>("SaveManager", setup: s => s.AutoSaveIcon = Add<Image>("AutoSaveIcon"));
        Add<DorvodorSteamworks>("Steamworks");
        Add<GetUpInput>("GetUpInput");
        Add<TextMeshProUGUI>("Subtitles").gameObject.AddComponent<SubtitleManager>();
        Add<CutsceneManager>("CutsceneManager", setup: c => c.container = Go("CutsceneText"));
        Add<BoxCollider>("Floor", new Vector3(0, -0.5f, 0)).size = new Vector3(40, 1, 40);

        GameObject player = Go("Player", active: false), cam = Go("Camera", new Vector3(0, 1.6f, 0), player.transform);
        (player.layer, cam.tag) = (11, "MainCamera");
        cam.AddComponent<Camera>();
        player.AddComponent<CharacterController>();
        var input = player.AddComponent<PlayerInputController>();
        (input.ClickableLayerMask, input.CrosshairImage) = (LayerMask.GetMask("Default", "HeldObject"), Add<Image>("Crosshair"));
        input.HeldObjectHoldTransform = Go("Hold", new Vector3(0.3f, 1.3f, 0.6f), cam.transform).transform;
        input.HeldObjectDropTransform = Go("Drop", new Vector3(0, 1.6f, 1f), cam.transform).transform;
        input.CameraTransform = Go("Stand", new Vector3(0, 1.6f, 0), player.transform).transform;
        input.CameraCrouchTransform = Go("Crouch", new Vector3(0, 1f, 0), player.transform).transform;
        var pc = player.AddComponent<PlayerCamera>();
        pc.CameraLerpInTime = pc.CameraLerpOutTime = 0.5f;
        (pc.BlackoutImage, pc.PauseButtonGlow, pc.SkipButton) = (Add<Image>("Blackout"), Add<Image>("PauseGlow"), Add<Button>("SkipButton"));
        (pc.PauseButton, pc.BackButton) = (Add<Button>("PauseButton"), Add<Button>("BackButton"));
        pc.PauseButton.onClick.AddListener(pc.Button_PauseButtonPressed);
        pc.BackButton.onClick.AddListener(pc.Button_BackButtonPressed);
        player.SetActive(true);
        input.ToggleMovement(true);

        Add<PuzzleManager>("PuzzleManager", setup: m => m.Puzzles = Array.ConvertAll(puzzles, n => new Puzzle
        {
            Name = n, PuzzleItems = new PuzzleItem[0], PuzzleEnabledEvents = new List<TapeEvent> { Ev(n + "Enable") },
            PuzzleDisabledEvents = new TapeEvent[0], lockPuzzleVariables = new List<string>(), onEnableVariables = new List<string>(),
        }));
        Add<VideoManager>("VideoManager", setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); });

        GameObject go = Go("TV", new Vector3(-1.5f, 1f, 2.5f), active: false);
        var tv = go.AddComponent<TV>();
        (tv.InteractClickable, tv.InteractClickableIsVisual, tv.AdditionalInteractClickables) = (Add<ClickableObject>("TVScreen", go.transform.position, go.transform), true, new ClickableObject[0]);
        tv.CameraZoomTransform = Go("TVZoom", new Vector3(-1.5f, 1f, 1.8f), go.transform).transform;
        tv.CameraTapeAnimTransform = tv.PauseButtonAnimTransform = Go("TapeAnim", new Vector3(-1.5f, 0.7f, 2.3f), go.transform).transform;
        (tv.PauseOverlay, tv.MainTVMesh) = (Add<MeshRenderer>("PauseOverlay", parent: go.transform), Add<MeshRenderer>("TVMesh", parent: go.transform));
        tv.MainTVMesh.sharedMaterials = new[] { new Material("Screen"), new Material("Reflection") };
        (tv.StaticOverlay, tv.BlueScreenVideo, tv.DisablePauseTapeEvent) = (Go("Static", parent: go.transform, active: false), Video("ATA2_BlueScreen", 10), Ev("DisablePause"));
        tv.RemoveObjTrigger = Add<RemoveHeldObjTrigger>("TVTrigger", parent: go.transform);
        (tv.centerPosition, tv.offsetPosition) = (Go("Center", new Vector3(0, 1f, 2.5f)).transform, Go("Offset", go.transform.position).transform);
        (tv.centerWires, tv.offsetWires) = (new List<GameObject>(), new List<GameObject>());
        (tv.TapeInsertAnimation, tv.TapeRemoveAnimation, tv.TapeShootAnimation, tv.VCRShakeAnimation) = (Clip("TapeInsert"), Clip("TapeRemove"), Clip("TapeShoot"), Clip("VCRShake"));
        Animator(go, tv.TapeInsertAnimation, tv.TapeRemoveAnimation, tv.TapeShootAnimation, tv.VCRShakeAnimation);
        go.SetActive(true);
    }

    /// <summary>
    /// Once every object is built and awake: the animation registry and the item manager that
    /// initializes every Resettable; then the first frame.
    /// </summary>
    public static void Done()
    {
        Add<AnimationManager>("AnimationManager");
        Add<ItemManager>("ItemManager");
        Engine.Frame();
    }

    /// <summary>Leaves a tape in the TV playing its start scene, with the player not zoomed in.</summary>
    public static TapeComponent InsertTape(TapeComponent tape)
    {
        (TV.Instance.CurrentTape, tape.CurrentTV) = (tape, TV.Instance);
        tape.GetComponent<HoldableObject>().TogglePhysics(false);
        tape.transform.SetParent(TV.Instance.CameraTapeAnimTransform, false);
        tape.StartTape();
        return tape;
    }

    /// <summary>The player puts the tape in the TV, which zooms in and starts it; then maybe pauses it.</summary>
    public static void PlayOnTV(TapeComponent tape, bool thenPause = false)
    {
        Click(tape);
        Click(TV.Instance.InteractClickable, 1.5f);
        if (thenPause) UI(PlayerCamera.Instance.PauseButton, 1);
    }

    public static TypingInput Typing() => Add<TypingInput>("TypingInput", setup: t => (t.inputField, t.PlaceholderLines, t.InputText) = (Add<TMP_InputField>("Field"), Add<TextMeshProUGUI>("Lines"), Add<TextMeshProUGUI>("Typed")));

    /// <summary>A Title scene to load, and the scene loader.</summary>
    public static void TitleScene()
    {
        Engine.RegisterScene("Title", () => Go("TitleScreen"));
        Add<SceneLoadManager>("SceneLoadManager", setup: l => (l.LoadingText, l.AutoSaveText, l.AutoSaveWarning, l.LoadDelay) = (Add<TextMeshProUGUI>("Loading"), Add<TextMeshProUGUI>("AutoSave"), Go("AutoSaveWarning"), 0.1f));
    }

    public static bool Replaces(TapeComponent tape, SceneData original, SceneData replacement) =>
        tape.replacementScenes.Exists(r => r.originalScene == original && r.replacementScene == replacement);

    public static void Aim(GameObject target) =>
        Engine.SetMousePosition(target != null ? Camera.main.WorldToScreenPoint(target.transform.position) : new Vector3(960, 1070, 0));

    /// <summary>Aims at the object (null: the empty ceiling), clicks the interact button and waits.</summary>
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
        Engine.Frame();
    }

    public static void Release()
    {
        Engine.ReleaseMouse(0);
        Engine.Frame();
    }

    public static void UI(Component button, float wait = 0)
    {
        Engine.ClickUI(button.gameObject);
        Engine.Run(wait);
    }

    /// <summary>Moves the held mouse onto a world point over half a second.</summary>
    public static void DragTo(Vector3 world)
    {
        Vector3 from = Input.mousePosition, to = Camera.main.WorldToScreenPoint(world);
        for (int i = 1; i <= 30; i++)
        {
            Engine.SetMousePosition(Vector3.Lerp(from, to, i / 30f));
            Engine.Frame();
        }
    }

    public static SaveData Save => SaveManager.Instance.Data;
    public static HoldableObject Held => PlayerInputController.Instance.HeldObject;
    public static InteractableObject Zoomed => PlayerInputController.Instance.CurrentInteractable;

    public static bool Logged(string text) => Engine.Log.Exists(l => l.message.Contains(text));
}
