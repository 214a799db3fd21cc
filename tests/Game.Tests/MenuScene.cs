/*
 * Base class for the menu tests. Each test's constructor forces an en-US culture and resets the
 * game's static flags. GameScene or TitleScene then assembles the scene and stores its menu
 * screens in fields, and disposal restores the culture and statics before the base class tears
 * down. On builds an object with its component; Text, Toggle, Slider and Page build widgets and
 * screens on top of it, and Live activates a finished root. Input helpers pair each press with
 * frames so the game sees both the press and the release.
 */
using System;
using System.Globalization;
using System.Linq;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Video = UnityEngine.Video;

/// <summary>
/// Builds the objects of the game's menu scenes as a scene file holds them: each hierarchy under an
/// inactive root whose fields are set first, so Awake runs on activation as when a scene loads.
/// </summary>
public abstract class MenuTest : EngineTest, IDisposable
{
    /// <summary>
    /// These fields are filled by GameScene and stay null in tests that build their own objects.
    /// </summary>
    protected MenuManager Menus;
    protected PauseMenu Pause;
    protected OptionsScreen Options;
    protected GraphicsScreen Graphics;
    protected SubtitleScreen Subtitles;
    protected InputScreen InputOptions;
    protected ControlRemapScreen Remap;
    /// <summary>
    /// The remap screen's single row, bound to action 1.
    /// </summary>
    protected InputActionMapper MoveRow;

    /// <summary>
    /// Read when the test is constructed, before the constructor replaces it, so that Dispose can
    /// put it back.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    /// <summary>A player's machine runs under a named culture, which the default language is read from.</summary>
    protected MenuTest()
    {
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        // Runs before any scene is built, so each test starts from launch-time statics.
        Launch();
    }

    void IDisposable.Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        Launch();
        // Ends with the base class's Dispose, after the culture and statics are restored.
        Dispose();
    }

    /// <summary>The game's static state as at launch (a scene unloaded by Engine.Reset gets no OnDisable).</summary>
    static void Launch() => (ControlRemapScreen.ControlRemapIsOpen, Title.doDemoZoom, Playtime.LastOpenedMenuTime) = (false, false, 0f);

    /// <summary>A new object under parent (inactive when it has none) with component T set up.</summary>
    protected static T On<T>(Transform parent, string name, Action<T> setup = null) where T : Component
    {
        var go = new GameObject(name);
        // Only a root starts inactive. A child stays active so it follows its root, and SetParent
        // with false keeps its local position values.
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        // GetComponent comes first, so a component the object already has, such as its Transform,
        // is reused rather than added twice.
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        // Setup runs while the root is still inactive, so fields are in place before Awake.
        setup?.Invoke(c);
        return c;
    }

    /// <summary>
    /// One frame after the press and another after the release let the game see both edges of the
    /// key.
    /// </summary>
    protected static void Tap(KeyCode key) { Engine.PressKey(key); Engine.Frame(); Engine.ReleaseKey(key); Engine.Frame(); }

    /// <summary>
    /// Activating the root, not the component's own object, wakes the whole hierarchy, so any
    /// component in it can be passed.
    /// </summary>
    protected static T Live<T>(T c) where T : Component { c.transform.root.gameObject.SetActive(true); return c; }

    /// <summary>An emitter that plays "event:/Radio" from its Start.</summary>
    protected static StudioEventEmitter Radio() => Live(On<StudioEventEmitter>(null, "Radio", e =>
    {
        e.EventReference = RuntimeManager.PathToEventReference("event:/Radio");
        // The event starts from the emitter's Start, not its Awake.
        e.PlayEvent = EmitterGameEvent.ObjectStart;
    }));

    protected static TextMeshProUGUI Text(Transform parent, string name, string text = "") => On<TextMeshProUGUI>(parent, name, t => t.text = text);

    protected static MenuToggle Toggle(Transform parent, string label) => On<MenuToggle>(parent, label, t =>
    {
        // The label text equals the object's name, so the widget's translation key comes from that
        // string, for example "Red".
        t.LabelText = Text(t.transform, "Label", label);
        t.ToggleText = Text(t.transform, "Value");
    });

    protected static MenuSlider Slider(Transform parent, string label) => On<MenuSlider>(parent, label, s =>
    {
        s.SliderLabelText = Text(s.transform, "Label", label);
        s.SliderValueText = Text(s.transform, "Value");
        // The Slider is added on the widget's own object.
        s.Slider = s.gameObject.AddComponent<Slider>();
    });

    /// <summary>A screen under the menu, authored inactive as every screen but the shown one.</summary>
    protected static T Page<T>(Transform menu, Action<T> setup) where T : MenuScreen
    {
        T s = On(menu, typeof(T).Name, setup);
        // Disabled after setup, so activating the menu's root leaves the page hidden until it is
        // shown.
        s.gameObject.SetActive(false);
        return s;
    }

    protected static OptionsScreen OptionsPage(Transform menu) => Page<OptionsScreen>(menu, o =>
    {
        o.VolumeSlider = Slider(o.transform, "Volume");
        o.LanguageToggle = Toggle(o.transform, "Language");
        o.StartingTapeToggle = Toggle(o.transform, "Starting Tape");
        // A single button, labelled Graphics.
        o.Buttons = new[] { On<MenuButton>(o.transform, "Graphics", b => b.ButtonText = Text(b.transform, "Text", "Graphics")) };
    });

    /// <summary>The player with its camera, the cursor, save, audio, video, subtitle and scene-load managers, the
    /// confirmation window, and the menu manager holding the pause menu and its screens.</summary>
    protected void GameScene()
    {
        Live(On<CursorManager>(null, "CursorManager", c => c.ClickCursor = new Texture2D(1, 1)));
        // A 50 by 50 floor slab sits one and a half units below the origin, under the player.
        Live(On<BoxCollider>(null, "Floor", f => (f.transform.position, f.transform.localScale) = (new Vector3(0, -1.5f, 0), new Vector3(50, 1, 50))));
        Live(On<PlayerInputController>(null, "Player", p =>
        {
            p.gameObject.AddComponent<CharacterController>();
            p.CrosshairImage = On<Image>(p.transform, "Crosshair");
            // Clicks are limited to the Default and HeldObject layers.
            p.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
            On<PlayerCamera>(p.transform, "Camera", c =>
            {
                // Tagged MainCamera so that lookups of the main camera find it.
                c.gameObject.AddComponent<Camera>().tag = "MainCamera";
                c.BlackoutImage = On<Image>(c.transform, "Blackout");
                c.PauseButton = On<Button>(c.transform, "PauseButton");
                c.BackButton = On<Button>(c.transform, "BackButton");
                c.SkipButton = On<Button>(c.transform, "SkipButton");
                c.PauseButtonGlow = On<Image>(c.transform, "Glow");
            });
        }));
        Live(On<SaveManager>(null, "SaveManager", s => s.AutoSaveIcon = On<Image>(s.transform, "AutoSaveIcon")));
        Live(On<SceneLoadManager>(null, "SceneLoadManager", s =>
        {
            s.LoadingText = Text(s.transform, "Loading");
            s.AutoSaveText = Text(s.transform, "AutoSave");
            // The warning object is the AutoSave text's own object.
            s.AutoSaveWarning = s.AutoSaveText.gameObject;
        }));
        Live(On<ConfirmationWindow>(null, "ConfirmationWindow", w => Text(w.transform, "Text")));
        // The subtitle text sits on the manager's own object, where the tests read its colour and
        // size.
        Live(On<SubtitleManager>(null, "Subtitles", s => s.gameObject.AddComponent<TextMeshProUGUI>()));
        Live(On<VideoManager>(null, "VideoManager", v => { v.gameObject.AddComponent<Video.VideoPlayer>(); v.gameObject.AddComponent<AudioSource>(); }));
        Menus = On<MenuManager>(null, "MenuManager", m =>
        {
            Pause = On<PauseMenu>(m.transform, "PauseMenu", p =>
            {
                Page<MainPauseScreen>(p.transform, null);
                Options = OptionsPage(p.transform);
                Graphics = Page<GraphicsScreen>(p.transform, g =>
                {
                    g.QualatyLevel = Toggle(g.transform, "Quality");
                    g.VSync = Toggle(g.transform, "VSync");
                    g.Fullscreen = Toggle(g.transform, "Fullscreen");
                    g.TargetFPS = Toggle(g.transform, "Target FPS");
                    g.Resolution = Toggle(g.transform, "Resolution");
                });
                Subtitles = Page<SubtitleScreen>(p.transform, s =>
                {
                    s.EnableSubtitlesToggle = Toggle(s.transform, "Subtitles");
                    s.SubtitleSizeSlider = Slider(s.transform, "Subtitle Size");
                    s.SubtitleColorToggle = Toggle(s.transform, "Subtitle Color");
                });
                InputOptions = Page<InputScreen>(p.transform, i =>
                {
                    i.MouseSensitivitySlider = Slider(i.transform, "Mouse Sensitivity");
                    i.LookInvertToggle = Toggle(i.transform, "Invert Look");
                    // Wires the slider to SetMouseSensitivity as a scene's UI event would; the
                    // mouse test depends on this.
                    i.MouseSensitivitySlider.Slider.onValueChanged.AddListener(v => i.SetMouseSensitivity());
                });
                Remap = Page<ControlRemapScreen>(p.transform, r => MoveRow = On<InputActionMapper>(r.transform, "Move", a =>
                {
                    // The reset button is built inside the row's setup, but it is parented to the
                    // remap screen beside the row.
                    On<Button>(r.transform, "ResetInputs").gameObject.AddComponent<ResetInputsButton>();
                    // Action 1 is the one the remap tests read as Move.
                    a.ActionID = 1;
                    a.ActionLabel = Text(a.transform, "Label", "Move");
                    a.PositiveAxisLabel = Text(a.transform, "ForwardLabel", "Forward");
                    a.PositiveAxisButton = Text(a.transform, "Forward").gameObject.AddComponent<Button>();
                    a.NegativeAxisLabel = Text(a.transform, "BackwardLabel", "Backward");
                    a.NegativeAxisButton = Text(a.transform, "Backward").gameObject.AddComponent<Button>();
                }));
            });
        });
        // The whole menu tree wakes at once here, while the screens built by Page stay inactive.
        Live(Menus);
        Live(On<AudioManager>(null, "AudioManager", a =>
        {
            // A pool of two pooled audio objects.
            a.DefaultPoolSize = 2;
            a.PooledAudioObject = On<PoolableAudio>(null, "PooledAudio", p => p.gameObject.AddComponent<AudioSource>()).gameObject;
        }));
        // One frame lets every live object run Start.
        Engine.Frame();
    }

    /// <summary>The title scene: the game scene's managers, the title menu with its options screen, and the title's
    /// clickables in front of the camera (the start button at the centre of the screen).</summary>
    protected Title TitleScene(bool gameStarted)
    {
        GameScene();
        // Set before the title objects go live, so the title reads it when they wake.
        SaveManager.Instance.Data.GameStarted = gameStarted;
        Live(On<TitleMenu>(null, "TitleMenu", t => OptionsPage(t.transform)));
        ClickableObject Clickable(Transform title, string name) => On<ClickableObject>(title, name, c => c.gameObject.AddComponent<MeshRenderer>());
        Title screen = Live(On<Title>(null, "Title", t =>
        {
            (t.QuitClickable, t.OptionsClickable, t.StartGameClickable) = (Clickable(t.transform, "Quit"), Clickable(t.transform, "Options"), Clickable(t.transform, "Start"));
            t.StartGameClickable.gameObject.AddComponent<BoxCollider>();
            t.StartGameClickable.GetComponent<MeshRenderer>().sharedMaterial = new Material("Start");
            t.StartGameClickable.gameObject.AddComponent<MaterialLocalizer>();
            // Placed at z 2 with a collider, so clicks at the screen centre can hit it.
            t.StartGameClickable.transform.position = new Vector3(0, 0, 2);
            t.ContinueClickable = Clickable(t.transform, "Continue");
            // Continue starts hidden, as KateLetter does below.
            t.ContinueClickable.gameObject.SetActive(false);
            t.VersionNumber = Text(t.transform, "Version");
            t.NewGameMaterial = new Material("NewGame");
            t.KateLetter = On<Image>(t.transform, "KateLetter", i => i.gameObject.AddComponent<TalmeRa.Dorvodor.FirstGame.KateLetterLocalization>()).gameObject;
            t.KateLetter.SetActive(false);
            (t.letterFadeTime, t.delayZoomDuration, t.zoomOutDuration) = (0.5f, 0.5f, 1f);
            t.demoZoomPosition = On<Transform>(t.transform, "ZoomStart", z => z.position = new Vector3(0, 1, -5));
            t.cameraPosition = On<Transform>(t.transform, "ZoomEnd", z => z.position = new Vector3(0, 1, 0));
            t.startGameFmodEvent = FMODUnity.RuntimeManager.PathToEventReference("event:/UI/StartGame");
            t.SettingResetDebugSound = FMODUnity.RuntimeManager.PathToEventReference("event:/UI/Reset");
        }));
        Engine.SetMousePosition(new Vector3(960, 540, 0));
        Engine.Frame();
        return screen;
    }

    /// <summary>A click with the player's interact button at the mouse, and the click lockout's wait.</summary>
    protected static void Click()
    {
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Run(0.2f);
    }

    /// <summary>Pauses and presses Options on the main pause screen; a frame lets the screen's widgets start.</summary>
    protected void OpenOptions()
    {
        Menus.PauseGame(true);
        Pause.GetComponentInChildren<MainPauseScreen>().OptionsButton();
        Engine.Frame();
    }

    /// <summary>
    /// True when any logged message starts with the given text, so a test can match a message
    /// without its variable tail.
    /// </summary>
    protected bool Logged(string start) => Engine.Log.Any(l => l.message.StartsWith(start));
}
