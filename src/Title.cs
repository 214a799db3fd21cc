/*
 * Runs the title screen. It wires four world-space clickables to quit, options, new game and
 * continue. Quit and new game ask for confirmation, and every action disables the clickables until
 * a cancel re-enables them. A new game fades to a letter, waits for Interact, then clears and
 * saves fresh data before loading the first scene. Holding Escape resets settings and input maps.
 * When doDemoZoom is set, the camera starts at a close position and pulls back while the scene
 * lights ramp up from zero.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;

/// <summary>
/// Pairs a light with the intensity it had when found, so DemoZoom can ramp each light back to its
/// own value.
/// </summary>
public class LightInfo
{
    public Light light;
    public float intensity;
}

public class Title : Singleton<Title>, ILocalizationTermFinder
{
    public float ResetSettingsTime = 2f;

    public Transform demoZoomPosition;
    public Transform cameraPosition;

    public float delayZoomDuration = 3f;
    public float zoomOutDuration = 10f;
    public List<LightInfo> lights = new List<LightInfo>();

    public Material NewGameMaterial;
    public GameObject KateLetter;
    public float letterFadeTime = 2f;

    public ClickableObject QuitClickable;
    public ClickableObject OptionsClickable;
    public ClickableObject StartGameClickable;
    public ClickableObject ContinueClickable;

    public TextMeshProUGUI VersionNumber;

    /// <summary>
    /// Static, so the value is shared and survives scene loads. Unity does not serialize it.
    /// </summary>
    public static bool doDemoZoom;

    public EventReference SettingResetDebugSound;

    public EventReference startGameFmodEvent;

    const string NEW_GAME_KEY = "Confirm_NewGame";
    const string NEW_GAME_TEXT = "Are you sure you want to start a new game? This will delete your current save file.";

    const string QUIT_KEY = "Confirm_Quit";
    const string QUIT_TEXT = "Are you sure you want to quit?";

    private void Awake()
    {
        QuitClickable.OnClickUpEvent += Quit;

        OptionsClickable.OnClickUpEvent += Options;

        StartGameClickable.OnClickUpEvent += StartGame;

        ContinueClickable.OnClickUpEvent += Continue;

        VersionNumber.text = "v" + Application.version;
        Debug.Log("DORVODOR THE ADVENTURER VERSION " + Application.version);
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Pausing causes issues with loading of save data (softlocks)
        Singleton<MenuManager>.Instance.CanPause = false;

        Singleton<CursorManager>.Instance.SetCursorVisible(true);

        // Full builds with a started save swap the start button to the new-game material and show
        // Continue.
        if (!BuildManager.isDemo && Singleton<SaveManager>.Instance.Data.GameStarted)
        {
            StartGameClickable.GetComponent<MaterialLocalizer>().SetMaterial(NewGameMaterial);
            ContinueClickable.gameObject.SetActive(true);
        }

        if (doDemoZoom)
            StartCoroutine(DemoZoom());
    }

    void Update()
    {
        // Each Escape press starts a coroutine that resets settings only if the key stays held.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            StartCoroutine(ResetSettingsRoutine());
        }
    }

    /// <summary>
    /// Counts unscaled time so a paused or slowed time scale does not stretch the hold. With the
    /// default 2 s, letting go at 1.5 s ends the loop and changes nothing.
    /// </summary>
    private IEnumerator ResetSettingsRoutine()
    {
        float heldTime = 0f;

        while (Input.GetKey(KeyCode.Escape))
        {
            yield return null;
            // Yielding before counting means the press frame adds no time.
            heldTime += Time.unscaledDeltaTime;

            if (heldTime >= ResetSettingsTime)
            {
                // Clears every PlayerPrefs key, not just the input maps reset below.
                PlayerPrefs.DeleteAll();
                AudioManager.PlaySFX(SettingResetDebugSound);
                Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
                Singleton<PlayerInputController>.Instance.RewiredPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Mouse);
                Debug.Log("Resetting player prefs with debug key");
                break;
            }
        }
    }

    public void DisableClickables()
    {
        QuitClickable.SetClickable(false);
        OptionsClickable.SetClickable(false);
        StartGameClickable.SetClickable(false);
        ContinueClickable.SetClickable(false);
    }

    public void ResetClickables()
    {
        QuitClickable.SetClickable(true);
        OptionsClickable.SetClickable(true);
        StartGameClickable.SetClickable(true);
        ContinueClickable.SetClickable(true);
    }

    void Quit(GameObject clickedObj)
    {
        DisableClickables();

        var message = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", QUIT_KEY);

        // A result equal to the key is treated as no translation, and the built-in English text is
        // used.
        if (message == QUIT_KEY)
            message = QUIT_TEXT;

        // Confirming quits the application, and cancelling re-enables the clickables.
        Singleton<ConfirmationWindow>.Instance.OpenConfirmationWindow(message, Application.Quit, ResetClickables);
    }
    void Options(GameObject clickedObj)
    {
        DisableClickables();

        // The clickables stay disabled while the options menu is open.
        TitleMenu.Instance.gameObject.SetActive(true);
    }

    void StartGame(GameObject clickedObj)
    {
        // Confirmation is asked only in full builds with a started save, because a new game clears
        // save data.
        if (!BuildManager.isDemo)
        {
            if (Singleton<SaveManager>.Instance.Data.GameStarted)
            {
                DisableClickables();

                var message = ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("UI", NEW_GAME_KEY);

                if (message == NEW_GAME_KEY)
                    message = NEW_GAME_TEXT;

                Singleton<ConfirmationWindow>.Instance.OpenConfirmationWindow(
                    message,
                    NewGame,
                    ResetClickables);
            }
            else
            {
                NewGame();
            }
        }
        else
        {
            NewGame();
        }
    }

    public void AddLocalizationTerms()
    {
        string context = "UI";

        DorvodorLocalization.AddLocalizationTerm(NEW_GAME_KEY, context, NEW_GAME_TEXT);
        DorvodorLocalization.AddLocalizationTerm(QUIT_KEY, context, QUIT_TEXT);
    }

    void NewGame()
    {
        DisableClickables();
        StartCoroutine(NewGameRoutine());
    }

    /// <summary>
    /// Fades to black, shows the letter, fades back in, then waits for the Interact action before
    /// starting. NewGame starts this.
    /// </summary>
    IEnumerator NewGameRoutine()
    {
        // The video audio fade runs alongside the camera fade and is not waited on.
        StartCoroutine(Singleton<VideoManager>.Instance.FadeVideoAudio(letterFadeTime));

        yield return Singleton<PlayerCamera>.Instance.Fade(false, letterFadeTime, Color.black);

        KateLetter.SetActive(true);

        yield return Singleton<PlayerCamera>.Instance.Fade(true, letterFadeTime, Color.black);

        bool waitingForInput = true;
        while (waitingForInput)
        {
            // Yielding before the check means input is read only on frames after the fade ends.
            yield return null;

            if (Singleton<PlayerInputController>.Instance.RewiredPlayer.GetButtonDown(RewiredConsts.Action.Interact))
            {
                waitingForInput = false;
            }
        }

        StartNewGame();
    }

    public void StartNewGame()
    {
        // The save is cleared, marked as started and written before the scene loads, so the title
        // screen will later offer Continue.
        Singleton<SaveManager>.Instance.ClearSaveData();
        Singleton<SaveManager>.Instance.Data.GameStarted = true;
        Singleton<SaveManager>.Instance.Save();

        if (BuildManager.isDemo)
            Singleton<SceneLoadManager>.Instance.GoToDemo();
        else
            Singleton<SceneLoadManager>.Instance.LoadScene("Attic_Intro");

        AudioManager.PlaySFX(startGameFmodEvent, attachedToTransform: StartGameClickable.gameObject.transform);
    }

    void Continue(GameObject clickedObj)
    {
        DisableClickables();

        if (BuildManager.isDemo)
            Singleton<SceneLoadManager>.Instance.GoToDemo();
        else
            Singleton<SceneLoadManager>.Instance.GoToGame();
    }

    private void GetLights()
    {
        // Each found light is appended with its current intensity. Calling this twice would list
        // lights twice, and DemoZoom calls it once.
        var lightsFound = FindObjectsOfType<Light>();

        foreach (Light light in lightsFound)
        {
            lights.Add(new LightInfo()
            {
                light = light,
                intensity = light.intensity
            });
        }
    }

    private IEnumerator DemoZoom()
    {
        GetLights();

        for (int i = 0; i < lights.Count; i++)
        {
            // All lights start dark, and their stored intensities are kept in lights.
            lights[i].light.intensity = 0;
        }

        Singleton<CursorManager>.Instance.SetCursorVisible(false);

        Singleton<PlayerCamera>.Instance.Cam.transform.position = demoZoomPosition.position;
        Singleton<PlayerCamera>.Instance.Cam.transform.rotation = demoZoomPosition.rotation;
        yield return new WaitForSeconds(delayZoomDuration);

        // The camera lerp and the light loop below both run for zoomOutDuration.
        Singleton<PlayerCamera>.Instance.LerpCamera(cameraPosition.position, cameraPosition.rotation, zoomOutDuration);

        float duration = 0;

        while (duration < zoomOutDuration)
        {
            duration += Time.deltaTime;

            for (int i = 0; i < lights.Count; i++)
            {
                // The factor reaches 1 halfway through. With a 10 s zoom, at 2.5 s it is 2.5×2/10
                // = 0.5, and from 5 s on every light stays at full intensity.
                lights[i].light.intensity = lights[i].intensity * Mathf.Min(duration * 2 / zoomOutDuration, 1);
            }

            yield return null;
        }
        Singleton<CursorManager>.Instance.SetCursorVisible(true);
    }
}
