/*
 * Holdable pie tin that collects ingredients into a fixed set of slot transforms and reports when
 * the last slot is filled. An ingredient arrives in one of two ways: the player clicks the tin
 * while holding it, which drops it from the hand first, or a PieIngredient calls AddIngredient
 * directly. Disabling the tin releases every collected ingredient back to physics and empties the
 * tin.
 */
using System.Collections.Generic;
using UnityEngine;


namespace TalmeRa.Dorvodor.FirstGame
{
    public class PieTin : HoldableObject
    {
        #region Properties

        public bool IsPieFull = false;
        public List<PieIngredient> pieIngredients = new List<PieIngredient>();
        
        public delegate void PieTinEventHandler();
        public event PieTinEventHandler PieFullEvent;

        public FMODUnity.EventReference PlateIngredientInPieTin;

        public Transform[] PieTinIngredientTransforms;
        #endregion

        /// <summary>
        /// Set on every held-item change; it is non-null only while the player holds a
        /// PieIngredient.
        /// </summary>
        private PieIngredient playerHoldingIngredient;

        #region Event Methods

        /// <summary>
        /// Ingredients are unparented before the list is cleared, so they are no longer tied to the
        /// tin's active state.
        /// </summary>
        void OnDisable()
        {
            for (int i = 0; i < pieIngredients.Count; i++)
            {
                pieIngredients[i].transform.parent = null;
                pieIngredients[i].TogglePhysics(true);
            }

            pieIngredients.Clear();
            IsPieFull = false;

            TogglePhysics(true);
        }

        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            playerHoldingIngredient = heldItem as PieIngredient;
            // Base handling is skipped only while the player holds an addable ingredient and the
            // tin still has room.
            if (playerHoldingIngredient == null || !playerHoldingIngredient.CanAddToPie || IsPieFull)
                base.Event_OnHeldItemChanged(heldItem);
        }

        public override void Event_OnClick(GameObject clickedObject)
        {
            if (!playerHoldingIngredient)
            {
                base.Event_OnClick(clickedObject);
                return;
            }

            PieIngredient ingredient = PlayerInputController.Instance.DropHeldObject(false) as PieIngredient;

            AddIngredient(ingredient);
        }

        /// <summary>
        /// Puts the ingredient in the first slot transform that has no child, so slots fill in
        /// array order. Filling the last slot raises PieFullEvent and sets IsPieFull. Example with
        /// three slots: the third ingredient lands at index 2, which equals Length - 1, so the pie
        /// becomes full.
        /// </summary>
        public void AddIngredient(PieIngredient ingredient)
        {
            Debug.Log("Adding " + ingredient.name + " to pie");

            AudioManager.PlaySFX(PlateIngredientInPieTin, null, transform);
            
            ingredient.TogglePhysics(false);
            pieIngredients.Add(ingredient);

            for (int i = 0; i < PieTinIngredientTransforms.Length; i++)
            {
                if (PieTinIngredientTransforms[i].childCount == 0)
                {
                    ingredient.transform.parent = PieTinIngredientTransforms[i];
                    if (i == PieTinIngredientTransforms.Length - 1)
                    {
                        if (PieFullEvent != null)
                        {
                            PieFullEvent();
                        }
                        IsPieFull = true;
                    }
                    break;
                }
            }

            // When the tin itself is in the player's hand, the ingredient and all its children
            // move to the HeldObjectInHand layer to match the held tin.
            if (PlayerInputController.Instance.HeldObject != null && PlayerInputController.Instance.HeldObject.gameObject == gameObject)
            {
                Transform[] transforms = ingredient.GetComponentsInChildren<Transform>();

                foreach (Transform ingredientPart in transforms)
                {
                    ingredientPart.gameObject.layer = LayerMask.NameToLayer("HeldObjectInHand");
                }
            }

            ingredient.transform.localPosition = ingredient.PiePosition;
            ingredient.transform.localRotation = Quaternion.Euler(ingredient.PieRotation);
            ingredient.Clickable.SetClickable(false);
        }

        #endregion
    }
}
