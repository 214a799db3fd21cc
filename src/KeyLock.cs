/*
 * Represents a lock that opens when the player clicks it while holding a LockKey with the same
 * code. It then plays an optional animation before firing the unlock callback and sound. Instances
 * add themselves to a static list when initialized and leave it when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
public class KeyLock : Resettable
{
    public ClickableObject clickableObject;
    public int code;
    public bool unlocked;
    public System.Action onUnlock;
    public System.Action onStartUnlock;
    public FMODUnity.EventReference unlockSfx;
    public GameObject keyVisual;
    public Animator animator;
    public AnimationClip unlockClip;
    public float normalizedUnlockClipTime = 0.5f;

    static List<KeyLock> allLocks = new List<KeyLock>();



    public override bool Initialize()
    {
        if(!base.Initialize()) return false;

        allLocks.Add(this);
        clickableObject.OnClickUpEvent += OnClick;
        return true;
    }
    private void OnDisable()
    {
        allLocks.Remove(this);
    }
    /// <summary>
    /// Initialize runs on every enable and re-adds the lock to the list that OnDisable removed it
    /// from.
    /// </summary>
    private void OnEnable()
    {
        Initialize();
    }


    /// <summary>
    /// The lock is clickable only while it is locked and the held item is a LockKey.
    /// </summary>
    public override void OnHeldItemChanged(HoldableObject item)
    {
        if(item != null && item is LockKey && !unlocked)
        {
            clickableObject.SetClickable(true, false);
        }
        else
        {
            clickableObject.SetClickable(false, false);
        }
    }
    public void OnClick(GameObject go)
    {
        if(unlocked)
        {
            Debug.Log("KeyLock is already unlocked");
            return;
        }

        LockKey key = Singleton<PlayerInputController>.Instance.HeldObject as LockKey;
        Debug.Log(key.code + " : " + code);
        // On a match the key is dropped and hidden, and keyVisual is shown in its place.
        if(key.code == code)
        {
            Unlock();
            Singleton<PlayerInputController>.Instance.DropHeldObject(false, true);
            key.gameObject.SetActive(false);
            keyVisual.gameObject.SetActive(true);
        }
    }
    public void Unlock()
    {
        Debug.Log("Unlock");
        unlocked = true;
        // onStartUnlock fires at once, while onUnlock waits for the animation in UnlockRoutine.
        onStartUnlock?.Invoke();
        StartCoroutine(UnlockRoutine());
    }

    IEnumerator UnlockRoutine()
    {
        System.Action unlock = () =>
        {
            onUnlock?.Invoke();
            AudioManager.PlaySFX(unlockSfx, null, transform);
        };
        if(unlockClip != null)
        {
            Singleton<AnimationManager>.Instance.PlayAnimation(unlockClip,null, animator.gameObject);
            // The callback fires partway through the clip, so a 2 s clip with
            // normalizedUnlockClipTime 0.5 waits 1 s.
            float delay = unlockClip.length * normalizedUnlockClipTime;
            yield return new WaitForSeconds(delay);
            unlock?.Invoke();
        }
        else
        {
            unlock?.Invoke();
        }
    }
}
