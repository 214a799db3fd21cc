using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Takes the current tape scene's typed answer and hands a word that matches one of its typing
/// prompts to the tape as the chosen prompt.
/// </summary>
public class TypingInput : Singleton<TypingInput>
{
    public TMP_InputField inputField;
    /// <summary>
    /// One line per letter of the scene's default word, which is why that word must be the longest.
    /// </summary>
    public TextMeshProUGUI PlaceholderLines;
    public TextMeshProUGUI InputText;

    [HideInInspector] public bool AwaitingInput;
    /// <summary>
    /// Runs while the shown text is retyped as the forced word; typing and answers wait for it.
    /// </summary>
    public Coroutine textLerpRoutine;

    private const float LetterTime = 0.1f;

    private TapeComponent currentTape;
    private bool allowAnyInput;
    private bool acceptAnyKey;
    private string forcedWord;

    public void InputTimeout()
    {
        EndInput();
    }

    public void InitalizeTypingInput(TapeComponent tape)
    {
        // A scene timeout ends the input the same way an answer does. Removed first, so a tape's
        // later scenes do not add it again.
        tape.TapeSceneTimedOut -= InputTimeout;
        tape.TapeSceneTimedOut += InputTimeout;
        currentTape = tape;
        allowAnyInput = tape.CurrentScene.allowAnyInput;
        acceptAnyKey = tape.CurrentScene.AcceptAnyKey;

        if (textLerpRoutine != null)
        {
            StopCoroutine(textLerpRoutine);
            textLerpRoutine = null;
        }

        string defaultWord = tape.CurrentScene.DefaultTypingPrompt.AcceptedWord;
        // Under forced progression whatever is typed is retyped as the default word, so the player
        // has no choice.
        forcedWord = tape.ForceProgression ? defaultWord : null;

        inputField.text = "";
        inputField.characterLimit = defaultWord.Length;
        PlaceholderLines.text = new string('_', defaultWord.Length);
        PlaceholderLines.gameObject.SetActive(true);
        InputText.gameObject.SetActive(true);

        AwaitingInput = true;
        ToggleTypingInputActive(true);
    }

    /// <summary>
    /// Turns typing on or off (pause, answer, overflow). The typed text and the lines stay on
    /// screen.
    /// </summary>
    public void ToggleTypingInputActive(bool active)
    {
        inputField.enabled = active;
    }

    /// <summary>
    /// The shown text is retyped as word at once. While an answer is still awaited, word is then
    /// taken as the answer.
    /// </summary>
    public void OverrideForcedWord(string word)
    {
        forcedWord = word;

        if (textLerpRoutine != null)
        {
            StopCoroutine(textLerpRoutine);
        }

        textLerpRoutine = StartCoroutine(TextLerpRoutine(word));
    }

    /// <summary>
    /// Letters typed this frame go into the field up to its limit, backspace removes the last one,
    /// and Return answers with what is there.
    /// </summary>
    private void Update()
    {
        if (!AwaitingInput || !inputField.enabled || textLerpRoutine != null || Singleton<MenuManager>.Instance.GameIsPaused)
        {
            return;
        }

        string typed = Input.inputString;

        if (acceptAnyKey && (typed.Length > 0 || Input.GetKeyDown(KeyCode.Return)))
        {
            AcceptInput(currentTape.CurrentScene.DefaultTypingPrompt, "");
            return;
        }

        for (int i = 0; i < typed.Length; i++)
        {
            if (typed[i] == '\b')
            {
                if (inputField.text.Length > 0)
                {
                    inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
                }
            }
            else if (typed[i] != '\n' && typed[i] != '\r' && (inputField.characterLimit == 0 || inputField.text.Length < inputField.characterLimit))
            {
                inputField.text += typed[i];
            }
        }

        // Return with nothing typed is ignored.
        if (Input.GetKeyDown(KeyCode.Return) && inputField.text.Length > 0)
        {
            if (!string.IsNullOrEmpty(forcedWord) && inputField.text.ToLower() != forcedWord.ToLower())
            {
                textLerpRoutine = StartCoroutine(TextLerpRoutine(forcedWord));
                return;
            }

            CheckInput(inputField.text);
        }
    }

    /// <summary>
    /// Case is ignored. The default prompt is checked before the others, so it wins if two prompts
    /// share a word. A word no prompt takes counts as the default prompt when any input is allowed,
    /// and fails the scene otherwise.
    /// </summary>
    private void CheckInput(string text)
    {
        SceneData scene = currentTape.CurrentScene;

        if (text.ToLower() == scene.DefaultTypingPrompt.AcceptedWord.ToLower())
        {
            AcceptInput(scene.DefaultTypingPrompt, text);
            return;
        }

        for (int i = 0; i < scene.OtherTypingPrompts.Length; i++)
        {
            if (text.ToLower() == scene.OtherTypingPrompts[i].AcceptedWord.ToLower())
            {
                AcceptInput(scene.OtherTypingPrompts[i], text);
                return;
            }
        }

        if (allowAnyInput)
        {
            AcceptInput(scene.DefaultTypingPrompt, text);
        }
        else
        {
            EndInput();
            currentTape.FailCurrentScene();
        }
    }

    /// <summary>
    /// Input ends before the tape is told, so nothing typed meanwhile counts twice.
    /// </summary>
    private void AcceptInput(TypingPrompt prompt, string text)
    {
        EndInput();
        currentTape.AcceptPrompt(prompt, text);
    }

    private void EndInput()
    {
        AwaitingInput = false;
        ToggleTypingInputActive(false);
    }

    /// <summary>
    /// Retypes the field one letter at a time from the front, e.g. "cat" to "dogs" shows "dat",
    /// "dot", "dog", "dogs"; letters past the end of word are then removed one by one.
    /// </summary>
    private IEnumerator TextLerpRoutine(string word)
    {
        // 0 lifts the limit so a word longer than the lines is not cut short.
        inputField.characterLimit = 0;

        for (int i = 0; i < word.Length; i++)
        {
            yield return new WaitForSeconds(LetterTime);
            string rest = inputField.text.Length > i + 1 ? inputField.text.Substring(i + 1) : "";
            inputField.text = word.Substring(0, i + 1) + rest;
        }

        while (inputField.text.Length > word.Length)
        {
            yield return new WaitForSeconds(LetterTime);
            inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
        }

        textLerpRoutine = null;

        if (AwaitingInput)
        {
            CheckInput(word);
        }
    }
}
