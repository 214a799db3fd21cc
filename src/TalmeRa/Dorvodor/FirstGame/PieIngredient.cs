/*
 * Holdable ingredient that is added to a held pie tin when clicked, instead of being picked up,
 * while that tin still has room. It tracks the held tin through held-item changes and makes itself
 * unclickable when that tin reports it is full.
 */
using UnityEngine;


namespace TalmeRa.Dorvodor.FirstGame
{
    public class PieIngredient : HoldableObject
    {
        #region Properties

        public Vector3 PiePosition;
        public Vector3 PieRotation;
        public bool CanAddToPie = true;
        
        #endregion

        private PieTin heldPieTin;

        #region Event Methods

        void Event_PieFull()
        {
            Clickable.SetClickable(false);
        }

        public override void Event_OnClick(UnityEngine.GameObject clickedObject)
        {
            if (heldPieTin != null && !heldPieTin.IsPieFull && CanAddToPie)
            {
                heldPieTin.AddIngredient(this);
            }
            else
            {
                base.Event_OnClick(clickedObject);
            }
        }

        /// <summary>
        /// Unsubscribes from the previously held tin first, so that tin's full event is not handled
        /// twice. When no usable tin is held, the base handling runs instead.
        /// </summary>
        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            PieTin pieTin = heldItem as PieTin;
            if (heldPieTin != null)
            {
                heldPieTin.PieFullEvent -= Event_PieFull;
            }
            if (pieTin != null && !pieTin.IsPieFull && CanAddToPie)
            {
                heldPieTin = pieTin;
                heldPieTin.PieFullEvent += Event_PieFull;
            }
            else
            {
                heldPieTin = null;
                base.Event_OnHeldItemChanged(heldItem);
            }
        }

        #endregion
    }
}
