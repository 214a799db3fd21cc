using UnityEngine;
using UnityEngine.Video;

/*
    VideoEventEditor is just a tool to help edit events! When play is pressed this component disables itself.
*/

[DisallowMultipleComponent]
[RequireComponent(typeof(VideoPlayer))]
[ExecuteInEditMode]
public class VideoEventEditor : MonoBehaviour
{
    /// <summary>
    /// Runs in edit mode so scrubbing the VideoPlayer in the editor shows the frame used for
    /// events.
    /// </summary>
    public TapeVideo TapeVideo;

    [HideInInspector]
    public long CurrSeekFrames;
    // The last seek frame we processed (so we dont process events twice for the same frame)
    [HideInInspector]
    public long LastSeekFrames;

    [HideInInspector]
    public VideoPlayer videoPlayer;

    private void OnValidate()
    {
    }

    private void OnEnable()
    {
        // RequireComponent guarantees a VideoPlayer on this object.
        if (videoPlayer == null)
        {
            videoPlayer = GetComponent<VideoPlayer>();
        }
    }

    void Awake()
    {
        // In play mode the component turns itself off so VideoManager controls playback.
        if (Application.isPlaying)
        {
            Debug.Log("VideoEventEditor is enabled! Adding this at runtime will clear whatever video is set.");
            Debug.Log("Automatically deactivating VideoEventEditor");
            
            enabled = false;
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        CurrSeekFrames = videoPlayer.frame;

        LastSeekFrames = CurrSeekFrames;

        if (TapeVideo != null)
        {
            if (TapeVideo.VideoClip != null)
            {
                // Reassigned every frame so the player always shows the clip of the selected
                // TapeVideo.
                videoPlayer.clip = TapeVideo.VideoClip;
            }
            else
            {
                Debug.LogError("No video set on TapeVideo " + TapeVideo.name + "!", TapeVideo);
            }
        }

    }

    public void PlayVideo()
    {
        // Only reloads through VideoManager when the clip differs, to avoid restarting a clip that
        // is already loaded.
        if (VideoManager.Instance.VideoPlayer.clip != TapeVideo.VideoClip)
        {
            VideoManager.Instance.PlayVideo(TapeVideo);
        }

        videoPlayer.Play();
    }

    public void PauseVideo()
    {
        videoPlayer.Pause();
    }

    public void RestartVideo()
    {
        videoPlayer.Stop();
        videoPlayer.Play();
    }
}
