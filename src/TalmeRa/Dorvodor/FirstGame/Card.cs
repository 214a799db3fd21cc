/*
 * A holdable card whose skinned mesh blend shape goes to 100 while it is the held item and back to
 * 0 whenever the player holds anything else or nothing.
 */
using UnityEngine;
namespace TalmeRa.Dorvodor.FirstGame
{
    public class Card : HoldableObject
    {
        SkinnedMeshRenderer skinnedMesh;

        void Start()
        {
            skinnedMesh = GetComponent<SkinnedMeshRenderer>();
            PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
        }

        void Event_HeldItemChanged(HoldableObject holdableObject)
        {
            if (holdableObject == this)
            {
                skinnedMesh.SetBlendShapeWeight(0, 100f);
            }
            else
            {
                skinnedMesh.SetBlendShapeWeight(0, 0f);
            }
            // The base HoldableObject handler still runs after the blend shape is updated.
            base.Event_OnHeldItemChanged(holdableObject);
        }
    }
}
