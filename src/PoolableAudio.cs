/*
 * Audio source kept in an object pool. It follows menu pause and unpause, and returns itself to
 * the pool once playback ends.
 */
using UnityEngine;

public class PoolableAudio : PoolableObject
{
    public AudioSource Source;

    private void Awake()
    {
        Source = GetComponent<AudioSource>();

        MenuManager.Instance.Event_OnPause += Event_OnPause;
        MenuManager.Instance.Event_OnUnpause += Event_OnUnpause;
    }

    private void Event_OnPause()
    {
        this.Source.Pause();
    }

    private void Event_OnUnpause()
    {
        this.Source.UnPause();
    }

    private void Update()
    {
        // A paused source reports isPlaying false, so the pause check keeps paused sounds from
        // being pooled mid-playback.
        if (!Source.isPlaying && !MenuManager.Instance.GameIsPaused)
            Pool();
    }

    public override void Pool()
    {
        base.Pool();

        Source.Stop();
    }
}
