/*
 * Runs a piano puzzle in which tape events choose one of three key sequences, clicks on child keys
 * are checked note by note against it, and a full match reveals a holdable reward in one of two
 * slots. Initialize hooks the tape events and collects the keys, and Start then subscribes to each
 * key's click and to the two grab spots, so Initialize has to run first. The active code, the
 * typed sequence and FreeplayMode are shared state. An enable event resets the piano, sets its
 * code and turns freeplay off. The clear event or a completed code turns freeplay back on, and
 * then keys only play notes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;


namespace TalmeRa.Dorvodor.FirstGame
{
    public class Piano : InteractableObject
    {
        #region Fields

        [Header("Piano Vars")]
        public TapeEvent DefaultCodeEnableEvent;
        public TapeEvent DefaultCodeDisableEvent;
        public PianoCode DefaultPianoCode;

        public TapeEvent CandleCodeEnableEvent;
        public TapeEvent CandleCodeDisableEvent;
        public PianoCode CandlePianoCode;

        public TapeEvent SecretCodeEnableEvent;
        public TapeEvent SecretCodeDisableEvent;
        public PianoCode SecretPianoCode;

        /// <summary>
        /// Seconds for each half of a key press. The key goes down over this time and comes back up
        /// over the same time, so one press lasts about twice this value.
        /// </summary>
        public float PianoKeyPressDuration = 0.1f;
        public EventReference PianoDrawerFMODEvent;
        public EventReference PianoLidFmodEvent;

        /// <summary>
        /// When true, key clicks only play the correct-sounding note and are not checked against
        /// any code.
        /// </summary>
        public bool FreeplayMode;

        public ClickableObject DefaultTapeGrabClickable;
        public Transform DefaultTapeTransform;
        public AnimationClip DefaultPianoSuccessAnim;

        public ClickableObject SecretTapeGrabClickable;
        public Transform SecretTapeTransform;
        public AnimationClip SecretPianoSuccessAnim;

        public SkinnedMeshRenderer PianoSkinnedMesh;

        /// <summary>
        /// Keys typed so far for the active code. It only ever holds a matching prefix of that
        /// code, because any mismatch clears it.
        /// </summary>
        private List<Key> inputKeySequence = new List<Key>();
        /// <summary>
        /// Reward waiting in the default slot. It is set by a default-slot solve and cleared when
        /// the player grabs it or when ResetPiano runs.
        /// </summary>
        private HoldableObject defaultHoldableItem;
        private HoldableObject secretHoldableItem;

        /// <summary>
        /// Filled in Initialize from the child PianoKey components. A key's index in this array is
        /// also its blend shape index on PianoSkinnedMesh, so the child order must match the mesh's
        /// blend shape order.
        /// </summary>
        private PianoKey[] pianoKeys;
        private PianoCode activePianoCode;

        private HoldableObject itemInDefaultSlot;

        #endregion


        #region Event Methods
        
        /// <summary>
        /// The event subscriptions and the key lookup happen only after the base initialization
        /// succeeds. Start relies on pianoKeys having been assigned here.
        /// </summary>
        public override bool Initialize()
        {
            if (!base.Initialize()) return false;

            DefaultCodeEnableEvent.AddListener(Event_EnableDefaultCode);
            DefaultCodeDisableEvent.AddListener(Event_ClearActiveCode);

            SecretCodeEnableEvent.AddListener(Event_EnableSecretCode);
            SecretCodeDisableEvent.AddListener(Event_ClearActiveCode);

            CandleCodeEnableEvent.AddListener(Event_EnableCandleCode);
            CandleCodeDisableEvent.AddListener(Event_ClearActiveCode);
         
            pianoKeys = GetComponentsInChildren<PianoKey>();

            return true;
        }

        public override void Start()
        {
            base.Start();

            // Set up iteractable keys
            for (int i = 0; i < pianoKeys.Length; i++)
            {
                // Keys start unclickable. ZoomInFinished turns them on and BackButtonClicked turns
                // them off again.
                pianoKeys[i].Clickable.OnClickUpEvent += ClickedOnKey;
                pianoKeys[i].Clickable.SetClickable(false);
            }

            DefaultTapeGrabClickable.OnClickUpEvent += GrabbedTape;
            SecretTapeGrabClickable.OnClickUpEvent += GrabbedTape;
        }

        /// <summary>
        /// Shared handler for all three disable events. It drops the active code, returns to
        /// freeplay and sets the default success animation back to Idle. The typed sequence is left
        /// alone here; the next enable event clears it.
        /// </summary>
        private void Event_ClearActiveCode()
        {
            Debug.Log("Clearing current piano code...");
            activePianoCode = null;
            FreeplayMode = true;

            AnimationManager.Instance.GetClipAnimator(DefaultPianoSuccessAnim).Play("Idle");
        }

        private void Event_EnableDefaultCode()
        {
            Debug.Log("Enabling piano default code");
        
            // Reset happens before the new code is set, so a tape from a previous default solve
            // that was not taken is hidden again and the keys become clickable.
            ResetPiano();

            activePianoCode = DefaultPianoCode;
            FreeplayMode = false;
        }

        private void Event_EnableSecretCode()
        {
            Debug.Log("Enabling piano secret code");

            ResetPiano();

            activePianoCode = SecretPianoCode;
            FreeplayMode = false;
        }

        private void Event_EnableCandleCode()
        {
            Debug.Log("Enabling piano candle code");

            ResetPiano();

            activePianoCode = CandlePianoCode;
            FreeplayMode = false;
        }

        /// <summary>
        /// Makes every key and both grab spots clickable, rewinds the default drawer animation,
        /// forgets partial input and hides an untaken default-slot reward. A reward in the secret
        /// slot is left where it is.
        /// </summary>
        private void ResetPiano()
        {
            TogglePianoClickables(true);

            AnimationManager.Instance.GetClipAnimator(DefaultPianoSuccessAnim).Play("Idle");
            inputKeySequence.Clear();

            if (defaultHoldableItem != null)
            {
                defaultHoldableItem.gameObject.SetActive(false);
                defaultHoldableItem = null;
            }
        }

        public override void ZoomInFinished()
        {
            base.ZoomInFinished();

            // Turn on all the piano keys
            for (int i = 0; i < pianoKeys.Length; i++)
            {
                pianoKeys[i].Clickable.SetClickable(true);
            }
        }

        public override void BackButtonClicked()
        {
            base.BackButtonClicked();

            // Turn off all the piano keys
            for (int i = 0; i < pianoKeys.Length; i++)
            {
                pianoKeys[i].Clickable.SetClickable(false);
            }
        }

        /// <summary>
        /// Click handler for both grab spots; any object other than the default spot is treated as
        /// the secret spot. After handing the item over, it disables the keys and grab spots and
        /// presses the camera back button.
        /// </summary>
        public void GrabbedTape(GameObject clickedObject)
        {
            PlayerInputController.Instance.CanHoldObjects = true;

            if (clickedObject == DefaultTapeGrabClickable.gameObject)
            {
                DefaultTapeGrabClickable.gameObject.SetActive(false);
                PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(defaultHoldableItem);
                defaultHoldableItem = null;
            }
            else
            {
                SecretTapeGrabClickable.gameObject.SetActive(false);
                PlayerInputController.Instance.PutHoldableObjectIntoPlayersHand(secretHoldableItem); 
            }

            TogglePianoClickables(false);

            PlayerCamera.Instance.Button_BackButtonPressed();
        }

        private void TogglePianoClickables(bool value)
        {
            for (int i = 0; i < pianoKeys.Length; i++)
            {
                pianoKeys[i].Clickable.SetClickable(value, false);
            }

            DefaultTapeGrabClickable.SetClickable(value, false);
            SecretTapeGrabClickable.SetClickable(value, false);
        }
        
        /// <summary>
        /// Finds the clicked key by comparing game objects and starts its press animation. In
        /// freeplay it then just plays the note; otherwise it checks the key against the active
        /// code.
        /// </summary>
        public void ClickedOnKey(GameObject clickedObject)
        {
            PianoKey key = null;

            for (int i = 0; i < pianoKeys.Length; i++)
            {
                if (pianoKeys[i].gameObject == clickedObject)
                {
                    key = pianoKeys[i];
                    StartCoroutine(KeyDownBlendRoutine(i));
                }
            }

            if (key == null)
            {
                Debug.LogError("Clicked Key wasn't part of clicked key list? This shouldn't happen!");
                return;
            }

            if (FreeplayMode)
            {
                key.PlayNote(true);
                return;
            }

#region KeySequence
            // The new key is appended first, and then the whole typed sequence is compared with
            // the start of the code. Example with code A B C: typing A, then B, passes. Typing D
            // next fails at index 2, which plays the off note and clears the sequence, so the next
            // attempt has to start with A again.
            inputKeySequence.Add(key.Key);

            for (int i = 0; i < inputKeySequence.Count; i++)
            {
                if (inputKeySequence[i] != activePianoCode.Code[i])
                {
                    key.PlayNote(false);
                    inputKeySequence.Clear();
                    Debug.Log("Input is wrong! Clearing...");
                    return;
                }
            }

            key.PlayNote(true);
            Debug.Log("Accepted input " + key.Key);

            // Once the typed count equals the code length, the solve is handled and the piano
            // switches to freeplay. Later clicks are not checked until another enable event
            // arrives.
            if (inputKeySequence.Count == activePianoCode.Code.Length)
            {
                InputSequenceCorrect(activePianoCode);
                
                inputKeySequence.Clear();
                FreeplayMode = true;
            }
#endregion
        }
        /// <summary>
        /// Moves blend shape blendIndex from 0 to 100 and back, each over PianoKeyPressDuration,
        /// stepping by frame time. The loops stop short of the end values, so the explicit writes
        /// of 100 and 0 set them exactly. Example: with a duration of 0.1 at 60 fps, each half
        /// takes about six frames.
        /// </summary>
        private IEnumerator KeyDownBlendRoutine(int blendIndex)
        {
            float blendValue = 0.0f;
            float time = 0.0f;

            while (time < PianoKeyPressDuration)
            {
                blendValue = Mathf.Lerp(0, 100f, time / PianoKeyPressDuration);
                PianoSkinnedMesh.SetBlendShapeWeight(blendIndex, blendValue);

                time += Time.deltaTime;

                yield return null;
            }
            
            blendValue = 100f;
            PianoSkinnedMesh.SetBlendShapeWeight(blendIndex, blendValue);
            
            time = 0.0f;

            while (time < PianoKeyPressDuration)
            {
                blendValue = Mathf.Lerp(100f, 0f, time / PianoKeyPressDuration);
                PianoSkinnedMesh.SetBlendShapeWeight(blendIndex, blendValue);

                time += Time.deltaTime;

                yield return null;
            }

            blendValue = 0;
            PianoSkinnedMesh.SetBlendShapeWeight(blendIndex, blendValue);
        }
        
        /// <summary>
        /// Only the default code marks the current puzzle solved and saves, and it unlocks an
        /// achievement when the Steamworks instance exists. Every accepted code then places its
        /// CodeCorrectHoldable in the secret or default slot, depending on UseSecretItemSpot, and
        /// plays that slot's sound and animation.
        /// </summary>
        private void InputSequenceCorrect(PianoCode acceptedCode)
        {
            if (acceptedCode == DefaultPianoCode)
            {
                if (DorvodorSteamworks.Instance != null)
                {
                    DorvodorSteamworks.Instance.UnlockAchievement("PIANO_ACHIEVEMENT_1_1");
                }
                
                SaveManager.Instance.Data.CurrentPuzzleSolved = true;
                SaveManager.Instance.Save(true);
            }

            Debug.Log("Correct sequence!");
            
            acceptedCode.CodeCorrectHoldable.TogglePhysics(false, true);

            // Handle the holdable object the player gets from playing
            if (acceptedCode.UseSecretItemSpot)
            {
                SecretTapeGrabClickable.gameObject.SetActive(true);
                secretHoldableItem = acceptedCode.CodeCorrectHoldable;
                acceptedCode.CodeCorrectHoldable.transform.parent = SecretTapeTransform;

                AudioManager.PlaySFX(PianoLidFmodEvent, null, transform);
                AnimationManager.Instance.PlayAnimation(SecretPianoSuccessAnim, SecretAnimFinished);
            }
            else
            {
                DefaultTapeGrabClickable.gameObject.SetActive(true);
                defaultHoldableItem = acceptedCode.CodeCorrectHoldable;
                acceptedCode.CodeCorrectHoldable.transform.parent = DefaultTapeTransform;

                AudioManager.PlaySFX(PianoDrawerFMODEvent, null, transform);
                AnimationManager.Instance.PlayAnimation(DefaultPianoSuccessAnim, DefaultAnimFinished);
            }

            // The item is parented to the chosen slot transform before these lines, so a zero
            // local position and identity rotation put it exactly on that slot.
            acceptedCode.CodeCorrectHoldable.transform.localPosition = Vector3.zero;
            acceptedCode.CodeCorrectHoldable.transform.localRotation = Quaternion.identity;
            acceptedCode.CodeCorrectHoldable.gameObject.SetActive(true);
        }
        
        #endregion

        void DefaultAnimFinished()
        {
            DefaultTapeGrabClickable.SetClickable(true, false);
        }

        void SecretAnimFinished()
        {
            SecretTapeGrabClickable.SetClickable(true, false);
        }

    }
}
