/*
 * Drives a puzzle block with several sides. Each child EmblemActivity reports its solution checks,
 * and the block records matching sides in its solutions list, completing a solution once all of
 * its sides are solved and the solution is enabled. A completion hands out a key, reveals a secret
 * tape, or, the first time only, rewards an episode tape chosen from save flags and saves the
 * game. Tape events wired in Initialize turn side interaction on and off, enable single solutions,
 * and stage the frying pan, red herrings, nightlight and light flicker. Rewards arrive after a
 * coroutine delay, and the episode 6 reward queues a cutscene.
 */
using System.Collections;
using System.Collections.Generic;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;


public class WoodenActivityBlock : Resettable
{
    static WoodenActivityBlock instance;
    /// <summary>
    /// Found with FindObjectOfType on first use and cached. A destroyed instance compares equal to
    /// null in Unity, so it is looked up again.
    /// </summary>
    public static WoodenActivityBlock Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<WoodenActivityBlock>();
            }
            return instance;
        }
    }

    [System.Serializable]
    public class ActivitySolutionSide
    {
		public EmblemActivity activity;
        public int solutionIndex;
        public bool solved;
	}

    [System.Serializable]
	public class SolutionInfo
	{
        public List<ActivitySolutionSide> sidesToComplete = new List<ActivitySolutionSide>();
        public FMODUnity.EventReference onCompleteSfx;

        public bool triggered;

        public TapeEvent enableTapeEvent;

        public bool _enabled;
        /// <summary>
        /// True after Enable runs, or always when there is no enableTapeEvent.
        /// </summary>
        public bool enabled
        {
            get { return _enabled || enableTapeEvent == null; }
        }

        /// <summary>
        /// Unlocked through DorvodorSteamworks when the reward appears; an empty or null name skips
        /// it.
        /// </summary>
        public string achievement;

        public void Enable()
        {
            _enabled = true;
        }
    }

    public float tapeThrowDelay = 2;


    public List<SolutionInfo> solutions = new List<SolutionInfo>();

    [HideInInspector]
    public List<EmblemActivity> sides = new List<EmblemActivity>();

    public bool zoomInOnSides = false;

    public FMODUnity.EventReference solveAnySideSfx;

    /// <summary>
    /// Together these throttle solveAnySideSfx to once per 3 seconds of level time.
    /// </summary>
    private float timeOfLastSolve;
    private float solveSfxDelay = 3f;

    public HoldableObject episode3Tape;
    public HoldableObject episode6Tape;

	public Transform secretTapeHolder;

    public HoldableObject key;

    public Transform keyPosition;

    public Rigidbody secretCover;
    public float secretCoverForce = 10f;

    public List<TapeEvent> enableTapeEvents = new List<TapeEvent>();
    public List<TapeEvent> disableTapeEvents = new List<TapeEvent>();

    private List<TapeEvent> triggeredEnableTapeEvents = new List<TapeEvent>();
    private List<TapeEvent> triggeredDisableTapeEvents = new List<TapeEvent>();

    public TapeEvent fryingPanTapeEvent;
	public TapeEvent hideFryingPanTapeEvent;
	public HoldableObject fryingPan;

    /// <summary>
    /// Positions in the solutions list, not side solution indices; Complete compares its list index
    /// against these.
    /// </summary>
    public int secretTapeSolutionIndex = 2;

    public int keySolutionIndex = 3;

	public int puzzleIndex;

    public List<TapeEvent> tapeEndEvents = new List<TapeEvent>();

    /// <summary>
    /// The tape sitting in the TV when the episode 6 reward was given; PlayCutsceneAfterTape locks
    /// it and makes it disappear.
    /// </summary>
    HoldableObject rewardedTape;

    public Animator animator;

    public AudioCutseneData houseFireCutscene;

    public AudioCutseneData radioCutscene;

    /// <summary>
    /// Set once the radio cutscene starts, so it isn't played again while set.
    /// </summary>
    bool firstSolve;

    public GameObject fryingPanRedHerrings;

    public GameObject nightLightRedHerrings;

    public TapeEvent showFryingPanRedHerringsTapeEvent;
    public TapeEvent showNightlightRedHerringsTapeEvent;

    public TapeEvent hideFryingPanRedHerringsTapeEvent;
    public TapeEvent hideNightlightRedHerringsTapeEvent;

    public AnimationClip lightFlickerClip;
    public TapeEvent lightFlickerTapeEvent;

    public HoldableObject nightlight;

    public GameObject lights;

    public FMODUnity.EventReference lightsOffSfx;

    public FMODUnity.EventReference lightsOnSfx;

    public FMODUnity.EventReference pickUpNightlightSfx;

    public FMODUnity.EventReference resetNightlightSfx;

    public TapeEvent resetNightlightTapeEvent;

	/// <summary>
	/// Runs only when the base Initialize succeeds. It collects the child sides and subscribes to
	/// their zoom and solution callbacks. Sides start non-interactable unless the current puzzle
	/// lists this block among its items.
	/// </summary>
	public override bool Initialize()
    {
        if (!base.Initialize()) {
            return false;
        }
        sides = new List<EmblemActivity>(GetComponentsInChildren<EmblemActivity>());
        for(int i = 0; i < sides.Count; i ++)
        {
            sides[i].Setup();
            sides[i].onZoomInStart += StartZoom;
            sides[i].onZoomInEnd += FocusInteractable;
            sides[i].onZoomOutStart += StartZoom;
            sides[i].onZoomOutEnd += UnfocusInteractable;
            sides[i].onCheckSolution += SetSolutionSolved;
        }
        // In this order the final state is the one set by SetAllSidesInteractable(false).
        UnfocusInteractable();
        SetAllSidesInteractable(false);
        if(Singleton<PuzzleManager>.Instance.CurrentPuzzle != null)
        {
            foreach(PuzzleItem item in Singleton<PuzzleManager>.Instance.CurrentPuzzle.PuzzleItems)
            {
                if(item.Item == this)
                {
                    SetAllSidesInteractable(true);
                }
            }
        }
       
        for (int i = 0; i < enableTapeEvents.Count; i++)
        {
            // Declared inside the loop so each closure captures its own event rather than one
            // shared variable. The triggered lists make each event act only on its first firing.
            TapeEvent tapeEvent = enableTapeEvents[i];
            tapeEvent.AddListener(delegate () {
                if(triggeredEnableTapeEvents.Contains(tapeEvent))
                {
                    return;
                }
                SetAllSidesInteractable(true);
                triggeredEnableTapeEvents.Add(tapeEvent);
            });
        }

        for(int i = 0; i < disableTapeEvents.Count; i ++)
        {
            TapeEvent tapeEvent = disableTapeEvents[i];
            tapeEvent.AddListener(delegate () {
                if (triggeredDisableTapeEvents.Contains(tapeEvent))
                {
                    return;
                }
                SetAllSidesInteractable(false);
                triggeredDisableTapeEvents.Add(tapeEvent);
            });
        }


        // Solutions with a gating event become enabled when it fires; nothing in this class clears
        // the flag afterwards.
        for(int i = 0; i < solutions.Count; i ++)
        {
            if(solutions[i].enableTapeEvent != null)
            {
                solutions[i].enableTapeEvent.AddListener(solutions[i].Enable);
            }
        }


        fryingPanTapeEvent.AddListener(SpawnFryingPan);
        hideFryingPanTapeEvent.AddListener(HideFryingPan);


        showFryingPanRedHerringsTapeEvent.AddListener(delegate () {
            ShowFryingPanProps(true);
        });
        showNightlightRedHerringsTapeEvent.AddListener(delegate () {
            ShowNightlightProps(true);
        });

        hideFryingPanRedHerringsTapeEvent.AddListener(delegate () {
            ShowFryingPanProps(false);
        });
        hideNightlightRedHerringsTapeEvent.AddListener(delegate () {
            ShowNightlightProps(false);
        });

        lightFlickerTapeEvent.AddListener(FlickerLights);

        // The key starts unclickable until GiveKey turns it on.
        key.Clickable.SetClickable(false, true);

        resetNightlightTapeEvent.AddListener(ResetNightlightSfx);

        return true;
    }

    public void ResetNightlightSfx()
    {
        AudioManager.PlaySFX(resetNightlightSfx, null);
    }

    void ShowFryingPanProps(bool state)
    {
        fryingPanRedHerrings.SetActive(state);
    }

    /// <summary>
    /// Acts only while the lights are on. It plays the off sound, then deactivates the lights in
    /// the callback passed with the flicker clip.
    /// </summary>
    void FlickerLights()
    {
        if (lights.activeSelf)
        {
            AudioManager.PlaySFX(lightsOffSfx, null);
            Singleton<AnimationManager>.Instance.PlayAnimation(lightFlickerClip, delegate {
                lights.SetActive(false);
            });
        }
    }

    /// <summary>
    /// The nightlight is respawned and made kinematic in both cases. Hiding the props also turns
    /// the lights back on and plays their sound.
    /// </summary>
    void ShowNightlightProps(bool state)
    {
        nightlight.Respawn();
        nightlight.HeldObjRigidbody.isKinematic = true;
        nightLightRedHerrings.SetActive(state);
        if (!state)
        {
            lights.SetActive(true);
            AudioManager.PlaySFX(lightsOnSfx, null);
        }

        else
        {
            // This handler is added every time the props are shown, while onPickUpOneShot is
            // cleared after one pickup.
            nightlight.onPickUpOneShot += delegate {
                AudioManager.PlaySFX(pickUpNightlightSfx, null, nightlight.transform);
            };
        }
    }

    /// <summary>
    /// Sides are locked during the zoom transition; the matching end callback sets their final
    /// state.
    /// </summary>
    void StartZoom(InteractableObject interactableObject)
    {
        SetAllSidesInteractable(false);
    }

    void FocusInteractable(InteractableObject interactableObject)
    {
        // The first SetClickable argument is true only for the side being zoomed into.
        for(int i = 0; i < sides.Count; i ++)
        {
            sides[i].SetClickable(sides[i] == interactableObject, false);
        }
    }

    void UnfocusInteractable()
    {
        UnfocusInteractable(null);
    }

    /// <summary>
    /// The argument is ignored; every side gets the same state from zoomInOnSides.
    /// </summary>
    void UnfocusInteractable(InteractableObject interactableObject)
    {
        for (int i = 0; i < sides.Count; i++)
        {
            sides[i].SetClickable(!zoomInOnSides, zoomInOnSides);
        }
    }

    public void SetSideInteractable(EmblemActivity side, bool enabled)
    {
        side.SetClickable(false, enabled);
    }

    public void SetAllSidesInteractable(bool enabled)
    {
        for(int i = 0; i < sides.Count; i ++)
        {
            sides[i].SetClickable(false, enabled);
        }
    }

    /// <summary>
    /// Called by a side each time it checks a solution. The reported index is matched against every
    /// untriggered SolutionInfo, and each matching side takes the solved value, so an unsolved
    /// report can undo earlier progress.
    /// </summary>
    void SetSolutionSolved(EmblemActivity activity, EmblemActivitySolution solution, bool solved)
    {
        // Counts completions in this call to stagger reward delays. Two solutions finishing
        // together wait 1× and 2× tapeThrowDelay, which is 2 s and 4 s with the default.
        int solutionsQueued = 0;

        // Example: solves at 10 s and 12 s of level time play the sound once. A solve at 13.5 s
        // plays it again, since 13.5 − 10 > 3.
        if(solved && Time.timeSinceLevelLoad - timeOfLastSolve > solveSfxDelay)
        {
            AudioManager.PlaySFX(solveAnySideSfx, null, transform);
            timeOfLastSolve = Time.timeSinceLevelLoad;
        }

        for(int i = 0; i < solutions.Count; i ++)
        {
            if (!solutions[i].triggered)
            {
                for (int j = 0; j < solutions[i].sidesToComplete.Count; j++)
                {
                    if (solutions[i].sidesToComplete[j].activity == activity
                     && solution.solutionIndex == (solutions[i].sidesToComplete[j].solutionIndex))
                    {
                        solutions[i].sidesToComplete[j].solved = solved;

                        if (!firstSolve && solved && solutions[i].enabled)
                        {
                            // Only the first two solutions can start the radio cutscene, and only
                            // while the toy ending save flag is unset.
                            if (i == 0 || i == 1)
                            {
                                if (!Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.ToyEndingObtained))
                                {
                                    firstSolve = true;
                                    Singleton<CutsceneManager>.Instance.PlayAudioCutscene(radioCutscene);
                                }
                            }
                        }

                        if (solved)
                        {
                            // Checked only on a solved report, since an unsolved one can't finish
                            // a solution.
                            bool allSidesSolved = true;
                            for (int k = 0; k < solutions[i].sidesToComplete.Count; k++)
                            {
                                if (!solutions[i].sidesToComplete[k].solved)
                                {
                                    allSidesSolved = false;
                                }
                            }
                            if (allSidesSolved)
                            {
                                // An all-solved but not enabled solution stays untriggered, so a
                                // later report after it is enabled can still complete it.
                                if (!solutions[i].enabled)
                                {
                                    Debug.Log("Failed to solve block activity: solution not enabled");
                                    break;
                                }
                                solutionsQueued++;
                                Complete(solutions[i], solutionsQueued, i);

                                // Marked after Complete so later reports skip this solution; the
                                // break below still leaves the outer loop checking the other
                                // solutions.
                                solutions[i].triggered = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the reward from the solution's list position. keySolutionIndex gives the key;
    /// secretTapeSolutionIndex spawns the secret tape once. Any other position grants an episode
    /// tape only while SolvedActivityBlock is unset.
    /// </summary>
    void Complete(SolutionInfo solution, int solutionsSolved, int solutionIndex)
    {
        System.Action actionOnComplete = null;

        // The key path returns early, so it waits only tapeThrowDelay and changes no save data.
        if(solutionIndex == keySolutionIndex)
        {
            StartCoroutine(GiveKey(solution, tapeThrowDelay));
            return;
        }

        HoldableObject tape = null;
        if (solutionIndex == secretTapeSolutionIndex)
        {
            // If TapeManager already holds a secret tape, tape stays null and no reward coroutine
            // starts.
            if (Singleton<TapeManager>.Instance.blockSecretTape == null)
            {
                tape = Singleton<TapeManager>.Instance.GetBlockSecretTape(true);
                // Physics off and parented to the holder, so the tape stays there until the
                // delayed action pushes the cover off.
                tape.TogglePhysics(false, false);
                tape.transform.parent = secretTapeHolder;
                tape.transform.position = secretTapeHolder.position;
                tape.transform.rotation = secretTapeHolder.rotation;
                
                actionOnComplete = delegate {
                	secretCover.isKinematic = false;
                    // VelocityChange ignores mass, so the cover gets a speed of secretCoverForce
                    // along its negative forward axis.
                    secretCover.AddForce(-secretCover.transform.forward * secretCoverForce, ForceMode.VelocityChange);
                    animator.SetTrigger("secret");
                };
                //instanciate tape, assign it to blockSecretTape, respawn it in the secret tape holder, set parent, turn off physics.
                //on complete, turn on physics and lift the cover.
            }
        }
        
        else if(!Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.SolvedActivityBlock))
        {
            // Episode 6 needs all three flags; if any is missing, episode 3 is given.
            if (Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.CompletedTrainSet)
                && Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.CompletedPiggyBank)
                && Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.ToyEndingObtained))
            {
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 1;
                tape = episode6Tape;
                actionOnComplete = delegate
                {
					animator.SetTrigger("ep6");
                };
                TV.Instance.SetPositionCentered(true, true);
            }
            else
            {
                Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
                tape = episode3Tape;
                actionOnComplete = delegate
                {
					animator.SetTrigger("ep3");
                };
            }

			// PreviousPuzzleSolvedTapeIndex is 0 after the piggy bank puzzle and 1 otherwise.
			if (Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.LastPuzzleWasPiggy))
			{
				Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
			}
			else
			{
				Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 1;
			}

			// Once this flag is saved, every later completion that isn't the key or secret tape
			// takes the already-solved branch.
			Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.SolvedActivityBlock, true);
			Singleton<SaveManager>.Instance.Data.CurrentPuzzle = Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name;
			Singleton<SaveManager>.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name);
			Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].isActive = true;
			Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;

			Singleton<SaveManager>.Instance.Save(true);


		}
        else
        {
            Debug.Log("Activity block already solved. Cannot solve again.");
        }
        if (tape != null)
        {
            // Only the episode 6 tape queues the house fire cutscene.
            bool playCutsceneAfterTapeEnds = tape == episode6Tape;
            StartCoroutine(CompleteSolution(solution, tape, tapeThrowDelay * solutionsSolved, playCutsceneAfterTapeEnds, actionOnComplete));
        }
    }

    /// <summary>
    /// After the delay, shows the key clickable with physics off. It also adds a respawn handler
    /// that returns the key to keyPosition and makes it kinematic.
    /// </summary>
    IEnumerator GiveKey(SolutionInfo solution, float delay)
    {
        yield return new WaitForSeconds(delay);

        key.gameObject.SetActive(true);
        key.Clickable.SetClickable(true, true);
        key.TogglePhysics(false, false);

        animator.SetTrigger("key");

        key.onRespawn += delegate {
            key.transform.position = keyPosition.transform.position;
            key.transform.rotation = keyPosition.transform.rotation;

            key.HeldObjRigidbody.isKinematic = true;
        };

        AudioManager.PlaySFX(solution.onCompleteSfx, null, transform);
    }

    /// <summary>
    /// After the delay, runs the optional reveal action, plays the completion sound and shows the
    /// tape as kinematic. It unlocks the named achievement only when the Steamworks singleton
    /// exists.
    /// </summary>
    IEnumerator CompleteSolution(SolutionInfo solution, HoldableObject tape, float delay, bool playCutscene = false, System.Action action = null)
    {
        yield return new WaitForSeconds(delay);

        if(action != null)
        {
            action();
        }

        AudioManager.PlaySFX(solution.onCompleteSfx, null, transform);
        tape.gameObject.SetActive(true);
        tape.HeldObjRigidbody.isKinematic = true;
        if(!string.IsNullOrEmpty(solution.achievement))
        {
            if (DorvodorSteamworks.Instance != null)
            {
                DorvodorSteamworks.Instance.UnlockAchievement(solution.achievement);
            }
        }
		if (playCutscene)
		{
			if (TV.Instance.CurrentTape == null)
			{
				/// missed the tape
				/// so play the cutscene after this interactable is closed
				if (Singleton<PlayerInputController>.Instance.CurrentInteractable != null)
				{
					Singleton<PlayerInputController>.Instance.CurrentInteractable.onZoomOutEndOneShot += delegate (InteractableObject interactable) {
						Singleton<CutsceneManager>.Instance.PlayAudioCutscene(houseFireCutscene);
					};

                    // Requested right after subscribing, so the one-shot handler runs as this
                    // interactable finishes zooming out.
                    Singleton<PlayerInputController>.Instance.CurrentInteractable.BackButtonClicked();


                }
                else
				{
					Singleton<CutsceneManager>.Instance.PlayAudioCutscene(houseFireCutscene);
				}
                
			}
			else
			{
				/// wait for the episode 6 tape to end
				rewardedTape = TV.Instance.CurrentTape.GetComponent<HoldableObject>();
				// Every tape end event gets the listener. PlayCutsceneAfterTape removes all of
				// them on its first call, so the cutscene is queued once.
				for (int i = 0; i < tapeEndEvents.Count; i++)
				{
					tapeEndEvents[i].AddListener(PlayCutsceneAfterTape);
				}
			}
		}
	}

	void PlayCutsceneAfterTape()
	{
		for (int i = 0; i < tapeEndEvents.Count; i++)
		{
			tapeEndEvents[i].RemoveListener(PlayCutsceneAfterTape);
		}
		// The rewarded tape can no longer be picked up or clicked before the cutscene hands it to
		// Disappear(3f).
		rewardedTape.canPickUp = false;
		rewardedTape.Clickable.SetClickable(false, false);
		System.Action<InteractableObject> playCutscene = delegate (InteractableObject interactable) {
			Singleton<CutsceneManager>.Instance.PlayAudioCutscene(houseFireCutscene);
			rewardedTape.Disappear(3f);
		};
		// The cutscene waits for a focused interactable to zoom out, or plays at once without one.
		if (Singleton<PlayerInputController>.Instance.CurrentInteractable != null)
		{
			Singleton<PlayerInputController>.Instance.CurrentInteractable.onZoomOutEndOneShot += playCutscene;
		}
		else
		{
			playCutscene(null);
		}
	}

	void SpawnFryingPan()
	{
		StartCoroutine(SpawnFryingPanRoutine());
	}

	void HideFryingPan()
	{
		// Only allows dropping again; the pan stays active.
		fryingPan.canDrop = true;
    }

    /// <summary>
    /// Alternates Fade(false) and Fade(true) twice, waiting 0.025 s, 0.25 s and 0.15 s, before the
    /// pan is activated and placed in the player's hand.
    /// </summary>
    IEnumerator SpawnFryingPanRoutine()
    {
        Singleton<PlayerCamera>.Instance.Fade(false, 0.01f, Color.black);
        yield return new WaitForSeconds(0.025f);
        Singleton<PlayerCamera>.Instance.Fade(true, 0.01f, Color.black);

        yield return new WaitForSeconds(0.25f);

        Singleton<PlayerCamera>.Instance.Fade(false, 0.01f, Color.black);
        yield return new WaitForSeconds(0.15f);
        Singleton<PlayerCamera>.Instance.Fade(true, 0.01f, Color.black);

        fryingPan.gameObject.SetActive(true);
        // canDrop stays false until hideFryingPanTapeEvent runs HideFryingPan.
        fryingPan.canDrop = false;
        Singleton<PlayerInputController>.Instance.PutHoldableObjectIntoPlayersHand(fryingPan, true);

        // After the next TV zoom-out, the TV's clickable is turned back on.
        TV.Instance.onZoomOutEndOneShot += delegate (InteractableObject interactable) {
            TV.Instance.InteractClickable.SetClickable(true, false);
        };
    }
}
