/*
 * An object the player clicks to zoom the camera onto. Initialize wires the main and extra
 * clickables to Event_OnClick. If ZoomIn starts, the object disables its clicks, clears held items
 * from a trigger, registers as the current interactable and blocks dropping. When the zoom-in
 * finishes it shows a back button; pressing it zooms out, and the zoom-out end restores clicking
 * and dropping. Every zoom stage fires a persistent callback and a one-shot callback that is
 * cleared after firing.
 */
using System;
using UnityEngine;

public class InteractableObject : Resettable {
    [Header("Interactable Object")]
    public bool disableClickable;
    public ClickableObject InteractClickable;
    public ClickableObject[] AdditionalInteractClickables;
    public bool InteractClickableIsVisual;

    public Transform CameraZoomTransform;

    public RemoveHeldObjTrigger RemoveObjTrigger;

    public Action<InteractableObject> onZoomInStart;
    public Action<InteractableObject> onZoomInEnd;
    public Action<InteractableObject> onZoomOutStart;
    public Action<InteractableObject> onZoomOutEnd;
    
    public Action<InteractableObject> onZoomInStartOneShot;
    public Action<InteractableObject> onZoomInEndOneShot;
    public Action<InteractableObject> onZoomOutStartOneShot;
    public Action<InteractableObject> onZoomOutEndOneShot;

    public FMODUnity.StudioEventEmitter ambienceFmodEventEmitter;
    public string ambienceParameterName;

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }

        if (InteractClickable == null) {
            Debug.LogError("No main clickable set on '" + gameObject.name + "'!", gameObject);
            // A missing main clickable fails initialization. Null extra clickables are only logged
            // and skipped.
            return false;
        }

        InteractClickable.OnClickUpEvent += Event_OnClick;

        for (int i = 0; i < AdditionalInteractClickables.Length; i++) {
            if (AdditionalInteractClickables[i] == null) {
                Debug.LogError("AdditionalInteractClickable is null", gameObject);
                continue;
            }

            AdditionalInteractClickables[i].OnClickUpEvent += Event_OnClick;
        }

        return true;
    }

    public virtual void Start() {
        if (PlayerInputController.Instance != null) {
            PlayerInputController.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
        }
    }

    public virtual void Event_OnHeldItemChanged(HoldableObject heldItem) {
        if (disableClickable) {
            return;
        }

        if (heldItem != null) {
            SetClickable(false);
        }
        else {
            SetClickable(true);
        }
    }

    public void DisableClickable(bool state) {
        disableClickable = state;
        if (state) {
            SetClickable(false);
        }
    }

    public void SetClickable(bool state, bool onlyChangeCanClick = false) {
        if (state) {
            // Enabling clears the disable flag. Disabling does not set it, which only
            // DisableClickable does.
            disableClickable = false;
        }

        // It's all very convoluted but it works;
        // If the clickable is a visual object, call SetClickable().
        // Otherwise, only change the clickability (unless the gameobject
        // needs to be disabled, in which case only change GO state.)
        if (InteractClickableIsVisual) {
            // Visual clickables keep their GameObject active and change only their clickable
            // state.
            if (onlyChangeCanClick) {
                InteractClickable.CanClick = state;
            }
            else {
                InteractClickable.SetClickable(state);
            }
            
            for (int i = 0; i < AdditionalInteractClickables.Length; i++) {
                if (AdditionalInteractClickables[i] == null) {
                    continue;
                }

                AdditionalInteractClickables[i].SetClickable(state, onlyChangeCanClick);
            }
        }
        else {
            // Non-visual clickables are shown or hidden as whole GameObjects unless only CanClick
            // should change.
            if (!onlyChangeCanClick) {
                InteractClickable.gameObject.SetActive(state);
            }
            else {
                InteractClickable.CanClick = state;
            }

            for (int i = 0; i < AdditionalInteractClickables.Length; i++) {
                if (AdditionalInteractClickables[i] == null) {
                    continue;
                }

                if (onlyChangeCanClick) {
                    // In this mode the extra clickables get the same CanClick-only change rather
                    // than a GameObject toggle.
                    AdditionalInteractClickables[i].SetClickable(state, onlyChangeCanClick);
                    continue;
                }

                AdditionalInteractClickables[i].gameObject.SetActive(state);
            }
        }
    }

    public virtual void Event_OnClick(GameObject clickedObject) {
        if (PlayerCamera.Instance.CameraIsZooming) {
            return;
        }

        SetAsCurrentInteractable();

        if (ambienceFmodEventEmitter != null) {
            ambienceFmodEventEmitter.SetParameter(ambienceParameterName, 1.0f);
        }
    }

    public virtual void SetAsCurrentInteractable() {
        var result = PlayerCamera.Instance.ZoomIn(CameraZoomTransform, ZoomInFinished);
        // A null result from ZoomIn returns here with nothing else changed.
        if (result == null) {
            return;
        }

        SetClickable(false);
        if (RemoveObjTrigger != null) {
            RemoveObjTrigger.RemoveObjectsInTrigger();
        }

        PlayerInputController.Instance.SetCurrentInteractable(this);
        // Dropping stays blocked until ZoomOutFinished restores it.
        PlayerInputController.Instance.CanDropObjects = false;

        TriggerOnZoomInStart();
    }

    public virtual void BackButtonClicked() {
        PlayerCamera.Instance.HideButtons();
        // The current interactable is cleared and the zoom-out start callbacks fire before the
        // camera begins zooming out.
        PlayerInputController.Instance.SetCurrentInteractable(null);
        CursorManager.Instance.SetCursorVisible(false);

        if (ambienceFmodEventEmitter != null) {
            ambienceFmodEventEmitter.SetParameter(ambienceParameterName, 0.0f);
        }

        TriggerOnZoomOutStart();
        PlayerCamera.Instance.ZoomOut(ZoomOutFinished);
    }

    public virtual void ZoomInFinished() {
        CursorManager.Instance.SetCursorVisible(true);
        PlayerCamera.Instance.DisplayBackButton(true, BackButtonClicked);

        TriggerOnZoomInEnd();
    }

    public virtual void ZoomOutFinished() {
        // Clickability is restored only when the hands are empty and it was not disabled, which
        // matches Event_OnHeldItemChanged.
        if (PlayerInputController.Instance.HeldObject == null && !disableClickable) {
            SetClickable(true);
        }

        PlayerInputController.Instance.CanDropObjects = true;

        TriggerOnZoomOutEnd();
    }

    public void TriggerOnZoomOutStart() {
        // The one-shot is set to null after it is invoked, so any one-shot handler added during
        // that invocation is discarded too.
        onZoomOutStart?.Invoke(this);
        onZoomOutStartOneShot?.Invoke(this);
        onZoomOutStartOneShot = null;
    }

    public void TriggerOnZoomInStart() {
        onZoomInStart?.Invoke(this);
        onZoomInStartOneShot?.Invoke(this);
        onZoomInStartOneShot = null;
    }

    public void TriggerOnZoomOutEnd() {
        onZoomOutEnd?.Invoke(this);
        onZoomOutEndOneShot?.Invoke(this);
        onZoomOutEndOneShot = null;
    }

    public void TriggerOnZoomInEnd() {
        onZoomInEnd?.Invoke(this);
        onZoomInEndOneShot?.Invoke(this);
        onZoomInEndOneShot = null;
    }
}
