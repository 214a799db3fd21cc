/*
 * Plays an FMOD event when a clickable object is pressed, or released if onMouseUp is set. The
 * sound is placed at this transform when is3D is set, and unplaced otherwise.
 */
using FMODUnity;
using UnityEngine;

public class PlaySFXOnClick : MonoBehaviour
{
	public ClickableObject clickableObject;

	public bool onMouseUp;

	public bool is3D;

	public EventReference onClickFmodEvent;

	private void OnEnable()
	{
		if (onMouseUp)
		{
			clickableObject.OnClickUpEvent += PlaySfx;
		}
		else
		{
			clickableObject.OnClickDownEvent += PlaySfx;
		}
	}

	private void OnDisable()
	{
		// This removes the handler from the event picked by the current onMouseUp, mirroring
		// OnEnable.
		if (onMouseUp)
		{
			clickableObject.OnClickUpEvent -= PlaySfx;
		}
		else
		{
			clickableObject.OnClickDownEvent -= PlaySfx;
		}
	}

	public void PlaySfx(GameObject go)
	{
		if (is3D)
		{
			AudioManager.PlaySFX(onClickFmodEvent, null, transform);
		}
		else
		{
			AudioManager.PlaySFX(onClickFmodEvent, null, null);
		}
	}
}
