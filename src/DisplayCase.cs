/*
 * Lets the player smash a display case by clicking it, but only while holding a Hammer. Smashing
 * hides the glass, frees the toy's rigidbody, plays a sound, raises onSmash, records the broken
 * state and saves. A silent restore hides the glass and frees the toy without any of the effects.
 * Shards are then removed one by one, with shrinking random gaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TalmeRa.Dorvodor.SecondGame;
using UnityEngine;

public class DisplayCase : Resettable
{
    public ClickableObject clickable;
    public HoldableObject woolyToy;
    public HoldableObject tape;
    public GameObject glass;
    public GameObject brokenGlassContainer;
    public EventReference smashSfx;
    public Action onSmash;

    public override bool Initialize()
    {
        if (!base.Initialize())
        {
            return false;
        }
        clickable.OnClickUpEvent += OnClick;
        PlayerInputController.Instance.OnHeldItemChanged += OnHeldItemChanged;
        // Runs as a coroutine, so the saved broken flag is checked one frame after initialization
        // rather than immediately.
        StartCoroutine(RestoreBrokenState());
        return true;
    }

    private void OnClick(GameObject go)
    {
        BreakGlass(true);
        TV.Instance.SetPositionCentered(true, true);
        SaveManager.Instance.Data.SetVariable(SaveVariables.DisplayCaseBroken, true);
        SaveManager.Instance.Save(true);
    }

    /// <summary>
    /// With shatter false, only the glass is hidden and the toy is unfrozen, skipping the sound,
    /// event and shard cleanup.
    /// </summary>
    private void BreakGlass(bool shatter = true)
    {
        glass.SetActive(false);
        woolyToy.HeldObjRigidbody.isKinematic = false;
        if (shatter)
        {
            AudioManager.PlaySFX(smashSfx, null, transform);
            Debug.Log(onSmash);
            onSmash?.Invoke();
            brokenGlassContainer.SetActive(true);
            float maxDelay = 1f;

            IEnumerator CleanUpBrokenGlass()
            {
                yield return new WaitForSeconds(3f);
                float lastTimeSinceCleanUp = Time.timeSinceLevelLoad;
                while (brokenGlassContainer != null && brokenGlassContainer.transform.childCount > 0)
                {
                    Destroy(brokenGlassContainer.transform.GetChild(0).gameObject);
                    // The first pass measures almost nothing, because lastTimeSinceCleanUp was
                    // just set.
                    float elapsed = Time.timeSinceLevelLoad - lastTimeSinceCleanUp;
                    lastTimeSinceCleanUp = Time.timeSinceLevelLoad;
                    // The upper clamp bound is the current maxDelay, so it never grows and never
                    // drops below 0.1. For example, a 0.6 s wait gives 1 - 0.06 = 0.94.
                    maxDelay = Mathf.Clamp(maxDelay - elapsed / 10f, 0.1f, maxDelay);
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, maxDelay));
                }
            }

            StartCoroutine(CleanUpBrokenGlass());
        }
    }

    public override void OnHeldItemChanged(HoldableObject item)
    {
        // Null or any non-Hammer item disables clicking.
        clickable.SetClickable(item is Hammer, false);
    }

    private IEnumerator RestoreBrokenState()
    {
        yield return null;
        if (SaveManager.Instance.Data.GetBool(SaveVariables.DisplayCaseBroken))
        {
            BreakGlass(false);
        }
    }
}
