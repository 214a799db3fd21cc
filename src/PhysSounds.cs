/*
 * Plays the assigned FMOD event at this transform on collisions faster than 0.2 relative speed,
 * and only when an event is assigned.
 */
using FMODUnity;
using UnityEngine;

public class PhysSounds : MonoBehaviour
{
    public EventReference PhysSoundFmodEvent;

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (PhysSoundFmodEvent.IsNull == false)
        {
            if (collision.relativeVelocity.magnitude > 0.2f)
            {
                AudioManager.PlaySFX(PhysSoundFmodEvent, attachedToTransform: transform);
            }
        }
    }
}
