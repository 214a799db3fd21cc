/*
 * Unlocks an achievement when the padlock opens. On Setup, if the save already holds a current
 * puzzle, it plays the pre-open animation and hides the listed objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontDesk : MonoBehaviour
{
    public AnimationClip preOpenAnimationClip;
    public List<GameObject> hideGameObjects;
    public Padlock padlock;

    void Awake() {
        padlock.onUnlock += UnlockPadlock;
    }

    void UnlockPadlock() {
        // When the Steam instance is absent, no achievement is unlocked.
        if (DorvodorSteamworks.Instance != null) {
            DorvodorSteamworks.Instance.UnlockAchievement("DATABASE_ACHIEVEMENT_1_0");
        }
    }

    public void Setup()
    {
        if (!string.IsNullOrEmpty(SaveManager.Instance.Data.CurrentPuzzle))
        {
            AnimationManager.Instance.PlayAnimation(preOpenAnimationClip, null, gameObject);
            for (int i = 0; i < hideGameObjects.Count; i++)
            {
                hideGameObjects[i].SetActive(false);
            }
        }
    }
}
