/*
 * Pins a held cipher piece onto a corkboard and keeps that in the save data. Start restores an
 * already unlocked state by showing the pinned piece and hiding its holdable copy. It then
 * subscribes to the corkboard click and to held-item changes. The board becomes clickable only
 * while the player holds the cipher piece, and clicking it consumes that piece.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Corkboard : MonoBehaviour
    {
        public ClickableObject CorkboardClickable;
        public GameObject CipherBottom;
        public HoldableObject CipherBottomHoldable;
        public FMODUnity.EventReference CipherPinFmodEvent;

        private void Start()
        {
            if (SaveManager.Instance.Data.GetBool(SaveVariables.UnlockedCipher))
            {
                CipherBottom.SetActive(true);
                CipherBottomHoldable.gameObject.SetActive(false);
            }

            CorkboardClickable.OnClickUpEvent += Event_ClickedCorkboard;
            PlayerInputController.Instance.OnHeldItemChanged += Event_OnHeldItemChanged;
        }

        private void Event_ClickedCorkboard(GameObject clickedObj)
        {
            // The board is clickable only while the cipher holdable is in hand, so the object
            // dropped here is that piece, and it is hidden rather than left in the scene.
            PlayerInputController.Instance.DropHeldObject().gameObject.SetActive(false);
            CipherBottom.SetActive(true);
            AudioManager.PlaySFX(CipherPinFmodEvent);

            SaveManager.Instance.Data.SetVariable(SaveVariables.UnlockedCipher, true);
            SaveManager.Instance.Save();
        }

        private void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            // An exact match is required, so empty hands (null) or any other item disable the
            // board.
            CorkboardClickable.SetClickable(heldItem == CipherBottomHoldable);
        }
    }
}
