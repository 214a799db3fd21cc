/*
 * Describes two kinds of cutscene as inspector data and runs each one as a coroutine on this
 * manager. An animated cutscene plays its clips and sound, lerps the camera onto a target for the
 * clip or sound length, and drives subtitles from the sound's timeline. It then returns the camera
 * and gives player control back. An audio cutscene plays a positioned sound while it restricts
 * input and turns the view toward an optional target, then restores control. Both start methods
 * return the Coroutine so callers can yield until the cutscene ends, and both share
 * UpdateSubtitle.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A reference type, so changes the running coroutine makes (clamped lerp durations) persist in the
/// asset. Changes callers make mid-play, such as a new cameraTransform, are seen on the next frame.
/// </summary>
[System.Serializable]
public class CutsceneData
{
    public AnimationClip clip;
    [Tooltip("List of extra clips to play alongside the main cutscene")]
    public List<AnimationClip> additionalClips = new List<AnimationClip>();

    [Space]
    public Transform cameraTransform;
    public float cameraLerpInDuration;
    public float cameraLerpOutDuration;

    /// <summary>
    /// When set, the player is moved under the camera's final position and only the camera's
    /// rotation lerps back.
    /// </summary>
    public bool movePlayerOnEnd = false;

    [Space]

    public bool useSfxLength;
    public FMODUnity.EventReference sfx;
    public FMODUnity.EventReference sfxOnEnd;

    public GameObject showOnStart;
    public GameObject hideOnStart;
    public GameObject hideOnEnd;
    public TextAsset SubtitleFile;
    public string SubtitleCategory;
}

[System.Serializable]
public class AudioCutseneData
{
    public string debugText;
    public bool walkieTalkie;
    public bool disableMovement;
    public bool enableMovementAfter;
    public bool allowCrawlMovement;
    /// <summary>
    /// When set, camera input is disabled and the view is turned toward this transform while the
    /// sound plays.
    /// </summary>
    public Transform cameraTarget;

    [Space]

    public bool sfxSourceIsPlayer;
    public Transform sfxSource;
    public FMODUnity.EventReference sfx;
    public TextAsset SubtitleFile;
    public string SubtitleCategory;
}

public class CutsceneManager : Singleton<CutsceneManager>
{
    public GameObject container;
    public TextMeshProUGUI textMesh;

    public AnimationClip walkieTalkieOpen;
    public AnimationClip walkieTalkieClose;

    /// <summary>
    /// The coroutine runs on this manager, so it belongs to this object rather than to the caller.
    /// </summary>
    public Coroutine PlayAnimatedCutscene(CutsceneData cutscene)
    {
        return StartCoroutine(PlayAnimatedCutsceneCoroutine(cutscene));
    }

    IEnumerator PlayAnimatedCutsceneCoroutine(CutsceneData data)
    {
        Debug.Log("Play cutscene: " + data.clip.name, data.clip);

        if (data.showOnStart != null)
        {
            data.showOnStart.gameObject.SetActive(true);
        }

        if (data.hideOnStart != null)
        {
            data.hideOnStart.gameObject.SetActive(false);
        }



        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        Singleton<PlayerInputController>.Instance.ToggleCamera(false);

        //Get camera
        Camera cam = Singleton<PlayerCamera>.Instance.Cam;

        Vector3 camStartPosition = Camera.main.transform.position;
        Quaternion camStartRotation = Camera.main.transform.rotation;

        // Durations of zero or less become 0.001 s to avoid dividing by zero. The value is written
        // back into the data, and at 60 fps the lerp factor passes 1 on the first frame.
        if (data.cameraLerpInDuration <= 0.0f)
        {
            data.cameraLerpInDuration = 0.001f;
        }

        if (data.cameraLerpOutDuration <= 0.0f)
        {
            data.cameraLerpOutDuration = 0.001f;
        }

        // Get sequence

        Singleton<AnimationManager>.Instance.PlayAnimation(data.clip);

        for (int i = 0; i < data.additionalClips.Count; i++)
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(data.additionalClips[i]);
        }

        var sfxInstance = AudioManager.PlaySFX(data.sfx, null, cam.transform);

        // Get duration
        float totalDuration = data.clip.length;
        if (data.useSfxLength)
        {
            totalDuration = AudioManager.GetFmodEventLength(data.sfx);
        }

        float camLerp = 0;

        SRTParser subtitleParser = null;
        SubtitleBlock currentSubtitle = null;
        float time = 0;
        int timelinePosition = 0;
        if (data.SubtitleFile != null)
        {
            subtitleParser = new SRTParser(data.SubtitleFile);
        }
        else Debug.LogWarning("No subtitles for cutscene " + data.clip + "!");
        // Counts the duration down by frame time. Vector3.Lerp and Quaternion.Lerp clamp t, so
        // after cameraLerpInDuration seconds the camera sits on cameraTransform and follows it if
        // it moves. For example, a 2 s lerp-in at 60 fps reaches the target after about 120
        // frames.
        while (totalDuration > 0f)
        {
            totalDuration -= Time.deltaTime;

            sfxInstance.getTimelinePosition(out timelinePosition);

            // FMOD reports the timeline in milliseconds; 2500 becomes 2.5 s for the subtitle
            // lookup.
            time = timelinePosition / 1000.0f;

            camLerp += Time.deltaTime / data.cameraLerpInDuration;

            cam.transform.position = Vector3.Lerp(camStartPosition, data.cameraTransform.position, camLerp);
            cam.transform.rotation = Quaternion.Lerp(camStartRotation, data.cameraTransform.rotation, camLerp);

            if (data.SubtitleFile != null)
        {
            UpdateSubtitle(subtitleParser, time, currentSubtitle, data.SubtitleCategory, data.SubtitleFile.name);
        }

            yield return null;
        }

        // Clears any line left showing when the loop ends between subtitle blocks.
        if (data.SubtitleFile != null)
        {
            Singleton<SubtitleManager>.Instance.SetSubtitleText("");
        }

        // Put players position under cam position to avoid rotating to 0,0,0
        if (data.movePlayerOnEnd)
        {
            Vector3 pos = cam.transform.position;
            pos.y = Singleton<PlayerInputController>.Instance.transform.position.y;
            Singleton<PlayerInputController>.Instance.transform.position = pos;

            // The camera keeps its final x and z but gets its starting height back, and that
            // becomes the pose it is snapped to at the end.
            pos.y = camStartPosition.y;
            camStartPosition = pos;
            cam.transform.position = camStartPosition;

            camLerp = 0;
            while (camLerp < 1)
            {
                camLerp += Time.deltaTime / data.cameraLerpOutDuration;
                // Each frame lerps from the current rotation toward the start with a growing t, so
                // the turn eases out and is exact once t reaches 1.
                cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation,
                                                              camStartRotation,
                                                              camLerp);
                yield return null;
            }
        }
        else
        {
            camLerp = 0;
            while (camLerp < 1)
            {
                camLerp += Time.deltaTime / data.cameraLerpOutDuration;
                cam.transform.position = Vector3.Lerp(cam.transform.position,
                                                              camStartPosition,
                                                              camLerp);
                cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation,
                                                              camStartRotation,
                                                              camLerp);
                yield return null;
            }
        }

        // Snaps to the exact start pose, since the loop may exit without landing on it.
        cam.transform.position = camStartPosition;
        cam.transform.rotation = camStartRotation;

        // Give back player control
        Singleton<PlayerInputController>.Instance.ToggleMovement(true);
        Singleton<PlayerInputController>.Instance.ToggleCamera(true);

        if (data.hideOnEnd != null)
        {
            data.hideOnEnd.gameObject.SetActive(false);
        }

        // The end sound is played without a source transform.
        AudioManager.PlaySFX(data.sfxOnEnd, null);
    }

    public Coroutine PlayAudioCutscene(AudioCutseneData data)
    {
        return StartCoroutine(PlayAudioCutsceneCoroutine(data));
    }

    /// <summary>
    /// Input is restricted in a fixed order at the start and relaxed again after the sound's length
    /// has passed. Interaction and camera are always restored, but movement returns only if
    /// enableMovementAfter is set, so disableMovement alone leaves the player frozen.
    /// </summary>
    IEnumerator PlayAudioCutsceneCoroutine(AudioCutseneData data)
    {
        // Disable player control
        Singleton<PlayerInputController>.Instance.ToggleInteract(false);

        if (data.walkieTalkie)
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(walkieTalkieOpen);
        }

        // disableMovement wins over allowCrawlMovement; crawl speed is only enabled when movement
        // stays on.
        if (data.disableMovement)
        {
            Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        }
        else if (data.allowCrawlMovement)
        {
            Singleton<PlayerInputController>.Instance.ToggleSlowMovement(true);
        }

        if (data.cameraTarget != null)
        {
            Singleton<PlayerInputController>.Instance.ToggleCamera(false);
        }

        Transform sfxSource = data.sfxSource;
        if (data.sfxSourceIsPlayer)
        {
            sfxSource = Singleton<PlayerInputController>.Instance.transform;
        }

        var sfxInstance = AudioManager.PlaySFX(data.sfx, null, sfxSource);
        // The event length is treated as seconds and counted down by frame time below.
        float delay = AudioManager.GetFmodEventLength(data.sfx);

        float camLerp = 0;
        float camLerpDuration = 3;

        SRTParser subtitleParser = null;
        SubtitleBlock currentSubtitle = null;
        float time = 0;
        int timelinePosition = 0;
        if (data.SubtitleFile != null)
        {
            subtitleParser = new SRTParser(data.SubtitleFile);
        }
        else Debug.LogWarning("No subtitles for cutscene " + data.sfx + "!");

        // Wait until the sound is finished
        while (delay > 0f)
        {
            if (data.cameraTarget != null)
            {
                camLerp += Time.deltaTime / camLerpDuration;
                // Blends the current forward toward the target direction with a t that grows over
                // camLerpDuration (3 s), so the turn eases and then locks on. The player body gets
                // the same direction with y zeroed, so it only yaws.
                var dir = Vector3.Lerp(Camera.main.transform.forward, data.cameraTarget.position - Camera.main.transform.position, camLerp);
                Camera.main.transform.forward = dir;
                dir.y = 0;
                Singleton<PlayerInputController>.Instance.transform.forward = dir;
            }

            if (data.SubtitleFile != null)
            {
                sfxInstance.getTimelinePosition(out timelinePosition);

                time = timelinePosition / 1000.0f;
                UpdateSubtitle(subtitleParser, time, currentSubtitle, data.SubtitleCategory, data.SubtitleFile.name);
            }

            delay -= Time.deltaTime;
            yield return null;
        }

        if (data.SubtitleFile != null)
        {
            Singleton<SubtitleManager>.Instance.SetSubtitleText("");
            Singleton<SubtitleManager>.Instance.HideSubtitles();
        }

        // Put back player control
        Singleton<PlayerCamera>.Instance.camLocalRot = Camera.main.transform.rotation;
        container.SetActive(false);

        if (data.allowCrawlMovement)
        {
            Singleton<PlayerInputController>.Instance.ToggleSlowMovement(false);
        }

        if (data.enableMovementAfter)
        {
            Singleton<PlayerInputController>.Instance.ToggleMovement(true);
        }

        Singleton<PlayerInputController>.Instance.ToggleInteract(true);
        Singleton<PlayerInputController>.Instance.ToggleCamera(true);

        if (data.walkieTalkie)
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(walkieTalkieClose);
        }
    }

    /// <summary>
    /// Does nothing when there is no parser. A missing block or a block with empty text clears and
    /// hides the subtitles. Otherwise the localization key is the file name plus "_" plus the block
    /// index, so block 3 of file "intro" looks up "intro_3" in subtitleCategory.
    /// </summary>
    public void UpdateSubtitle(SRTParser subtitleParser, float time, SubtitleBlock currentSubtitle, string subtitleCategory, string subtitleFilename)
    {
        if (subtitleParser != null)
        {
            currentSubtitle = subtitleParser.GetForTime(time);

            if (currentSubtitle != null)
            {
                if (string.IsNullOrEmpty(currentSubtitle.Text))
                {
                    Singleton<SubtitleManager>.Instance.SetSubtitleText("");
                    Singleton<SubtitleManager>.Instance.HideSubtitles();
                }
                else
                {
                    Singleton<SubtitleManager>.Instance.SetSubtitleText(ScriptableObjectSingleton<DorvodorLocalization>.Instance.GetTranslation(subtitleCategory, subtitleFilename + "_" + currentSubtitle.Index));
                }
            }
            else
            {
                Singleton<SubtitleManager>.Instance.SetSubtitleText("");
                Singleton<SubtitleManager>.Instance.HideSubtitles();
            }
        }
    }

}
