/*
 * A prompt answered by presenting one specific GetUpPromptData asset.
 */
using System;

[Serializable]
public class GetUpPrompt : InputPrompt {
    public GetUpPromptData data;
}
