/*
 * Clicking the mouse prop with a raycast of 4.7 units calls Interact and, unless the PCMouse
 * animation state is playing, fires the move animation and sound.
 */
using FMODUnity;
using UnityEngine;

public class MoveMouse : LibraryProp
{
	[SerializeField]
	private new bool canTrigger01;

	private Animator ac_mouse;

	private Collider mouseCollider;

	private float InteractRange;

	public EventReference moveMouse;

	private void Start()
	{
		ac_mouse = gameObject.GetComponent<Animator>();
		mouseCollider = GetComponent<Collider>();
		canTrigger01 = true;
		InteractRange = 4.7f;
	}

	private void Update()
	{
		AnimatorStateInfo stateInfo = ac_mouse.GetCurrentAnimatorStateInfo(0);
		if (stateInfo.IsName("PCMouse"))
		{
			canTrigger01 = false;
		}
		else
		{
			canTrigger01 = true;
		}
		if (!Input.GetMouseButtonDown(0) || !Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hitInfo, InteractRange) || hitInfo.collider != mouseCollider)
		{
			return;
		}
		Interact();
		if (canTrigger01)
		{
			ac_mouse.SetTrigger("MoveMouse");
			AudioManager.PlaySFX(moveMouse, null, transform);
		}
		// While the animation plays, clicks reset the pending trigger so no replay queues up.
		if (!canTrigger01)
		{
			ac_mouse.ResetTrigger("MoveMouse");
		}
	}
}
