/*
 * Drives an in-world toy keypad: each button press feeds a rolling input of up to six entries, and
 * Enter compares that input against the configured BlabbotCodes, then plays the matched voice
 * line, text and tape event or an invalid sound. The toy stays inert until a held Battery is
 * clicked into the compartment behind its animated back door; this powers it up and saves that
 * state, and Start restores it on load, along with the dead state for one saved puzzle. While the
 * toy is powered, holding a full Bucket arms a splash target and a distance check that loops beg
 * or plead audio. Splashing runs the death sequence, which pops the head off and frees the key.
 * The shared flags blabbotPoweredUp and blabbotDead gate button input, proximity audio and the
 * splash target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace TalmeRa.Dorvodor.FirstGame
{
    /// <summary>
    /// One accepted keypad sequence and what it triggers; Code is compared element by element
    /// against the player's input, so both order and length must match.
    /// </summary>
    [System.Serializable]
    public class BlabbotCode
    {
        public string CodeName;
        [Tooltip("This is fired when the code is input")]
        public TapeEvent CodeEvent;
        public FMODUnity.EventReference CodeVoiceLine;
        public string VoiceLineText;
        public BlabButtonType[] Code;
    }

    public class Blabbot : MonoBehaviour
    {
        /// <summary>
        /// Checked in array order on Enter; the first allowed entry whose Code matches wins, so a
        /// duplicate sequence only ever fires the earlier entry.
        /// </summary>
        public BlabbotCode[] BlabbotCodes;

        [Space(10)]
        public TextMeshProUGUI InputTextUI;
        public ClickableObject BackDoorClickable;
        public ClickableObject BatteryCompartmentClickable;
        /// <summary>
        /// Made visible by PowerUpBlabbot so the batteries show as installed.
        /// </summary>
        public GameObject[] DummyBatteries;
        public AnimationClip BackDoorOpenClip;
        public AnimationClip BackDoorCloseClip;
        /// <summary>
        /// Length of each half of a key press on the blend shape (down, then back up), so a full
        /// press lasts twice this value.
        /// </summary>
        public float ButtonPressDuration = 0.1f;
        public string BatteryInsertText;
        /// <summary>
        /// Assigned to material slot 2 of MeshRend on power-up, so MeshRend needs at least three
        /// materials.
        /// </summary>
        public Material HeadOnMat;
        public MeshRenderer MeshRend;

        public FMODUnity.EventReference BatteryInsertFmodEvent;
        public FMODUnity.EventReference InvalidInputFmodEvent;
        public FMODUnity.EventReference BackDoorOpenFmodEvent;
        public FMODUnity.EventReference BackDoorCloseFmodEvent;

        [Header("Branch Vars")]
        public TV TVRef;
        public SceneData CondolencesScene;
        public TapeEvent CondolencesEvent;
        public TapeEvent CondolencesEnableEvent;
        public TapeEvent CondolencesDisableEvent;

        [Header("Water Vars")]
        public AnimationClip BlabbotDieAnim;
        public ClickableObject SplashBlabbotClickable;
        public ClickableObject BlabbotBodyClickable;
        public HoldableObject Key;
        public FMODUnity.EventReference BlabbotBegFmodLoopFmodEvent;
        public FMODUnity.EventReference BlabbotPleadFmodLoopFmodEvent;
        public string BlabbotDieText;
        public FMODUnity.EventReference BlabbotDieFmodEvent;
        public ClickableObject BlabbotHeadClickable;
        public GameObject BlabbotHeadVisual;
        public Rigidbody BlabbotHeadRB;
        /// <summary>
        /// Measured from this transform to the player: within BegDistance the beg loop plays,
        /// otherwise within PleadDistance the plead loop plays; the plead band only exists when
        /// PleadDistance is larger.
        /// </summary>
        public float BegDistance = 1;
        public float PleadDistance = 2;
        public float BlabbotHeadPopoffForce = 1;

        /// <summary>
        /// Entered button types, capped at the last six presses; emptied by Clear and after every
        /// Enter, unless the toy died during the check.
        /// </summary>
        private List<BlabButtonType> buttonInput = new List<BlabButtonType>();
        private bool blabbotDead;
        /// <summary>
        /// Set once the death sequence ends; while it is true, the body is clickable only with
        /// empty hands, so the key can be taken.
        /// </summary>
        private bool keyIsGrabbable;
        /// <summary>
        /// Toggled by the condolences enable and disable tape events; the condolences code is
        /// accepted only while this is true, and one accepted entry clears it again.
        /// </summary>
        private bool condolencesBranchEnabled;
        /// <summary>
        /// True only while a powered, living toy faces a held full bucket; Update reads it to drive
        /// the beg and plead audio.
        /// </summary>
        public bool checkPlayerProximity;
        /// <summary>
        /// Flipped as soon as a door animation starts, so BackDoorAnimFinished sees the state the
        /// door is moving toward.
        /// </summary>
        private bool backDoorOpen;
        private bool blabbotPoweredUp = false;
        private SkinnedMeshRenderer blabbotSkinnedMesh;
        private BlabbotButton[] buttons;
        private BlabbotTextScroll textScroll;
        /// <summary>
        /// False until Update has processed one armed frame; it forces that first frame to apply
        /// its band even when proximity already matches, and it resets when checking stops.
        /// </summary>
        private bool setupProximity = false;
        private ProximityState proximity;

        private enum ProximityState { Beg, Plead, None };

        private void Start()
        {
            this.textScroll = GetComponentInChildren<BlabbotTextScroll>();
            this.buttons = GetComponentsInChildren<BlabbotButton>();
            for (int i = 0; i < this.buttons.Length; i++)
            {
                // Every button reports through ClickedOnButton, which finds the button again by
                // its GameObject.
                this.buttons[i].Clickable.OnClickUpEvent += ClickedOnButton;
            }

            Singleton<PlayerInputController>.Instance.OnHeldItemChanged += Event_HeldItemChanged;

            this.BlabbotBodyClickable.OnClickUpEvent += ClickedOnBlabbotBody;
            this.SplashBlabbotClickable.OnClickUpEvent += ClickedOnSplashClickable;

            this.blabbotSkinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

            this.BackDoorClickable.OnClickUpEvent += ClickedOnBackDoor;
            this.BatteryCompartmentClickable.OnClickUpEvent += ClickedOnBatteryCompartment;

            // The compartment starts hidden and unclickable; only an opened back door on an
            // unpowered toy reveals it.
            this.BatteryCompartmentClickable.gameObject.SetActive(false);
            this.BatteryCompartmentClickable.SetClickable(false);

            CondolencesEvent.AddListener(Event_OnCondolencesInput);
            CondolencesEnableEvent.AddListener(Event_CondolencesEnable);
            CondolencesDisableEvent.AddListener(Event_CondolencesDisable);

            // Restores saved power so the toy comes up switched on after a reload.
            if (Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.BlabbotTurnedOn))
            {
                PowerUpBlabbot();
            }

            // Restores the post-splash state for this solved puzzle: the key is gone, the body is
            // not clickable, and the head is detached at its holder's respawn point and left to
            // physics.
            if (Singleton<SaveManager>.Instance.Data.CurrentPuzzle == "Episode 3b - Splice Mixtape" && Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved == true)
            {
                this.keyIsGrabbable = false;
                this.Key.gameObject.SetActive(false);
                this.BlabbotBodyClickable.SetClickable(false);

                this.blabbotDead = true;
                this.BlabbotHeadVisual.SetActive(false);
                this.BlabbotHeadClickable.gameObject.SetActive(true);
                this.BlabbotHeadClickable.SetClickable(true);

                HoldableObject blabbotHeadHolder = BlabbotHeadClickable.GetComponent<HoldableObject>();
                this.BlabbotHeadClickable.transform.position = blabbotHeadHolder.respawnPosition.position;

                this.BlabbotHeadRB.isKinematic = false;
                this.BlabbotHeadRB.useGravity = true;
            }
        }

        private void Update()
        {
            // Proximity audio runs only while a full bucket arms the check on a powered, living
            // toy; once any of that stops, the else branch silences both loops a single time.
            if(this.checkPlayerProximity && this.blabbotPoweredUp && !this.blabbotDead)
            {
                float playerProximity = Vector3.Distance(transform.position, Singleton<PlayerInputController>.Instance.transform.position);

                // Bands are tested nearest first; for example, with BegDistance 1 and
                // PleadDistance 2, a player 1.5 away gets the plead loop and a player 2.5 away
                // gets silence.
                if (playerProximity <= BegDistance)
                {
                    // Acts only on a band change or on the first armed frame; the loop starts only
                    // if it isn't already playing, and any code voice line and scrolling text is
                    // cut so the plea plays alone.
                    if (this.proximity != ProximityState.Beg || setupProximity == false)
                    {
                        this.proximity = ProximityState.Beg;

                        if (!AudioManager.IsPlaying(BlabbotBegFmodLoopFmodEvent, false))
                        {
                            for (int i = 0; i < BlabbotCodes.Length; i++)
                            {
                                AudioManager.StopSFX(BlabbotCodes[i].CodeVoiceLine);
                            }
                            textScroll.ScrollText("");
                            AudioManager.PlaySFX(BlabbotBegFmodLoopFmodEvent, null, transform);
                            AudioManager.StopSFX(BlabbotPleadFmodLoopFmodEvent, true);

                            Debug.Log("In begging proximity");
                        }
                    }
                }
                else if (playerProximity <= PleadDistance)
                {
                    if (this.proximity != ProximityState.Plead || setupProximity == false)
                    {
                        this.proximity = ProximityState.Plead;

                        if(!AudioManager.IsPlaying(BlabbotPleadFmodLoopFmodEvent, false))
                        {
                            for(int i = 0; i < BlabbotCodes.Length; i++)
                            {
                                AudioManager.StopSFX(BlabbotCodes[i].CodeVoiceLine);
                            }
                            textScroll.ScrollText("");
                            AudioManager.PlaySFX(BlabbotPleadFmodLoopFmodEvent, null, transform);
                            AudioManager.StopSFX(BlabbotBegFmodLoopFmodEvent, true);

                            Debug.Log("In pleading proximity");
                        }
                    }
                }
                else
                {
                    if (this.proximity != ProximityState.None || setupProximity == false)
                    {
                        this.proximity = ProximityState.None;
                        AudioManager.StopSFX(BlabbotPleadFmodLoopFmodEvent, true);
                        AudioManager.StopSFX(BlabbotBegFmodLoopFmodEvent, true);

                        Debug.Log("Out of proximity");
                    }
                }

                if (setupProximity == false)
                {
                    setupProximity = true;
                }
            }
            else if(setupProximity == true)
            {
                setupProximity = false;
                this.proximity = ProximityState.None;
                AudioManager.StopSFX(BlabbotBegFmodLoopFmodEvent, true);
                AudioManager.StopSFX(BlabbotPleadFmodLoopFmodEvent, true);

                Debug.Log("Silence pleading and begging");
            }
        }

        private void Event_CondolencesEnable()
        {
            condolencesBranchEnabled = true;
        }

        private void Event_CondolencesDisable()
        {
            condolencesBranchEnabled = false;
        }

        /// <summary>
        /// Listens to CondolencesEvent, which a matched condolences code runs; it plays
        /// CondolencesScene on the current tape once, then disables the branch until the enable
        /// event fires again.
        /// </summary>
        private void Event_OnCondolencesInput()
        {
            if (condolencesBranchEnabled)
            {
                TVRef.CurrentTape.PlayScene(CondolencesScene, true, true);
                condolencesBranchEnabled = false;
            }
        }

        /// <summary>
        /// Called by the player controller whenever the held item changes; it re-derives which
        /// clickables are live from the new item.
        /// </summary>
        private void Event_HeldItemChanged(HoldableObject heldItem)
        {
            if (keyIsGrabbable)
            {
                // After death, the body (and so the key) can be taken only with empty hands.
                this.BlabbotBodyClickable.SetClickable(heldItem == null);
            }
            
            // The compartment accepts clicks only while a Battery is held, because the failed cast
            // yields null, which converts to false.
            this.BatteryCompartmentClickable.SetClickable(heldItem as Battery);

            if (heldItem == null)
            {
                this.SplashBlabbotClickable.gameObject.SetActive(false);
                this.checkPlayerProximity = false;
                return;
            }

            // The splash target and proximity audio are enabled only for a powered, living toy and
            // a Bucket that is full.
            if(blabbotPoweredUp && !this.blabbotDead && heldItem as Bucket != null && (heldItem as Bucket).BucketFull)
            {
                this.SplashBlabbotClickable.gameObject.SetActive(true);
                this.checkPlayerProximity = true;
            }
            else // holding something else, or dont have the bucket full anymore
            {
                this.SplashBlabbotClickable.gameObject.SetActive(false);
                this.checkPlayerProximity = false;
            }
        }

        /// <summary>
        /// Hands the key to the player a single time; the key is unparented first so it no longer
        /// follows the toy.
        /// </summary>
        private void ClickedOnBlabbotBody(GameObject clickedObj)
        {
            this.keyIsGrabbable = false;
            this.BlabbotBodyClickable.SetClickable(false);
            this.Key.transform.parent = null;
            Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(this.Key, false);
        }

        /// <summary>
        /// Setting blabbotDead first stops a running Enter check at its next resume and blocks
        /// further button input.
        /// </summary>
        private void ClickedOnSplashClickable(GameObject clickedObj)
        {
            blabbotDead = true;
            StartCoroutine(BlabbotDieRoutine());
        }

        private IEnumerator BlabbotDieRoutine()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                this.buttons[i].Clickable.SetClickable(false, true);
            }

            InputTextUI.text = "";
            textScroll.ScrollText(ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Blabbot", BlabbotDieText));

            AudioManager.PlaySFX(BlabbotDieFmodEvent, null, transform);
            this.checkPlayerProximity = false;
            AudioManager.StopSFX(BlabbotPleadFmodLoopFmodEvent, true);
            AudioManager.StopSFX(BlabbotBegFmodLoopFmodEvent, true);

            // Drops the held bucket, then enables the death animator before playing the clip on
            // it.
            Singleton<PlayerInputController>.Instance.DropHeldObject(true);
            Singleton<AnimationManager>.Instance.GetClipAnimator(BlabbotDieAnim, null).enabled = true;
            Singleton<AnimationManager>.Instance.PlayAnimation(BlabbotDieAnim, null, null);

            // Waits until 1.5 s before the death sound ends; for example, a 4 s sound gives a 2.5
            // s wait before the head pops.
            yield return new WaitForSeconds(AudioManager.GetFmodEventLength(BlabbotDieFmodEvent) - 1.5f);

            Singleton<AnimationManager>.Instance.GetClipAnimator(BlabbotDieAnim, null).Play("Idle");

            this.keyIsGrabbable = true;
            // The body becomes clickable now only if the hands are empty; after this,
            // Event_HeldItemChanged keeps it in step because keyIsGrabbable is set.
            this.BlabbotBodyClickable.SetClickable(Singleton<PlayerInputController>.Instance.HeldObject == null);

            // Swaps the fixed head visual for the physical, clickable head, then launches it with
            // an impulse that is mostly world up plus a quarter-strength push along world z,
            // scaled by BlabbotHeadPopoffForce.
            this.BlabbotHeadVisual.SetActive(false);
            this.BlabbotHeadClickable.gameObject.SetActive(true);
            this.BlabbotHeadClickable.SetClickable(true);

            this.BlabbotHeadRB.isKinematic = false;
            this.BlabbotHeadRB.useGravity = true;
            this.BlabbotHeadRB.AddForce(new Vector3(0, 1, 0.25f) * this.BlabbotHeadPopoffForce, ForceMode.Impulse);
        }

        private void ClickedOnBatteryCompartment(GameObject clickedObj)
        {
            // The held object is read again here, so a click while holding anything other than a
            // Battery does nothing.
            Battery battery = Singleton<PlayerInputController>.Instance.HeldObject as Battery;

            if (battery != null)
            {
                textScroll.ScrollText(ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Blabbot", BatteryInsertText));
                AudioManager.PlaySFX(BatteryInsertFmodEvent, null, transform);

                // Hides the compartment and the battery, powers up, then persists BlabbotTurnedOn
                // so Start powers the toy up on the next load.
                this.BatteryCompartmentClickable.gameObject.SetActive(false);
                Singleton<PlayerInputController>.Instance.DropHeldObject(false);
                battery.gameObject.SetActive(false);

                PowerUpBlabbot();

                Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.BlabbotTurnedOn, true);
                Singleton<SaveManager>.Instance.Save(true);
            }
        }

        private void PowerUpBlabbot()
        {
            foreach(var dummyBat in DummyBatteries)
            {
                dummyBat.SetActive(true);
            }

            // sharedMaterials returns an array copy, so the slot is edited on the copy and the
            // whole array is assigned back.
            var mats = MeshRend.sharedMaterials;
            mats[2] = HeadOnMat;
            MeshRend.sharedMaterials = mats;

            blabbotPoweredUp = true;
        }

        private void ClickedOnBackDoor(GameObject clickedObj)
        {
            // The door stays unclickable until BackDoorAnimFinished, so a second click can't
            // interrupt a running door animation.
            BackDoorClickable.SetClickable(false);

            if (backDoorOpen)
            { 
                AudioManager.PlaySFX(BackDoorCloseFmodEvent, null, transform);
                // Closing hides the compartment immediately instead of waiting for the animation
                // to finish.
                this.BatteryCompartmentClickable.gameObject.SetActive(false);
                Singleton<AnimationManager>.Instance.PlayAnimation(BackDoorCloseClip, BackDoorAnimFinished, gameObject);
            }
            else
            {
                AudioManager.PlaySFX(BackDoorOpenFmodEvent, null, transform);
                Singleton<AnimationManager>.Instance.PlayAnimation(BackDoorOpenClip, BackDoorAnimFinished, gameObject);
            }

            backDoorOpen = !backDoorOpen;
        }

        private void BackDoorAnimFinished()
        {
            // Only an unpowered toy exposes the compartment, and only when the door has finished
            // opening.
            if(!blabbotPoweredUp)
            {
                this.BatteryCompartmentClickable.gameObject.SetActive(backDoorOpen);
            }
            BackDoorClickable.SetClickable(true);
        }

        private void ClickedOnButton(GameObject clickedObj)
        {
            BlabbotButton clickedButton = null;

            // A button's index in buttons doubles as its blend-shape index on the skinned mesh, so
            // the child order and the blend-shape order must match.
            for(int i = 0; i < buttons.Length; i++)
            {
                if(buttons[i].gameObject == clickedObj)
                {
                    clickedButton = buttons[i];
                    StartCoroutine(KeyDownBlendRoutine(i));
                    break;
                }
            }

            if(clickedButton == null)
            {
                Debug.LogError("Clicked blabbot button wasn't part of button list? This shouldn't happen!");
                return;
            }

            // Any press cuts off the battery-insert sound.
            AudioManager.StopSFX(BatteryInsertFmodEvent);
            
            // On an unpowered or dead toy the key still animates, but ButtonPressed gets false and
            // no input is recorded.
            if (blabbotPoweredUp && !this.blabbotDead)
            {
                StartCoroutine(ButtonPressedRoutine(clickedButton));
            }
            else
            {
                clickedButton.ButtonPressed(false);
            }
        }

        /// <summary>
        /// Handles one press on a powered toy by button type: Clear empties the input, Enter checks
        /// the codes, and any other type appends a digit.
        /// </summary>
        private IEnumerator ButtonPressedRoutine(BlabbotButton clickedButton)
        {
            if(clickedButton.ButtonType == BlabButtonType.Clear)
            {
                clickedButton.ButtonPressed(true);

                buttonInput.Clear();
                InputTextUI.text = "";
            }
            else if(clickedButton.ButtonType == BlabButtonType.Enter)
            {
                // All buttons stay locked for the whole check and for every sound it waits on.
                InputTextUI.text = "";

                for(int i = 0; i < buttons.Length; i++)
                {
                    this.buttons[i].Clickable.SetClickable(false);
                }

                bool correctCode = false;

                for (int i = 0; i < BlabbotCodes.Length; i++)
                {
                    var codeList = BlabbotCodes[i].Code;

                    // Check if lengths match
                    if(buttonInput.Count == codeList.Length)
                    {
                        int count = 0;

                        for(int x = 0; x < codeList.Length; x++)
                        {
                            if(buttonInput[x] != codeList[x])
                            {
                                // Buttons don't match, fail
                                break;
                            }

                            count++;
                        }

                        // If count is the same as buttons we succeeded
                        if(count == buttonInput.Count)
                        {
                            // A matching condolences code counts only while its branch is enabled;
                            // otherwise the search moves on to later codes and may end as invalid.
                            if(BlabbotCodes[i].CodeEvent != CondolencesEvent || condolencesBranchEnabled)
                            {
                                correctCode = true;
                                clickedButton.ButtonPressed(true);

                                // Waits out the Enter sound before the reply; if the toy died in
                                // the meantime, the routine stops with the buttons still locked.
                                yield return new WaitForSeconds(AudioManager.GetFmodEventLength(clickedButton.ButtonPressedFmodEvent));
                                if (blabbotDead) yield break;

                                AudioManager.PlaySFX(BlabbotCodes[i].CodeVoiceLine, null, transform);

                                if (BlabbotCodes[i].CodeEvent != null)
                                {
                                    BlabbotCodes[i].CodeEvent.Run();
                                }

                                textScroll.ScrollText(ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation("Blabbot", BlabbotCodes[i].VoiceLineText));

                                // The buttons stay locked until the voice line's length has
                                // passed.
                                yield return new WaitForSeconds(AudioManager.GetFmodEventLength(BlabbotCodes[i].CodeVoiceLine));

                                break;
                            }
                        }
                    }
                }

                if(!correctCode)
                {
                    AudioManager.PlaySFX(InvalidInputFmodEvent, null, transform);

                    yield return new WaitForSeconds(AudioManager.GetFmodEventLength(InvalidInputFmodEvent));
                }

                // A toy splashed during the check keeps the buttons its death locked.
                if (blabbotDead) yield break;

                buttonInput.Clear();

                for (int i = 0; i < buttons.Length; i++)
                {
                    this.buttons[i].Clickable.SetClickable(true);
                }
            }
            else
            {
                // A new digit stops any reply text that is still scrolling.
                this.textScroll.StopTextScroll();

                clickedButton.ButtonPressed(true);

                // Keeps only the last six presses: after 1 2 3 4 5 6, pressing 7 drops the oldest
                // and leaves 2 3 4 5 6 7.
                if(buttonInput.Count == 6)
                {
                    buttonInput.RemoveAt(0);
                    buttonInput.Add(clickedButton.ButtonType);
                }
                else
                {
                    buttonInput.Add(clickedButton.ButtonType);
                }

                // The displayed digit is the enum value plus one, with 10 shown as 0, so enum
                // value 9 displays as 0.
                int buttonDisplayValue = (int)clickedButton.ButtonType + 1;

                if(buttonDisplayValue == 10)
                {
                    buttonDisplayValue = 0;
                }

                if(string.IsNullOrEmpty(InputTextUI.text))
                {
                    InputTextUI.text += (buttonDisplayValue.ToString());
                }
                else
                {
                    // Six digits with separating spaces make 11 characters; removing the first two
                    // drops the oldest digit and its space to mirror the list trim, so "1 2 3 4 5
                    // 6" becomes "2 3 4 5 6" and then " 7" is appended.
                    if(InputTextUI.text.Length == 11)
                    {
                        this.InputTextUI.text = InputTextUI.text.Remove(0, 2);
                    }

                    this.InputTextUI.text += $" {buttonDisplayValue}";
                }
            }
        }

        /// <summary>
        /// Animates the pressed key's blend shape from 0 to 100 and back over two
        /// ButtonPressDuration halves; for example, with 0.1 s, 0.05 s into the first half the
        /// weight is 50.
        /// </summary>
        private IEnumerator KeyDownBlendRoutine(int blendIndex)
        {
            float val = 0;
            float time = 0;

            while(time < ButtonPressDuration)
            {
                val = Mathf.Lerp(0, 100, time / ButtonPressDuration);
                this.blabbotSkinnedMesh.SetBlendShapeWeight(blendIndex, val);

                time += Time.deltaTime;
                yield return null;
            }

            // Snaps to the full weight, because the loop exits before time reaches the duration.
            val = 100;
            this.blabbotSkinnedMesh.SetBlendShapeWeight(blendIndex, val);

            time = 0;

            while (time < ButtonPressDuration)
            {
                val = Mathf.Lerp(100, 0, time / ButtonPressDuration);
                this.blabbotSkinnedMesh.SetBlendShapeWeight(blendIndex, val);

                time += Time.deltaTime;
                yield return null;
            }

            // Snaps back to exactly 0 for the same reason.
            val = 0;
            this.blabbotSkinnedMesh.SetBlendShapeWeight(blendIndex, val);
        }
    }
}
