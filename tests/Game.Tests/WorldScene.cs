using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// The player's part of a game scene as its file holds it: cursor, audio and menu managers, a floor,
/// and the player rig (character controller, input controller, player camera, its camera, hold and
/// drop points, crosshair, blackout and the three camera buttons); plus world props built on it.
/// </summary>
public abstract class WorldTest : EngineTest
{
    protected PlayerInputController Player;
    protected PlayerCamera Rig;
    protected Camera Eye;
    protected CursorManager Cursors;
    protected BoxCollider Floor;

    /// <summary>A new active object under parent (or at the root) with T on it.</summary>
    protected static T Child<T>(Transform parent, string name, Vector3 local = default) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = local;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    protected static EventReference Sfx(string name) => new EventReference { Path = "event:/" + name };

    protected static int Played(string name) => AudioManager.GetAllInstancesOfSfx(Sfx(name)).Count;

    protected static void Near(Vector3 expected, Vector3 actual) => Xunit.Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

    protected static bool Logged(string start) => Engine.Log.Exists(l => l.message.StartsWith(start));

    /// <summary>Builds the managers and the player, standing on the floor at the origin and looking along +z.</summary>
    protected void Scene()
    {
        Cursors = Make<CursorManager>(setup: c => { c.NormalCursor = new Texture2D(1, 1); c.ClickCursor = new Texture2D(1, 1); });
        Make<AudioManager>(setup: a => a.DefaultPoolSize = 0);
        Make<MenuManager>(setup: m =>
        {
            var g = Child<GraphicsScreen>(m.transform, "Graphics");
            g.Resolution = Child<MenuToggle>(g.transform, "Resolution");
            g.Resolution.LabelText = Child<TextMeshProUGUI>(g.Resolution.transform, "Label");
            g.Resolution.ToggleText = Child<TextMeshProUGUI>(g.Resolution.transform, "Value");
            g.gameObject.SetActive(false);
        });
        Floor = Make<BoxCollider>("Floor", f => { f.transform.position = new Vector3(0f, -1.5f, 0f); f.size = new Vector3(100f, 1f, 100f); });
        Player = Make<PlayerInputController>("Player", p =>
        {
            p.gameObject.AddComponent<CharacterController>();
            Rig = p.gameObject.AddComponent<PlayerCamera>();
            Eye = Child<Camera>(p.transform, "Camera", new Vector3(0f, 0.6f, 0f));
            Eye.tag = "MainCamera";
            p.CameraTransform = Child<Transform>(p.transform, "Stand", new Vector3(0f, 0.6f, 0f));
            p.CameraCrouchTransform = Child<Transform>(p.transform, "Crouch", new Vector3(0f, -0.2f, 0f));
            p.HeldObjectHoldTransform = Child<Transform>(Eye.transform, "Hold", new Vector3(0.4f, -0.3f, 0.8f));
            p.HeldObjectDropTransform = Child<Transform>(Eye.transform, "Drop", new Vector3(0f, 0f, 1.5f));
            p.ClickableLayerMask = LayerMask.GetMask("Default", "HeldObject");
            p.ItemThrowCheckLayerMask = LayerMask.GetMask("Default");
            p.CrosshairImage = Child<Image>(p.transform, "Crosshair");
            Rig.BlackoutImage = Child<Image>(p.transform, "Blackout");
            Rig.BackButton = Child<Button>(p.transform, "Back");
            Rig.PauseButton = Child<Button>(p.transform, "Pause");
            Rig.SkipButton = Child<Button>(p.transform, "Skip");
            Rig.PauseButtonGlow = Child<Image>(p.transform, "Glow");
            Rig.BackButton.onClick.AddListener(Rig.Button_BackButtonPressed);
            Rig.PauseButton.onClick.AddListener(Rig.Button_PauseButtonPressed);
            Rig.SkipButton.onClick.AddListener(Rig.Button_SkipButtonPressed);
        });
        Centre();
    }

    /// <summary>Puts the pointer back in the middle of the screen, where the locked cursor is.</summary>
    protected static void Centre() => Engine.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));

    /// <summary>A box the player can click, in front of the camera.</summary>
    protected static ClickableObject Clickable(string name, Vector3 position) =>
        Make<ClickableObject>(name, c => { c.transform.position = position; c.gameObject.AddComponent<BoxCollider>(); });

    /// <summary>A holdable box with a rigidbody and its clickable, set up as ItemManager does at load.</summary>
    protected static T Holdable<T>(string name, Vector3 position, Action<T> setup = null) where T : HoldableObject
    {
        T h = Make<T>(name, x =>
        {
            x.transform.position = position;
            x.gameObject.AddComponent<Rigidbody>();
            x.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
            x.gameObject.AddComponent<ClickableObject>();
            x.HoldSoundFmodEvent = Sfx("Hold");
            x.DropSoundFmodEvent = Sfx("Drop");
            setup?.Invoke(x);
        });
        Make<ItemManager>();
        return h;
    }

    /// <summary>Presses and releases the interact button over whatever is under the cursor, then waits out the click lockout.</summary>
    protected static void Click()
    {
        Engine.PressMouse(0);
        Engine.Frame();
        Engine.ReleaseMouse(0);
        Engine.Frame();
        Engine.Run(0.15f);
    }

    protected static void Hold(KeyCode key, float seconds)
    {
        Engine.PressKey(key);
        Engine.Run(seconds);
        Engine.ReleaseKey(key);
    }

    /// <summary>Whether the engine shows the click cursor.</summary>
    protected bool CursorIsClick() => Engine.CursorTexture == Cursors.ClickCursor;
}
