/*
 * Lets this object be picked up through an extra clickable as well as its own. The extra clickable
 * is shown only while the hand is empty and nothing is targeted. Once InsertedInTV is set, that
 * visibility stops changing and interactable changes skip the base handler.
 */
using UnityEngine;

public class PauseButton : HoldableObject
{
    public ClickableObject AdditionalClickable;

    public bool InsertedInTV;

    public override bool Initialize()
    {
        if (!base.Initialize())
            return false;

        // Clicks on the extra clickable go through the same Event_OnClick as clicks on the main
        // one.
        AdditionalClickable.OnClickUpEvent += Event_OnClick;

        return true;
    }

    public override void Event_OnClick(GameObject clickedObject)
    {
        base.Event_OnClick(clickedObject);

        if (Clickable.CanClick)
        {
            if (Singleton<PlayerInputController>.Instance.HeldObject == null)
            {
                // Picking up happens only when the hand is empty and the click came from the extra
                // clickable.
                if (clickedObject == AdditionalClickable)
                {
                    Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(this);
                }
            }
        }
    }

    public override void Event_OnHeldItemChanged(HoldableObject heldItem)
    {
        base.Event_OnHeldItemChanged(heldItem);

        if (!InsertedInTV)
        {
            AdditionalClickable.gameObject.SetActive(heldItem == null);
        }
    }

    public override void Event_OnInteractableChanged(InteractableObject interactable)
    {
        // Once inserted, the base handler does not run for interactable changes.
        if (!InsertedInTV)
        {
            base.Event_OnInteractableChanged(interactable);

            AdditionalClickable.gameObject.SetActive(interactable == null);
        }
    }
}
