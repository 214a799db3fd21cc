/*
 * Watches a trigger volume for holdable objects that are left in it and not held by the player.
 * Each one that enters starts its own timer. If the timer runs out while the object is still
 * tracked, its renderers switch to StaticMaterial, it is respawned unless the player has picked it
 * up, and its original materials come back. Leaving the trigger or being picked up cancels the
 * timer. The enter, exit and held-item handlers keep objectsInTrigger and ResetTimerCoroutines in
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityObject = UnityEngine.Object;

public class RemoveHeldObjTimerTrigger : MonoBehaviour
{
    public float DelayBeforeReset = 5f;
    public float PreResetDelay = 0.5f;
    public float PostResetDelay = 0.25f;

    public Material StaticMaterial;
    
    public EventReference StaticAudioFmodEvent;
    
    /// <summary>
    /// Holdables currently being tracked. The Contains check on entry keeps each object in here at
    /// most once.
    /// </summary>
    private List<HoldableObject> objectsInTrigger = new List<HoldableObject>();

    /// <summary>
    /// Maps each tracked holdable to its pending timer. An entry is removed on exit, on pickup, or
    /// when its timer finishes.
    /// </summary>
    private Dictionary<HoldableObject, Coroutine> ResetTimerCoroutines = new Dictionary<HoldableObject, Coroutine>();
    
    public Coroutine ResetHoldableCoroutine{ get; private set; } = null;

    void Start()
    {
        // Subscribes in Start, so PlayerInputController.Instance has to exist by then.
        PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
    }

    private void Event_HeldItemChanged(HoldableObject heldItem)
    {
        // Picking up a tracked object cancels its timer and stops tracking it. Dropping it again
        // inside the volume does not track it again until a new OnTriggerEnter.
        if(objectsInTrigger.Contains(heldItem))
        {
            Coroutine resetHolable = null;
            // TryGetValue leaves null when there is no entry, for example after the timer has
            // already finished and removed itself.
            ResetTimerCoroutines.TryGetValue(heldItem, out resetHolable);
        
            if(resetHolable != null)
                StopCoroutine(resetHolable);
            
            ResetTimerCoroutines.Remove(heldItem);
            objectsInTrigger.Remove(heldItem);
        }
    }


    void OnTriggerEnter(Collider other)
    {
        HoldableObject colliderHoldable = other.GetComponent<HoldableObject>();

        // A collider without a HoldableObject can carry a HoldableObjectTrigger that points at the
        // holdable it belongs to.
        if(!colliderHoldable)
        {
            HoldableObjectTrigger holderObjTrigger = other.GetComponent<HoldableObjectTrigger>();
            
            if(holderObjTrigger)
                colliderHoldable = holderObjTrigger.holdableObject;
        }

        // Held objects are skipped. The Contains check also stops a second collider of the same
        // object from starting another timer, since Dictionary.Add throws on a duplicate key.
        if (colliderHoldable != null && colliderHoldable != PlayerInputController.Instance.HeldObject && !objectsInTrigger.Contains(colliderHoldable))
        {
            objectsInTrigger.Add(colliderHoldable);
            ResetTimerCoroutines.Add(colliderHoldable, StartCoroutine(AutoResetTimerRoutine(colliderHoldable)));
        }
    }

    void OnTriggerExit(Collider other)
    {
        HoldableObject colliderHoldable = other.GetComponent<HoldableObject>();

        if(!colliderHoldable)
        {
            HoldableObjectTrigger holderObjTrigger = other.GetComponent<HoldableObjectTrigger>();
            
            if(holderObjTrigger)
                colliderHoldable = holderObjTrigger.holdableObject;
        }

        if (colliderHoldable != null && objectsInTrigger.Contains(colliderHoldable))
        {
            Coroutine resetHolable = null;
            ResetTimerCoroutines.TryGetValue(colliderHoldable, out resetHolable);

            if(resetHolable != null)
                StopCoroutine(resetHolable);
            
            ResetTimerCoroutines.Remove(colliderHoldable);
            objectsInTrigger.Remove(colliderHoldable);
        }
    }

    private IEnumerator AutoResetTimerRoutine(HoldableObject holdable)
    {
        yield return new WaitForSeconds(DelayBeforeReset);
        
        // Only an object that is still tracked gets reset.
        if(objectsInTrigger.Contains(holdable))
            StartCoroutine(ResetRoutine(holdable));
        
        // The object stays in objectsInTrigger, so it is not timed again until it exits or is
        // picked up and then re-enters.
        ResetTimerCoroutines.Remove(holdable);
    }

    private IEnumerator ResetRoutine(HoldableObject holdable)
    {

        Dictionary<Renderer, Material[]> renderersToReset = new Dictionary<Renderer, Material[]>();

        var rends = holdable.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < rends.Length; i++)
        {
            // A renderer that already shows StaticMaterial is treated as another reset in
            // progress, so this routine stops.
            if (rends[i].sharedMaterial == StaticMaterial) yield break;
            // The original materials are saved before they are overwritten, so they can be put
            // back after the respawn.
            renderersToReset.Add(rends[i], rends[i].sharedMaterials);

            List<Material> staticMaterials = new List<Material>();

            // One StaticMaterial is added per material slot, so a renderer with 3 materials gets 3
            // copies.
            for (int j = 0; j < rends[i].sharedMaterials.Length; j++)
            {
                staticMaterials.Add(StaticMaterial);
            }

            rends[i].sharedMaterials = staticMaterials.ToArray();
        }

            // The static look stays visible for PreResetDelay (0.5 s by default) before the object
            // moves.
            yield return new WaitForSeconds(PreResetDelay);

        // Velocities are cleared after the respawn, so the object does not carry momentum out of
        // the zone. One picked up during the delay stays in the player's hands.
        if (holdable != PlayerInputController.Instance.HeldObject)
        {
            holdable.Respawn();

            holdable.HeldObjRigidbody.velocity = Vector3.zero;
            holdable.HeldObjRigidbody.angularVelocity = Vector3.zero;
        }


            yield return new WaitForSeconds(PostResetDelay);

        // Materials are restored after PostResetDelay whether or not the object was respawned.
        foreach (var rend in renderersToReset)
        {
            rend.Key.sharedMaterials = rend.Value;

        }
    }
}
