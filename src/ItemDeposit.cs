/*
 * Holds certain holdable items in fixed slots. The deposit's clickable is enabled only when no
 * interactable is active and the held item is in holdableObjects. Clicking it places the held item
 * in the first free slot, with physics off and the item parented to the slot. The item's own click
 * is subscribed, so clicking the item again frees its slot. Deposits and removals are announced
 * through onDepositItem and onRemoveItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDeposit : Resettable {

    public ClickableObject clickableObject;

    public Action<HoldableObject> onDepositItem;
    public Action<HoldableObject> onRemoveItem;

    public List<ItemDepositSlot> slots = new();

    public List<HoldableObject> holdableObjects;

    public override bool Initialize() {
        if (!base.Initialize()) {
            return false;
        }

        clickableObject.OnClickUpEvent += OnClick;
        clickableObject.SetClickable(false);

        return true;
    }

    public override void OnInteractableChanged(InteractableObject interactable) {
        // Both handlers apply the same rule: no active interactable and an allowed item in hand.
        clickableObject.SetClickable(interactable == null && holdableObjects.Contains(PlayerInputController.Instance.HeldObject));
    }

    public override void OnHeldItemChanged(HoldableObject item) {
        clickableObject.SetClickable(PlayerInputController.Instance.CurrentInteractable == null && holdableObjects.Contains(item));
    }

    private void OnClick(GameObject go) {
        TryDepositItem(PlayerInputController.Instance.HeldObject);
    }

    public bool TryDepositItem(HoldableObject item) {
        // Items that are null or not in holdableObjects are refused, and the method returns false.
        if (item == null || !holdableObjects.Contains(item)) {
            return false;
        }

        ItemDepositSlot slot = null;
        for (int i = 0; i < slots.Count; i++) {
            if (slots[i].item == null) {
                slot = slots[i];
                break;
            }
        }

        // if slot is still null then abort
        if (slot == null) {
            return false;
        }

        // The item is dropped only if it is currently in hand. Items deposited from elsewhere are
        // moved directly.
        if (PlayerInputController.Instance.HeldObject == item) {
            PlayerInputController.Instance.DropHeldObject();
        }
        
        // Physics is turned off, but colliders are turned back on so the deposited item stays
        // clickable.
        item.TogglePhysics(false, true);
        item.ToggleColliders(true);
        item.transform.parent = slot.transform;
        item.transform.localPosition = Vector3.zero + GetItemOffset(item);
        item.transform.localRotation = Quaternion.identity;
        item.Clickable.SetClickable(true);

        item.Clickable.OnClickUpEvent += OnClickItem;

        slot.item = item;
        onDepositItem?.Invoke(item);

        return true;
    }

    /// <summary>
    /// Returns zero, so every item sits at its slot's origin.
    /// </summary>
    private Vector3 GetItemOffset(HoldableObject item) {
        return Vector3.zero;
    }

    public void OnClickItem(GameObject go) {
        HoldableObject item = go.GetComponent<HoldableObject>();
        RemoveItem(item);
    }

    /// <summary>
    /// This frees the slot but leaves the item's parent, position and physics unchanged. The
    /// overload below also sets physics and colliders.
    /// </summary>
    public void RemoveItem(HoldableObject item) {
        item.Clickable.OnClickUpEvent -= OnClickItem;

        ItemDepositSlot slot = GetSlot(item);
        if (slot != null) {
            slot.item = null;
        }
        else {
            // Logged when the item occupies no slot. onRemoveItem still fires.
            Debug.LogError("Attempted to remove null item from ItemDeposit");
        }

        onRemoveItem?.Invoke(item);
    }

    public void RemoveItem(HoldableObject item, bool enablePhysics, bool enableColliders) {
        RemoveItem(item);

        item.TogglePhysics(enablePhysics);
        item.ToggleColliders(enableColliders);
    }

    public ItemDepositSlot GetSlot(HoldableObject item) {
        for (int i = 0; i < slots.Count; i++) {
            if (slots[i].item == item) {
                return slots[i];
            }
        }
        return null;
    }

    public bool ContainsItem(HoldableObject item) {
        return GetSlot(item) != null;
    }

    public HoldableObject GetFirstItem() {
        // Reads only slot 0, so it returns null when that slot is empty even if later slots hold
        // items.
        if (slots.Count <= 0) {
            return null;
        }

        return slots[0].item;
    }
}
