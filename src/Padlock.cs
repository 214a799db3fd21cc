/*
 * Extends the combination lock so that opening it plays a padlock animation, then hides the
 * padlock, plays a door sound and wardrobe animation, and presses the camera's back button.
 * Success also queues a zoom-out handler that hides the interact clickable and door collider and
 * raises onUnlock. Held-item changes are ignored once open, and backing out while an automatic
 * check is pending runs that check at once.
 */
using System;
using UnityEngine;

public class Padlock : CombinationLock
{
    [Header("Padlock Vars")]
    public AnimationClip PadlockOpenAnim;

    public GameObject PadlockObj;

    public AnimationClip WardrobeOpenAnim;

    public FMODUnity.EventReference DoorOpenFmodEvent;

    public GameObject doorCollider;
    
    public bool solved;

    bool padlockAnimFinished;
    public System.Action onUnlock;

    public override void Success()
    {
        base.Success();
        // A new handler is added to onZoomOutEnd each time Success runs.
        onZoomOutEnd += (interactable) =>
        {
            InteractClickable.gameObject.SetActive(false);
            if (doorCollider)
            {
                doorCollider.gameObject.SetActive(false);
            }
            onUnlock?.Invoke();
        };        
        
        if(PadlockOpenAnim != null)
        {            
            // PadlockOpenAnimFinished runs as this animation's completion callback.
            Singleton<AnimationManager>.Instance.PlayAnimation(PadlockOpenAnim, PadlockOpenAnimFinished);
        }
    }

    public override void Event_OnHeldItemChanged(HoldableObject heldItem)
    {
        if (!LockIsOpen)
        {
            base.Event_OnHeldItemChanged(heldItem);
        }               
    }

    public override void BackButtonClicked()
    {
        if (checkCorrectCoroutine != null)
        {
            StopCoroutine(checkCorrectCoroutine);
            // Checking now, before leaving, keeps a correct entry from being lost when the player
            // backs out during the check delay.
            Event_ClickedSubmitComboClickable(gameObject);
            checkCorrectCoroutine = null;
        }
        
        base.BackButtonClicked();
    }

    public override void ZoomOutFinished()
    {
        base.ZoomOutFinished();
    }

    void PadlockOpenAnimFinished()
    {
        if (PadlockObj != null)
        {
            PadlockObj.gameObject.SetActive(false);
        }

        padlockAnimFinished = true;

        AudioManager.PlaySFX(DoorOpenFmodEvent, null, this.transform);

        if (WardrobeOpenAnim != null)
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(WardrobeOpenAnim);
        }

        // Leaves the zoomed view from code once the opening sequence has started.
        Singleton<PlayerCamera>.Instance.Button_BackButtonPressed();
    }
}
