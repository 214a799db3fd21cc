/*
 * Drives one tape's branching sequence of scenes. StartTape or PlayScene sets CurrentScene, runs
 * its start events and passes the intro video to VideoManager.PlayVideo, with
 * SetupSceneInteraction as the callback. SetupSceneInteraction optionally starts a timeout, then
 * hands off to typing, click or get-up input, or accepts the auto prompt at once. AcceptPrompt
 * then plays nextScene, ejects through CompleteTape, or calls FailCurrentScene, whose failure
 * clips call SetupSceneInteraction again. The timeout and bark coroutines, interactionInitalized,
 * goToFailureScene and interactionFailures are shared across these calls and reset at scene
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main component holding this Tape's individual scenes and the entry point for triggering this tape to start.
/// </summary>

public class TapeComponent : MonoBehaviour
{
    /// <summary>
    /// Passed to SaveManager's AddWatchedTape whenever any event in addWatchedTapeEvents runs.
    /// </summary>
    public string id;

    /// <summary>
    /// The scene data to start with. Play this with StartTape().
    /// </summary>
    public SceneData StartScene;

    /// <summary>
    /// The scene that is currently playing.
    /// </summary>
    public SceneData CurrentScene { get; private set; }

    /// <summary>
    /// Check if the current scene should force progression. Reset at the end of each tape.
    /// </summary>
    public bool ForceProgression { get; private set; }

    /// <summary>
    /// Awake subscribes SetTapeAsWatched to each of these events, so running any one of them
    /// records id as watched.
    /// </summary>
    public List<TapeEvent> addWatchedTapeEvents = new List<TapeEvent>();

    /// <summary>
    /// Awake subscribes DisableTape to each of these, so running any one of them deactivates this
    /// tape's GameObject.
    /// </summary>
    public TapeEvent[] DisableOnEvents;

    /// <summary>
    /// Disables ejecting the tape from the VCR.
    /// </summary>
    public bool DisableEject = false;

    /// <summary>
    /// Shows the "eject" animation when the tape fails.
    /// </summary>
    public bool playFailEjectAnimation = true;

    /// <summary>
    /// Makes the tape only play once, until the game is restarted.
    /// </summary>
    public bool unusableAfterEject = false;

    /// <summary>
    /// Not assigned in this class. TimeoutRoutine reads its pause state, PlayBarks calls its get-up
    /// video, and CompleteTape stops with an error when it is null.
    /// </summary>
    [HideInInspector]
    public TV CurrentTV;

    /// <summary>
    /// GetReplacementScene returns the first entry whose originalScene matches. AddReplacementScene
    /// keeps at most one entry per original scene.
    /// </summary>
    public List<ReplacementSceneInfo> replacementScenes = new List<ReplacementSceneInfo>();

    /// <summary>
    /// Index into CurrentScene.FailureVideos for the next failure clip. It is zeroed on each new
    /// scene unless KeepFailureCountFromPrevScene is set, and zeroed in CompleteTape.
    /// </summary>
    int interactionFailures = 0;
    /// <summary>
    /// Never assigned here. While it is non-null, AcceptPrompt runs the prompt's events and then
    /// stops without advancing, ending or failing the scene.
    /// </summary>
    public Coroutine AcceptedPromptOverrideRoutine;
    Coroutine TimeoutCoroutine;
    /// <summary>
    /// Set by FailCurrentScene when a non-FailClip scene reaches its failure limit, so the next
    /// failure accepts the failure prompt instead of playing a clip. PlayScene clears it.
    /// </summary>
    bool goToFailureScene = false;
    /// <summary>
    /// Seconds PlayBarks waits between bark cycles.
    /// </summary>
    int barkDelay = 10;

    public delegate void TapeSceneTimeoutEventHandler();
    /// <summary>
    /// TimeoutRoutine invokes this once and then sets it to null, so handlers must subscribe again
    /// for each later timeout.
    /// </summary>
    public event TapeSceneTimeoutEventHandler TapeSceneTimedOut;

    /// <summary>
    /// AcceptPrompt assigns this from the prompt before running the prompt's events, so an event
    /// can still change it through SetNextScene.
    /// </summary>
    [HideInInspector]
    public SceneData nextScene;

    Coroutine barkCoroutine;
    int currentBarkIndex;

    /// <summary>
    /// True once SetupSceneInteraction has chosen an input mode. AcceptPrompt refuses to advance
    /// while it is false.
    /// </summary>
    bool interactionInitalized = false;

    private void Awake()
    {
        for (int i = 0; i < addWatchedTapeEvents.Count; i++)
        {
            addWatchedTapeEvents[i].AddListener(SetTapeAsWatched);
        }
        if (DisableOnEvents.Length > 0)
        {
            for (int i = 0; i < DisableOnEvents.Length; i++)
            {
                DisableOnEvents[i].AddListener(DisableTape);
            }
        }
    }

    public void SetTapeAsWatched()
    {
        SaveManager.Instance.Data.AddWatchedTape(id);
    }

    void DisableTape()
    {
        // Deactivating the GameObject also stops every coroutine running on this component,
        // including the timeout and bark loops.
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Debug.Log(StartScene);
        }
    }

    /// <summary>
    /// Starts the first scene of the tape.
    /// </summary>
    public void StartTape()
    {
        PlayScene(StartScene);
    }

    public void SetNextScene(SceneData scene)
    {
        nextScene = scene;
    }

    public void PlayNextScene()
    {
        // Passes true to keep the video player's state. A null nextScene reaches PlayScene's null
        // check, which logs an error and leaves CurrentScene unchanged.
        PlayScene(nextScene, true);
    }

    /// <summary>
    /// Plays specified scene.
    /// </summary>
    /// <param name="keepVideoPlayerState">Keeps the current state of the video player.</param>
    /// <param name="triggerEndEvents">If the ending events of the current event should be triggered (such as a jumpscare).</param>
    public void PlayScene(SceneData scene, bool keepVideoPlayerState = false, bool triggerEndEvents = true)
    {
        // Clear the pending failure-scene jump, any bark loop and the interaction timeout from the
        // old scene before the new scene starts.
        goToFailureScene = false;
        StopBark();
        if (TimeoutCoroutine != null)
        {
            StopCoroutine(TimeoutCoroutine);
            TimeoutCoroutine = null;
        }

        // The cleanup above has already run, so a null scene still cancels the old scene's timeout
        // and barks.
        if (scene == null)
        {
            Debug.LogError("Next scene on tape " + gameObject.name + " is null! Can't start the next scene!", gameObject);
            return;
        }

        Debug.Log("Play scene: " + scene.name, scene);

        // The lookup uses the scene as requested. A replacement is not looked up again, so
        // replacements do not chain.
        ReplacementSceneInfo sceneToReplaceWith = GetReplacementScene(scene);
        if (sceneToReplaceWith != null)
        {
            scene = sceneToReplaceWith.replacementScene;
            Debug.Log("Replace with scene: " + scene.name, scene);
        }

        // End events for the outgoing scene run before CurrentScene changes, and the incoming
        // scene's start events run after.
        if (CurrentScene != null & triggerEndEvents)
        {
            TriggerEndEvents(CurrentScene);
        }

        CurrentScene = scene;
        TriggerStartEvents(scene);

        if (!scene.KeepFailureCountFromPrevScene)
        {
            interactionFailures = 0;
        }

        // ForceProgression mirrors the new scene's ForceDefaultPrompt. FailCurrentScene may also
        // set it later.
        if (scene.ForceDefaultPrompt)
        {
            ForceProgression = true;
        }
        else
        {
            ForceProgression = false;
        }
        VideoManager.Instance.PlayVideo(scene.IntroVideo, false, SetupSceneInteraction, keepVideoPlayerState);
    }

    /// <summary>
    /// Replaces the current scene with a new one, optionally keeping the video player state.
    /// </summary>
    public void ReplaceCurrentScene(SceneData sceneData, bool keepVideoPosition = false, System.Action onComplete = null)
    {
        StartCoroutine(ReplaceCurrentSceneDelay(sceneData, keepVideoPosition, onComplete));

    }

    IEnumerator ReplaceCurrentSceneDelay(SceneData sceneData, bool keepVideoPosition, System.Action onComplete)
    {
        // Waits one frame, so the caller's current call finishes before CurrentScene changes.
        yield return null;

        if (keepVideoPosition)
        {
            long prevVideoPosition = VideoManager.Instance.VideoPlayer.frame;
            // Passes false for triggerEndEvents, so the replaced scene's end events do not run.
            PlayScene(sceneData, true, false);

            // frameCount is read after PlayScene has started the new video. For example, a saved
            // frame of 900 against a 600-frame clip seeks to frame 600.
            long videoFrames = (long)VideoManager.Instance.VideoPlayer.frameCount;
            VideoManager.Instance.VideoPlayer.frame = prevVideoPosition > videoFrames ? videoFrames : prevVideoPosition;
        }
        else
        {
            PlayScene(sceneData, true, false);
        }

        // Also runs when PlayScene returned early on a null scene.
        if (onComplete != null)
        {
            onComplete();
        }

    }

    /// <summary>
    /// Used for scenes with an interaction timeout
    /// </summary>
    IEnumerator TimeoutRoutine(float timeoutTime, InputPrompt timeoutPrompt)
    {
        float waitTime = 0;

        // Time accrues only while the TV is unpaused. A 5-second timeout with 2 seconds of pause
        // therefore fires after about 7 seconds.
        while (waitTime < timeoutTime)
        {
            yield return null;

            if (!CurrentTV.TVIsPaused)
            {
                waitTime += Time.deltaTime;
            }
        }

        Debug.Log("Running timeout");

        if (TapeSceneTimedOut != null)
        {
            TapeSceneTimedOut();
            TapeSceneTimedOut = null;
        }

        // The prompt chosen when the routine started is accepted as if the player had given it.
        AcceptPrompt(timeoutPrompt);

        TimeoutCoroutine = null;
    }

    /// <summary>
    /// Sets up inputs, timeouts and dictates when a video plays.
    /// </summary>
    public void SetupSceneInteraction()
    {
        // Interaction start events run on every call, including each return here after a failure
        // clip.
        TriggerStartInteractionEvents(CurrentScene);

        if (CurrentScene.UseInteractionTimeout)
        {
            if (CurrentScene.RandomTimeoutOutcome)
            {
                var timeoutOutcomes = CurrentScene.GetRandomTimeoutOutcomes();
                // Random.Range with int arguments excludes the maximum, so with 3 outcomes it
                // picks index 0, 1 or 2.
                var timeoutPrompt = timeoutOutcomes[Random.Range(0, timeoutOutcomes.Count)];
                TimeoutCoroutine = StartCoroutine(TimeoutRoutine(CurrentScene.TimeoutTime, timeoutPrompt));
            }
            else
            {
                TimeoutCoroutine = StartCoroutine(TimeoutRoutine(CurrentScene.TimeoutTime, CurrentScene.TimoutInputPrompt));
            }
        }

        // Modes are checked as Type, Click, then GetUp. Any other mode is handled as automatic
        // below.
        if (CurrentScene.InteractMode == InteractionMode.Type)
        {
            TypingInput.Instance.InitalizeTypingInput(this);
            interactionInitalized = true;
            return;
        }

        if (CurrentScene.InteractMode == InteractionMode.Click)
        {
            ClickInput.Instance.InitalizeClickInput(this);
            interactionInitalized = true;
            return;
        }

        if (CurrentScene.InteractMode == InteractionMode.GetUp)
        {
            // Pauses the TV while the get-up interaction waits. PlayGetUpVideo clears the pause at
            // once, so the timeout is stopped here rather than left counting while zoomed out.
            TV.Instance.Pause(true);
            TV.Instance.PlayGetUpVideo();
            GetUpInput.Instance.InitializeGetUpInput(this);
            interactionInitalized = true;
            if (TimeoutCoroutine != null)
            {
                StopCoroutine(TimeoutCoroutine);
                TimeoutCoroutine = null;
            }
            // Keeps a reference so StopBark, called by PlayScene and AcceptPrompt, can end the
            // loop.
            barkCoroutine = StartCoroutine(PlayBarks());
            return;
        }

        if (CurrentScene.UseInteractionTimeout)
        {
            Debug.LogError("Scene set to timeout, but interaction type is set to Auto!");
        }
        // Must be set before AcceptPrompt, which rejects prompts while this flag is false.
        interactionInitalized = true;
        AcceptPrompt(CurrentScene.AutoInputPrompt);
    }

    /// <summary>
    /// Plays bark 0 at once and then the get-up video. Every barkDelay seconds after that it plays
    /// the next bark, wrapping around. With 3 barks the order is 0, 1, 2, 0 and so on. With none,
    /// only the get-up video repeats.
    /// </summary>
    IEnumerator PlayBarks()
    {
        currentBarkIndex = 0;

        TapeVideo tapeVideo = null;

        if (CurrentScene.BarkVideos.Length > 0)
        {
            tapeVideo = CurrentScene.BarkVideos[currentBarkIndex];
            VideoManager.Instance.PlayVideo(tapeVideo, false, null, false);
            // Waits for the clip's length in seconds before returning to the get-up video.
            yield return new WaitForSeconds((float)tapeVideo.VideoClip.length);
        }

        CurrentTV.PlayGetUpVideo();
        currentBarkIndex++;

        while (true)
        {
            yield return new WaitForSeconds(barkDelay);

            // Wraps the index back to the first bark once every bark has played.
            if (currentBarkIndex >= CurrentScene.BarkVideos.Length)
            {
                currentBarkIndex = 0;
            }

            if (CurrentScene.BarkVideos.Length > 0)
            {
                tapeVideo = CurrentScene.BarkVideos[currentBarkIndex];
                VideoManager.Instance.PlayVideo(tapeVideo, false, null, false);
                yield return new WaitForSeconds((float)tapeVideo.VideoClip.length);
            }

            CurrentTV.PlayGetUpVideo();
            currentBarkIndex++;
        }
    }

    public void StopBark()
    {
        currentBarkIndex = 0;
        //Stop bark routine if it's running
        if (barkCoroutine != null)
        {
            StopCoroutine(barkCoroutine);
            barkCoroutine = null;
        }
    }

    public void TransmitInputSignal(TapeEvent tapeEvent, InputPrompt acceptedPrompt, string stringValue = "")
    {
        TapeEventSignal signal = new TapeEventSignal();
        // The signal names the scene's InputTapeEvent, while the delegate invoked below is the one
        // on the tapeEvent argument. AcceptPrompt passes the same event for both.
        signal.tapeEvent = CurrentScene.InputTapeEvent;

        // The single signal value comes from the prompt type. A click gives the prefab name.
        // Typing gives the typed text, or else the accepted word. Get-up gives the data name, or
        // else stringValue. A null prompt gives stringValue, and any other type gives an empty
        // string.
        string strVal = "";

        if (acceptedPrompt != null)
        {
            if (acceptedPrompt is ClickPrompt)
            {
                strVal = (acceptedPrompt as ClickPrompt).ClickPromptPrefab.name;
            }

            else if (acceptedPrompt is TypingPrompt)
            {
                if (!string.IsNullOrEmpty(stringValue))
                {
                    strVal = stringValue;
                }
                else
                {
                    strVal = (acceptedPrompt as TypingPrompt).AcceptedWord;
                }
            }
            else if (acceptedPrompt is GetUpPrompt g)
            {
                strVal = g.data != null ? g.data.name : stringValue;
            }
        }
        else
        {
            strVal = stringValue;
        }

        signal.values = new string[] { strVal };
        // Only onReceiveSignal is invoked. The event's Run is not called, so its listeners and its
        // own signals do not fire.
        if (tapeEvent.onReceiveSignal != null)
        {
            tapeEvent.onReceiveSignal(tapeEvent, signal);
        }
    }

    public void AcceptPrompt(InputPrompt acceptedPrompt, string stringValue = "")
    {
        // The signal is sent, barks stop and nextScene is set before the checks below, so these
        // happen even when the prompt is then rejected.
        if (CurrentScene.InputTapeEvent != null)
        {
            TransmitInputSignal(CurrentScene.InputTapeEvent, acceptedPrompt, stringValue);
        }

        StopBark();
        SetNextScene(acceptedPrompt.NextScene);

        // Just check this here, don't want this scene to end.
        if (!interactionInitalized)
        {
            Debug.LogError("Interaction " + acceptedPrompt + " accepted but interaction hasn't been initalized! This shouldn't happen!");
            return;
        }

        // Don't do anything if the TV isn't current.
        if (PlayerInputController.Instance.CurrentInteractable == null || PlayerInputController.Instance.CurrentInteractable.gameObject.name != "TV")
        {
            Debug.LogError("Completed Scene while current interactable wasn't the TV! This shouldn't happen! Scene: " + CurrentScene.name);
            Debug.Log(PlayerInputController.Instance.CurrentInteractable, PlayerInputController.Instance.CurrentInteractable);
            return;
        }

        if (TimeoutCoroutine != null)
        {
            StopCoroutine(TimeoutCoroutine);
            TimeoutCoroutine = null;
        }

        // Kept so the code can tell whether a prompt event played another scene.
        var sceneBeforeEvents = CurrentScene;

        for (int i = 0; i < acceptedPrompt.EventsOnInput.Length; i++)
        {
            Debug.Log("Running TapeEvent " + acceptedPrompt.EventsOnInput[i]);
            acceptedPrompt.EventsOnInput[i].Run();
        }

        // Stop this here because if a new scene has been played by an Event, we don't want to gather the next scene to play.
        if (CurrentScene != sceneBeforeEvents)
        {
            return;
        }

        if (AcceptedPromptOverrideRoutine != null)
        {
            return;
        }

        // An EndTape prompt ends the tape only when no next scene is set. Otherwise the next scene
        // wins and an error is logged.
        if (acceptedPrompt.EndTape && nextScene == null)
        {
            CompleteTape();
        }
        else
        {
            if (acceptedPrompt.EndTape)
            {
                Debug.LogError("EndTape is true, but nextScene is not null! Was this on purpose?");
            }

            if (nextScene != null)
            {
                PlayNextScene();
            }
            else
            {
                // A default or auto prompt without a NextScene stops here. interactionInitalized
                // stays true, and the scene does not count a failure.
                if (acceptedPrompt == CurrentScene.DefaultClickPrompt || acceptedPrompt == CurrentScene.DefaultTypingPrompt || acceptedPrompt == CurrentScene.AutoInputPrompt)
                {
                    Debug.LogError("Default prompt was accepted, but it dosen't have Next Scene set or End Tape enabled! This shoulden't happen!");
                    return;
                }

                // Any other prompt without a NextScene counts as a wrong answer.
                FailCurrentScene();
            }
        }

        // Cleared after the scene advanced, ended or failed. SetupSceneInteraction sets it again
        // for the next interaction.
        interactionInitalized = false;
    }


    /// <summary>
    /// Either force progression or fetch fail video if the user has failed too many times.
    /// </summary>
    public void FailCurrentScene()
    {
        Debug.Log("Failed interaction " + interactionFailures);

        // Don't do anything if the TV isn't current.
        if (PlayerInputController.Instance.CurrentInteractable.gameObject.name != "TV")
        {
            Debug.LogError("Failed Scene while current interactable wasn't the TV! This shouldn't happen! Scene: " + CurrentScene.name);
            return;
        }

        // A FailClip scene needs at least one clip, because the code below indexes FailureVideos.
        if (CurrentScene.FailureAction == FailureAction.FailClip && CurrentScene.FailureVideos.Length == 0)
        {
            Debug.LogError("Failed scene, but current scene dosen't have any failure clips!: " + CurrentScene.name);
            return;
        }

        // Set by an earlier failure that reached the limit, so this failure skips the clip and
        // goes straight to the failure outcome.
        if (goToFailureScene)
        {
            if (CurrentScene.RandomFailureOutcome)
            {
                var failureOutcomes = CurrentScene.GetRandomFailureOutcomes();
                var failurePrompt = failureOutcomes[Random.Range(0, failureOutcomes.Count)];
                AcceptPrompt(failurePrompt);
            }
            else
            {
                AcceptPrompt(CurrentScene.FailurePrompt);
            }

            goToFailureScene = false;
            return;
        }

        // >= is not a mistake. Mathf.Clamp() might have clamped it at "FailureVideos.Length - 1"
        if (interactionFailures >= CurrentScene.FailureVideos.Length - 1)
        {
            if (CurrentScene.FailureAction == FailureAction.FailClip)
            {
                Debug.Log("Failure limit exceeded, forcing correct input.");
                ForceProgression = true;
            }
            else
            {
                goToFailureScene = true;
            }
        }

        // If interaction failures are greater than fail clips
        if (interactionFailures > CurrentScene.FailureVideos.Length - 1)
        {
            // Go to fail scene after this
            if (goToFailureScene)
            {
                if (CurrentScene.RandomFailureOutcome)
                {
                    var failureOutcomes = CurrentScene.GetRandomFailureOutcomes();
                    var failurePrompt = failureOutcomes[Random.Range(0, failureOutcomes.Count)];
                    Debug.Log(failureOutcomes.Count);
                    AcceptPrompt(failurePrompt);
                }
                else
                {
                    AcceptPrompt(CurrentScene.FailurePrompt);
                }

                goToFailureScene = false;
                return;
            }

            Debug.LogError("Interaction failures are greater than failure clips! Clamping interaction failures and playing last avayable failure clip...");
            // Only FailClip scenes reach this clamp, because any other action has already set
            // goToFailureScene above and returned.
            interactionFailures = Mathf.Clamp(interactionFailures, 0, CurrentScene.FailureVideos.Length - 1);
        }

        // When the failure clip finishes, SetupSceneInteraction runs again, which re-runs the
        // interaction events and restarts any timeout.
        VideoManager.Instance.PlayVideo(CurrentScene.FailureVideos[interactionFailures], false, SetupSceneInteraction);
        interactionFailures++;
    }

    public void CompleteTape()
    {
        Debug.Log("Completing tape " + gameObject.name, gameObject);
        if (CurrentTV == null)
        {
            Debug.LogError("CurrentTV on tape " + gameObject.name + " is null! Can't eject tape!", gameObject);
            return;
        }
        // Resets the counters before the end events and eject. CurrentScene is cleared last, so a
        // later PlayScene does not run these end events a second time.
        interactionFailures = 0;
        ForceProgression = false;
        TriggerEndEvents(CurrentScene);
        CurrentTV.EjectTape();
        CurrentScene = null;
    }

    /// <summary>
    /// Adds a scene to replace with another scene. For instance, this can be used to check your sanity and replace with a "disturbing" scene.
    /// </summary>
    public void AddReplacementScene(SceneData originalScene, SceneData replacementScene)
    {
        // The same pair is left unchanged. A different replacement for the same original is
        // removed and the new pair is added at the end of the list.
        var replacement = GetReplacementScene(originalScene);
        if (replacement != null)
        {
            if (replacement.replacementScene == replacementScene)
            {
                Debug.Log("Scene replacement already exists " + originalScene.name + " with " + replacementScene.name);
                return;
            }
            else
            {
                replacementScenes.Remove(replacement);
            }
        }

        Debug.Log("Replacing scene " + originalScene.name + " with " + replacementScene.name);
        replacementScenes.Add(new ReplacementSceneInfo { originalScene = originalScene, replacementScene = replacementScene });
    }

    /// <summary>
    /// Returns null if no replacement scene was found. Else returns the scene to replace the original.
    /// </summary>
    ReplacementSceneInfo GetReplacementScene(SceneData originalScene)
    {
        // Linear scan comparing originalScene with ==. The first match is returned.
        for (int i = 0; i < replacementScenes.Count; i++)
        {
            if (replacementScenes[i].originalScene == originalScene)
            {
                return replacementScenes[i];
            }
        }

        return null;
    }

    public void TriggerStartEvents(SceneData scene)
    {
        // Runs the start events in array order.
        for (int i = 0; i < scene.SceneStartEvents.Length; i++)
        {
            scene.SceneStartEvents[i].Run();
        }
    }

    public void TriggerEndEvents(SceneData scene)
    {
        // A null scene or null end-event array is logged and skipped, so ending the tape or
        // playing the next scene still continues.
        if (scene == null)
        {
            Debug.LogError("Failed to TriggerEndEvents: Scene is null");
            return;
        }
        if (scene.SceneEndEvents == null)
        {
            Debug.LogError("Failed to TriggerEndEvents: SceneEventEvents are null: " + scene.name);
            return;
        }

        for (int i = 0; i < scene.SceneEndEvents.Length; i++)
        {
            scene.SceneEndEvents[i].Run();
        }
    }

    public void TriggerStartInteractionEvents(SceneData scene)
    {
        // A null array means the scene has no interaction start events.
        if (scene.StartInteractionEvents == null)
        {
            return;
        }

        for (int i = 0; i < scene.StartInteractionEvents.Length; i++)
        {
            scene.StartInteractionEvents[i].Run();
        }
    }
}
