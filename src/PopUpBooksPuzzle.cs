/*
 * Hooks its handlers to tape events in Initialize and runs two strands of play: answer matching
 * and a monster sequence. When an input's tape event fires it becomes currentInput and the answer
 * override shows the nonsense prompt; every book toggle then looks for a combination of that input
 * whose types exactly match the open books and shows its prompt instead. Separate tape events
 * reset and raise the two counters and check them. The monster events swap idle loops, play attack
 * cutscenes that move the camera to a fixed point facing the monster, and lead to GoodEnd, which
 * saves progress, or BadEnd, which returns to the title; smashing the display case hides the
 * monster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TalmeRa.Dorvodor.SecondGame;

/// <summary>
/// Tallies answers given over tape events and, on the check event, swaps the current tape scene for
/// an Dorvodor, Wooly or partial outcome; also drives the monster cutscenes.
/// </summary>
public class PopUpBooksPuzzle : Resettable
{
    /// <summary>
    /// Each input has the tape event that activates it and a list of book combinations with their
    /// prompts.
    /// </summary>
    public List<PopUpBookInput> inputs = new List<PopUpBookInput>();
    public List<PopUpBook> books = new List<PopUpBook>();

    public GetUpAnswerOverride answerOverride;
    public GetUpPromptData nonsenseGetUpPromptData;
    [HideInInspector]
    public PopUpBookInput currentInput;

    public int dorvodorCounter;
    public int woolyCounter;
    /// <summary>
    /// Threshold that either counter must reach in CheckCounter.
    /// </summary>
    public int requiredCounter;

    public SceneData dorvodorSuccessSceneData;
    public SceneData woolySuccessSceneData;
    public SceneData partialSuccessSceneData;

    public TapeEvent resetBooksTapeEvent;
    public TapeEvent resetCounterTapeEvent;
    public TapeEvent incrementDorvodorTapeEvent;
    public TapeEvent incrementWoolyTapeEvent;

    public TapeEvent checkCounterTapeEvent;
    public TapeEvent goodEndTapeEvent;
    public TapeEvent badEndTapeEvent;

    public BigPopUpBook bigBook;
    public int puzzleIndex;

    [Header("MonsterManda")]
    public Transform monsterCamTarget;
    public Transform cameraCutscenePosition;
    public Transform audioSource;
    public Animator monsterAnimator;
    /// <summary>
    /// Added to the kill clip's length to time the fade; with -3 and an 8 s clip, the fade starts 5
    /// s in.
    /// </summary>
    public float killDurationOffset = -3f;

    public AnimationClip attack1Clip;
    public AnimationClip attack2Clip;
    public AnimationClip attack3Clip;

    public AnimationClip idle1Clip;
    public AnimationClip idle2Clip;
    public AnimationClip idle3Clip;

    public FMODUnity.EventReference idle1Sfx;
    public FMODUnity.EventReference idle2Sfx;
    public FMODUnity.EventReference idle3Sfx;

    public FMODUnity.EventReference attack1Sfx;
    public FMODUnity.EventReference attack2Sfx;
    public FMODUnity.EventReference attack3Sfx;

    public TapeEvent pauseTVTapeEvent;
    public TapeEvent agitate1TapeEvent;
    public TapeEvent agitate2TapeEvent;
    public TapeEvent attackWarnTapeEvent;
    public TapeEvent attackKillTapeEvent;
    public TapeEvent attackLeaveTapeEvent;

    public DisplayCase displayCase;

    /// <summary>
    /// Cleared when a cutscene starts and set once a non-final cutscene resumes the TV; while set,
    /// ForcePauseTV does nothing.
    /// </summary>
    private bool unpauseTV = false;

    /// <summary>
    /// Returns false without subscribing anything if the base initialization fails.
    /// </summary>
    public override bool Initialize()
    {
        if (!base.Initialize())
        {
            return false;
        }

        for (int i = 0; i < inputs.Count; i++)
        {
            // ActivateInput receives the event that fired and uses it to find which input to
            // activate.
            inputs[i].activateOnTapeEvent.AddListener(ActivateInput);
        }

        for (int i = 0; i < books.Count; i++)
        {
            // Every book toggle rechecks the whole shelf against the current input.
            books[i].onToggle += ToggleBook;
        }

        resetBooksTapeEvent.AddListener(ResetBooks);
        resetCounterTapeEvent.AddListener(ResetCounter);
        incrementDorvodorTapeEvent.AddListener(IncrementDorvodorCounter);
        incrementWoolyTapeEvent.AddListener(IncrementWoolyCounter);
        checkCounterTapeEvent.AddListener(CheckCounter);
        goodEndTapeEvent.AddListener(GoodEnd);

        pauseTVTapeEvent.AddListener(ForcePauseTV);
        agitate1TapeEvent.AddListener(Agitate1);
        agitate2TapeEvent.AddListener(Agitate2);
        attackWarnTapeEvent.AddListener(AttackWarn);
        attackKillTapeEvent.AddListener(AttackKill);
        attackLeaveTapeEvent.AddListener(AttackLeave);

        displayCase.onSmash += RemoveMonster;

        return true;
    }

    public void RemoveMonster()
    {
        Debug.Log("Remove monster");
        monsterAnimator.gameObject.SetActive(false);
        AudioManager.StopSFX(idle3Sfx, true);
    }

    /// <summary>
    /// First escalation: stops the idle1 loop and starts the idle2 sound and animation.
    /// </summary>
    public void Agitate1()
    {
        AudioManager.StopSFX(idle1Sfx, true);
        AudioManager.PlaySFX(idle2Sfx, null, audioSource);        
        Singleton<AnimationManager>.Instance.PlayAnimation(idle2Clip);
    }

    /// <summary>
    /// Second escalation: replaces idle2 with idle3.
    /// </summary>
    public void Agitate2()
    {
        AudioManager.StopSFX(idle2Sfx, true);
        AudioManager.PlaySFX(idle3Sfx, null, audioSource);
        Singleton<AnimationManager>.Instance.PlayAnimation(idle3Clip);
    }

    public void ForcePauseTV()
    {
        if (unpauseTV)
            return;
        
        TV.Instance.ForcePauseTV(false);
    }

    /// <summary>
    /// Shows the monster, then plays the warning cutscene and returns to the idle1 sound.
    /// </summary>
    public void AttackWarn()
    {
        monsterAnimator.gameObject.SetActive(true);
        StartCoroutine(attackWarnCor());
    }

    private IEnumerator attackWarnCor()
    {
        AudioManager.PlaySFX(attack1Sfx, null, audioSource);
        yield return StartCoroutine(PlayCutscene(attack1Clip));
        AudioManager.PlaySFX(idle1Sfx, null, audioSource);
    }

    /// <summary>
    /// Final attack: endScene keeps the camera on the monster and leaves the TV paused.
    /// </summary>
    public void AttackKill()
    {
        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        AudioManager.StopSFX(idle3Sfx, false);
        AudioManager.PlaySFX(attack2Sfx, null, audioSource);
        Coroutine cutscene = StartCoroutine(PlayCutscene(attack2Clip, null, true));

        // Re-disables movement every frame in case anything turns it back on before the fade.
        IEnumerator killECtr()
        {
            float duration = attack2Clip.length + killDurationOffset;
            while (duration > 0)
            {
                if (Singleton<PlayerInputController>.Instance.movementEnabled)
                {
                    Singleton<PlayerInputController>.Instance.ToggleMovement(false);
                }
                duration -= Time.deltaTime;
                yield return null;
            }
            // Fades to black with zero time and waits for it before stopping the cutscene and
            // running BadEnd.
            var fade = Singleton<PlayerCamera>.Instance.Fade(fadeIn: false, time: 0f, fadeColor: Color.black);
            yield return fade;
            StopCoroutine(cutscene);
            BadEnd();
        }
        StartCoroutine(killECtr()); 
    }

    public void AttackLeave()
    {
        StartCoroutine(attackLeaveCor());
    }

    private IEnumerator attackLeaveCor()
    {
        AudioManager.StopSFX(idle3Sfx, false);
        AudioManager.PlaySFX(attack3Sfx, null, audioSource);
        yield return StartCoroutine(PlayCutscene(attack3Clip));
        AudioManager.PlaySFX(idle3Sfx, null, audioSource);
    }

    /// <summary>
    /// Hides the pause button and cursor, plays the clip, then for its length (3 s less unless
    /// endScene) moves the camera to cameraCutscenePosition over 0.2 s while aiming it at
    /// monsterCamTarget; a 6 s clip thus holds for about 3 s.
    /// </summary>
    private IEnumerator PlayCutscene(AnimationClip clip, Action onComplete = null, bool endScene = false)
    {
        this.unpauseTV = false;
        Singleton<PlayerCamera>.Instance.DisplayPauseButton(false);
        Singleton<CursorManager>.Instance.SetCursorVisible(false);
        Singleton<AnimationManager>.Instance.PlayAnimation(clip);
        yield return new WaitForSeconds(0.1f);
        Camera Cam = Singleton<PlayerCamera>.Instance.Cam;
        float duration = clip.length;
        if (!endScene)
        {
            duration = duration - 3f;
        }
        
        float zoomDuration = 0;
        float totalZoomDuration = 0.2f;
        Vector3 startPos = Cam.transform.position;
        Quaternion startRot = Cam.transform.rotation;
        Vector3 targetPos = cameraCutscenePosition.position;

        float percentage = 0f;

        while (duration > 0)
        {
            zoomDuration += Time.deltaTime;
            duration -= Time.deltaTime;
            // Recomputed every frame because the camera moves while it aims.
            Quaternion targetRot = Quaternion.LookRotation(monsterCamTarget.position - Cam.transform.position, Vector3.up);
            percentage = Mathf.Clamp(zoomDuration / totalZoomDuration, 0f, 1f);
            Cam.transform.position = Vector3.Lerp(startPos, targetPos, percentage);
            Cam.transform.rotation = Quaternion.Lerp(startRot, targetRot, percentage);
            yield return null;
        }

        // Resumes the TV, then eases the camera back from the cutscene point to where it started
        // over 0.2 s.
        if (!endScene)
        {
            TV.Instance.ForceUnPauseTV();
            unpauseTV = true;
            percentage = 0f;
            zoomDuration = 0f;
            while (percentage < 1)
            {
                zoomDuration += Time.deltaTime;
                Quaternion targetRot = Quaternion.LookRotation(monsterCamTarget.position - Cam.transform.position, Vector3.up);
                percentage = Mathf.Clamp(zoomDuration / totalZoomDuration, 0f, 1f);
                Cam.transform.position = Vector3.Lerp(targetPos, startPos, percentage);
                Cam.transform.rotation = Quaternion.Lerp(targetRot, startRot, percentage);
                yield return null;
            }
        }

        TV.Instance.EnablePauseButton();
        onComplete?.Invoke();
    }

    /// <summary>
    /// Shows the big book and hides the small ones, shows chairs, unlocks an achievement, sets up
    /// the poster, writes several save flags, marks this puzzle solved by puzzleIndex, saves, and
    /// plays the third idle animation.
    /// </summary>
    public void GoodEnd()
    {
        Debug.Log("Good End");
        if(BrokenPiggyBank.Instance != null)
            BrokenPiggyBank.Instance.gameObject.SetActive(true);
        bigBook.gameObject.SetActive(true);
        for (int i = 0; i < books.Count; i++)
        {
            books[i].gameObject.SetActive(false);
        }
        Singleton<FurnitureManager>.Instance.SetLongTableChairsVisible(true);
        if (DorvodorSteamworks.Instance != null)
        {
            DorvodorSteamworks.Instance.UnlockAchievement("POPUP_ACHIEVEMENT_1_6");
        }

        Singleton<GameManager>.Instance.barcodePoster.SetupTearablePoster();
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.ReleaseWoolyTape, true);
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.HasHammer, true);
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.BrokenPiggyBank, true);
        // Both tape indices are reset to 0 before the save.
        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolvedTapeIndex = 0;
        Singleton<SaveManager>.Instance.Data.PreviousPuzzleSolvedTapeIndex = 0;
        Singleton<SaveManager>.Instance.Data.CurrentPuzzleSolved = true;
        Singleton<SaveManager>.Instance.Data.AddSolvedPuzzle(Singleton<PuzzleManager>.Instance.Puzzles[puzzleIndex].Name);
        Singleton<SaveManager>.Instance.Save(true);
        Singleton<AnimationManager>.Instance.PlayAnimation(idle3Clip);
    }

    /// <summary>
    /// Marks the current tape watched, saves watched videos and the ending flag, then loads the
    /// title.
    /// </summary>
    public void BadEnd()
    {
        Debug.Log("Bad End");
        if (DorvodorSteamworks.Instance != null)
        {
            DorvodorSteamworks.Instance.UnlockAchievement("POPUP_ENDING_ACHIEVEMENT_1_11");
        }
        TV.Instance.CurrentTape.SetTapeAsWatched();
        
        Singleton<VideoManager>.Instance.SaveWatchedVideos();
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.PopUpEndingObtained, true);
        Singleton<SaveManager>.Instance.Save(true);
        Singleton<SceneLoadManager>.Instance.GoToTitle();
    }

    /// <summary>
    /// Dorvodor is tested before Wooly, so if both reach requiredCounter the Dorvodor scene wins; with
    /// neither reached and no Dorvodor answers, the scene is left unchanged.
    /// </summary>
    public void CheckCounter()
    {
        if (dorvodorCounter >= requiredCounter)
        {
            TV.Instance.CurrentTape.ReplaceCurrentScene(dorvodorSuccessSceneData);
            return;
        }

        if (woolyCounter >= requiredCounter)
        {
            TV.Instance.CurrentTape.ReplaceCurrentScene(woolySuccessSceneData);
            return;
        }

        // For example, with requiredCounter 3, one Dorvodor and two Wooly answers give the partial
        // scene.
        if (dorvodorCounter > 0)
        {
            TV.Instance.CurrentTape.ReplaceCurrentScene(partialSuccessSceneData);
            return;
        }
    }

    public void IncrementWoolyCounter()
    {
        woolyCounter++;
        Debug.Log("Wooly: " + woolyCounter);
    }

    public void IncrementDorvodorCounter()
    {
        dorvodorCounter++;
        Debug.Log("Dorvodor: " + dorvodorCounter);
    }

    /// <summary>
    /// Activates the first input whose event matches; an unmatched event changes nothing.
    /// </summary>
    public void ActivateInput(TapeEvent tapeEvent)
    {
        for (int i = 0; i < inputs.Count; i++)
        {
            if (inputs[i].activateOnTapeEvent == tapeEvent)
            {
                answerOverride.SetActive(true);
                answerOverride.SetPromptData(nonsenseGetUpPromptData);
                currentInput = inputs[i];
                
                return;
            }
        }
    }


    public void ResetCounter()
    {
        dorvodorCounter = 0;
        woolyCounter = 0;
    }

    /// <summary>
    /// Clears the active input, hides the override and closes every book.
    /// </summary>
    public void ResetBooks()
    {
        currentInput = null;
        answerOverride.SetActive(false);
        answerOverride.SetPromptData(nonsenseGetUpPromptData);

        for (int i = 0; i < books.Count; i++)
        {
            books[i].Close();
        }
    }

    /// <summary>
    /// Ignores its arguments and reads every book's isOpen: a combination matches only if every
    /// open book's type is in its types and every book of a listed type is open. With types A and
    /// B, open A and B books and a closed C match, but opening C as well breaks the match; the
    /// first match wins.
    /// </summary>
    public void ToggleBook(PopUpBook book, bool state)
    {
        PopUpBookCombination combination = null;

        if (currentInput == null)
        {
            // With no input active the nonsense prompt is shown.
            Debug.LogWarning("Current Input is null: " + gameObject.name, gameObject);
        }
        else
        {
            for (int i = 0; i < currentInput.combinations.Count; i++)
            {
                combination = currentInput.combinations[i];

                for (int j = 0; j < books.Count; j++)
                {
                    if ((!currentInput.combinations[i].types.Contains(books[j].type) && books[j].isOpen) || (currentInput.combinations[i].types.Contains(books[j].type) && !books[j].isOpen))
                    {
                        combination = null;
                        break;
                    }
                }

                if (combination != null)
                {
                    break;
                }
            }
        }

        if (combination != null)
        {
            Debug.Log("Combination found: " + combination.promptData);
            answerOverride.SetPromptData(combination.promptData);
        }
        else
        {
            answerOverride.SetPromptData(nonsenseGetUpPromptData);
        }
    }
}
