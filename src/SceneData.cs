/*
 * Editor-created asset that describes one tape scene: its intro video, its event lists, the
 * interaction mode the player uses, the prompts each mode accepts, and the outcomes for failure
 * and timeout. The three query methods read these fields without changing them and return new
 * InputPrompt lists; the typing, click and get-up prompt types are added to those lists, so each
 * must convert to InputPrompt. Prompts lead to other scenes through NextScene, and the timeout and
 * failure queries skip any slot whose NextScene is null.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewTapeScene", menuName = "Dorvodor/TapeScene", order = 100)]
public class SceneData : ScriptableObject
{
    public bool expandConfig = true;

    [Tooltip("This TapeVideo asset will be played on the TV.")]
    public TapeVideo IntroVideo;
    
    [Tooltip("These events are triggered when the tape is played on TV.")]
    public TapeEvent[] SceneStartEvents;
    public TapeEvent[] SceneEndEvents;
    public TapeEvent[] StartInteractionEvents;

    [Tooltip("Forces the player to input the default prompt.")]
    public bool ForceDefaultPrompt;

    [Tooltip("If true, failure count is not reset when progressing. Failure count is used to determine which Failure Video to play.")]
    public bool KeepFailureCountFromPrevScene;

    [Tooltip("These clips are played in order and once they're all played all non-default prompts will be removed, forcing progression.")]
    public TapeVideo[] FailureVideos;

    [Tooltip("Determines what action should be taken when the player has failed and depleted all of the Failure Videos.")]
    public FailureAction FailureAction;

    [Tooltip("If true, an input prompt will be selected at random on final failure.")]
    public bool RandomFailureOutcome;

    [Tooltip("Determines which scene should be played upon failure.")]
    public InputPrompt FailurePrompt;
    /// <summary>
    /// These are extra failure outcomes, combined with FailurePrompt by GetRandomFailureOutcomes.
    /// </summary>
    public InputPrompt[] OtherFailurePrompts;

    public bool expandFailure = true;

    [Tooltip("If true, the interaction will fail after a specified number of seconds")]
    public bool UseInteractionTimeout;

    [Tooltip("Time in seconds before the timeout prompt is automatically accepted.")]
    public float TimeoutTime = 4f;

    [Tooltip("If true, an input prompt will be selected at random on timeout.")]
    public bool RandomTimeoutOutcome;

    [Tooltip("Determines which scene should be played upon timeout.")]
    public InputPrompt TimoutInputPrompt;
    /// <summary>
    /// These are extra timeout outcomes, combined with TimoutInputPrompt by
    /// GetRandomTimeoutOutcomes.
    /// </summary>
    public InputPrompt[] OtherTimoutInputPrompts;

    [Tooltip("The type of interaction that occurs in this tape.")]
    public InteractionMode InteractMode;

    public bool expandInteract = true;

    public TapeEvent InputTapeEvent;

    [Tooltip("Determines which scene should be played automatically.")]
    public InputPrompt AutoInputPrompt;

    [Tooltip("If true, the typing input will accept any input as though it were for the default prompt.")]
    public bool allowAnyInput;

    [Tooltip("If true, any key input will immediately accept the prompt.")]
    public bool AcceptAnyKey;

    [Tooltip("This needs to be the longest word, otherwise the input markers wont line up correctly.")]
    public TypingPrompt DefaultTypingPrompt;

    [Tooltip("Other prompts that can be accepted with specified outcomes.")]
    public TypingPrompt[] OtherTypingPrompts;

    public TypingPrompt SaveVarTypingPrompt;

    [Tooltip("Determines which scene to go to when the player clicks the correct prompt prefab. Prompt prefabs are created using the TV Clickable Setup Unity Scene.")]
    public ClickPrompt DefaultClickPrompt;

    [Tooltip("Other prompts that the player can click and their outcomes.")]
    public ClickPrompt[] OtherClickPrompts;

    [Tooltip("Determines which scene to go to when the player offers the correct prop. GetUpProps contain a prompt input string.")]
    public GetUpPrompt DefaultGetUpPrompt;

    [Tooltip("Other prompts that can be accepted with specified outcomes.")]
    public GetUpPrompt[] OtherGetUpPrompts;

    [Tooltip("Videos to play during the Get Up interaction.")]
    public TapeVideo[] BarkVideos;

    /// <summary>
    /// Builds the prompt list for the current InteractMode, with the timeout prompt first when it
    /// leads somewhere. Default prompts are added without a NextScene check, and any mode value the
    /// switch does not handle yields only the timeout prompt or an empty list. Example: Type mode
    /// with a set timeout and two other typing prompts gives [timeout, default, other1, other2].
    /// The extra timeout prompts are not included here.
    /// </summary>
    public List<InputPrompt> GetAllApplicableInputPrompts()
    {
        List<InputPrompt> prompts = new List<InputPrompt>();

        if (TimoutInputPrompt.NextScene != null)
        {
            prompts.Add(TimoutInputPrompt);
        }

        switch(InteractMode)
        {
            case InteractionMode.Auto:
                prompts.Add(AutoInputPrompt);
                break;
            case InteractionMode.Type:
                prompts.Add(DefaultTypingPrompt);
                prompts.AddRange(OtherTypingPrompts);
                break;
            case InteractionMode.Click:
                prompts.Add(DefaultClickPrompt);
                prompts.AddRange(OtherClickPrompts);
                break;
            case InteractionMode.GetUp:
                prompts.Add(DefaultGetUpPrompt);
                prompts.AddRange(OtherGetUpPrompts);
                break;
        }



        return prompts;
    }

    /// <summary>
    /// Gathers the main timeout prompt and then the extra ones, dropping any whose NextScene is
    /// null; callers get an empty list when no slot is set.
    /// </summary>
    public List<InputPrompt> GetRandomTimeoutOutcomes()
    {
        List<InputPrompt> prompts = new List<InputPrompt>();
        if (TimoutInputPrompt.NextScene != null)
        {
            prompts.Add(TimoutInputPrompt);
        }

        for(int i = 0; i < OtherTimoutInputPrompts.Length; i++)
        {
            if(OtherTimoutInputPrompts[i].NextScene != null)
            {
                prompts.Add(OtherTimoutInputPrompts[i]);
            }
        }

        return prompts;
    }

    /// <summary>
    /// Filters the same way as GetRandomTimeoutOutcomes, over FailurePrompt and then
    /// OtherFailurePrompts; a set FailurePrompt plus extras [null scene, set] gives two entries.
    /// </summary>
    public List<InputPrompt> GetRandomFailureOutcomes()
    {
        List<InputPrompt> prompts = new List<InputPrompt>();
        if (FailurePrompt.NextScene != null)
        {
            prompts.Add(FailurePrompt);
        }

        for (int i = 0; i < OtherFailurePrompts.Length; i++)
        {
            if (OtherFailurePrompts[i].NextScene != null)
            {
                prompts.Add(OtherFailurePrompts[i]);
            }
        }

        return prompts;
    }
}
