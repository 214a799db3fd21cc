// The scenes src loads by name, each built from the game's classes with their serialized fields set as its scene file would set them; blank placeholders stand for the art.
using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    /// <summary>Registers a builder for each scene name and describes the sound events the scenes measure or attach to objects (the stand-in has no bank).</summary>
    public static void Register()
    {
        Scene(SceneLoadManager.TITLE, TitleScene);
        Scene(SceneLoadManager.ATTIC_INTRO, AtticScene);
        Scene(SceneLoadManager.CUTSCENE, ComicScene);
        Scene(SceneLoadManager.GAME, GameScene);
        Scene(SceneLoadManager.DEMO, GameScene); // the demo plays in the same library
        Engine.AddAudioEvent("event:/Cutscenes/AtticIntro", 5000, true);
        foreach (string path in new[] { "event:/Cutscenes/Comic", "event:/Cutscenes/LibraryIntro", "event:/UI/StartGame", "event:/Props/Impact" })
            Engine.AddAudioEvent(path, 1000, true);
    }

    static void Scene(string name, Action build) { Engine.RegisterScene(name, () => { Console.WriteLine("[scene " + name + "]"); build(); }); }

    static void TitleScene()
    {
        Transform ui = Core();
        ClickableObject Clickable(string name, float x, bool active = true)
        {
            GameObject go = Obj(name, null, active, new Vector3(x, 1.6f, 3f));
            Add<BoxCollider>(go, b => b.size = new Vector3(0.8f, 0.4f, 0.1f));
            return Add<ClickableObject>(go);
        }
        ClickableObject start = Clickable("StartGameClickable", -1.5f);
        Add<MeshRenderer>(start.gameObject, r => r.sharedMaterial = new Material("StartGame"));
        Add<MaterialLocalizer>(start.gameObject);
        GameObject titleMenu = Obj("TitleMenu", ui.Find("Menus"));
        Add<TitleMenu>(titleMenu);
        OptionsScreen options = Options(titleMenu.transform);
        Title title = Add<Title>(Obj("Title"), t =>
        {
            t.StartGameClickable = start;
            t.ContinueClickable = Clickable("ContinueClickable", -0.5f, false);
            t.OptionsClickable = Clickable("OptionsClickable", 0.5f);
            t.QuitClickable = Clickable("QuitClickable", 1.5f);
            t.VersionNumber = Text("Version", ui);
            t.NewGameMaterial = new Material("NewGame");
            t.KateLetter = Obj("KateLetter", ui, false);
            t.startGameFmodEvent = Sfx("event:/UI/StartGame");
        });
        Button("Back", options.transform, () => { titleMenu.SetActive(false); title.ResetClickables(); });
    }

    static void AtticScene()
    {
        Core();
        Add<AtticIntro>(Obj("AtticIntro"), a => a.introCutscene = Cutscene("AtticIntro", 5f));
    }

    static void ComicScene()
    {
        Core();
        GameObject comic = Obj("Comic");
        VideoPlayer player = Add<VideoPlayer>(comic);
        Add<ComicCutscene>(comic, c =>
        {
            c.videoPlayer = player;
            c.videoClip = player.clip = new VideoClip("Comic", 4);
            c.cutscene.sfx = Sfx("event:/Cutscenes/Comic");
        });
    }

    /// <summary>The library: the managers GameManager sets up, the props its start routine reaches, the TV with its VCR and a tape.</summary>
    static void GameScene()
    {
        Core();
        Add<GetUpInput>(Obj("GetUpInput"));
        Add<FurnitureManager>(Obj("FurnitureManager"));
        Add<PuzzleManager>(Obj("PuzzleManager"));
        // Puzzles' own props that no path plays: GameManager only asks the activity block to reset its nightlight sound (its component is left
        // disabled, so its puzzle is not set up) and the desk only holds the padlock (left inactive).
        Add<WoodenActivityBlock>(Obj("WoodenActivityBlock"), b => { b.enabled = false; b.resetNightlightSfx = Sfx("event:/Props/Nightlight"); });
        FrontDesk desk = Add<FrontDesk>(Obj("FrontDesk"), d => d.padlock = Add<Padlock>(Obj("Padlock", null, false)));
        Hammer hammer = Add<Hammer>(Holdable("Hammer", new Vector3(-3f, 0.5f, 2f), new Vector3(0.1f, 0.1f, 0.4f)), h => h.PhysSoundFmodEvent = Sfx("event:/Props/Impact"));
        Add<GameManager>(Obj("GameManager"), g =>
        {
            g.frontDesk = desk;
            g.officeDoor = Add<OfficeDoor>(Obj("OfficeDoor"));
            g.hammer = hammer;
            g.trainSet = Add<TrainSet>(Obj("TrainSet", null, false));
            g.staticMaterial = new Material("Static");
            g.introCutscene = Cutscene("LibraryIntro", 5f);
        });

        GameObject tv = Obj("TV", null, true, new Vector3(0f, 1f, 3f));
        GameObject vcr = Obj("VCR", tv.transform, true, new Vector3(0f, -0.6f, 0f));
        GameObject clickable = Obj("TVClickable", tv.transform);
        Add<BoxCollider>(clickable);
        Add<TV>(tv, t =>
        {
            t.InteractClickable = Add<ClickableObject>(clickable);
            t.CameraZoomTransform = Obj("TVZoom", tv.transform, true, new Vector3(0f, 0.2f, -1.3f)).transform;
            t.CameraTapeAnimTransform = Obj("TapeSlot", vcr.transform).transform;
            t.TapeInsertAnimation = Clip(vcr, "TapeInsert", 1.5f);
            t.TapeRemoveAnimation = Clip(vcr, "TapeRemove", 1.5f);
            t.BlueScreenVideo = Video("ATA2_BlueScreen", 10);
            t.DisablePauseTapeEvent = Asset<TapeEvent>("DisablePause");
            t.PauseOverlay = Add<MeshRenderer>(Obj("PauseOverlay", tv.transform));
            t.StaticOverlay = Obj("StaticOverlay", tv.transform, false);
            t.MainTVMesh = Add<MeshRenderer>(Obj("Screen", tv.transform), r => r.sharedMaterials = new[] { new Material("TVBody"), new Material("TVScreen") });
        });

        GameObject tape = Holdable("Tape", new Vector3(0.6f, 1f, 1.5f), new Vector3(0.2f, 0.05f, 0.1f));
        Add<HoldableObject>(tape, h => { h.HoldSoundFmodEvent = Sfx("event:/Props/PickUp"); h.DropSoundFmodEvent = Sfx("event:/Props/Drop"); h.PhysSoundFmodEvent = Sfx("event:/Props/Impact"); });
        Add<TapeComponent>(tape, t =>
        {
            t.id = "Tape1";
            t.StartScene = Asset<SceneData>("Tape1_Scene1", s =>
            {
                s.IntroVideo = Video("Tape1_Scene1", 8);
                s.InteractMode = InteractionMode.Auto;
                s.AutoInputPrompt.EndTape = true;
            });
        });
    }

    /// <summary>What every scene holds: the save and platform objects the game keeps (made once), the floor, the player with its camera, and the managers and menus.</summary>
    static Transform Core()
    {
        if (SaveManager.Instance == null)
        {
            GameObject save = Obj("SaveManager");
            Add<SaveManager>(save, s => s.AutoSaveIcon = Add<Image>(Obj("AutoSaveIcon", save.transform, false)));
        }
        if (DorvodorSteamworks.Instance == null) Add<DorvodorSteamworks>(Obj("Steamworks"));
        GameObject floor = Obj("Floor", null, true, new Vector3(0f, -0.5f, 0f));
        Add<BoxCollider>(floor, b => b.size = new Vector3(50f, 1f, 50f));

        Transform ui = Obj("UI").transform;
        GameObject player = Obj("Player");
        Add<CharacterController>(player, c => c.center = Vector3.up);
        GameObject cam = Obj("Camera", player.transform, true, new Vector3(0f, 1.6f, 0f));
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        Add<PlayerInputController>(player, p =>
        {
            p.CameraTransform = Obj("CameraStand", player.transform, true, new Vector3(0f, 1.6f, 0f)).transform;
            p.CameraCrouchTransform = Obj("CameraCrouch", player.transform, true, new Vector3(0f, 0.8f, 0f)).transform;
            p.HeldObjectHoldTransform = Obj("Hold", cam.transform, true, new Vector3(0.3f, -0.3f, 0.6f)).transform;
            p.HeldObjectDropTransform = Obj("Drop", cam.transform, true, new Vector3(0f, 0f, 1f)).transform;
            p.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
            p.ItemThrowCheckLayerMask = LayerMask.GetMask("Default");
            p.CrosshairImage = Add<Image>(Obj("Crosshair", ui));
        });
        Add<PlayerCamera>(player, c =>
        {
            c.BlackoutImage = Add<Image>(Obj("Blackout", ui));
            c.PauseButton = Add<Button>(Obj("TVPauseButton", ui));
            c.BackButton = Add<Button>(Obj("TVBackButton", ui));
            c.SkipButton = Add<Button>(Obj("TVSkipButton", ui));
            c.PauseButtonGlow = Add<Image>(Obj("PauseButtonGlow", ui, false));
        });

        Add<CursorManager>(Obj("CursorManager"));
        Add<AudioManager>(Obj("AudioManager"), a => a.DefaultPoolSize = 0);
        GameObject video = Obj("VideoManager");
        Add<VideoPlayer>(video);
        Add<AudioSource>(video);
        Add<VideoManager>(video, v => v.TVOffMat = new Material("TVOff"));
        Add<AnimationManager>(Obj("AnimationManager"));
        Add<CutsceneManager>(Obj("CutsceneManager"));
        GameObject subtitles = Obj("Subtitles", ui);
        Add<TextMeshProUGUI>(subtitles);
        Add<SubtitleManager>(subtitles);
        GameObject warning = Obj("AutoSaveWarning", ui, false);
        Add<SceneLoadManager>(Obj("SceneLoadManager"), s =>
        {
            s.LoadingText = Text("LoadingText", ui, false);
            s.AutoSaveWarning = warning;
            s.AutoSaveText = Text("AutoSaveText", warning.transform);
        });

        GameObject menus = Obj("Menus", ui);
        Add<MenuManager>(menus);
        GameObject pause = Obj("PauseMenu", menus.transform);
        Add<PauseMenu>(pause);
        MainPauseScreen main = Add<MainPauseScreen>(Obj("MainPauseScreen", pause.transform, false));
        Button("Resume", main.transform, main.ResumeButton);
        Options(pause.transform);
        // MenuManager fills the graphics screen's resolution toggle at Awake; its other toggles wait for the screen, which no path opens.
        Add<GraphicsScreen>(Obj("GraphicsScreen", pause.transform, false), g => g.Resolution = Toggle("Resolution", g.transform));
        GameObject confirm = Obj("ConfirmationWindow", ui);
        ConfirmationWindow window = Add<ConfirmationWindow>(confirm);
        Text("Message", confirm.transform);
        Button("Yes", confirm.transform, window.AcceptConfirmationButton);
        Button("No", confirm.transform, window.CloseConfirmationWindowButton);
        return ui;
    }

    /// <summary>The options screen of a menu: volume (with its step-down button), language and starting tape.</summary>
    static OptionsScreen Options(Transform menu)
    {
        OptionsScreen options = Add<OptionsScreen>(Obj("OptionsScreen", menu, false), o =>
        {
            o.VolumeSlider = Add<MenuSlider>(Obj("Volume", o.transform), s =>
            {
                s.SliderLabelText = Text("Label", s.transform);
                s.SliderLabelText.text = "Volume";
                s.SliderValueText = Text("Value", s.transform);
                s.Slider = Add<Slider>(Obj("Slider", s.transform));
            });
            o.LanguageToggle = Toggle("Language", o.transform);
            o.StartingTapeToggle = Toggle("StartingTape", o.transform);
        });
        Button("VolumeDown", options.transform, options.VolumeSlider.Button_DecreaseSlider);
        return options;
    }

    static MenuToggle Toggle(string name, Transform parent)
    {
        return Add<MenuToggle>(Obj(name, parent), t =>
        {
            t.LabelText = Text("Label", t.transform);
            t.LabelText.text = name;
            t.ToggleText = Text("Value", t.transform);
        });
    }

    /// <summary>A prop the player can pick up: a box collider, a sleeping rigidbody and a clickable (its HoldableObject is added by the caller).</summary>
    static GameObject Holdable(string name, Vector3 at, Vector3 size)
    {
        GameObject go = Obj(name, null, true, at);
        Add<BoxCollider>(go, b => b.size = size);
        Add<Rigidbody>(go);
        Add<ClickableObject>(go);
        return go;
    }

    /// <summary>An animated cutscene: its clip (held by an animator), a camera spot, props hidden at its end and a sound.</summary>
    static CutsceneData Cutscene(string name, float seconds)
    {
        return new CutsceneData
        {
            clip = Clip(Obj(name + "Animation"), name, seconds),
            cameraTransform = Obj(name + "Camera", null, true, new Vector3(0f, 2.5f, -1f)).transform,
            hideOnEnd = Obj(name + "Props"),
            sfx = Sfx("event:/Cutscenes/" + name),
            sfxOnEnd = Sfx("event:/Cutscenes/" + name + "End"),
        };
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent = null, bool active = true, Vector3 at = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = at;
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds a component as a scene file holds it: a game script's serialized lists, arrays and classes are never null (the engine's loader makes them empty); then the fields the scene sets.</summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.AddComponent<T>();
        if (typeof(T).Assembly == typeof(Title).Assembly) Defaults(c);
        set?.Invoke(c);
        return c;
    }

    /// <summary>An asset the scene references (TapeEvent, SceneData, TapeVideo ...), made in code.</summary>
    static T Asset<T>(string name, Action<T> set = null) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        Defaults(asset);
        set?.Invoke(asset);
        return asset;
    }

    static void Defaults(object o) { JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(o), o); }

    /// <summary>A blank clip of that length, held by an Animator on the object (AnimationManager plays a clip on the animator holding it).</summary>
    static AnimationClip Clip(GameObject holder, string name, float seconds)
    {
        Animator animator = holder.GetComponent<Animator>() ?? holder.AddComponent<Animator>();
        animator.runtimeAnimatorController ??= new RuntimeAnimatorController();
        var clip = new AnimationClip { name = name, length = seconds };
        animator.runtimeAnimatorController.animationClips = [.. animator.runtimeAnimatorController.animationClips, clip];
        return clip;
    }

    static TapeVideo Video(string name, double seconds) { return Asset<TapeVideo>(name, v => v.VideoClip = new VideoClip(name, seconds)); }

    static EventReference Sfx(string path) { return new EventReference { Path = path }; }

    static TextMeshProUGUI Text(string name, Transform parent, bool active = true) { return Add<TextMeshProUGUI>(Obj(name, parent, active)); }

    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(Obj(name, parent));
        button.onClick.AddListener(onClick);
        return button;
    }
}
