/*
 * Plays tape videos on the TV through one VideoPlayer and drives subtitles, timed scrub events, a
 * delayed skip button and an end-of-clip hold loop. PlayVideo stops any running routine, resets
 * per-video state and starts VideoRoutine. VideoRoutine prepares and plays the clip, feeds the
 * player's time to a fresh SRTParser each frame, and fires the end action near the end. It then
 * seeks to the end loop point and seeks back there each time the last frame is reached, with
 * SeekCompleted resuming playback unless a pause is active. Watched names collect in memory and
 * reach the save only through SaveWatchedVideos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Video;

public class VideoManager : Singleton<VideoManager>
{
    public Material TVOffMat;
    public SceneData TestScene;
    public EventReference SkipStatic;
    public float SkipStaticTime = 0.5f;

    private Coroutine videoCoroutine;
    public TapeVideo currentVideo;
    private List<long> eventsRunAtFrame = new List<long>();
    
    /// <summary>
    /// Block last returned by the parser; its Index forms the translation key.
    /// </summary>
    private SubtitleBlock currentSubtitle;

    public VideoPlayer VideoPlayer { get; private set; }
    public AudioSource VideoAudio { get; private set; }
    public TV TV => TV.Instance;

    /// <summary>
    /// Every PlayVideo appends here, duplicates included. SetSkipButtonEnabled reads only the saved
    /// list, not this one.
    /// </summary>
    private List<string> cachedWatchedVideos = new List<string>();
    /// <summary>
    /// Set once the end threshold is crossed; stops scrub events and keeps the end action from
    /// firing again.
    /// </summary>
    private bool videoFinished;

    /// <summary>
    /// Whether to resume on unpause. SeekCompleted also sets it when a loop seek finishes during a
    /// menu pause.
    /// </summary>
    private bool videoPlayerWasPlaying;

    /// <summary>
    /// True from issuing a loop seek until its seekCompleted callback, so the loop doesn't seek
    /// again every frame while one is pending.
    /// </summary>
    private bool endLoopSeek;

    private bool preparingVideo;
    /// <summary>
    /// Videos listed here never get a skip button.
    /// </summary>
    public List<string> ignoreSkipVideos = new List<string>() { "ATA2_BlueScreen" };
    /// <summary>
    /// Scrub events already fired during the current pass through the clip.
    /// </summary>
    private List<VideoScrubEvent> runEvents = new List<VideoScrubEvent>();

    private void Awake()
    {
        // Components are cached only on the instance that stays.
        if (InstanceAlreadyExists(true))
            return;
        
        VideoPlayer = GetComponent<VideoPlayer>();
        VideoAudio = GetComponent<AudioSource>();
    }

    private void Start()
    {
        if (MenuManager.Instance)
        {
            MenuManager.Instance.Event_OnPause += Event_OnPause;
            MenuManager.Instance.Event_OnUnpause += Event_OnUnpause;
        }

        VideoPlayer.seekCompleted += SeekCompleted;

        if (PlayerCamera.Instance)
            PlayerCamera.Instance.DisplaySkipButton(false, SkipToEnd);
    }

    private void Update()
    {
        // Each scrub event fires once, when the frame reaches its AtFrame. runEvents records it,
        // and null entries in its list are skipped. Nothing fires while the game is paused or once
        // the video has finished.
        if (MenuManager.Instance && !MenuManager.Instance.GameIsPaused && currentVideo != null && !videoFinished) //check for scrub events
        {
            for (int i = 0; i < currentVideo.ScrubEvents.Count; i++)
            {
                if (currentVideo.ScrubEvents[i].AtFrame <= VideoPlayer.frame && !runEvents.Contains(currentVideo.ScrubEvents[i]))
                {
                    runEvents.Add(currentVideo.ScrubEvents[i]);
                    for (int j = 0; j < currentVideo.ScrubEvents[i].Events.Count; j++)
                    {
                        if(currentVideo.ScrubEvents[i].Events[j] != null)
                            currentVideo.ScrubEvents[i].Events[j].Run();
                    }
                }
            }

            // On the last frame the fired set is cleared, so events can fire again on a later
            // pass.
            if (VideoPlayer.frame == (long)(VideoPlayer.frameCount - 1))
                runEvents.Clear();
        }

        if (Input.GetKeyDown(KeyCode.Alpha1) && GameManager.Instance != null && GameManager.Instance.DebugMode)
        {
            SkipToEnd();
        }

        if (Input.GetKeyDown(KeyCode.Alpha2) && GameManager.Instance != null && GameManager.Instance.DebugMode)
        {
            TV.CurrentTape.PlayScene(TestScene, true, true);
        }
    }

    public void SkipToEnd()
    {
        // Only one skip runs at a time; a second request is logged and ignored.
        if (SkipCoroutine != null)
        {
            Debug.LogError("New skip started while another skip was occuring! " + currentVideo.name, gameObject);
            return;
        }
        
        // Freezes subtitle updates for the rest of this video until PlayVideo resets the flag.
        subtitleSkipDisable = true;
        // Jumps to one second before the end, e.g. 29 s of a 30 s clip, so VideoRoutine's end
        // checks take over.
        VideoPlayer.time = VideoPlayer.clip.length - 1d;

        PlayerCamera.Instance.DisplaySkipButton(false, null);
        SubtitleManager.Instance.SetSubtitleText("");
        SubtitleManager.Instance.HideSubtitles();

        // Shows static for SkipStaticTime seconds to hide the jump.
        SkipCoroutine = StartCoroutine(SkipStaticRoutine());
    }

    Coroutine SkipCoroutine;
    public IEnumerator SkipStaticRoutine()
    {
        TV.StaticOverlay.SetActive(true);
        AudioManager.PlaySFX(SkipStatic);

        yield return new WaitForSeconds(SkipStaticTime);
        
        TV.StaticOverlay.SetActive(false);

        // Clearing the handle allows the next skip.
        SkipCoroutine = null;
    }

    public float SkipButtonEnableDelay = 1;
    Coroutine SkipDelayCoroutine;

    public bool subtitleSkipDisable;

    /// <summary>
    /// Returns whether the button is on its way to appearing. The video must exist, the TV must not
    /// be paused, the video must be skippable and not ignored, and save data must be loaded. The
    /// video must also be saved as watched, or the current tape saved as watched. Every refusal
    /// hides the button, stops any pending delay and usually hides the cursor unless pausing is
    /// unlocked.
    /// </summary>
    public bool SetSkipButtonEnabled()
    {
        if (TV.TVIsPaused)
        {
            if(SkipDelayCoroutine != null)
                StopCoroutine(SkipDelayCoroutine);
            PlayerCamera.Instance.DisplaySkipButton(false);
            
            return false;
        }
        
        if (currentVideo == null)
        {
            if(SkipDelayCoroutine != null)
                StopCoroutine(SkipDelayCoroutine);
            PlayerCamera.Instance.DisplaySkipButton(false);
            if (!TV.PauseUnlocked)
                CursorManager.Instance.SetCursorVisible(false);
            
            return false;
        }
        
        if (!currentVideo.Skippable || ignoreSkipVideos.Contains(currentVideo.name))
        {
            if(SkipDelayCoroutine != null)
                StopCoroutine(SkipDelayCoroutine);
            PlayerCamera.Instance.DisplaySkipButton(false);
            if (!TV.PauseUnlocked)
                CursorManager.Instance.SetCursorVisible(false);

            return false;
        }

        if (SaveManager.Instance && SaveManager.Instance.Data.WatchedVideos != null && SaveManager.Instance.Data.WatchedTapes != null)
        {
            // Only the saved list counts, so a video first played this session isn't skippable
            // until SaveWatchedVideos has run.
            if (!new List<string>(SaveManager.Instance.Data.WatchedVideos).Contains(currentVideo.name) && (TV.Instance.CurrentTape == null || !SaveManager.Instance.Data.WatchedTapes.Contains(TV.Instance.CurrentTape.id)))
            {
                if(SkipDelayCoroutine != null)
                    StopCoroutine(SkipDelayCoroutine);
                PlayerCamera.Instance.DisplaySkipButton(false);
                if (!TV.PauseUnlocked)
                    CursorManager.Instance.SetCursorVisible(false);
                
                return false;
            }
        }
        else
        {
            if(SkipDelayCoroutine != null)
                StopCoroutine(SkipDelayCoroutine);
            if (PlayerCamera.Instance)
            {
                PlayerCamera.Instance.DisplaySkipButton(false);
                if (!TV.PauseUnlocked)
                    CursorManager.Instance.SetCursorVisible(false);
            }
            
            return false;
        }

        // On success the button is hidden now, and any earlier delay is restarted so it appears
        // SkipButtonEnableDelay seconds from this call.
        PlayerCamera.Instance.DisplaySkipButton(false);

        if (SkipDelayCoroutine != null)
            StopCoroutine(SkipDelayCoroutine);
        SkipDelayCoroutine = StartCoroutine(EnableSkipRoutine());

        return true;
    }

    private IEnumerator EnableSkipRoutine()
    {
        yield return new WaitForSeconds(SkipButtonEnableDelay);
        
        if (!TV.PauseUnlocked)
            CursorManager.Instance.SetCursorVisible(true);

        PlayerCamera.Instance.DisplaySkipButton(true);

        SkipDelayCoroutine = null;
    }

    public void SaveWatchedVideos()
    {
        // A missing saved array counts as empty, and already-saved names aren't added twice before
        // the save is written.
        string[] watchedVideos = SaveManager.Instance.Data.WatchedVideos ?? new string[0];
        List<string> watchedVideosList = new List<string>(watchedVideos);
        
        for (int i = 0; i < cachedWatchedVideos.Count; i++)
        {
            if(!watchedVideosList.Contains(cachedWatchedVideos[i]))
                watchedVideosList.Add(cachedWatchedVideos[i]);
        }

        SaveManager.Instance.Data.WatchedVideos = watchedVideosList.ToArray();
        SaveManager.Instance.Save(true);
    }

    private void Event_OnPause()
    {
        // Recorded before pausing, so unpausing only restarts a video that was actually playing.
        videoPlayerWasPlaying = VideoPlayer.isPlaying;
        VideoPlayer.Pause();
    }

    private void Event_OnUnpause()
    {
        if(videoPlayerWasPlaying)
            VideoPlayer.Play();
    }

    public void StopCurrentVideo()
    {
        if (videoCoroutine != null)
            StopCoroutine(videoCoroutine);
        
        VideoPlayer.Stop();
        
        // sharedMaterials hands back an array copy, so slot 1 is changed in the copy and the whole
        // array is assigned back.
        Material[] mats = TV.MainTVMesh.sharedMaterials;
        mats[1] = TVOffMat;
        TV.MainTVMesh.sharedMaterials = mats;

    }

    public void PlayVideo(TapeVideo video, bool loopInFull = false, Action onVideoEndAction = null, bool keepVideoPlayerState = false)
    {
        if (videoCoroutine != null) 
            StopCoroutine(videoCoroutine);

        subtitleSkipDisable = false;

        currentVideo = video;
        eventsRunAtFrame.Clear();
        runEvents.Clear();

        // The skip button is considered only while the player is using the TV and the video isn't
        // the blue screen.
        if (currentVideo != null && currentVideo.name != TV.BlueScreenVideo.name && Singleton<PlayerInputController>.Instance.CurrentInteractable == TV.Instance)
            SetSkipButtonEnabled();

        cachedWatchedVideos.Add(video.name);

        // Looping is done by hand in VideoRoutine, so the player's own looping stays off.
        VideoPlayer.isLooping = false;
        videoCoroutine = StartCoroutine(VideoRoutine(video, loopInFull, onVideoEndAction, keepVideoPlayerState));
    }

    private IEnumerator VideoRoutine(TapeVideo videoData, bool loopInFull, Action videoEndAction, bool keepVideoPlayerState)
    {
        videoFinished = false;

        // Asking for the same clip again stops it first so it starts over from frame 0.
        if (VideoPlayer.clip == videoData.VideoClip)
            VideoPlayer.Stop();
        VideoPlayer.frame = 0;

        // The pause state is captured before preparing, so a pause that began earlier is kept.
        bool wasPaused = (MenuManager.Instance && MenuManager.Instance.GameIsPaused) || TV.TVIsPaused;
        
        VideoPlayer.clip = videoData.VideoClip;
        if(wasPaused)
            VideoPlayer.Pause();
        
        // Audio goes through VideoAudio on track 0, which FadeVideoAudio later fades.
        VideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        VideoPlayer.controlledAudioTrackCount = 1;
        VideoPlayer.SetTargetAudioSource(0, VideoAudio);
        VideoPlayer.EnableAudioTrack(0, true);
        VideoPlayer.Prepare();

        preparingVideo = true;

        float prepareTime = 0;
        while (!VideoPlayer.isPrepared)
        {
            prepareTime += Time.deltaTime;
            yield return null;
        }

        preparingVideo = false;

        // With keepVideoPlayerState false playback always starts; with it true, a paused state
        // stays paused.
        if (!keepVideoPlayerState)
            VideoPlayer.Play();
        else if (wasPaused)
            VideoPlayer.Pause();
        else
            VideoPlayer.Play();
        
        SRTParser subtitleParser = null;

        // Without a subtitle file the video plays with only a warning.
        if (videoData.SubtitleFile == null)
            Debug.LogWarning("No subtitles for video " + VideoPlayer.clip.name + "!");
        else
            subtitleParser = new SRTParser(videoData.SubtitleFile);
        
        bool subtitlesCleared = false;

        // Runs until the last frame index, frameCount - 1.
        while (VideoPlayer.frame != (long)(VideoPlayer.frameCount - 1))
        {
            yield return null;
        
            //displays subtitles

            if (subtitleParser != null && !subtitleSkipDisable)
            {
                // The parser consumes blocks as time passes, so each video gets a fresh one.
                currentSubtitle = subtitleParser.GetForTime(VideoPlayer.time);

                // When no block is left or the player is paused, subtitles are cleared once, and
                // subtitlesCleared stops this repeating every frame.
                if (currentSubtitle != null && !VideoPlayer.isPaused)
                {
                    subtitlesCleared = false;

                    if (string.IsNullOrEmpty(currentSubtitle.Text))
                    {
                        SubtitleManager.Instance.SetSubtitleText("");
                        SubtitleManager.Instance.HideSubtitles();
                    }
                    else
                    {
                        SubtitleManager.Instance.SetSubtitleText(DorvodorLocalization.Instance.GetTranslation(videoData.SubtitleCategory, videoData.SubtitleFile.name + "_" + currentSubtitle.Index, true));
                    }
                }
                else if (!subtitlesCleared)
                {
                    SubtitleManager.Instance.SetSubtitleText("");
                    SubtitleManager.Instance.HideSubtitles();
                    subtitlesCleared = true;
                }
            }

            // Threshold is frameCount - 1 - EndLoopTime * frameRate. At 900 frames, 30 fps and
            // EndLoopTime 2, that is 899 - 60 = 839. Frame -1 (no valid frame yet) is excluded,
            // and a frame is yielded after the end action runs.
            if (!videoFinished && VideoPlayer.frame != -1 && VideoPlayer.frame >= (long)VideoPlayer.frameCount - 1 - (videoData.EndLoopTime * videoData.VideoClip.frameRate) && !VideoPlayer.isPaused)
            {
                if (videoEndAction != null)
                {
                    videoEndAction.Invoke();
                    yield return null;
                }

                if(PlayerCamera.Instance)
                    PlayerCamera.Instance.DisplaySkipButton(false);

                videoFinished = true;
            }
        }

        //waits to jump to end loop frame relative to time, as the clip must be played out to the end for the frame count to be accurate at all times
        double endLoopTime = loopInFull ? 0 : VideoPlayer.clip.length - videoData.EndLoopTime;
        // loopInFull loops from 0; otherwise the hold starts EndLoopTime before the end, e.g. 30 -
        // 2 = 28 s, clamped to 0.
        if (endLoopTime < 0) endLoopTime = 0;
        VideoPlayer.time = endLoopTime;
        
        while (true) //just waits here forever now - as the clip has finished.
        {
            // Every time the last frame is reached, playback seeks back to endLoopTime. This loop
            // never exits by itself; PlayVideo or StopCurrentVideo stops the coroutine.
            if ((ulong)VideoPlayer.frame >= VideoPlayer.frameCount - 1 && !endLoopSeek) //looping at this frame (need to seek for it to work)
            {
                VideoPlayer.time = endLoopTime;
                endLoopSeek = true;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Linear fade from the starting volume to 0 over fadeTime seconds. At 60 fps with fadeTime 2,
    /// each frame adds about 0.0083. The clamp makes the last step exactly 0 so the loop ends, and
    /// a volume already at 0 ends it at once. The volume isn't restored afterwards.
    /// </summary>
    public IEnumerator FadeVideoAudio(float fadeTime)
    {
        float percentage = 0;
        float startVol = VideoAudio.volume;
        while (VideoAudio.volume != 0)
        {
            yield return null;

            percentage += Time.deltaTime / fadeTime;
            if (percentage > 1) percentage = 1;

            VideoAudio.volume = Mathf.Lerp(startVol, 0, percentage);
        }
    }

    private void SeekCompleted(VideoPlayer source)
    {
        // Reacts only to the loop seek. With a menu open or no menu, playback is marked to resume
        // on unpause; with the TV paused it stays paused.
        if (endLoopSeek)
        {
            endLoopSeek = false;

            if (MenuManager.Instance && !MenuManager.Instance.GameIsPaused)
            {
                if (TV.TVIsPaused)
                {
                    Debug.Log("TV paused during loop hang, waiting for tv to play...");
                    return;
                }
                
                VideoPlayer.Play();
            }
            else
                videoPlayerWasPlaying = true;
        }
    }
}

/// <summary>
/// Pauses the two window videos together; nothing shown here restarts them.
/// </summary>
public class WindowManager : Singleton<WindowManager>
{
    public VideoPlayer TVWindow;
    public VideoPlayer BackWindow;

    public void DisableRainVideos()
    {
        TVWindow.Pause();
        BackWindow.Pause();
    }
}
