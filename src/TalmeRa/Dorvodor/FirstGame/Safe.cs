/*
 * Combination-lock safe with a pair of indicator lights and a door animation. On Start, a
 * non-secret safe on the solved Clocks puzzle is swapped for a replacement object. Otherwise both
 * lights start off, and the green light turns on when pause and cipher are both unlocked; if not,
 * the red light blinks until the lock opens. Submitting a code lets the base lock decide and then
 * plays success or failure feedback. The secret safe skips all light handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace TalmeRa.Dorvodor.FirstGame
{
    public class Safe : CombinationLock
    {
        #region Properties


        [Header("Safe Vars")]
        public bool SecretSafe = false;
        public GameObject SafeReplaceBox;

        public AnimationClip SafeOpenAnimation;
        public AnimationClip CodeSuccessAnim, CodeFailureAnim;
        public FMODUnity.EventReference SafeLockedFmodEvent;
        public FMODUnity.EventReference SafeOpenFmodEvent;

        public Material GreenLightMat;
        public Color GreenLightOnColor, GreenLightOffColor;
        public Material RedLightMat;
        public Color RedLightOnColor, RedLightOffColor;
        public float RedLightBlinkInterval = 0.5f;

        #endregion

        private Coroutine blinkingLightRoutine;

        #region Event Methods

        public override void Start()
        {
            base.Start();

            // Deactivating this object makes activeInHierarchy false, so the next check returns
            // early and no light routine starts on the hidden safe.
            if (SaveManager.Instance.Data.CurrentPuzzle == "Episode 3a - Clocks" && SaveManager.Instance.Data.CurrentPuzzleSolved && !SecretSafe)
            {
                SafeReplaceBox.SetActive(true);
                gameObject.SetActive(false);
            }

            if (SecretSafe || !gameObject.activeInHierarchy)
                return;

            GreenLightMat.SetColor("_EmissionColor", GreenLightOffColor);
            RedLightMat.SetColor("_EmissionColor", RedLightOffColor);

            if(SaveManager.Instance.Data.GetBool(SaveVariables.UnlockedPause) && SaveManager.Instance.Data.GetBool(SaveVariables.UnlockedCipher))
            {
                GreenLightMat.SetColor("_EmissionColor", GreenLightOnColor);
                return;
            }

            blinkingLightRoutine = StartCoroutine(RedLightBlinkRoutine());
        }

        /// <summary>
        /// Switches the red emission off and on, each for RedLightBlinkInterval seconds; with 0.5,
        /// one blink cycle takes one second.
        /// </summary>
        IEnumerator RedLightBlinkRoutine()
        {
            while (true)
            {
                RedLightMat.SetColor("_EmissionColor", RedLightOffColor);
                yield return new WaitForSeconds(RedLightBlinkInterval);

                RedLightMat.SetColor("_EmissionColor", RedLightOnColor);
                yield return new WaitForSeconds(RedLightBlinkInterval);
            }
        }

        /// <summary>
        /// The base call runs first so that LockIsOpen reflects this submission. On success, the
        /// submit clickable is disabled. For a non-secret safe, the blinking also stops, the green
        /// light stays on and the red light stays off.
        /// </summary>
        public override void Event_ClickedSubmitComboClickable(GameObject clickedObject)
        {
            base.Event_ClickedSubmitComboClickable(clickedObject);

            if (LockIsOpen)
            {
                AudioManager.PlaySFX(SafeOpenFmodEvent);
                AnimationManager.Instance.PlayAnimation(CodeSuccessAnim, CodeSuccessAnimFinished);

                SubmitCombinationClickable.SetClickable(false);

                if (SecretSafe)
                    return;

                if (blinkingLightRoutine != null)
                    StopCoroutine(blinkingLightRoutine);

                GreenLightMat.SetColor("_EmissionColor", GreenLightOnColor);
                RedLightMat.SetColor("_EmissionColor", RedLightOffColor);
            }
            else
            {
                AudioManager.PlaySFX(SafeLockedFmodEvent);
                AnimationManager.Instance.PlayAnimation(CodeFailureAnim);
            }
        }

        void CodeSuccessAnimFinished()
        {
            PlayerCamera.Instance.Button_BackButtonPressed();
        }

        /// <summary>
        /// An open safe plays its door animation on zoom-out and stays unclickable; dropping is
        /// allowed again and the zoom-out end is raised, as in the base behaviour.
        /// </summary>
        public override void ZoomOutFinished()
        {
            if (LockIsOpen)
            {
                AnimationManager.Instance.PlayAnimation(SafeOpenAnimation);
                PlayerInputController.Instance.CanDropObjects = true;
                TriggerOnZoomOutEnd();
            }
            else
            {
                base.ZoomOutFinished();
            }
        }

        /// <summary>
        /// Once the safe is open, it ignores held-item changes.
        /// </summary>
        public override void Event_OnHeldItemChanged(HoldableObject heldItem)
        {
            if (!LockIsOpen)
                base.Event_OnHeldItemChanged(heldItem);
        }
#endregion
    }
}
