/*
 * Clicking the chair collider within a 4.8-unit raycast calls Interact and, unless the SpinChair
 * state is playing, starts a spin with its sound.
 */
using FMODUnity;
using UnityEngine;

public class OfficeChair : LibraryProp
{
	private Animator ac_chair;

	[SerializeField]
	private bool canTrigger01 = true;

	public Collider chairCollider;

	private float InteractRange;

	public EventReference spinChair;

	private void Start()
	{
		ac_chair = gameObject.GetComponent<Animator>();
		InteractRange = 4.8f;
	}

	private void Update()
	{
		AnimatorStateInfo info = ac_chair.GetCurrentAnimatorStateInfo(0);
		if (info.IsName("SpinChair"))
		{
			canTrigger01 = false;
		}
		else
		{
			canTrigger01 = true;
		}
		if (!Input.GetMouseButtonDown(0) || !Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hitInfo, InteractRange))
		{
			return;
		}
		if (hitInfo.collider == chairCollider && canTrigger01)
		{
			Interact();
			ac_chair.SetTrigger("SpinChair");
			AudioManager.PlaySFX(spinChair, null, transform);
		}
		// A click during the spin still counts as an interaction but resets the trigger so no
		// second spin queues.
		if (hitInfo.collider == chairCollider && !canTrigger01)
		{
			Interact();
			ac_chair.ResetTrigger("SpinChair");
		}
	}
}
