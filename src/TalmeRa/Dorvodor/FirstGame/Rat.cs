/*
 * Rat ingredient that, the first time it is picked up or clicked, swaps to its held mesh. It also
 * replaces its first held-object collider with a new convex MeshCollider on the rat.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Rat : PieIngredient
    {
		public MeshFilter RatMeshFilter;
		public Mesh HeldRatMesh;
        private bool retreivedFromTrap;
        
        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            base.Event_OnHeldItemChanged(heldItem);

            if (heldItem == this && !retreivedFromTrap)
            {
                UpdateRat();
            }
		}

        public override void Event_OnClick(GameObject clickedObject)
        {
            if (!retreivedFromTrap)
            {
                UpdateRat();
            }
            base.Event_OnClick(clickedObject);
        }

        private void UpdateRat()
        {
            retreivedFromTrap = true;
            RatMeshFilter.sharedMesh = HeldRatMesh;

            // The updated collider list is passed to the Clickable so that clicks use the new
            // collider.
            Destroy(HeldObjColliders[0]);
            MeshCollider collider = gameObject.AddComponent<MeshCollider>();
            collider.convex = true;

            HeldObjColliders[0] = collider;
            Clickable.UpdateColliders(HeldObjColliders);
        }
	}
}
