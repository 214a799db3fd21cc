/*
 * A holdable object that turns off its clickable once base initialization succeeds. It overrides
 * the held-item and interactable change handlers with empty bodies, so it ignores both events.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Brick : HoldableObject
    {
        public override bool Initialize()
        {
            if(!base.Initialize())
            {
                return false;
            }

            Clickable.SetClickable(false, false);

            return true;
        }

        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            
        }

        public override void Event_OnInteractableChanged(InteractableObject interactable)
        {
            
        }
    }
}
