using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : Singleton<AnimationManager>
{
    private List<AnimatorInfo> AllAnimators = new List<AnimatorInfo>();

    private void Awake()
    {
        if (InstanceAlreadyExists(true))
            return;

        // Passing true includes inactive animators. Only animators present at this Awake are
        // registered, and neither lookup finds ones created later.
        Animator[] animators = FindObjectsOfType<Animator>(true);

        for (int i = 0; i < animators.Length; i++)
        {
            AllAnimators.Add(new AnimatorInfo(animators[i].gameObject, animators[i]));
        }
    }

    public bool AnimatorContainsClip(AnimationClip clip, Animator animator)
    {
        if (animator.runtimeAnimatorController == null)
        {
            Debug.LogWarning("There is an Animator with no Controller in the scene: " + animator, animator.gameObject);
            return false;
        }

        // If the clip is found on an inactive object, this logs an error and returns false, so the
        // caller's search moves on to the next animator.
        foreach (AnimationClip item in animator.runtimeAnimatorController.animationClips)
        {
            if (item == clip)
            {
                if (!animator.gameObject.activeInHierarchy)
                {
                    Debug.LogError("Tried to play animation on disabled object! " + animator.gameObject.name, animator.gameObject);
                    break;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the animator info registered for a specific game object.
    /// </summary>
    public AnimatorInfo GetAnimatorInfo(GameObject gameObject)
    {
        // Linear search by object. Returns null when the object has no registered animator.
        for(int i = 0; i < AllAnimators.Count; i++)
        {
            if (AllAnimators[i].gameObject == gameObject)
            {
                return AllAnimators[i];
            }
        }

        return null;
    }

    /// <summary>
    /// <para>Gets the animator that controls a clip.</para> 
    /// <para>Must pass through the target to increase performance (in the instance where multiple animators have the same clip, and you know which one you need to animate).</para>
    /// </summary>
    public Animator GetClipAnimator(AnimationClip clip, GameObject target = null)
    {
        Animator clipOwner = null;

        //Do not run the normal search functionality if an animator has been passed and clipOwner has been set
        if (target != null)
        {
            // The target's animator is returned without checking that it holds the clip.
            clipOwner = GetAnimatorInfo(target)?.animator;
        }

        if(clipOwner == null)
        {
            if(target != null)
            {
                Debug.LogWarning("Could not find animator assigned to game object: " + target.name);
            }

            // The fallback returns the first registered animator holding the clip, in registration
            // order.
            for(int i = 0; i < AllAnimators.Count; i++)
            {
                if(AllAnimators[i].animator == null)
                {
                    Debug.LogWarning("Null animator found on Animation Manager: ", gameObject);
                    // Destroyed animators compare equal to null and are dropped. The index steps
                    // back so the next entry is not skipped.
                    AllAnimators.RemoveAt(i);
                    i--;
                    continue;
                }

                if(AnimatorContainsClip(clip, AllAnimators[i].animator))
                {
                    clipOwner = AllAnimators[i].animator;
                    break;
                }
            }
        }

        if(clipOwner == null)
        {
            Debug.LogWarning("Couldn't find clip " + clip + " on any animators!", clip);
        }

        return clipOwner;
    }

    public Coroutine PlayAnimation(Animator target, string trigger, Action onAnimEndAction = null)
    {
        // target must not be null. No clip is played; only the trigger is set on this animator.
        return StartCoroutine(AnimationRoutine(null, onAnimEndAction, target.gameObject, target, trigger));
    }

    /// <summary>
    /// Plays an animation and invokes a callback when the animation has ended. Pass the gameobject to avoid slow performance searches.
    /// </summary>
    public Coroutine PlayAnimation(AnimationClip clip, Action onAnimEndAction = null, GameObject target = null)
    {
        return StartCoroutine(AnimationRoutine(clip, onAnimEndAction, target));
    }

    private IEnumerator EmptyAnimation()
    {
        yield return null;
    }

    private IEnumerator AnimationRoutine(AnimationClip clip, Action animEndAction, GameObject target, Animator clipOwner = null, string trigger = null)
    {
        bool triggerCallback = true;

        //Assign animation clip to animator
        if(clipOwner == null && clip != null)
        {
            // Plays the clip's state on layer 0 from normalized time 0.
            clipOwner = GetClipAnimator(clip, target);

            if(clipOwner != null)
            {
                clipOwner.enabled = true;
                clipOwner.Play(clip.name, 0, 0);
            }
        }

        // A trigger is set only when an animator was passed in, because the clip path leaves
        // trigger null.
        if(clipOwner != null && !string.IsNullOrEmpty(trigger))
        {
            clipOwner.enabled = true;
            clipOwner.SetTrigger(trigger);
        }

        if (clipOwner == null)
        {
            // With no animator the callback never runs, and the coroutine ends at once.
            triggerCallback = false;

            Debug.LogError("Cannot find clipOwner for clip: " + clip + " with target: " + target);
        }

        if (triggerCallback)
        { 
            yield return new WaitForEndOfFrame(); //The only way to guarantee that the animation will play first frame

            // Waits for the length of whatever state layer 0 is in after the frame, in scaled
            // time. A 2 s state at timeScale 0.5 takes 4 s of real time.
            yield return new WaitForSeconds(clipOwner.GetCurrentAnimatorStateInfo(0).length);

            animEndAction?.Invoke();
        }
    }

    public class AnimatorInfo
    {
        public GameObject gameObject;
        public Animator animator;

        /// <summary>
        /// Pairs an object with its animator. GetAnimatorInfo matches on gameObject.
        /// </summary>
        public AnimatorInfo(GameObject gameObject, Animator animator)
        {
            this.gameObject = gameObject;
            this.animator = animator;
        }
    }
}
