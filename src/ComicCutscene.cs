/*
 * Plays a one-off comic video when the scene starts. Player camera and movement are turned off,
 * the cursor is hidden and locked, and after one second the video and the cutscene's sound start
 * together. Subtitles are refreshed every frame until the accumulated frame time reaches the clip
 * length. After that it waits three seconds and loads the game scene.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ComicCutscene : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public VideoClip videoClip;
    public EventReference sfx;

    public AudioCutseneData cutscene;

    private void Start()
    {
        Singleton<PlayerInputController>.Instance.ToggleCamera(false);
        Singleton<PlayerInputController>.Instance.ToggleMovement(false);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // Declared outside the local coroutine so the closure keeps counting across frames.
        float elapsed = 0;

        StartCoroutine(DoComicCutscene());

        IEnumerator DoComicCutscene()
        {
            yield return new WaitForSeconds(1.0f);
            videoPlayer.Play();

            FMOD.Studio.EventInstance instance = AudioManager.PlaySFX(cutscene.sfx, null, Camera.main.transform);
            SRTParser subParser = null;
            if (cutscene.SubtitleFile != null)
        {
            subParser = new SRTParser(cutscene.SubtitleFile);
        }
        SubtitleBlock sub = null;

            // The loop's length comes from summed frame time against videoClip.length, not from
            // the player's state. For example, a 12 s clip keeps subtitles updating for about 12 s
            // after the one-second delay.
            while (elapsed < videoClip.length)
            {
                elapsed += Time.deltaTime;
                instance.getPlaybackState(out var playbackState);

                // Subtitles follow the VideoManager player's time in seconds.
                var seconds = (float)Singleton<VideoManager>.Instance.VideoPlayer.time;

                if (cutscene.SubtitleFile != null)
        {
            Singleton<CutsceneManager>.Instance.UpdateSubtitle(subParser, seconds, sub, cutscene.SubtitleCategory, cutscene.SubtitleFile.name);
        }

                yield return null;
            }

            yield return new WaitForSeconds(3f);
            // Loads the GAME scene through SceneLoadManager once the clip and its three-second
            // tail have passed.
            Singleton<SceneLoadManager>.Instance.LoadScene(SceneLoadManager.GAME, false);
        }
    }
}
