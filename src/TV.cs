/*
 * Turns clicks on this TV into actions that depend on what the player holds. A held tape is
 * inserted, animated and started. A held pause button unlocks pausing and is saved. Get-up props
 * or answers are queued for GetUpInput after the next zoom-in. Pause(), reached through the back
 * button, pauses the video and blocks scene input if allowed, or else flashes a fail overlay; the
 * next zoom-in through ZoomInFinished unpauses. EjectTape plays the blue screen and animates the
 * tape out, then DropTapeObject or ShootTapeObject frees it and clears CurrentTape. TVIsPaused,
 * CurrentTape, currentTapeHoldable and endingPause are shared across these paths and also decide
 * clickability in Event_OnHeldItemChanged.
 */
using FMODUnity;
using TalmeRa.Dorvodor.FirstGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TV : InteractableObject
{
    /// <summary>
    /// Impulse magnitude ShootTapeObject applies along the ejected tape's backward direction.
    /// </summary>
    public float shootForce = 10f;

    // The Singleton reference
    private static TV _instance;
    /// <summary>
    /// Lazily looks up a TV in the scene when the cache is null, so with no TV present every access
    /// searches again and returns null.
    /// </summary>
    public static TV Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TV>();
            }
            return _instance;
        }
    }

    // Animations
    [Header("TV Vars")]
    public AnimationClip TVDimLightAnim;
    public AnimationClip TVBrightenLightAnim;
    public AnimationClip TapeInsertAnimation;
    public AnimationClip TapeRemoveAnimation;
    public AnimationClip FailEjectAnimation;
    public AnimationClip TapeShootAnimation;
    public AnimationClip VCRShakeAnimation;

    // Video
    public TapeVideo BlueScreenVideo;

    /// <summary>
    /// Null means the TV is empty; a tape can only be inserted then, and DropTapeObject sets it
    /// back to null.
    /// </summary>
    public TapeComponent CurrentTape; // The currently inserted tape
    public Transform CameraTapeAnimTransform; // The position and rotation of the tape seen during the animation

    [Header("TV Pausing")]
    public TapeEvent DisablePauseTapeEvent;

    public bool TVIsPaused { get; set; }
    private bool _pauseUnlocked = false;
    public bool PauseUnlocked { get => _pauseUnlocked; set => _pauseUnlocked = value; }
    /// <summary>
    /// Holdable of CurrentTape, kept in step with it by insertion, ReplaceCurrentTape and
    /// DropTapeObject.
    /// </summary>
    private HoldableObject currentTapeHoldable;

    // A special pause button that the player finds on the bench
    public HoldableObject PauseButtonHoldable;
    public AnimationClip PauseButtonAddedAnimation;
    public Transform PauseButtonAnimTransform; // The position and rotation of the pause button seen during the animation
    public Sprite PauseButtonSprite;

    // The player can't pause always, so a red/fail pause screen displays when they try and can't
    public bool CanPauseTV = true;
    // A list of different pause failure states, displayed randomly
    public MeshRenderer PauseOverlay;
    public Material[] PauseFailMaterials;
    public float PauseFailDisplayTime = 0.5f;
    /// <summary>
    /// Non-null while the fail overlay is showing, so repeated failed pauses don't stack routines
    /// or lose the saved default material.
    /// </summary>
    private Coroutine pauseFailCoroutine;

    public GameObject WireObj;

    /// <summary>
    /// Invoked at the end of PauseTV and UnPauseTV, after TVIsPaused has been updated.
    /// </summary>
    public Action onUnPauseTV, onPauseTV;

    [Header("Ending Stickers")]
    public GameObject MonsterEnd;
    public GameObject TrappedEnd;
    public GameObject EmptyEnd;
    public GameObject SunEnd;
    public GameObject TrueEnd;

    [Header("Hacky Shit")]
    public PottedPlant secretPlant;
    public MeshRenderer MainTVMesh;
    public GameObject StaticOverlay;

    /// <summary>
    /// Target positions SetPositionCentered moves the TV between.
    /// </summary>
    public Transform centerPosition, offsetPosition;
    public List<GameObject> centerWires, offsetWires;

    public override void Start()
    {
        base.Start();

        // The overlay is shown only by PauseTV or the fail routine, so it starts hidden.
        PauseOverlay.gameObject.SetActive(false);

        VideoManager.Instance.PlayVideo(BlueScreenVideo, true);

        // Restores an unlocked pause button from the save, except in the title scene. It snaps the
        // button onto its animation transform and plays the added animation at normalized time 1,
        // so the final pose shows without playing through.
        if (SaveManager.Instance && SaveManager.Instance.Data.GetBool(SaveVariables.UnlockedPause))
        {
            if(SceneManager.GetActiveScene().name != SceneLoadManager.TITLE)
            {
                PauseUnlocked = true;
                if (PauseButtonHoldable)
                {
                    PauseButton pb = PauseButtonHoldable.GetComponent<PauseButton>();
                    pb.InsertedInTV = true;
                    pb.AdditionalClickable.gameObject.SetActive(false);
                    PauseButtonHoldable.TogglePhysics(false);
                    if (WireObj)
                    {
                        WireObj.SetActive(false);
                    }
                    PauseButtonHoldable.transform.localScale = Vector3.one;
                    PauseButtonHoldable.transform.parent = PauseButtonAnimTransform;
                    PauseButtonHoldable.transform.position = PauseButtonAnimTransform.position;
                    PauseButtonHoldable.transform.rotation = PauseButtonAnimTransform.rotation;
                    AnimationManager.Instance.GetClipAnimator(PauseButtonAddedAnimation).Play(PauseButtonAddedAnimation.name, 0, 1);
                }
            }
        }

        // Add a disable pause script method to be called when a specific event occurs
        DisablePauseTapeEvent.AddListener(DisablePausing);
    }
    /// <summary>
    /// While paused, a click only zooms back in; ZoomInFinished then unpauses and the queued
    /// callback re-shows the pause button.
    /// </summary>
    public override void Event_OnClick(GameObject clickedObject)
    {
        if (TVIsPaused)
        {
            onZoomInEndOneShot += EnablePauseButton;

            base.Event_OnClick(clickedObject);
            return;
        }

        if (PlayerInputController.Instance.HeldObject != null)
        {
            TapeComponent tape = PlayerInputController.Instance.HeldObject.GetComponent<TapeComponent>();
            // Insertion needs an empty TV. The tape is made unclickable and dropped from the hand
            // first, so it can't be grabbed during the insert animation. StartTape and the pause
            // button wait for the animation's callback.
            if (tape != null && CurrentTape == null)
            {
                base.Event_OnClick(clickedObject);

                currentTapeHoldable = tape.GetComponent<HoldableObject>();
                currentTapeHoldable.Clickable.SetClickable(false);
                PlayerInputController.Instance.DropHeldObject();

                CurrentTape = tape;
                CurrentTape.CurrentTV = this;

                PlaceTapeOnAnimationTransform(CurrentTape);

                // Animate the insertion of the new tape
                AnimationManager.Instance.PlayAnimation(TapeInsertAnimation, () => 
                {
                    CurrentTape.StartTape();

                    EnablePauseButton();
                });
                return;
            }

            PauseButton pb = PlayerInputController.Instance.HeldObject.GetComponent<PauseButton>();
            if (pb != null)
            {
                // Unlock is written and saved immediately, which is what Start later reads to
                // restore the button.
                SaveManager.Instance.Data.SetVariable(SaveVariables.UnlockedPause, true);
                SaveManager.Instance.Save();
                if (WireObj)
                {
                    WireObj.SetActive(false);
                }
                PauseUnlocked = true;
                pb.GetComponent<ClickableObject>().SetClickable(false);
                pb.InsertedInTV = true;
                pb.AdditionalClickable.gameObject.SetActive(false);
                PlayerInputController.Instance.DropHeldObject();
                pb.gameObject.transform.localScale = Vector3.one;
                pb.gameObject.transform.parent = PauseButtonAnimTransform;
                // Local zero under PauseButtonAnimTransform gives the same pose Start sets with
                // world position and rotation.
                pb.gameObject.transform.localPosition = Vector3.zero;
                pb.gameObject.transform.localRotation = Quaternion.identity;
                
                AnimationManager.Instance.PlayAnimation(PauseButtonAddedAnimation);
                return;
            }

            if (GetUpInput.Instance.AwaitingInput)
            {
                // prop may be null when AllowNullInput is set; AcceptGetUpProp then sends a null
                // prompt.
                GetUpProp prop = PlayerInputController.Instance.HeldObject.GetComponent<GetUpProp>();
                if (prop != null || GetUpInput.Instance.AllowNullInput)
                {
                    onZoomInEndOneShot += EnablePauseButton;

                    onZoomInEndOneShot += (InteractableObject obj) => AcceptGetUpProp(prop);

                    base.Event_OnClick(clickedObject);
                }
            }
        }
        else if (GetUpInput.Instance.AwaitingInput)
        {
            // With an empty hand during a get-up prompt, an active override's prompt data is sent,
            // otherwise null.
            GetUpAnswerOverride answer = FindObjectOfType<GetUpAnswerOverride>();
            if(answer && answer.active)
            {
                onZoomInEndOneShot += EnablePauseButton;

                onZoomInEndOneShot += (InteractableObject obj) => AcceptGetUpAnswer(answer.currentPromptData);

                base.Event_OnClick(clickedObject);
            }
            else
            {
                onZoomInEndOneShot += EnablePauseButton;

                onZoomInEndOneShot += (InteractableObject obj) => AcceptGetUpAnswer(null);

                base.Event_OnClick(clickedObject);
                return;
            }
        }
    }
    /// <summary>
    /// Runs after a zoom-in, so it rechecks AwaitingInput in case the prompt ended meanwhile.
    /// </summary>
    public void AcceptGetUpAnswer(GetUpPromptData promptData)
    {
        if (GetUpInput.Instance.AwaitingInput)
        {
            GetUpInput.Instance.AcceptInput(promptData);
        }
    }
    public void AcceptGetUpProp(GetUpProp prop)
    {
        if (GetUpInput.Instance.AwaitingInput)
        {
            // A null prop is sent as null prompt data with a null prop.
            GetUpInput.Instance.AcceptInput(prop ? prop.promptData : null, prop);
            PlayerInputController.Instance.DropHeldObject(true);
            // The prop is hidden only after its input was accepted and it was released from the
            // hand.
            if (prop && prop.hideOnPresent)
            {
                prop.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unpausing happens before TriggerOnZoomInEnd, so queued callbacks such as EnablePauseButton
    /// run with TVIsPaused already false.
    /// </summary>
    public override void ZoomInFinished()
    {
        // Skip button is set enabled when the zoom in ends
        VideoManager.Instance.SetSkipButtonEnabled();

        if (TVIsPaused)
        {
            UnPauseTV();
        }

        TriggerOnZoomInEnd();
    }
    /// <summary>
    /// Overload matching the callback signature used by onZoomInEndOneShot.
    /// </summary>
    public void EnablePauseButton(InteractableObject interactableObject)
    {
        EnablePauseButton();
    }
    /// <summary>
    /// Sets CanPauseTV back to true, undoing DisablePausing. The shown button is wired to
    /// BackButtonClicked, which leads into Pause(false).
    /// </summary>
    public void EnablePauseButton()
    {
        if (PauseUnlocked)
        {
            CanPauseTV = true;
            CursorManager.Instance.SetCursorVisible(true);
            PlayerCamera.Instance.DisplayPauseButton(true, BackButtonClicked);
        }
    }
    /// <summary>
    /// Makes the TV clickable when it must be clicked to resume, or to answer a get-up prompt with
    /// an empty hand.
    /// </summary>
    public override void ZoomOutFinished()
    {
        // enables the ability to drop held objects when back at the cartridge position
        PlayerInputController.Instance.CanDropObjects = true;

        if (TVIsPaused)
        {
            SetClickable(true);
        }
        if(GetUpInput.Instance.AwaitingInput && PlayerInputController.Instance.HeldObject == null)
        {
            GetUpAnswerOverride answer = FindObjectOfType<GetUpAnswerOverride>();
            if ((answer && answer.active) || GetUpInput.Instance.AllowNullInput)
            {
                SetClickable(true);
            }
        }

        TriggerOnZoomOutEnd();
    }

    /// <summary>
    /// Since | binds tighter than &amp;&amp;, force only bypasses Pauseable. With CanPauseTV false,
    /// Pause(true) still shows the fail overlay. While already paused, nothing happens.
    /// </summary>
    public void Pause(bool force)
    {
        if (!TVIsPaused)
        {
            if (CanPauseTV && PauseUnlocked && VideoManager.Instance.currentVideo.Pauseable | force)
            {
                // Calls the base behaviour directly, because this class's BackButtonClicked
                // override would call Pause again.
                base.BackButtonClicked();
                PauseTV();

                TriggerOnZoomOutStart();
            }
            else if (pauseFailCoroutine == null)
            {
                pauseFailCoroutine = StartCoroutine(PauseFailRoutine());
            }
        }
    }

    /// <summary>
    /// Every back-button press becomes a pause attempt.
    /// </summary>
    public override void BackButtonClicked()
    {
        Pause(false);
    }

    /// <summary>
    /// Registered on DisablePauseTapeEvent in Start; it lasts until EnablePauseButton runs with
    /// PauseUnlocked set.
    /// </summary>
    private void DisablePausing()
    {
        CanPauseTV = false;
    }

    /// <summary>
    /// Skips CanPauseTV, PauseUnlocked and Pauseable, and hides the overlay PauseTV just showed.
    /// endingPause is assigned only here, so held-item clickability updates stay suppressed until a
    /// call passes false.
    /// </summary>
    public void ForcePauseTV(bool endingPause = true, bool andZoomOut = true)
    {
        if (andZoomOut)
        {
            base.BackButtonClicked();
        }
        PauseTV();

        PauseOverlay.gameObject.SetActive(false);

        this.endingPause = endingPause;
    }
    public void ForceUnPauseTV()
    {
        UnPauseTV();
    }
    /// <summary>
    /// When the intro clip isn't loaded, it starts near the end: clip length minus EndLoopTime,
    /// clamped at 0. A 30s clip with EndLoopTime 5 starts at 25s; EndLoopTime 40 gives -10, so 0.
    /// It clears TVIsPaused without UnPauseTV, so onUnPauseTV isn't invoked and scene input isn't
    /// restored here.
    /// </summary>
    public void PlayGetUpVideo()
    {
        PauseOverlay.gameObject.SetActive(false);
        if(VideoManager.Instance.VideoPlayer.clip != CurrentTape.CurrentScene.IntroVideo.VideoClip)
        {
            VideoManager.Instance.PlayVideo(CurrentTape.CurrentScene.IntroVideo);
            double time = VideoManager.Instance.VideoPlayer.clip.length - CurrentTape.CurrentScene.IntroVideo.EndLoopTime;
            if(time < 0) { time = 0; }
            VideoManager.Instance.subtitleSkipDisable = true;
            VideoManager.Instance.VideoPlayer.time = time;
        }
        if (VideoManager.Instance.VideoPlayer.isPaused)
        {
            VideoManager.Instance.VideoPlayer.Play();
        }
        TVIsPaused = false;
    }

    /// <summary>
    /// Shows a random fail material for PauseFailDisplayTime seconds and then restores the
    /// overlay's original shared material. Random.Range's int form excludes the upper bound, so any
    /// array index can be picked.
    /// </summary>
    IEnumerator PauseFailRoutine()
    {
        Material defaultPauseMat = PauseOverlay.sharedMaterial;
        PauseOverlay.sharedMaterial = PauseFailMaterials[UnityEngine.Random.Range(0, PauseFailMaterials.Length)];

        PauseOverlay.gameObject.SetActive(true);

        yield return new WaitForSeconds(PauseFailDisplayTime);

        PauseOverlay.gameObject.SetActive(false);
        PauseOverlay.sharedMaterial = defaultPauseMat;
        pauseFailCoroutine = null;
    }

    /// <summary>
    /// Requires CurrentTape and its scene. Click mode turns off interactable colliders, and Type
    /// mode deactivates typing only if it was awaiting input. Auto and GetUp need no change.
    /// </summary>
    private void PauseTV()
    {
        Debug.Log("Pausing TV!");

        PauseOverlay.gameObject.SetActive(true);
        VideoManager.Instance.VideoPlayer.Pause();

        switch (CurrentTape.CurrentScene.InteractMode)
        {
            case InteractionMode.Click:
                ClickInput.Instance.ToggleInteractableColliders(false);
                break;
            case InteractionMode.Type:
                if (TypingInput.Instance.AwaitingInput)
                {
                    TypingInput.Instance.ToggleTypingInputActive(false);
                }
                break;
            case InteractionMode.Auto:
                break;
            case InteractionMode.GetUp:
                break;
            default:
                Debug.LogError("Interaction type not recognized!");
                break;
        }

        TVIsPaused = true;

        // Called in both PauseTV and UnPauseTV.
        VideoManager.Instance.SetSkipButtonEnabled();
        onPauseTV?.Invoke();
    }

    private bool endingPause;

    /// <summary>
    /// Mirrors PauseTV. In Type mode with input awaited, typing is reactivated and enable becomes
    /// false, so the skip button isn't enabled here. Click mode does the same when
    /// ToggleInteractableColliders returns true.
    /// </summary>
    private void UnPauseTV()
    {
        PauseOverlay.gameObject.SetActive(false);
        VideoManager.Instance.VideoPlayer.Play();

        bool enable = true;

        switch (CurrentTape.CurrentScene.InteractMode)
        {
            case InteractionMode.Click:
                if (ClickInput.Instance.ToggleInteractableColliders(true)) { enable = false; }
                break;
            case InteractionMode.Type:
                if (TypingInput.Instance.AwaitingInput)
                {
                    TypingInput.Instance.ToggleTypingInputActive(true);
                    enable = false;
                }
                break;
            case InteractionMode.Auto:
                break;
            case InteractionMode.GetUp:
                break;
            default:
                Debug.LogError("Interaction type not recognized!");
                break;
        }

        TVIsPaused = false;
        if (enable)
        {
            VideoManager.Instance.SetSkipButtonEnabled();
        }
        onUnPauseTV?.Invoke();
    }
    /// <summary>
    /// While paused, the TV is clickable only with an empty hand. Otherwise a get-up prompt accepts
    /// props, or any item under AllowNullInput. Outside prompts, a tape makes it clickable only
    /// when the TV is empty, and a pause button always does.
    /// </summary>
    public override void Event_OnHeldItemChanged(HoldableObject heldItem)
    {
        if (endingPause) {
            return;
        }
        if (TVIsPaused)
        {
            if (heldItem != null)
            {
                SetClickable(false);
            }
            else
            {
                SetClickable(true);
            }
        }
        else
        {
            GetUpProp prop = (heldItem ? heldItem.GetComponent<GetUpProp>() : null);
            if (GetUpInput.Instance.AwaitingInput)
            {
                if (prop)
                {
                    SetClickable(true);
                }
                else if (GetUpInput.Instance.AllowNullInput)
                {
                    SetClickable(true);
                }
                else
                {
                    SetClickable(false);
                }
            }
            else
            {
                if (heldItem != null && ((heldItem.TryGetComponent<TapeComponent>(out var tape) && CurrentTape == null) || heldItem.TryGetComponent<PauseButton>(out var pauseBut)))
                {
                    SetClickable(true);
                }
                else
                {
                    SetClickable(false);
                }
            }

            // Runs after the branches above, so an active answer override can turn a false result
            // back to clickable for an empty hand.
            if(GetUpInput.Instance.AwaitingInput && heldItem == null)
            {
                GetUpAnswerOverride answer = FindObjectOfType<GetUpAnswerOverride>();
                if (answer && answer.active)
                {
                    SetClickable(true);
                }
            }
        }
    }
    /// <summary>
    /// Hides the old tape and adopts the new one with physics off; the new tape isn't reparented or
    /// started here.
    /// </summary>
    public void ReplaceCurrentTape(TapeComponent newTape)
    {
        CurrentTape.gameObject.SetActive(false);

        CurrentTape = newTape;
        currentTapeHoldable = newTape.GetComponent<HoldableObject>();
        currentTapeHoldable.TogglePhysics(false);
    }
    private void PlaceTapeOnAnimationTransform(TapeComponent tape)
    {
        tape.gameObject.transform.parent = CameraTapeAnimTransform;
        tape.gameObject.transform.localPosition = Vector3.zero;
        tape.gameObject.transform.localRotation = Quaternion.identity;
    }
    /// <summary>
    /// CurrentTape must be set. With DisableEject the tape isn't animated or dropped, so
    /// CurrentTape stays assigned.
    /// </summary>
    public void EjectTape(bool shoot = false)
    {
        TapeComponent tape = CurrentTape;

        tape.StopBark();

        SubtitleManager.Instance.SetSubtitleText("");

        VideoManager.Instance.PlayVideo(BlueScreenVideo, true);

        if (!tape.DisableEject)
        {
            // Animate the removal of the current tape
            PlaceTapeOnAnimationTransform(tape);

            tape.gameObject.SetActive(true);

            if (shoot)
            {
                AnimationManager.Instance.PlayAnimation(TapeShootAnimation, ShootTapeObject);
            }
            else
            {
                AnimationManager.Instance.PlayAnimation(TapeRemoveAnimation, DropTapeObject);
            }
        }
        // Cursor is hidden on every eject, whether or not the tape leaves.
        CursorManager.Instance.SetCursorVisible(false); // This is pretty jank but the black screen has a weird bug otherwise

        // Secret tapes and mixtapes are never recorded as last watched.
        if (TapeManager.Instance && !TapeManager.Instance.IsHoldableSecretTape(currentTapeHoldable) && !TapeManager.Instance.IsHoldableMixtape(currentTapeHoldable))
        {
            TapeManager.Instance.SetLastWatchedTape(currentTapeHoldable);
        }

        VideoManager.Instance.SaveWatchedVideos();

        // Only when the player is at this TV. A blocked eject with playFailEjectAnimation plays
        // the fail sequence once, since the flag is then cleared; otherwise the view backs out
        // normally.
        if (PlayerInputController.Instance.CurrentInteractable == this)
        {
            if(tape.DisableEject && tape.playFailEjectAnimation)
            {
                if (BuildManager.isDemo)
                {
                    FailEjectDemoEnd();
                }
                else
                {
                    AnimationManager.Instance.PlayAnimation(FailEjectAnimation);
                    base.BackButtonClicked();
                }
                tape.playFailEjectAnimation = false;
            }
            else
            {
                base.BackButtonClicked();
            }
        }
    }

    public void FailEjectDemoEnd()
    {
        StartCoroutine(FailEjectCoroutine(true));
    }

    public void FailEject()
    {
        StartCoroutine(FailEjectCoroutine());
    }

    /// <summary>
    /// Camera rotation is cached before turning toward the tape transform, so the non-demo branch
    /// can restore it after 9 seconds. Holding and movement stay off until then. The demo branch
    /// instead moves to CameraZoomTransform after 7 seconds and hands over to the teaser and
    /// DemoZoom.
    /// </summary>
    IEnumerator FailEjectCoroutine(bool demoEnd = false)
    {
        AnimationManager.Instance.PlayAnimation(FailEjectAnimation, () => { });

        yield return PlayerCamera.Instance.ZoomOut();

        // Cache the rotation
        Camera cam = PlayerCamera.Instance.Cam;
        Quaternion camRotation = cam.transform.rotation;

        PlayerInputController.Instance.CanHoldObjects = false;
        PlayerInputController.Instance.ToggleMovement(false);
        PlayerCamera.Instance.LerpCamera(cam.transform.position, 
            Quaternion.LookRotation(TV.Instance.CameraTapeAnimTransform.position - cam.transform.position, Vector3.up), 1);
        if (demoEnd)
        {
            yield return new WaitForSeconds(7);
            yield return PlayerCamera.Instance.LerpCamera(CameraZoomTransform.position, CameraZoomTransform.rotation, 1);
            VideoManager.Instance.PlayVideo(DemoManager.Instance.teaserVideo, true);
            StartCoroutine(DemoManager.Instance.DemoZoom());
        }
        else
        {
            base.BackButtonClicked();
            yield return new WaitForSeconds(9);
            yield return PlayerCamera.Instance.LerpCamera(cam.transform.position, camRotation, 1);
            PlayerInputController.Instance.CanHoldObjects = true;
            PlayerInputController.Instance.ToggleMovement(true);
        }
    }

    /// <summary>
    /// The holdable is cached because DropTapeObject nulls the field. Force is added after physics
    /// is back on.
    /// </summary>
    private void ShootTapeObject()
    {
        HoldableObject tapeHoldable = currentTapeHoldable;

        DropTapeObject();
        tapeHoldable.HeldObjRigidbody.AddForce(-tapeHoldable.transform.forward * shootForce, ForceMode.Impulse);
    }

    /// <summary>
    /// Unparents the tape from the animation transform. A tape with unusableAfterEject stays
    /// unclickable and is passed to Disappear(3); both fields are cleared, leaving the TV empty.
    /// </summary>
    private void DropTapeObject()
    {
        CurrentTape.gameObject.transform.parent = null;

        // Reenable the pickupable component on the tape
        bool clickable = !currentTapeHoldable.GetComponent<TapeComponent>().unusableAfterEject;
        currentTapeHoldable.Clickable.SetClickable(clickable);
        if (!clickable)
        {
            currentTapeHoldable.Disappear(3);
        }
        currentTapeHoldable.TogglePhysics(true);
        CurrentTape = null;
        currentTapeHoldable = null;
    }

    /// <summary>
    /// centerWires and offsetWires are always set to opposite states, and the TV moves to the
    /// matching position. With setVariable, TVCentered is set in save data without calling Save.
    /// </summary>
    public void SetPositionCentered(bool state, bool setVariable = true)
    {
        for (int i = 0; i < centerWires.Count; i++)
	    {
            centerWires[i].SetActive(state);
        }
        for (int i = 0; i < offsetWires.Count; i++)
	    {
		    offsetWires[i].SetActive(!state);
	    }
        
        if(state)
        {
            transform.position = centerPosition.position;
        }
        else
        {
            transform.position = offsetPosition.position;
        }
        
        if(setVariable)
        {
            SaveManager.Instance.Data.SetVariable(TalmeRa.Dorvodor.SecondGame.SaveVariables.TVCentered, state);
        }
    }
}
