/*
 * Keeps a prompt's Animator clip in step with the main video player. Each frame it freezes the
 * animator while the video is paused and runs it at normal speed otherwise. It records the clip's
 * normalized time every Update, so re-enabling the object resumes from that point instead of
 * restarting.
 */
using UnityEngine.Video;
using UnityEngine;
using Rewired;

[RequireComponent(typeof(Animator))]
public class ClickInputObject : MonoBehaviour
{
    public ClickableObject clickableObject;
    public AnimationClip animationClip;
    private Animator _animator;
    /// <summary>
    /// Makes SetAnimation start the clip only once per component.
    /// </summary>
    private bool animationSet;
    private float lastPlaybackTime;

    Animator animator
    {
        get
        {
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
            }

            return _animator;
        }
    }

    void Update()
    {
        if (Singleton<VideoManager>.Instance.VideoPlayer.isPaused)
        {
            Pause();
        }
        else
        {
            Play();
        }

        lastPlaybackTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    void SetAnimation()
    {
        if (!animationSet)
        {
            animator.Play(animationClip.name);
            animationSet = true;
        }
    }

    void OnDisable()
    {
        Debug.Log(animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        Debug.Log(lastPlaybackTime);
    }

    void OnEnable()
    {
        SetAnimation();
        // Jumps layer 0 to the last recorded normalized time, which is 0 on the first enable.
        animator.Play(animationClip.name, 0, lastPlaybackTime);
        Debug.Log(lastPlaybackTime);
    }

    public void Play()
    {
        SetAnimation();
        animator.speed = 1;
    }

    public void Pause()
    {
        animator.speed = 0;
    }

}
