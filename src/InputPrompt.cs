/*
 * Shared data for a prompt answer: whether it ends the tape, the scene that follows, and the
 * events it fires.
 */
using System;
using UnityEngine;

[Serializable]
public class InputPrompt {
    public bool EndTape;
    [Tooltip("If this is left empty then the prompt will still fire the event, but the scene will continue as though the prompt was incorrect.")]
    public SceneData NextScene;
    public TapeEvent[] EventsOnInput;
}
