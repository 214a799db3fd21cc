/*
 * Runs a frog that the player dissects to solve a puzzle. When the player zooms in while owning or
 * holding a scalpel, the frog opens, the camera zooms out and a scene plays on the TV tape. Tape
 * events then decide which organ set sits inside, and a pulled-out heart, seen through its
 * socket's released flag, plays the death animation. Initialize wires the tape listeners and
 * collects the child sockets. A later swap tape event waits for zoom-out, plays a cutscene, swaps
 * the tape and writes the solved puzzle to the save data. The flags isCutOpen and playTapeOnOpen
 * decide whether a zoom-in plays the tape or makes the insides clickable.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using System.Collections.Generic;

public class Frog : InteractableObject
{
    /// <summary>
    /// cutToTVDelay is the number of seconds PlayTape waits after the frog opens before it zooms
    /// out toward the TV.
    /// </summary>
    [Header("Frog")]

    public float cutToTVDelay = 2;

    /// <summary>
    /// Set to true in ZoomInFinished once the scalpel is accepted; ResetOrgans does not clear it,
    /// so the frog stays open across resets.
    /// </summary>
    public bool isCutOpen = false;

    /// <summary>
    /// One-shot flag: ZoomInFinished clears it when it starts PlayTape, and ResetOrgans sets it
    /// again so the next zoom-in replays the tape.
    /// </summary>
    public bool playTapeOnOpen = true;

    public GameObject container;
    public GameObject scalpel;
    public GameObject cover;

    /// <summary>
    /// Scene that the TV's current tape plays once the zoom-in started by PlayTape ends.
    /// </summary>
    public SceneData sceneDataOnCutOpen;

    public SceneData sceneDataOnCompleteCounter;

    public int defaultOrganSetIndex = 0;

    /// <summary>
    /// Each set lists the tape events that enable it; EnableOrganSet treats the last entry as the
    /// set that shows the heart.
    /// </summary>
    public List<OrganSet> organSets;

    /// <summary>
    /// Update watches this socket's released flag to trigger death, and CompleteCoroutine hides its
    /// organ.
    /// </summary>
    public FrogOrganSocket heartSocket;

    public TapeComponent swapTape;

    public TapeEvent swapTapeEvent;
    /// <summary>
    /// Fires ResetOrgans.
    /// </summary>
    public TapeEvent resetFrogTapeEvent;
    /// <summary>
    /// Fires SetFrogVisible.
    /// </summary>
    public TapeEvent enabledFrogTapeEvent;

    public List<TapeEvent> resetCounterEvents = new List<TapeEvent>();
    public List<TapeEvent> incrementCounterEvents = new List<TapeEvent>();

    /// <summary>
    /// Incremented by any event in incrementCounterEvents and zeroed by any in resetCounterEvents;
    /// in this class its value is only logged.
    /// </summary>
    int correctInputCounter = 0;

    /// <summary>
    /// Filled in Initialize from every FrogOrganSocket under this object, inactive ones included.
    /// </summary>
    [HideInInspector]
    public List<FrogOrganSocket> sockets = new List<FrogOrganSocket>();

    public TapeComponent previousTape;
    /// <summary>
    /// Index into PuzzleManager's Puzzles; that puzzle's name is recorded as solved in
    /// CompleteCoroutine.
    /// </summary>
    public int puzzleIndex = 0;


    public EventReference openFrogSfx;
    public EventReference croakSfx;
    public EventReference dieSfx;

    public AudioCutseneData monsterSightingCutscene;

    /// <summary>
    /// Returns false without wiring anything if the base initialization fails. Otherwise the
    /// insides start unclickable until the frog is cut open.
    /// </summary>
    public override bool Initialize()
    {
        if(!base.Initialize())
            return false;

        SetupTapeEvents();

        sockets = new List<FrogOrganSocket>(GetComponentsInChildren<FrogOrganSocket>(true));

        SetInsidesClickable(false);

        return true;
    }

    [Header("Animation")]
    public SkinnedMeshRenderer meshRenderer;
    public Animator animator;

    /// <summary>
    /// Latch so the death sound and the Die trigger fire only once.
    /// </summary>
    bool dead = false;

    /// <summary>
    /// Polls the heart socket each frame; the croak loop is stopped before the death sound plays.
    /// </summary>
    void Update()
    {
        if(!dead && heartSocket.released)
        {
            dead = true;
            AudioManager.StopSFX(croakSfx, false);
            AudioManager.PlaySFX(dieSfx, null, transform);
            animator.SetTrigger("Die");
        }
    }

    void OnDisable()
    {
        AudioManager.StopSFX(croakSfx, false);
    }

    /// <summary>
    /// Subscribes the lambdas and methods below to the inspector-assigned tape events; called from
    /// Initialize after the base succeeds.
    /// </summary>
    void SetupTapeEvents()
    {
        for (int i = 0; i < resetCounterEvents.Count; i++)
        {
            resetCounterEvents[i].AddListener(() =>
            {
                Debug.Log("Reset counter");
                correctInputCounter = 0;
            });
        }

        for (int i = 0; i < incrementCounterEvents.Count; i++)
        {
            incrementCounterEvents[i].AddListener(() =>
            {
                correctInputCounter++;
                Debug.Log("Counter: " + correctInputCounter);
                // With three increment events, the third firing gives 3 >= 3 and logs; further
                // firings keep counting and keep logging.
                if(correctInputCounter >= incrementCounterEvents.Count)
                {
                    Debug.Log("All organs collected before heart");
                }
            });
        }

        for (int i = 0; i < organSets.Count; i++)
        {
            for (int j = 0; j < organSets[i].enableEvents.Count; j++)
            {
                // EnableOrganSet receives the event that fired, so every set decides from that one
                // event.
                organSets[i].enableEvents[j].AddListener(EnableOrganSet);
            }
        }

        // Complete only subscribes to the next zoom-out; the completion work runs after the player
        // zooms out.
        swapTapeEvent.AddListener(() =>
        {
            Complete();
        });

        resetFrogTapeEvent.AddListener(ResetOrgans);

        enabledFrogTapeEvent.AddListener(SetFrogVisible);
    }

    /// <summary>
    /// Shows the frog's container and croaks, then opens the terrarium. The scalpel is shown only
    /// while the save data lacks HasScalpel.
    /// </summary>
    public void SetFrogVisible()
    {
        container.SetActive(true);

        // Don't show the scalpel if it has already been acquired
        if(!Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.HasScalpel))
            scalpel.SetActive(true);

        AudioManager.PlaySFX(croakSfx, null, transform);

        Terrarium.Instance.Open(true);
    }

    /// <summary>
    /// Leaves only the set at defaultOrganSetIndex active, resets every socket as unclickable and
    /// clears the Heart animator flag.
    /// </summary>
    public void ResetOrgans()
    {
        playTapeOnOpen = true;

        for (int i = 0; i < organSets.Count; i++)
        {
            if(i == defaultOrganSetIndex)
            {
                organSets[i].gameObject.SetActive(true);
            }
            else
            {
                organSets[i].gameObject.SetActive(false);
            }   
        }

        for (int i = 0; i < sockets.Count; i++)
        {
            sockets[i].Reset(false);
        }

        animator.SetBool("Heart", false);
    }

    /// <summary>
    /// Every set whose enableEvents contains the event is activated, and every other set is
    /// deactivated. The Heart bool is written on each pass, so the last pass decides it: with three
    /// sets and an event listed only by set 2, Heart ends true; if only set 1 lists the event, it
    /// ends false.
    /// </summary>
    public void EnableOrganSet(TapeEvent tapeEvent)
    {
        Debug.Log("Enable organs: " + tapeEvent.name);

        for(int i = 0; i < organSets.Count; i++)
        {
            bool enable = organSets[i].enableEvents.Contains(tapeEvent);

            organSets[i].gameObject.SetActive(enable);

            // The single & evaluates both sides; the result is the same as with &&.
            if(i >= organSets.Count - 1 & enable == true)
            {
                animator.SetBool("Heart", true);
            }
            else
            {
                animator.SetBool("Heart", false);
            }
        }
    }



    /// <summary>
    /// Hooks the current interactable's one-shot zoom-out end, so CompleteCoroutine starts on this
    /// frog after the player leaves the view.
    /// </summary>
    public void Complete( )
    {
        Singleton<PlayerInputController>.Instance.CurrentInteractable.onZoomOutEndOneShot += (InteractableObject interactable) =>
        {
            StartCoroutine(CompleteCoroutine());
        };
    }

    /// <summary>
    /// Hides the previous tape and shakes the VCR, then waits for the whole cutscene. After that it
    /// swaps and ejects the tape, stops the frog being clickable, records progress and saves.
    /// </summary>
    private IEnumerator CompleteCoroutine()
    {
        previousTape.gameObject.SetActive(false);

        Singleton<AnimationManager>.Instance.PlayAnimation(TV.Instance.VCRShakeAnimation, null, null);

        yield return Singleton<CutsceneManager>.Instance.PlayAudioCutscene(monsterSightingCutscene);

        TV.Instance.ReplaceCurrentTape(swapTape);
        TV.Instance.EjectTape(true);
        DisableClickable(true);

        // The Steamworks singleton can be absent, so the achievement is unlocked only when an
        // instance exists.
        if(Singleton<DorvodorSteamworks>.Instance != null)
            Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("FROG_ACHIEVEMENT_1_8");

        // Both solved-tape indices are zeroed before the puzzle is marked solved and saved.
        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
        Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;

        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
        Singleton<SaveManager>.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name);
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.CompletedFrog, true);

        // Save runs only after every field above is written, so all of them land in the same save.
        Singleton<SaveManager>.Instance.Save(true);

        heartSocket.organ.gameObject.SetActive(false);
    }

    /// <summary>
    /// Has three outcomes. If the frog is closed and a scalpel is available, it cuts the frog open.
    /// If it is already open, it either replays the tape once after a reset or makes the insides
    /// clickable. If it is closed with no scalpel, only the base handling runs.
    /// </summary>
    public override void ZoomInFinished()
    {
        base.ZoomInFinished();

        if (!isCutOpen)
        {
            // Check if the player already has the scalpel, or can
            // place the currently held scalpel into the save data
            bool canCutOpenFrog = false;
            if (Singleton<SaveManager>.Instance.Data.GetBool(SaveVariables.HasScalpel))
            {
                canCutOpenFrog = true;      
            }
            else
            {
                // The cast gives null unless the held object is a Scalpel, so holding anything
                // else leaves the frog closed.
                Scalpel scalpel = Singleton<PlayerInputController>.Instance.HeldObject as Scalpel;
                if (scalpel != null)
                {
                    // The held scalpel is used up: it is dropped, hidden and stored as HasScalpel,
                    // so later zoom-ins take the first branch.
                    Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
                    scalpel.gameObject.SetActive(false);

                    Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.HasScalpel, true);

                    canCutOpenFrog = true;
                }
            }

            if (canCutOpenFrog)
            {
                isCutOpen = true;

                AudioManager.PlaySFX(openFrogSfx, null, transform);
                animator.SetTrigger("Open");

                cover.SetActive(false);

                // The insides stay unclickable while PlayTape runs; the camera leaves this view
                // during it.
                SetInsidesClickable(false);

                if (playTapeOnOpen == true)
                {
                    playTapeOnOpen = false;
                    StartCoroutine(PlayTape());
                }
                else
                {
                    // The tape is skipped, so the insides become clickable here instead.
                    Debug.LogError("playTapeOnOpen on Frog is false. This will skip playing the video");
                    SetInsidesClickable(true);
                }
            }
        }
        // Checks if the player cut open the frog during this save data
        else if (isCutOpen)
        {
            // After ResetOrgans sets playTapeOnOpen again, the next zoom-in into the open frog
            // plays the tape once more.
            if (playTapeOnOpen == true)
            {
                playTapeOnOpen = false;

                SetInsidesClickable(false);

                StartCoroutine(PlayTape());
            }
            else
            {
                SetInsidesClickable(true);
            }
        }

        // The frog's own click target is turned off while zoomed in, whichever branch ran.
        SetClickable(false, false);
    }


    /// <summary>
    /// Hides the camera buttons and waits cutToTVDelay seconds. It subscribes a flag to this
    /// object's one-shot zoom-out end before calling BackButtonClicked, so the event cannot fire
    /// unseen. It polls once a frame until that flag is set, then makes the TV current.
    /// </summary>
    private IEnumerator PlayTape()
    {
        Singleton<PlayerCamera>.Instance.HideButtons();

        yield return new WaitForSeconds(cutToTVDelay);

        bool zoomedOut = false;

        onZoomOutEndOneShot += (InteractableObject interactableObject) =>
        {
            zoomedOut = true;
        };

        // Zooms the camera out
        BackButtonClicked();

        // Wait until the zoom out is finished
        while (!zoomedOut)
            yield return null;

        // Subscribed before SetAsCurrentInteractable so the scene starts when the TV zoom-in ends,
        // with the pause button enabled.
        TV.Instance.onZoomInEndOneShot += (InteractableObject interactableObject) =>
        {
            TV.Instance.CurrentTape.PlayScene(sceneDataOnCutOpen, false, true);
            TV.Instance.EnablePauseButton();
        };

        TV.Instance.SetAsCurrentInteractable();
    }

    /// <summary>
    /// Every exit from the frog view also disables the sockets; FrogOrganSocket.ReleaseOrgan uses
    /// this to zoom out.
    /// </summary>
    public override void BackButtonClicked()
    {
        base.BackButtonClicked();

        SetInsidesClickable(false);
    }

    public void SetInsidesClickable(bool state)
    {
        for (int i = 0; i < sockets.Count; i++)
        {
            sockets[i].SetClickable(state);
        }
    }

    /// <summary>
    /// The frog is clickable with empty hands or with a scalpel, and unclickable while any other
    /// object is held.
    /// </summary>
    public override void Event_OnHeldItemChanged(HoldableObject heldItem)
    {
        if(heldItem != null)
        {
            if(!(heldItem is Scalpel))
            {
                SetClickable(false, true);
            }
            else
            {
                SetClickable(true, true);
            }
        }
        else
        {
            SetClickable(true, true);
        }
    }
}
