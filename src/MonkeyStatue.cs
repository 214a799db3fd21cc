/*
 * A clickable statue that, when clicked while already triggered, plays the correct sound and marks
 * success; otherwise it plays a fail sound and animation.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(ClickableObject))]
public class MonkeyStatue : Resettable
{
	public bool success;

	public System.Action<bool> onSuccess;

	public ClickableObject clickable;

	public AnimationClip onTriggerClip;

	public AnimationClip onFailClip;

	public EventReference onCorrectSfx;

	public EventReference onIncorrectSfx;

	private EventInstance sfxInstance;

	private void Awake()
	{
		clickable.OnClickUpEvent += delegate
		{
			CheckSuccess();
		};
	}

	private void CheckSuccess()
	{
		// On success any playing sound is stopped and released before the correct one starts.
		if (isTriggered)
		{
			if (sfxInstance.isValid())
			{
				sfxInstance.stop(STOP_MODE.IMMEDIATE);
				sfxInstance.release();
			}
			sfxInstance = AudioManager.PlaySFX(onCorrectSfx, null, transform);
			SetSuccess(state: true);
		}
		else
		{
			sfxInstance.getPlaybackState(out var state);
			// Fail feedback only replays once the previous sound has stopped, so rapid clicks do
			// not stack it.
			if (!sfxInstance.isValid() || state == PLAYBACK_STATE.STOPPED)
			{
				sfxInstance = AudioManager.PlaySFX(onIncorrectSfx, null, transform);
				Singleton<AnimationManager>.Instance.PlayAnimation(onFailClip);
			}
		}
	}

	public void SetSuccess(bool state)
	{
		success = state;
		if (success)
		{
			Singleton<AnimationManager>.Instance.PlayAnimation(onTriggerClip);
		}
		onSuccess?.Invoke(state);
		// The statue becomes unclickable whether success is set true or false.
		clickable.SetClickable(state: false, disableClick: false);
	}
}
