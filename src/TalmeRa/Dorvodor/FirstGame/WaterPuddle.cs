/*
 * Makes a puddle a drop spot for a held bucket or potted plant. It watches the player's held item
 * to toggle its own clickability. A click drops the item and snaps it to the puddle's position and
 * rotation.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class WaterPuddle : MonoBehaviour
    {
        public ClickableObject PuddleClickable;

        private void Start()
        {
            Singleton<PlayerInputController>.Instance.OnHeldItemChanged += Event_HeldObjectChanged;
            PuddleClickable.OnClickUpEvent += Event_PuddleClicked;
        }

        private void Event_HeldObjectChanged(HoldableObject heldItem)
        {
            // Holding a Bucket or any object with a PottedPlant component enables the click; an
            // empty hand or any other item disables it.
            PuddleClickable.SetClickable(heldItem != null && ((heldItem as Bucket) != null || heldItem.GetComponent<PottedPlant>()), true);
        }

        private void Event_PuddleClicked(GameObject clickedObject)
        {
            Bucket bucket = Singleton<PlayerInputController>.Instance.HeldObject as Bucket;
            // NoSplash is set only on full buckets, and before DropHeldObject, so it is already in
            // place during the drop.
            if (bucket != null && bucket.BucketFull) { bucket.NoSplash = true; }

            Component placedObject = Singleton<PlayerInputController>.Instance.DropHeldObject(true, false);
            placedObject.transform.position = transform.position;
            placedObject.transform.rotation = transform.rotation;
            PuddleClickable.SetClickable(false, true);
        }
    }
}
