/*
 * Plays the configured FMOD sound each time the referenced tape event fires.
 */
using FMODUnity;
using UnityEngine;

public class PlaySFXOnEvent : MonoBehaviour
{
	public TapeEvent EventTrigger;

	public EventReference FmodAudioEvent;

	private void Start()
	{
		// Subscribes once in Start. EventTrigger must be assigned, because it is dereferenced
		// without a null check.
		EventTrigger.AddListener(PlayAudio);
	}

	private void PlayAudio()
	{
		AudioManager.PlaySFX(FmodAudioEvent);
	}
}
