/*
 * Singleton that gathers every Clock among its children, inactive ones included, and listens for
 * each one to lock. Once all of them are locked it sets StopSpinning on each so their solved
 * animations wind down. The grandfather clock's lock also unlocks an achievement, marks and saves
 * the puzzle solved, and opens the door after the camera's lerp-out time. On Start, a saved solved
 * state plays the door animation again.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
	public class ClockManager : Singleton<ClockManager>
	{
        public AnimationClip GrandfatherClockOpen;
        public Clock GrandfatherClock;

        private Clock[] clocks;

        private void Awake()
        {
            // Error Check
            if (InstanceAlreadyExists(true))
                return;

            // Get components here
            clocks = GetComponentsInChildren<Clock>(true);

            if (clocks.Length == 0)
            {
                Debug.LogError("No clocks found under clock manager!");
            }

            // Listen for every clock getting locked
            foreach (Clock c in clocks)
            {
                c.ClockLockedEvent += Event_CheckAllClocks;
            }

            // If the grandfather clock is also a child, it triggers both handlers.
            GrandfatherClock.ClockLockedEvent += Event_SolvedGrandfatherClock;
        }

        private void Start()
        {
            if (Singleton<SaveManager>.Instance.Data.CurrentPuzzle == "Episode 3a - Clocks" && Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved)
            {
                Singleton<AnimationManager>.Instance.PlayAnimation(GrandfatherClockOpen);
            }
        }

        private void Event_SolvedGrandfatherClock()
        {
            // Unlock the achievement and save here
            if (Singleton<DorvodorSteamworks>.Instance != null)
                Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("CLOCK_ACHIEVEMENT_1_2");
            Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
            Singleton<SaveManager>.Instance.Save(true);
            // Invoke looks the method up by name, so renaming OpenGrandFatherClockDoor silently
            // skips the door animation.
            Invoke("OpenGrandFatherClockDoor", Singleton<PlayerCamera>.Instance.CameraLerpOutTime);
        }

        private void OpenGrandFatherClockDoor()
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(GrandfatherClockOpen);
        }

        /// <summary>
        /// Runs on every lock and returns at the first unlocked clock, so StopSpinning is set only
        /// after all of them are locked.
        /// </summary>
        private void Event_CheckAllClocks()
        {
            foreach (Clock c in clocks)
            {
                if (!c.IsLocked)
                    return;
            }
            foreach (Clock c in clocks)
            {
                c.StopSpinning = true;
            }
        }
    }
}
