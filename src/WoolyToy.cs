using TalmeRa.Dorvodor.SecondGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
* SUMMARY:
* Wooly toy held behaviour
* Clicking on the toy first releases the tape
*/

public class WoolyToy : HoldableObject
{
    private const string HELD = "Held";

    public Animator animator;
    public HoldableObject itemInHands;
    public bool isHeld;

    private bool releasedItem;

    IEnumerator ApplySavedState()
    {
        // Waits one frame so that SaveManager data and the itemInHands object are ready before the
        // saved state is read.
        yield return null;

        //this is for ending, for if player beats game we want
        //to disable the wooly tape so that they cannot puzzle
        //again and just get directly to the ending on a second
        //play through, and they would only get second ending
        if (SaveManager.Instance.Data.GetBool(SaveVariables.DisableWoolyTape))
        {
            // DisableTape already calls ReleaseTape, so with both flags set the release just runs
            // twice and no harm comes of it.
            DisableTape();
        }

        //doing the opposite of the earlier condition
        if (SaveManager.Instance.Data.GetBool(SaveVariables.ReleaseWoolyTape))
        {
            ReleaseTape();
        }

        //if the door is opened, this puzzle is done
        //so make it non-interactible
        if (SaveManager.Instance.Data.GetBool(SaveVariables.DoorOpened))
        {
            // The object is made inactive before DisableTape; this is fine because DisableTape
            // only touches itemInHands and a bool.
            gameObject.SetActive(false);
            DisableTape();
        }
    }

    public override bool Initialize()
    {
        if (!base.Initialize()) return false;

        StartCoroutine(ApplySavedState());

        return true;
    }

    public override void Event_OnClick(GameObject clickedObject)
    {
        //clicking on item releases the tape but does not pick up the item
        if (!releasedItem)
        {
            itemInHands.Event_OnClick(itemInHands.gameObject);
            releasedItem = true;
        }
        else
        {
            base.Event_OnClick(clickedObject);
        }
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        if (item == this)
        {
            this.animator.enabled = true;
            animator.SetBool(HELD, true);
            isHeld = true;
        }
        else
        {
            // The animator is only turned off if this toy was the one held, so other item swaps
            // leave the idle animation as it is.
            if (isHeld)
            {
                this.animator.enabled = false;
                isHeld = false;
            }
        }
    }

    public override void Respawn()
    {
        base.Respawn();
        animator.SetBool(HELD, false);
        // HELD is cleared before the animator is re-enabled, so the respawned toy starts in its
        // not-held pose.
        this.animator.enabled = true;
    }

    public void DisableTape()
    {
        ReleaseTape();
        itemInHands.gameObject.SetActive(false);
        Debug.Log("DISABLE TAPE");
    }

    public void ReleaseTape()
    {
        releasedItem = true;
        Debug.Log("RELEASE TAPE");
    }
}
