/*
 * A book that toggles between open and closed on click, with a cooldown. It keeps its animator,
 * colliders and sounds in step and reports each change through onToggle.
 */
using System;
using FMODUnity;
using TMPro;
using UnityEngine;

public class PopUpBook : Resettable
{
	public PopUpBookType type;

	public ClickableObject clickable;

	public Action<PopUpBook, bool> onToggle;

	public TextMeshPro text;

	public float clickDelay = 1f;

	public Color openColor;

	public Color closedColor;

	public Animator animator;

	public BoxCollider closedCollider;

	public BoxCollider openCollider;

	public EventReference openSfx;

	public EventReference closeSfx;

	private float timeSinceLastClick;

	public bool isOpen { get; private set; }

	public override bool Initialize()
	{
		if (!base.Initialize())
		{
			return false;
		}
		text.text = type.ToString();
		clickable.OnClickDownEvent += OnClick;
		UpdateState();
		return true;
	}

	private void UpdateState()
	{
		// A sound plays only when the animator's bool differs from isOpen. So a Close on an
		// already closed book stays silent.
		if (animator.GetBool("open") != isOpen)
		{
			if (isOpen)
			{
				AudioManager.PlaySFX(openSfx, null, transform);
			}
			else
			{
				AudioManager.PlaySFX(closeSfx, null, transform);
			}
		}
		animator.SetBool("open", isOpen);
		openCollider.enabled = isOpen;
		closedCollider.enabled = !isOpen;
	}

	public void OnClick(GameObject go)
	{
		// For example, with clickDelay 1 and the last click at 3.2 s, a click at 3.9 s is ignored
		// and one at 4.2 s toggles. The first click needs at least 1 s since the level loaded.
		if (Time.timeSinceLevelLoad - timeSinceLastClick >= clickDelay)
		{
			timeSinceLastClick = Time.timeSinceLevelLoad;
			isOpen = !isOpen;
			UpdateState();
			onToggle?.Invoke(this, isOpen);
		}
	}

	/// <summary>
	/// Close skips the cooldown and calls onToggle even when the book was already closed.
	/// </summary>
	public void Close()
	{
		isOpen = false;
		UpdateState();
		onToggle?.Invoke(this, isOpen);
	}
}
