/*
 * Debug overlay and hotkeys that work only in development builds. SetActive keeps the active flag,
 * the overlay text and BuildManager.developmentMode in step. In non-development builds it forces
 * development mode off. LateUpdate always lets F1 without Shift toggle the tool. Every other key
 * is ignored while the tool is inactive, and holding Shift switches F1, F3, F5 and F8 to a second
 * set of actions.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TestTool : Singleton<TestTool>
{
    private bool active = false;

    public bool isActive
    {
        get { return active; }
        // The setter goes through SetActive, so the build check there applies to property writes
        // too.
        set { SetActive(value); }
    }

    public TextMeshProUGUI developmentText;
    public GameObject tapes;
    public Transform teleportToTVPosition;
    public Transform teleportToOfficePosition;
    public GameObject cassetteTape;

    private void Awake()
    {
        // The tool starts in whatever development mode BuildManager holds, subject to the build
        // check in SetActive.
        SetActive(BuildManager.developmentMode);
    }

    string AddToggleString(bool state)
    {
        string stateString = "";
        if (state)
        {
            stateString = " (ON)";
        }
        else
        {
            stateString = " (OFF)";
        }

        return stateString;
    }

    public string GetInstructions()
    {
        return GetInstructions(BuildManager.trailerMode);
    }

    /// <summary>
    /// ON/OFF markers show the current tool state and the given trailer state. The F12 handler
    /// refreshes the text after a toggle so the marker stays current.
    /// </summary>
    public string GetInstructions(bool trailerMode)
    {
        string log = "DEBUG COMMANDS:";
        System.Action<string> AddLogLine = (text) => {
            log += "\n" + text;
        };
        AddLogLine("---");
        AddLogLine("- F1: Toggle Development Mode" + AddToggleString(isActive));
        AddLogLine("- F3: Double Player MoveSpeed");
        AddLogLine("- F4: Toggle All Tapes");
        AddLogLine("- F5: Toggle TV Position");
        AddLogLine("- F6: Unlock Hammer + Door + Terrarium + Keys + Cassette");
        AddLogLine("- F7: Teleport to TV");
        AddLogLine("- F8: Teleport to Office");
        AddLogLine("- F9: Open Desk Top Panel");
        AddLogLine("- F10: Play Credits");
        AddLogLine("- F12: Toggle Trailer Mode" + AddToggleString(trailerMode));
        AddLogLine("---");
        AddLogLine("- Shift + F1: Complete tape");
        AddLogLine("- Shift + F2: Skip to end of scene");
        AddLogLine("- Shift + F3: Fast forward 5 seconds");
        AddLogLine("- Shift + F5: Clear achievements");
        AddLogLine("- Shift + F8: Mark puzzle complete (requires scene reload)");
        AddLogLine("---");

        return log;
    }

    public void UpdateInstructionsText()
    {
        developmentText.text = GetInstructions();
    }

    public void SetActive(bool state)
    {
        // In a non-development build the overlay is hidden and development mode is cleared, and
        // the active field is left unchanged.
        if (!BuildManager.developmentBuild)
        {
            BuildManager.developmentMode = false;
            developmentText.enabled = false;
            state = false;
            return;
        }

        active = state;
        developmentText.enabled = state;
        BuildManager.developmentMode = state;
        Debug.Log("Set Test Tool: " + state);

        if (state)
        {
            Debug.Log(GetInstructions());
        }
        UpdateInstructionsText();
    }

    private void LateUpdate()
    {
        // Shift is excluded because Shift+F1 means "complete tape" below.
        if (Input.GetKeyDown(KeyCode.F1) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
        {
            SetActive(!isActive);
        }

        if (!active)
        {
            return;
        }

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                Debug.Log("Complete tape");
                ClickInput.Instance.RemoveClickableObjects();
                TypingInput.Instance.ToggleTypingInputActive(false);
                FindObjectOfType<TV>().CurrentTape.CompleteTape();
            }

            if (Input.GetKeyDown(KeyCode.F2))
            {
                // The first pending input wins: typing (only once its text lerp has finished),
                // then clicks, then get-up. If none is pending, the video skips to its end.
                if (TypingInput.Instance.AwaitingInput)
                {
                    if (TypingInput.Instance.textLerpRoutine == null)
                    {
                        // Answers with the scene's default prompt and empty text, then closes
                        // typing so it does not stay waiting.
                        TV.Instance.CurrentTape.AcceptPrompt(TV.Instance.CurrentTape.CurrentScene.DefaultTypingPrompt, "");
                        TypingInput.Instance.ToggleTypingInputActive(false);
                        TypingInput.Instance.AwaitingInput = false;
                    }
                }
                else if (ClickInput.Instance.initialized)
                {
                    ClickInput.Instance.RemoveClickableObjects();
                    TV.Instance.CurrentTape.AcceptPrompt(TV.Instance.CurrentTape.CurrentScene.DefaultClickPrompt, "");
                }
                else if (GetUpInput.Instance.AwaitingInput)
                {
                    TV.Instance.CurrentTape.AcceptPrompt(TV.Instance.CurrentTape.CurrentScene.DefaultGetUpPrompt, "");
                }
                else
                {
                    VideoManager.Instance.SkipToEnd();
                }
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                // Example: at 118 s in a 120 s clip, 123 is clamped to 119, so the jump never goes
                // past one second before the end.
                double nextTime = VideoManager.Instance.VideoPlayer.time + 5;
                if (nextTime >= VideoManager.Instance.VideoPlayer.clip.length - 1)
                {
                    nextTime = VideoManager.Instance.VideoPlayer.clip.length - 1;
                }
                VideoManager.Instance.VideoPlayer.time = nextTime;
            }

            if (Input.GetKeyDown(KeyCode.F5))
            {
                // The game is paused before asking. Achievements are cleared only if the window's
                // confirm action runs.
                MenuManager.Instance.PauseGame(true);
                ConfirmationWindow.Instance.OpenConfirmationWindow("Clear achievements?", () =>
                {
                    DorvodorSteamworks.Instance.ClearAchievements();
                });
            }

            if (Input.GetKeyDown(KeyCode.F8))
            {
                // The solved flag is set and then the title is loaded, since the change needs a
                // scene reload to take effect.
                SaveManager.Instance.Data.CurrentPuzzleSolved = true;
                SceneLoadManager.Instance.GoToTitle(true);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.F12))
            {
                SetTrailerMode(!ScriptableObjectSingleton<BuildManager>.Instance._trailerMode);
                UpdateInstructionsText();
            }

            if (Input.GetKeyDown(KeyCode.F3))
            {
                // The speed compounds with each press: 2x, then 4x, and so on.
                PlayerInputController.Instance.MoveSpeed *= 2f;
            }

            if (Input.GetKeyDown(KeyCode.F4))
            {
                tapes.gameObject.SetActive(!tapes.gameObject.activeSelf);
            }

            if (Input.GetKeyDown(KeyCode.F5))
            {
                // Exact position match: if the TV is at centerPosition it moves off-center,
                // otherwise it is centered.
                if (TV.Instance.transform.position == TV.Instance.centerPosition.position)
                {
                    TV.Instance.SetPositionCentered(false);
                }
                else
                {
                    TV.Instance.SetPositionCentered(true);
                }
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                Hammer holdable = GameManager.Instance.hammer;
                // No transform is passed and the current pose is used, so the hammer's respawn
                // point becomes where it stands now.
                holdable.SetOverrideRespawnPosition(null, holdable.transform.position, holdable.transform.rotation, true);
                holdable.gameObject.SetActive(true);
                holdable.Clickable.SetClickable(true, true);
                GameManager.Instance.officeDoor.door.SetActive(false);
                Terrarium.Instance.Open(false);
                GameManager.Instance.officeDesk.keysContainer.SetActive(true);
                cassetteTape.SetActive(true);
            }

            if (Input.GetKeyDown(KeyCode.F7))
            {
                PlayerInputController.Instance.transform.position = teleportToTVPosition.position;
            }

            if (Input.GetKeyDown(KeyCode.F8))
            {
                PlayerInputController.Instance.transform.position = teleportToOfficePosition.position;
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                GameManager.Instance.officeDesk.UnlockLeft();
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                StartCoroutine(StartCredits());
            }
        }
    }

    /// <summary>
    /// Movement is locked while the credits play. After the credits coroutine finishes,
    /// GameManager.Loop(false, false) is called.
    /// </summary>
    private IEnumerator StartCredits()
    {
        PlayerInputController.Instance.ToggleMovement(false);
        MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
        yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
        GameManager.Instance.Loop(false, false);
    }

    /// <summary>
    /// Cursor, camera button and crosshair visibility are refreshed right after the flag changes so
    /// they follow the new mode.
    /// </summary>
    public void SetTrailerMode(bool state)
    {
        Debug.Log("Set Trailer Mode: " + state);
        BuildManager.trailerMode = state;
        CursorManager.Instance.UpdateVisibility();
        PlayerCamera.Instance.UpdateButtonsVisibility();
        PlayerInputController.Instance.UpdateCrosshairVisibility();
    }
}
