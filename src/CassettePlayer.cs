/*
 * Runs the game's ending when a cassette tape is clicked into the player. Initialize makes the
 * clickable unclickable and hooks OnClick, and OnHeldItemChanged enables clicking only while the
 * held item carries a CassetteTape. A click swaps the held tape for the display tape and starts
 * CompleteWithCredits. That coroutine plays the tape audio, stages props, masks and animators, and
 * runs the animated cutscene on a timed schedule. It then records the ending in the save data,
 * fades out, shows the credits and finally calls Loop(false).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalmeRa.Dorvodor.SecondGame;

public class CassettePlayer : Resettable
{
    public ClickableObject clickable;
    public GameObject displayTape;

    public AnimationClip openClip;
    public AnimationClip closeClip;

    /// <summary>
    /// The CassetteTape on the currently held item, or null; written by OnHeldItemChanged and read
    /// by OnClick.
    /// </summary>
    CassetteTape heldTape;

    [Header("Ending Cutscene")]
    public AudioCutseneData tapeAudio;
    public CutsceneData endingCutscene;
    public Transform secondCameraPos;
    public List<GameObject> joanneProps;
    public List<GameObject> hideProps;
    public AnimationEventHandler endingEventHandler;
    public GameObject lights;
    public AnimationClip lightFlickerClip;
    public GameObject firstMask;
    public GameObject secondMask;

    public List<Animator> animators;
    public bool skipAudio;

    public override bool Initialize()
    {
        if (!base.Initialize()) return false;

        if (clickable)
        {
            clickable.SetClickable(false);
            clickable.OnClickDownEvent += OnClick;
        }

        return true;
    }

    /// <summary>
    /// Reachable only while the clickable is enabled, so heldTape is non-null here. The tape is
    /// copied to a local first, so it stays usable even if the drop leads to heldTape being
    /// cleared.
    /// </summary>
    void OnClick(GameObject go)
    {
        var leftoverTape = heldTape;

        Singleton<PlayerInputController>.Instance.DropHeldObject();
        leftoverTape.gameObject.SetActive(false);
        displayTape.SetActive(true);

        Singleton<AnimationManager>.Instance.PlayAnimation(closeClip, null, gameObject);

        Debug.Log("Play ending");

        StartCoroutine(CompleteWithCredits());
    }

    IEnumerator CompleteWithCredits()
    {
        if(!skipAudio)
        yield return Singleton<CutsceneManager>.Instance.PlayAudioCutscene(tapeAudio);

        firstMask.SetActive(true);
        secondMask.SetActive(false);

        // The "Mask" animation event swaps the first mask for the second partway through the
        // cutscene.
        endingEventHandler.AddTrigger("Mask", () =>
        {
            firstMask.SetActive(false);
            secondMask.SetActive(true);
        });

        for (int i = 0; i < joanneProps.Count; i++)
        {
            joanneProps[i].SetActive(true);
        }

        for (int i = 0; i < hideProps.Count; i++)
        {
            hideProps[i].SetActive(false);
        }

        for (int i = 0; i < animators.Count; i++)
        {
            animators[i].SetTrigger("play");
        }

        // additionalClips must hold at least one clip. With a 10 s first extra clip and a 30 s
        // main clip, the flicker starts at 9 s and the lights go off at 10 s. The save and fade
        // begin at 26 s, four seconds before the main clip ends.
        float firstDuration = endingCutscene.additionalClips[0].length;
        float duration = endingCutscene.clip.length;

        Singleton<CutsceneManager>.Instance.PlayAnimatedCutscene(endingCutscene);

        yield return new WaitForSeconds(firstDuration - 1f);

        Singleton<AnimationManager>.Instance.PlayAnimation(lightFlickerClip);

        yield return new WaitForSeconds(1);
        lights.SetActive(false);
        // The running cutscene coroutine reads cameraTransform every frame from this same object,
        // so reassigning it moves the camera to secondCameraPos mid-cutscene.
        endingCutscene.cameraTransform = secondCameraPos;

        yield return new WaitForSeconds(duration - firstDuration - 4);
        Singleton<SaveManager>.Instance.Data.SetVariable(SaveVariables.TrueEndingObtained, true);
        yield return Singleton<PlayerCamera>.Instance.Fade(false, 2, Color.black);
        Singleton<GameManager>.Instance.StopLibraryAmbience();
        yield return new WaitForSeconds(5);
        if (Singleton<DorvodorSteamworks>.Instance != null)
            Singleton<DorvodorSteamworks>.Instance.UnlockAchievement("TRUE_ENDING_ACHIEVEMENT_1_13");

        MenuSingleton<CreditsMenu>.Instance.gameObject.SetActive(true);
        yield return MenuSingleton<CreditsMenu>.Instance.StartCredits();
        Singleton<GameManager>.Instance.Loop(false);
        Debug.Log("Story ending obtained. Reload scene");
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        heldTape = item ? item.GetComponent<CassetteTape>() : null;

        clickable.SetClickable(heldTape != null);
    }
}
