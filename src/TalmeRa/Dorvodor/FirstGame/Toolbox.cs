/*
 * Extends the padlock so that opening it can also mark the current puzzle solved. After
 * initialization, two tape events switch a flag on and off. A later successful open checks that
 * flag to unlock an achievement and force a save.
 */
using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame
{
    public class Toolbox : Padlock
    {
        [Header("Toolbox Vars")]
        public TapeEvent CompletePuzzleEnabledEvent;
        public TapeEvent CompletePuzzleDisabledEvent;
        private bool completePuzzleOnOpen = false;

        public override bool Initialize()
        {
            // Listeners are attached only when base initialization succeeds, so after a failed
            // Initialize the flag stays false.
            if (!base.Initialize()) { return false; }

            CompletePuzzleEnabledEvent.AddListener(EnableCompletePuzzleOnOpen);
            CompletePuzzleDisabledEvent.AddListener(DisableCompletePuzzleOnOpen);

            return true;
        }

        public override void Success()
        {
            base.Success();

            if (completePuzzleOnOpen)
            {
                // Steamworks may be absent and is null-checked, while the save manager is used
                // unchecked.
                if (Singleton<DorvodorSteamworks>.Instance != null) { Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("COLORING_ACHIEVEMENT_1_4"); }
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
                Singleton<SaveManager>.Instance.Save(true);
            }
        }

        private void EnableCompletePuzzleOnOpen()
        {
            completePuzzleOnOpen = true;
        }

        private void DisableCompletePuzzleOnOpen()
        {
            completePuzzleOnOpen = false;
        }
    }
}
