using System;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds what the library (Game) scene holds for the PuzzlesTwo tests: managers, the player with
/// camera, a floor and the TV with a tape in it, and drives the player's mouse.
/// </summary>
static class PuzzlesTwoScene
{
    /// <summary>T on a new object (with a box collider and, when asked, a ClickableObject before it), fields set before Awake.</summary>
    public static T Add<T>(string name, Vector3 pos = default, Transform parent = null, Action<T> setup = null, bool clickable = false, float size = 0.3f) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        if (clickable || typeof(ClickableObject).IsAssignableFrom(typeof(T))) go.AddComponent<BoxCollider>().size = Vector3.one * size;
        if (clickable) go.AddComponent<ClickableObject>();
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    public static GameObject Go(string name, Vector3 pos = default, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        go.SetActive(active);
        return go;
    }

    /// <summary>A holdable prop (collider, rigidbody, clickable) as a scene holds it.</summary>
    public static T Prop<T>(string name, Vector3 pos, Action<T> setup = null, Transform parent = null) where T : HoldableObject
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<ClickableObject>();
        T h = go.AddComponent<T>();
        setup?.Invoke(h);
        go.SetActive(true);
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

    public static bool Playing(string path) => AudioManager.IsPlaying(RuntimeManager.PathToEventReference(path));

    public static TapeVideo Video(string name, float seconds = 60f)
    {
        var v = ScriptableObject.CreateInstance<TapeVideo>();
        v.name = name;
        v.VideoClip = new VideoClip(name, seconds, 30);
        return v;
    }

    public static SceneData Scene(string name, InteractionMode mode = InteractionMode.Auto, float seconds = 60f)
    {
        var s = ScriptableObject.CreateInstance<SceneData>();
        s.name = name;
        s.IntroVideo = Video(name, seconds);
        s.SceneStartEvents = new TapeEvent[0];
        s.SceneEndEvents = new TapeEvent[0];
        s.InteractMode = mode;
        return s;
    }

    public static TapeComponent Tape(string name, Vector3 pos, SceneData start = null)
    {
        HoldableObject h = Prop<HoldableObject>(name, pos, t =>
        {
            TapeComponent tape = t.gameObject.AddComponent<TapeComponent>();
            tape.DisableOnEvents = new TapeEvent[0];
            tape.StartScene = start;
            tape.id = name;
        });
        return h.GetComponent<TapeComponent>();
    }

    public static AnimationClip Clip(string name, float length = 0.5f) => new AnimationClip { name = name, length = length };

    public static Animator Animator(GameObject go, params AnimationClip[] clips)
    {
        Animator a = go.AddComponent<Animator>();
        a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return a;
    }

    public static TapeManager Tapes(params HoldableObject[] secretTapes) => Add<TapeManager>("TapeManager", setup: m =>
    {
        m.SecretTapes = secretTapes;
        m.Mixtapes = new HoldableObject[0];
        m.SetupEpisode1TapeEvent = Ev("SetupEpisode1");
    });

    public static AudioCutseneData Cutscene(string sfx) => new AudioCutseneData { sfx = Sfx(sfx, 500) };

    /// <summary>
    /// Managers, player, camera, floor, and the TV playing <paramref name="tvTape"/>'s scene (when
    /// given). The player stands at the origin looking along +z; movement is on, as after the intro.
    /// </summary>
    public static void Library(params string[] puzzles)
    {
        if (GraphicsScreen.cachedResolutions == null)
            GraphicsScreen.cachedResolutions = new List<ResolutionOption>(); // left by the title scene's menus
        Add<MenuManager>("MenuManager");
        Add<CursorManager>("CursorManager");
        Add<AudioManager>("AudioManager", setup: a => a.DefaultPoolSize = 0);
        Add<SaveManager>("SaveManager", setup: s => s.AutoSaveIcon = Add<Image>("AutoSaveIcon"));
        Add<DorvodorSteamworks>("Steamworks");
        Add<GetUpInput>("GetUpInput");
        Add<TextMeshProUGUI>("Subtitles").gameObject.AddComponent<SubtitleManager>();
        Add<CutsceneManager>("CutsceneManager", setup: c => c.container = Go("CutsceneText"));
        Add<BoxCollider>("Floor", new Vector3(0, -0.5f, 0)).size = new Vector3(40, 1, 40);

        var player = new GameObject("Player") { layer = 11 };
        player.SetActive(false);
        var cam = Go("Camera", new Vector3(0, 1.6f, 0), player.transform);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        player.AddComponent<CharacterController>();
        var input = player.AddComponent<PlayerInputController>();
        input.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
        input.HeldObjectHoldTransform = Go("Hold", new Vector3(0.3f, 1.3f, 0.6f), cam.transform).transform;
        input.HeldObjectDropTransform = Go("Drop", new Vector3(0, 1.6f, 1f), cam.transform).transform;
        input.CameraTransform = Go("Stand", new Vector3(0, 1.6f, 0), player.transform).transform;
        input.CameraCrouchTransform = Go("Crouch", new Vector3(0, 1f, 0), player.transform).transform;
        input.CrosshairImage = Add<Image>("Crosshair");
        var pc = player.AddComponent<PlayerCamera>();
        pc.CameraLerpInTime = pc.CameraLerpOutTime = 0.5f;
        pc.BlackoutImage = Add<Image>("Blackout");
        pc.PauseButtonGlow = Add<Image>("PauseGlow");
        pc.PauseButton = Add<Button>("PauseButton");
        pc.PauseButton.onClick.AddListener(pc.Button_PauseButtonPressed);
        pc.SkipButton = Add<Button>("SkipButton");
        pc.BackButton = Add<Button>("BackButton");
        pc.BackButton.onClick.AddListener(pc.Button_BackButtonPressed);
        player.SetActive(true);
        input.ToggleMovement(true);

        var pm = Add<PuzzleManager>("PuzzleManager", setup: m =>
        {
            m.Puzzles = new Puzzle[puzzles.Length];
            for (int i = 0; i < puzzles.Length; i++)
                m.Puzzles[i] = new Puzzle { Name = puzzles[i], PuzzleItems = new PuzzleItem[0], PuzzleEnabledEvents = new List<TapeEvent> { Ev(puzzles[i] + "Enable") }, PuzzleDisabledEvents = new TapeEvent[0], lockPuzzleVariables = new List<string>(), onEnableVariables = new List<string>() };
        });
        Add<VideoManager>("VideoManager", setup: v => { v.gameObject.AddComponent<VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); });
        BuildTV();
    }

    static void BuildTV()
    {
        var go = Go("TV", new Vector3(-1.5f, 1f, 2.5f), active: false);
        var tv = go.AddComponent<TV>();
        tv.InteractClickable = Add<ClickableObject>("TVScreen", go.transform.position, go.transform);
        tv.InteractClickableIsVisual = true;
        tv.AdditionalInteractClickables = new ClickableObject[0];
        tv.CameraZoomTransform = Go("TVZoom", new Vector3(-1.5f, 1f, 1.8f), go.transform).transform;
        tv.CameraTapeAnimTransform = Go("TapeAnim", new Vector3(-1.5f, 0.7f, 2.3f), go.transform).transform;
        tv.PauseButtonAnimTransform = tv.CameraTapeAnimTransform;
        tv.PauseOverlay = Add<MeshRenderer>("PauseOverlay", parent: go.transform);
        tv.MainTVMesh = Add<MeshRenderer>("TVMesh", parent: go.transform);
        tv.MainTVMesh.sharedMaterials = new[] { new Material("Screen"), new Material("Reflection") };
        tv.StaticOverlay = Go("Static", parent: go.transform, active: false);
        tv.BlueScreenVideo = Video("ATA2_BlueScreen", 10f);
        tv.DisablePauseTapeEvent = Ev("DisablePause");
        tv.RemoveObjTrigger = Add<RemoveHeldObjTrigger>("TVTrigger", parent: go.transform);
        tv.centerPosition = Go("Center", new Vector3(0, 1f, 2.5f)).transform;
        tv.offsetPosition = Go("Offset", go.transform.position).transform;
        tv.centerWires = new List<GameObject>();
        tv.offsetWires = new List<GameObject>();
        tv.TapeInsertAnimation = Clip("TapeInsert");
        tv.TapeRemoveAnimation = Clip("TapeRemove");
        tv.TapeShootAnimation = Clip("TapeShoot");
        tv.VCRShakeAnimation = Clip("VCRShake");
        Animator(go, tv.TapeInsertAnimation, tv.TapeRemoveAnimation, tv.TapeShootAnimation, tv.VCRShakeAnimation);
        go.SetActive(true);
    }

    /// <summary>Puts a tape in the TV playing its start scene, as inserting it would leave it.</summary>
    public static TapeComponent InsertTape(TapeComponent tape)
    {
        TV.Instance.CurrentTape = tape;
        tape.CurrentTV = TV.Instance;
        tape.GetComponent<HoldableObject>().TogglePhysics(false);
        tape.transform.SetParent(TV.Instance.CameraTapeAnimTransform, false);
        tape.StartTape();
        return tape;
    }

    public static TypingInput Typing() => Add<TypingInput>("TypingInput", setup: t => (t.inputField, t.PlaceholderLines, t.InputText) = (Add<TMP_InputField>("Field"), Add<TextMeshProUGUI>("Lines"), Add<TextMeshProUGUI>("Typed")));

    /// <summary>A registered Title scene and the scene loader that goes there.</summary>
    public static void TitleScene()
    {
        Engine.RegisterScene("Title", () => Go("TitleScreen"));
        Add<SceneLoadManager>("SceneLoadManager", setup: l => (l.LoadingText, l.AutoSaveText, l.AutoSaveWarning, l.LoadDelay) = (Add<TextMeshProUGUI>("Loading"), Add<TextMeshProUGUI>("AutoSave"), Go("AutoSaveWarning"), 0.1f));
    }

    /// <summary>The player picks the tape up and puts it in the TV, which zooms in and starts it.</summary>
    public static void PlayOnTV(TapeComponent tape, bool thenPause = false)
    {
        Click(tape);
        Click(TV.Instance.InteractClickable, 1.5f);
        if (!thenPause) return;
        Engine.ClickUI(PlayerCamera.Instance.PauseButton.gameObject);
        Engine.Run(1f);
    }

    public static bool Replaces(TapeComponent tape, SceneData original, SceneData replacement) =>
        tape.replacementScenes.Exists(r => r.originalScene == original && r.replacementScene == replacement);

    /// <summary>
    /// What exists once every object is built and awake: the animation registry and the item
    /// manager that initializes every Resettable; then the first frame runs.
    /// </summary>
    public static void Done()
    {
        Add<AnimationManager>("AnimationManager");
        Add<ItemManager>("ItemManager");
        Engine.Frame();
    }

    public static void Aim(GameObject target)
    {
        Engine.SetMousePosition(target != null ? Camera.main.WorldToScreenPoint(target.transform.position) : new Vector3(960, 1070, 0));
    }

    /// <summary>Aims the mouse at the object (null: at the empty ceiling) and clicks with the interact button.</summary>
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

    /// <summary>Moves the held mouse to the screen point of a world position over some frames.</summary>
    public static void DragTo(Vector3 world, int frames = 30)
    {
        Vector3 from = Input.mousePosition, to = Camera.main.WorldToScreenPoint(world);
        for (int i = 1; i <= frames; i++)
        {
            Engine.SetMousePosition(Vector3.Lerp(from, to, i / (float)frames));
            Engine.Frame();
        }
    }

    public static SaveData Save => SaveManager.Instance.Data;

    public static void Dump() => System.IO.File.WriteAllLines("/tmp/p2log.txt", Engine.Log.ConvertAll(l => l.type + ": " + l.message));

    public static bool Logged(string text) => Engine.Log.Exists(l => l.message.Contains(text));
}
