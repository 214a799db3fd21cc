/*
 * Makes a pooled drop play a surface-specific sound when it enters a trigger, then return itself
 * to the pool.
 */
using FMODUnity;
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class WaterDrop : PoolableObject
    {
        public EventReference HitPlantFmodEvent;
        public EventReference HitFloorFmodEvent;

        private Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        public override void Unpool()
        {
            // Velocity is cleared before reactivation so a reused drop does not keep its previous
            // fall speed.
            rb.velocity = Vector3.zero;
            base.Unpool();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Floor")
            {
                AudioManager.PlaySFX(HitFloorFmodEvent, null, transform);
            }
            if (other.gameObject.tag == "Plant")
            {
                AudioManager.PlaySFX(HitPlantFmodEvent, null, transform);
            }
            // The drop is pooled on every trigger entry, including contacts with colliders that
            // carry neither tag.
            Pool();
        }
    }
}
