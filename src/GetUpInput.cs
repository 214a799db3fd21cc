/*
 * Matches data presented by the player against the current tape scene's get-up prompts.
 * InitializeGetUpInput must run first: it caches the scene's default and other prompts, subscribes
 * to the tape's timeout and sets AwaitingInput. AcceptInput then tells the tape which prompt
 * matched. With no match, it accepts the default prompt when the scene allows any input, or fails
 * the scene otherwise.
 */
using UnityEngine;

public class GetUpInput : Singleton<GetUpInput> {
    [HideInInspector] public bool AwaitingInput;
    /// <summary>
    /// True when any applicable prompt has null data, meaning presenting nothing counts as an
    /// answer. It is recomputed on each initialization.
    /// </summary>
    [HideInInspector] public bool AllowNullInput;

    private TapeComponent currentTape;
    private bool allowAnyInput;
    private GetUpPrompt defaultPrompt;
    private GetUpPrompt[] otherPrompts;

    public void InputTimeout() {
        AwaitingInput = false;
    }

    public void InitializeGetUpInput(TapeComponent tape) {
        Debug.Log("Initialize Get Up Input");
        // Removed first, so a tape passed in more than once invokes InputTimeout once.
        tape.TapeSceneTimedOut -= InputTimeout;
        tape.TapeSceneTimedOut += InputTimeout;

        currentTape = tape;
        allowAnyInput = tape.CurrentScene.allowAnyInput;
        defaultPrompt = tape.CurrentScene.DefaultGetUpPrompt;
        otherPrompts = tape.CurrentScene.OtherGetUpPrompts;

        AllowNullInput = false;
        // A prompt with null data means presenting nothing counts as an answer.
        foreach (InputPrompt prompt in tape.CurrentScene.GetAllApplicableInputPrompts()) {
            if (prompt is GetUpPrompt g && g.data == null) {
                AllowNullInput = true;
            }
        }

        AwaitingInput = true;
    }

    public bool AcceptInput(GetUpPromptData data, GetUpProp prop = null) {
        if (prop != null) {
            prop.OnAcceptProp();
        }

        // Any prop's accept hook runs before the data is checked, so it fires even when the input
        // is rejected.
        bool accepted = CheckInput(data);
        if (!accepted) {
            FailureCheck();

            return false;
        }

        return true;
    }

    private void FailureCheck() {
        // When any input is allowed, a wrong answer still advances through the default prompt.
        // Otherwise the bark stops and the scene fails.
        if (allowAnyInput) {
            currentTape.AcceptPrompt(defaultPrompt);
        }
        else {
            currentTape.StopBark();
            currentTape.FailCurrentScene();
        }

        AwaitingInput = false;
    }

    private bool CheckInput(GetUpPromptData data) {
        // Matching compares asset references. The default prompt is tested first, so it wins if
        // another prompt uses the same data. Null data matches a prompt whose data is null.
        if (data == defaultPrompt.data) {
            currentTape.AcceptPrompt(defaultPrompt);
            AwaitingInput = false;
            return true;
        }

        for (int i = 0; i < otherPrompts.Length; i++) {
            if (data == otherPrompts[i].data) {
                currentTape.AcceptPrompt(otherPrompts[i]);
                AwaitingInput = false;
                return true;
            }
        }

        return false;
    }
}
