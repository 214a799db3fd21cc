/*
 * Opens a chest with a key. The chest colliders can be clicked only while Key is held. A click
 * consumes the key, plays the unlock animation and sound, turns off the colliders and grants an
 * achievement. The animation's callback, DropLock, then lets the lock fall and plays the open
 * animation and sound.
 */
using UnityEngine;
using FMODUnity;
using TalmeRa.Dorvodor.FirstGame;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class Chest : MonoBehaviour
	{
		public ClickableObject[] ClickableColliders;
		public HoldableObject Key;
		public AnimationClip OpenAnimation;
		public AnimationClip UnlockAnimation;
		public Rigidbody LockRB;
		public Animator LockAnimator;
		public EventReference LockOpenFmodEvent;
		public EventReference ChestOpenFmodEvent;

		void Start()
		{
			for (int i = 0; i < ClickableColliders.Length; i++)
			{
				ClickableColliders[i].OnClickUpEvent += Event_OnClick;
			}
			PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
		}

		void Event_HeldItemChanged(HoldableObject heldItem)
		{
			for (int i = 0; i < ClickableColliders.Length; i++)
			{
				ClickableColliders[i].SetClickable(heldItem == Key);
			}
		}

		void Event_OnClick(GameObject clickedObj)
		{
			// The dropped key is deactivated, not destroyed.
			PlayerInputController.Instance.DropHeldObject().gameObject.SetActive(false);

			AnimationManager.Instance.PlayAnimation(UnlockAnimation, DropLock);

			AudioManager.PlaySFX(LockOpenFmodEvent, null, transform);

			for (int i = 0; i < ClickableColliders.Length; i++)
			{
				// Turning off the colliders' objects means the chest cannot be clicked again.
				ClickableColliders[i].gameObject.SetActive(false);

			}
			if (DorvodorSteamworks.Instance != null)
			{
				DorvodorSteamworks.Instance.UnlockAchievement("BLABBOT_ACHIEVEMENT_1_7");
			}

			// The puzzle is saved as solved only when the current puzzle matches this exact name.
			if (SaveManager.Instance.Data.CurrentPuzzle == "Episode 3b - Splice Mixtape")
			{
				SaveManager.Instance.Data.CurrentPuzzleSolved = true;
				SaveManager.Instance.Save(true);
			}
		}

		public void DropLock()
		{
			// Making the body non-kinematic with gravity and turning off its Animator lets the
			// lock fall under physics.
			LockRB.isKinematic = false;
			LockRB.useGravity = true;
			LockAnimator.enabled = false;
			AnimationManager.Instance.PlayAnimation(OpenAnimation, null);
			AudioManager.PlaySFX(ChestOpenFmodEvent, null, transform);
		}
	}
}
