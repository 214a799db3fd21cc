using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    #region Animation Triggers

    /// <summary>
    /// Maps a trigger name to its actions in the order they were added. An action added twice runs
    /// twice.
    /// </summary>
    public Dictionary<string, List<Action>> onTriggerDictionary = new Dictionary<string, List<Action>>();

    public void TriggerEvent(string name)
    {
        // An unknown name does nothing. Count is re-read on each pass, so an action added under
        // this name while it runs also runs in this pass.
        if(onTriggerDictionary.ContainsKey(name))
        {
            for(int i = 0; i < onTriggerDictionary[name].Count; i++)
            {
                onTriggerDictionary[name][i].Invoke();
            }
        }
    }

    public void AddTrigger(string name, Action action)
    {
        if(!onTriggerDictionary.ContainsKey(name))
        {
            onTriggerDictionary.Add(name, new List<Action>());
        }

        onTriggerDictionary[name].Add(action);
    }

    public void RemoveTrigger(string name, Action action)
    {
        if (!onTriggerDictionary.ContainsKey(name))
            return;

        // Removes only the first matching occurrence. The emptied list stays in the dictionary.
        onTriggerDictionary[name].Remove(action);
    }

    #endregion

    public HoldableObject Brick;

    public void EnablePausing()
    {
        Singleton<MenuManager>.Instance.CanPause = true;
    }

    public void DisablePausing()
    {
        Singleton<MenuManager>.Instance.CanPause = false;
    }

    public void EnablePlayerMovement()
    {
        Singleton<PlayerInputController>.Instance.ToggleMovement(true);
    }

    public void DisablePlayerMovement()
    {
        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
    }

    public void PutBrickInHand()
    {
        PlayerInputController input = Singleton<PlayerInputController>.Instance;
        // Holding is enabled before the brick is handed over, and dropping is turned off only
        // after the hand-off.
        input.CanHoldObjects = true;
        input.PutHoldableObjectIntoPlayersHand(Brick, false);
        input.CanDropObjects = false;
    }

    public void EnableCursorVisibility()
    {
        Singleton<CursorManager>.Instance.SetCursorVisible(true);
    }

    public void DisableCursorVisibility()
    {
        Singleton<CursorManager>.Instance.SetCursorVisible(false);
    }

    public void DemoFadeAudio()
    {
        Singleton<GameManager>.Instance.FadeOutAudio();
    }

    /// <summary>
    /// If the gameobject holding this script is 3D, use PlayAudio instead.
    /// </summary>
    public void PlayAudio2D(string fmodPath)
    {
        // With no transform, PlaySFX attaches a 3D event to the player.
        AudioManager.PlaySFX(fmodPath, null, null);
    }

    /// <summary>
    /// Plays a FMOD SFX event. Can supply a gameobject name to play the audio on (requires a transform with a 3D audio event).
    /// </summary>
    public void PlayAudio(string fmodPath)
    {
        string path = fmodPath;
        // Accepts "objectName=eventPath" to play on a named object (on this object when none is
        // active by that name), or a bare path to play on this object. More than one '=' logs an
        // error and plays nothing.
        string[] splitPath = fmodPath.Split('=', StringSplitOptions.None);
        Transform parent = transform;

        if (splitPath.Length > 2)
        {
            Debug.LogError("More than one split found in audio event on " + gameObject + "!");
            return;
        }
        else if (splitPath.Length == 2)
        {
            // GameObject.Find only searches active objects.
            GameObject named = GameObject.Find(splitPath[0]);
            if (named != null)
                parent = named.transform;
            path = splitPath[1];
        }

        AudioManager.PlaySFX(path, null, parent);
    }
}
