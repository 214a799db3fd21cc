/*
 * Extends InputPrompt with a serializable AcceptedWord string field.
 */
using System;
using UnityEngine;

[Serializable]
public class TypingPrompt : InputPrompt
{
    public string AcceptedWord;
}
