/*
 * Book scanner that is clickable only while the player holds a book. At start it subscribes to
 * click-up and to held-item changes. A click passes the held book to the computer and plays the
 * success sound when the scan returns true, or the fail sound otherwise.
 */
using UnityEngine;
using FMODUnity;

public class BookScanner : Resettable {
    public Computer computer;

    public ClickableObject clickable;

    public EventReference scanFmodEvent;
    public EventReference failScanFmodEvent;

    private void Start() {
        clickable.OnClickUpEvent += OnClick;

        PlayerInputController.Instance.OnHeldItemChanged += OnHeldItemChanged;
    }

    public override void OnHeldItemChanged(HoldableObject item) {
        HoldableObject heldObject = PlayerInputController.Instance.HeldObject;
        if (heldObject && heldObject as BookProp) {
            clickable.SetClickable(true);
        }
        else {
            clickable.SetClickable(false);
        }
    }

    private void OnClick(GameObject go) {
        // The held item is checked again at click time instead of relying on the clickable state.
        HoldableObject heldObject = PlayerInputController.Instance.HeldObject;
        if (heldObject != null && heldObject is BookProp) {
            BookProp book = heldObject as BookProp;
            if (computer.ScanBook(book)) {
                AudioManager.PlaySFX(scanFmodEvent, null, transform);
            }
            else {
                AudioManager.PlaySFX(failScanFmodEvent, null, transform);
            }
        }
    }
}
