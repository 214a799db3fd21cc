/*
 * Spawns the current tape scene's click prompts under the player camera, waits for one of them to
 * be clicked, and passes the choice back to the tape. InitalizeClickInput must run first. It
 * subscribes to the scene timeout and spawns the default prompt, plus every other prompt unless
 * the tape forces progression. Each spawned prompt's click-up is hooked to
 * Event_ClickPromptSelected. A click is matched to a prompt, then RemoveClickableObjects destroys
 * all prompts and clears initialized before AcceptPrompt runs. A timeout goes straight to
 * RemoveClickableObjects, so no prompt is accepted.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClickInput : Singleton<ClickInput>
{
    /// <summary>
    /// Set true only at the end of InitalizeClickInput and cleared by RemoveClickableObjects;
    /// clicks that arrive while it is false are logged and dropped.
    /// </summary>
    public bool initialized;
    private TapeComponent currentTape;
    private GameObject defaultClickableObj;
    /// <summary>
    /// Index i here lines up with OtherClickPrompts[i] of the current scene, which
    /// Event_ClickPromptSelected relies on to pick the prompt to accept; stays empty when the tape
    /// forces progression.
    /// </summary>
    private List<GameObject> otherClickableObjs = new List<GameObject>();

    /// <summary>
    /// Objects clicked since the last initialization; only InitalizeClickInput clears it.
    /// </summary>
    private List<GameObject> clickedObjects = new List<GameObject>();

    public void InputTimeout()
    {
        RemoveClickableObjects();
    }

    public void InitalizeClickInput(TapeComponent tape)
    {
        clickedObjects.Clear();
        Singleton<CursorManager>.Instance.SetCursorVisible(true);
        // A scene timeout tears the prompts down the same way a click does. Removed first, so a
        // tape's later scenes do not add it again.
        tape.TapeSceneTimedOut -= InputTimeout;
        tape.TapeSceneTimedOut += InputTimeout;
        currentTape = tape;

        Transform playerCamTransform = Singleton<PlayerCamera>.Instance.Cam.transform;

        // Passing false for worldPositionStays keeps the prefab's own local position and rotation,
        // now relative to the camera.
        defaultClickableObj = Instantiate(tape.CurrentScene.DefaultClickPrompt.ClickPromptPrefab, playerCamTransform, false);
        defaultClickableObj.GetComponentInChildren<ClickableObject>().OnClickUpEvent += Event_ClickPromptSelected;

        otherClickableObjs.Clear();
        // With ForceProgression set, only the default prompt is offered.
        if (!tape.ForceProgression)
        {
            for (int i = 0; i < tape.CurrentScene.OtherClickPrompts.Length; i++)
            {
                GameObject newObj = Instantiate(tape.CurrentScene.OtherClickPrompts[i].ClickPromptPrefab, playerCamTransform, false);
                newObj.GetComponentInChildren<ClickableObject>().OnClickUpEvent += Event_ClickPromptSelected;
                otherClickableObjs.Add(newObj);
            }
        }

        initialized = true;
    }

    /// <summary>
    /// Returns true if at least one spawned prompt still exists; destroyed Unity objects compare
    /// equal to null, so once the prompts are gone it returns false.
    /// </summary>
    public bool ToggleInteractableColliders(bool toggle)
    {
        var success = false;
        // set whichever objects are associated with the current tape scene to active

        if (defaultClickableObj != null)
        {
            defaultClickableObj.SetActive(toggle);
            success = true;
        }

        for (int i = 0; i < otherClickableObjs.Count; i++)
        {
            if(otherClickableObjs[i] != null)
            {
                otherClickableObjs[i].SetActive(toggle);
                success = true;
            }
            
        }

        Debug.Log("Toggle interactable colliders: " + toggle.ToString());

        return success;
    }

    public void Event_ClickPromptSelected(GameObject clickedObject)
    {
        if(!initialized)
        {
            Debug.LogError("Click input received for " + clickedObject.name + " while not initalized! Returning... ");
            return;
        }

        if (clickedObjects.Contains(clickedObject))
        {
            Debug.LogError("Clicked a clickable (" + clickedObject.name + ") that had already been clicked! This may happen if the program hangs (why does it hang!?)");
            return;
        }

        // Rejects the click once two clicks have already been recorded since initialization.
        if(clickedObjects.Count > 1)
        {
            Debug.LogError("Clicked multiple clickables in a scene! This shouldn't be possible! " + currentTape.CurrentScene.name);
            for (int i = 0; i < clickedObjects.Count; i++)
            {
                Debug.LogError("Clicked - " + clickedObjects[i].name);
            }
            return;
        }

        clickedObjects.Add(clickedObject);

        // The cursor stays visible while the TV's pause is unlocked.
        if (!TV.Instance.PauseUnlocked)
        {
            Singleton<CursorManager>.Instance.SetCursorVisible(false);
        }


        Singleton<CursorManager>.Instance.SetNormalCursor();
        
        // A click counts for a prompt if the reported object is the spawned root or any descendant
        // of it.
        if(clickedObject == defaultClickableObj || clickedObject.transform.IsChildOf(defaultClickableObj.transform))
        {
            Debug.Log("Click input complete using default clickable object: " + currentTape.CurrentScene.DefaultClickPrompt.ClickPromptPrefab);
            // Tearing down first clears initialized, so any further click on these prompts is
            // rejected at the initialized check.
            RemoveClickableObjects();
            currentTape.AcceptPrompt(currentTape.CurrentScene.DefaultClickPrompt, "");
            return;
        }

        // The same index i selects both the spawned object and its OtherClickPrompts entry.
        for (int i = 0; i < otherClickableObjs.Count; i++)
        {
            if(clickedObject == otherClickableObjs[i] || clickedObject.transform.IsChildOf(otherClickableObjs[i].transform))
            {
                Debug.Log("Click input complete using other clickable object: " + currentTape.CurrentScene.OtherClickPrompts[i].ClickPromptPrefab);
                RemoveClickableObjects();
                currentTape.AcceptPrompt(currentTape.CurrentScene.OtherClickPrompts[i], "");
                return;
            }
        }

        // Reached only when nothing matched; initialized stays true and the prompts remain on
        // screen.
        Debug.LogError("Click Prompt " + clickedObject.name + " was clicked but it dosen't corrospond to any of the click prompt prefabs in the current scene! Was something not cleaned up?", clickedObject);
        
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame; the fields keep their references until the
    /// next InitalizeClickInput replaces them.
    /// </summary>
    public void RemoveClickableObjects()
    {
        initialized = false;

        Destroy(defaultClickableObj);

        for (int i = 0; i < otherClickableObjs.Count; i++)
        {
            Destroy(otherClickableObjs[i]);
        }
    }
}
