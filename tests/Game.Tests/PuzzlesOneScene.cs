using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// The library scene's common objects for the PuzzlesOne job tests (player with camera, save,
/// audio, cursor, menu and Steam managers, a floor), and small ways to click, listen and build.
/// AnimationManager and ItemManager come last, from Ready(), once the job's objects exist.
/// </summary>
public abstract class PuzzlesOneTest : EngineTest
{
    protected PlayerInputController Player;
    protected Camera Cam;

    protected PuzzlesOneTest() { Build(); }

    /// <summary>Quits and starts the scene again on the same save folder.</summary>
    protected void Restart()
    {
        Engine.Reset();
        Engine.PersistentDataPath = DataPath;
        Build();
    }

    void Build()
    {
        GraphicsScreen.cachedResolutions = new List<ResolutionOption>();
        Make<SaveManager>(setup: s => s.AutoSaveIcon = Make<Image>("AutoSaveIcon"));
        Make<CursorManager>(); Make<MenuManager>(); Make<DorvodorSteamworks>();
        Make<AudioManager>(setup: a => a.DefaultPoolSize = 0);
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(50, 1, 50));
        var go = new GameObject("Player");
        go.SetActive(false);
        go.transform.position = Vector3.up;
        go.AddComponent<CharacterController>();
        Cam = new GameObject("Camera").AddComponent<Camera>();
        Cam.tag = "MainCamera";
        Cam.transform.SetParent(go.transform, false);
        Cam.transform.localPosition = new Vector3(0, 0.6f, 0);
        Player = go.AddComponent<PlayerInputController>();
        Player.CrosshairImage = Make<Image>("Crosshair");
        Player.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
        Player.DropForce = 0;
        Player.CameraTransform = Player.CameraCrouchTransform = Child(go.transform, "CamPos", Cam.transform.localPosition);
        Player.HeldObjectHoldTransform = Child(Cam.transform, "Hold", new Vector3(0.3f, -0.3f, 0.5f));
        Player.HeldObjectDropTransform = Child(go.transform, "Drop", new Vector3(0, 1, 1));
        var pc = go.AddComponent<PlayerCamera>();
        pc.BlackoutImage = Make<Image>("Blackout");
        pc.PauseButtonGlow = Make<Image>("PauseGlow");
        pc.PauseButtonGlow.gameObject.SetActive(false);
        pc.PauseButton = Make<Button>("Pause"); pc.BackButton = Make<Button>("Back"); pc.SkipButton = Make<Button>("Skip");
        go.SetActive(true);
        Player.ToggleMovement(true);
    }

    /// <summary>The managers that gather the scene's animators and resettables, then the first frame.</summary>
    protected static void Ready()
    {
        Make<AnimationManager>();
        Make<ItemManager>();
        Engine.Frame();
    }

    protected static Transform Child(Transform parent, string name, Vector3 local)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = local;
        return t;
    }

    protected static GameObject Box(string name, Vector3 position, Vector3 scale)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.transform.localScale = scale;
        go.AddComponent<BoxCollider>();
        return go;
    }

    protected static ClickableObject Clickable(string name, Vector3 position) =>
        Box(name, position, Vector3.one * 0.2f).AddComponent<ClickableObject>();

    /// <summary>A prop the player can pick up: small box collider, sleeping rigidbody, clickable.</summary>
    protected static T Holdable<T>(string name, Vector3 position, Action<T> setup = null) where T : HoldableObject
    {
        GameObject go = Box(name, position, Vector3.one * 0.2f);
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        go.AddComponent<ClickableObject>();
        T h = go.AddComponent<T>();
        setup?.Invoke(h);
        go.SetActive(true);
        return h;
    }

    /// <summary>A clip of that length in an animator on the object (added if it has none).</summary>
    protected static AnimationClip Clip(GameObject owner, string name, float length = 1f)
    {
        var animator = owner.GetComponent<Animator>() ?? owner.AddComponent<Animator>();
        animator.runtimeAnimatorController ??= new RuntimeAnimatorController();
        var clip = new AnimationClip { name = name, length = length };
        animator.runtimeAnimatorController.animationClips = animator.runtimeAnimatorController.animationClips.Append(clip).ToArray();
        return clip;
    }

    protected static EventReference Sfx(string name) => new EventReference { Path = "event:/" + name };

    protected static TapeEvent Ev(string name)
    {
        var e = ScriptableObject.CreateInstance<TapeEvent>();
        e.name = name;
        e.signals = new TapeEventSignal[0];
        return e;
    }

    /// <summary>
    /// Gives each public TapeEvent and EventReference field of the script an event or SFX named
    /// after the field, and with an owner each AnimationClip field a 4 s clip of that name.
    /// </summary>
    protected static void Fill(Component script, GameObject clips = null)
    {
        foreach (FieldInfo f in script.GetType().GetFields())
        {
            if (f.FieldType == typeof(TapeEvent)) f.SetValue(script, Ev(f.Name));
            else if (f.FieldType == typeof(EventReference)) f.SetValue(script, Sfx(f.Name));
            else if (f.FieldType == typeof(AnimationClip) && clips != null) f.SetValue(script, Clip(clips, f.Name, 4));
        }
    }

    /// <summary>Aims the mouse at the object and clicks with the interact button.</summary>
    protected void Click(Component target)
    {
        Press(target);
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Engine.Run(0.15f);
    }

    protected void Press(Component target) => Press(Cam.WorldToScreenPoint(target.transform.position));

    protected static void Press(Vector3 screen)
    {
        Engine.SetMousePosition(screen);
        Engine.PressMouse(0);
        Engine.Frame();
    }

    /// <summary>Clicks at the sky: drops what the player holds, and lets it land.</summary>
    protected static void ClickNothing()
    {
        Press(new Vector3(960, 1070, 0));
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Engine.Run(1f);
    }

    /// <summary>A puzzle as the scene lists it, with empty lists and one enable event.</summary>
    protected static Puzzle NewPuzzle(string name, PuzzleId id) => new Puzzle
    {
        Name = name, Id = id, lockPuzzleVariables = new(), onEnableVariables = new(), PreviousPuzzleTapes = new(), OtherTapesToDisable = new(),
        SolvedPuzzleTapes = new(), PuzzleEnabledEvents = new() { Ev("Enable" + name) }, PuzzleDisabledEvents = new TapeEvent[0], PuzzleItems = new PuzzleItem[0],
    };

    protected static PuzzleManager Puzzles(params Puzzle[] puzzles) =>
        Make<PuzzleManager>(setup: m => { m.Puzzles = puzzles; m.TableRemoveObjTrigger = Make<RemoveHeldObjTrigger>("TableTrigger"); });

    /// <summary>How many SFX of that name AudioManager started that still play (the stand-in's events are endless).</summary>
    protected static int Plays(string name) => AudioManager.GetAllInstancesOfSfx(Sfx(name)).Count;

    protected static bool Played(string name) => Plays(name) > 0;

    protected static bool Achieved(string name) => new Steamworks.Data.Achievement(name).State;

    protected static bool Logged(string text) => Engine.Log.Any(l => l.message.Contains(text));

    protected string SaveFile => File.ReadAllText(Path.Combine(DataPath, "save.sav"));

    protected static SaveData Data => SaveManager.Instance.Data;
}
