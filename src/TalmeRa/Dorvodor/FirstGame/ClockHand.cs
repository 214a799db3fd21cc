/*
 * Pickup item for the clock's hour hand. Start subscribes it to held-item changes, freezes a
 * NewspaperClipping's physics and enables an extra clickable. A click while that clickable is
 * active makes the clipping clickable, turns its physics on and hides the extra clickable.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class ClockHand : HoldableObject
	{
        public HoldableObject NewspaperClipping;

        public ClickableObject AdditionalClickable;

        private void Start()
        {
            Singleton<PlayerInputController>.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
            NewspaperClipping.TogglePhysics(false, true);
            AdditionalClickable.gameObject.SetActive(true);
            AdditionalClickable.OnClickUpEvent += Event_OnClick;
        }

        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            base.Event_OnHeldItemChanged(heldItem);
            // The extra clickable responds only while the player's hands are empty.
            AdditionalClickable.SetClickable(heldItem == null, false);
        }

        public override void Event_OnClick(GameObject clickedObject)
        {
            base.Event_OnClick(clickedObject);
            if (AdditionalClickable.gameObject.activeInHierarchy)
            {
                NewspaperClipping.Clickable.SetClickable(true, false);
                NewspaperClipping.TogglePhysics(true, true);
                AdditionalClickable.gameObject.SetActive(false);
            }
        }
    }
}
