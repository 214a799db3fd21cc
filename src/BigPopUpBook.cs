/*
 * Pop-up book that opens on its first click and gives out a reward on its second. Initialize
 * subscribes OnClick to the clickable's click-up event. The first click plays the opening
 * animation, swaps the closed collider for the open one and plays a sound. The second click puts
 * the reward into the player's hand and makes the book unclickable.
 */
using UnityEngine;

public class BigPopUpBook : Resettable
{
	public HoldableObject rewardItem;
	public ClickableObject clickable;
	public AnimationClip openClip;
	public BoxCollider openCollider;
	public BoxCollider closedCollider;
	public bool isOpen;
	public FMODUnity.EventReference openSfx;

	public override bool Initialize()
	{
		if (!base.Initialize())
		{
			return false;
		}

		clickable.OnClickUpEvent += OnClick;

		return true;
	}

	void OnClick(GameObject go)
	{
		if (!isOpen)
		{
			Singleton<AnimationManager>.Instance.PlayAnimation(openClip);
			isOpen = true;
			closedCollider.enabled = false;
			openCollider.enabled = true;
			AudioManager.PlaySFX(openSfx, null, transform);
		} else
		{
			rewardItem.TogglePhysics(true);
			clickable.SetClickable(false);
			rewardItem.SetOverrideRespawnPosition(null, rewardItem.transform.position, rewardItem.transform.rotation);
			Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(rewardItem);
		}
	}
}
