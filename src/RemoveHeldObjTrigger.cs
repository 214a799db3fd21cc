/*
 * Tracks holdable objects inside a trigger and sends them back to their respawn points. This
 * happens either as soon as they enter (RemoveImmedeately) or when RemoveObjectsInTrigger is
 * called. The delayed path plays a static sound, switches every renderer of the tracked objects to
 * StaticMaterial, waits, then respawns the objects and stops their motion. It then waits again,
 * restores the materials and empties the list. While that routine runs, ResetHoldableCoroutine is
 * non-null; this blocks a second run and stops trigger exits from changing the list. Objects in
 * ignoreObjects are never added.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class RemoveHeldObjTrigger : MonoBehaviour
{
    public bool RemoveImmedeately = false;
    public float PreResetDelay = 0.5f;
    public float PostResetDelay = 0.25f;

    public Material StaticMaterial;
    
    public EventReference StaticAudioFmodEvent;
    
    /// <summary>
    /// Filled by AddObjectInTrigger. Entries are dropped on exit, on pickup, or when a reset ends.
    /// </summary>
    [HideInInspector]
    public List<HoldableObject> objectsInTrigger = new List<HoldableObject>();
    
    
    /// <summary>
    /// Maintained through IgnoreObject.
    /// </summary>
    public List<HoldableObject> ignoreObjects = new List<HoldableObject>();

    public Coroutine ResetHoldableCoroutine{ get; private set; } = null;

    void Start()
    {
        if (PlayerInputController.Instance)
            PlayerInputController.Instance.OnHeldItemChanged += Event_HeldItemChanged;
    }

    private void Event_HeldItemChanged(HoldableObject heldItem)
    {
        // List.Remove removes only the first occurrence of heldItem.
        if(objectsInTrigger.Contains(heldItem))
        {
            objectsInTrigger.Remove(heldItem);
            Debug.Log("Remove: " + heldItem.gameObject.name);
        }
    }


    void OnTriggerEnter(Collider other)
    {
        HoldableObject colliderHoldable = other.GetComponent<HoldableObject>();

        // Only a HoldableObject on the entering collider itself counts here; HoldableObjectTrigger
        // is not looked up.
        if (colliderHoldable != null && colliderHoldable != PlayerInputController.Instance.HeldObject)
        {
            if (RemoveImmedeately)
            {
                AddObjectInTrigger(colliderHoldable);
                Debug.Log("Add: " + colliderHoldable.gameObject.name, colliderHoldable.gameObject);

                // Respawns every tracked object, including ones that entered earlier and have not
                // yet left.
                RemoveObjectsInstantly();
            }
            else
            {
                // An object that enters during a reset is respawned at once and not added, so the
                // running routine's list stays unchanged.
                if (ResetHoldableCoroutine != null)
                {
                    Debug.LogError("Object '" + other.gameObject.name +
                                   "' entered removal trigger while removal was running! This should never happen, but I'm catching it anyway!",
                                   gameObject);
                    colliderHoldable.Respawn();
                    return;
                }

                AddObjectInTrigger(colliderHoldable);
                Debug.Log("Add: " + colliderHoldable.gameObject.name, colliderHoldable.gameObject);
            }
        }
    }

    private void AddObjectInTrigger(HoldableObject item)
    {
        // There is no duplicate check. An object that is added twice shows up in ResetObjRoutine
        // as a duplicate renderer and is respawned twice.
        if(!ignoreObjects.Contains(item))
            objectsInTrigger.Add(item);
    }

    void OnTriggerExit(Collider other)
    {
        // We don't want the trigger to fuck with objects once a reset is already occuring
        if (ResetHoldableCoroutine != null)
            return;
        
        // Compares against the exiting collider's own GameObject, so a collider on a child of the
        // holdable does not match.
        for(int i = 0; i < objectsInTrigger.Count; i++)
            if(other.gameObject == objectsInTrigger[i].gameObject)
            {
                Debug.Log("Remove: " + objectsInTrigger[i].gameObject.name, objectsInTrigger[i].gameObject);
                objectsInTrigger.RemoveAt(i);
            }
    }
    
    public void RemoveObjectsInstantly()
    {
        // Respawns without clearing the list or zeroing velocities. Entries stay until they exit
        // or are picked up.
        for(int i = 0; i < objectsInTrigger.Count; i++)
            objectsInTrigger[i].Respawn();
    }

    public void RemoveObjectsInTrigger()
    {
        // Starts only when no reset is running and at least one object is tracked.
        if(ResetHoldableCoroutine == null)
        {
            if (objectsInTrigger.Count > 0)
                ResetHoldableCoroutine = StartCoroutine(ResetObjRoutine());
        }
        else
            Debug.LogError("Object removal routine under " + transform.root + " already running!", gameObject);
    }

    private IEnumerator ResetObjRoutine()
    {
        if (objectsInTrigger.Count == 0)
            yield break;

        AudioManager.PlaySFX(StaticAudioFmodEvent);

        Dictionary<Renderer, Material[]> renderersToReset = new Dictionary<Renderer, Material[]>();
        
        for (int objI = 0; objI < objectsInTrigger.Count; objI++)
        {
            Debug.Log("Holdable object " + objectsInTrigger[objI].name + " was in reset trigger! Resetting...", objectsInTrigger[objI]);

            var rends = objectsInTrigger[objI].GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rends.Length; i++)
            {
                // TryAdd fails when the renderer is already recorded. Skipping it keeps the first
                // saved set of materials rather than overwriting them with the static ones.
                if (renderersToReset.TryAdd(rends[i], rends[i].sharedMaterials) == false)
                {
                    Debug.LogError("Duplicate renderer in reset trigger?! Renderer " + rends[i].name + " is already in dictonary!");
                    continue;
                }

                List<Material> staticMaterials = new List<Material>();

                // One StaticMaterial is added per material slot on the renderer.
                for (int j = 0; j < rends[i].sharedMaterials.Length; j++)
                {
                    staticMaterials.Add(StaticMaterial);
                }

                rends[i].sharedMaterials = staticMaterials.ToArray();
            }
        }
        
        yield return new WaitForSeconds(PreResetDelay);
        
        // Pickup can still remove entries during PreResetDelay. An object picked up in that time
        // is not respawned here, but its materials are still restored below.
        for (int objI = 0; objI < objectsInTrigger.Count; objI++)
        {
            objectsInTrigger[objI].Respawn();

            objectsInTrigger[objI].HeldObjRigidbody.velocity = Vector3.zero;
            objectsInTrigger[objI].HeldObjRigidbody.angularVelocity = Vector3.zero;
        }
    
        yield return new WaitForSeconds(PostResetDelay);
        
        foreach (var rend in renderersToReset)
        {
            rend.Key.sharedMaterials = rend.Value;
        }
        // The list is cleared and the coroutine reference reset only after the materials are
        // restored; clearing the reference is what allows RemoveObjectsInTrigger to start again.
        objectsInTrigger.Clear();

        ResetHoldableCoroutine = null;
    }

    /// <summary>
    /// Add has no Contains check, so an object ignored twice needs two un-ignore calls, because
    /// Remove drops one occurrence each time.
    /// </summary>
    public void IgnoreObject(HoldableObject item, bool ignore)
    {
        if(ignore)
            ignoreObjects.Add(item);
        else
            ignoreObjects.Remove(item);
    }
}
