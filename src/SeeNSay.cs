/*
 * Lever puzzle. A lever click locks the lever and plays its sound and animation. An animation
 * event then spins the arrow and checks the current panel. A correct panel makes one lid slot glow
 * and pulls the lever again. A wrong panel unlocks the lever. Once every panel is correct, the lid
 * is knocked loose, the spiders play and the game is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class SeeNSay : Resettable {
    public float ArrowTurnSpeed = 1f;
    public float ArrowFastSpinStartSpeed = 20f;
    public float ArrowFastSpinMaxSpeed = 30f;
    public float ArrowFastSpinTime = 1f;

    public Material GlowMaterial;
    public MeshRenderer LidRenderer;
    public ClickableObject LeverClickable;

    public AnimationClip SpiderScurryClip;
    public AnimationClip LeverAnimation;

    public GameObject Arrow;

    public EventReference SeeNSayLeverFmodEvent;
    public EventReference SeeNSayWrongSoundFmodEvent;
    public EventReference SeeNSayPopSound;

    [Tooltip("Panel index corrorponds to seeNsay panel, going clockwise.")]
    public SeeNSayPanel[] Panels;

    /// <summary>
    /// Index of the next panel to check. It only grows, so a wrong spin retries the same panel.
    /// </summary>
    private int currentPanelIndex;

    private Rigidbody lidRigidbody;

    private void Start() {
        LeverClickable.OnClickUpEvent += ClickedOnLever;

        for (int x = 0; x < Panels.Length; x++) {
            Panels[x].Initalize();
        }

        lidRigidbody = GetComponentInChildren<Rigidbody>();

        if (lidRigidbody == null) {
            Debug.LogError("No rigidbody under SeeNSay for the lid!");
        }
    }

    private void ClickedOnLever(GameObject clickedObj) {

        AudioManager.PlaySFX(SeeNSayLeverFmodEvent, null, transform);

        AnimationManager.Instance.PlayAnimation(LeverAnimation, null);
        LeverClickable.SetClickable(false);
    }

    private void AnimEvent_SpinArrow() {
        StartCoroutine(ArrowSpinRoutine(currentPanelIndex));
    }

    private IEnumerator ArrowSpinRoutine(int targetIndex) {
        float percentage = 0f;
        float speed = ArrowFastSpinStartSpeed;
        // Ends because percentage is clamped to exactly 1. The speed ramps linearly over
        // ArrowFastSpinTime seconds; with a start of 20 and a max of 30, the arrow turns 25
        // degrees per second halfway through.
        while (percentage != 1f) {
            yield return null;
            percentage += Time.deltaTime / ArrowFastSpinTime;
            if (percentage > 1f) {
                percentage = 1f;
            }

            speed = Mathf.Lerp(ArrowFastSpinStartSpeed, ArrowFastSpinMaxSpeed, percentage);
            Arrow.transform.Rotate(0f, 0f, speed * Time.deltaTime);
        }

        // Snaps to the panel's angle wherever the spin stopped: index 0 gives 120 degrees, 1 gives
        // 240, and 2 gives 360.
        Arrow.transform.localRotation = Quaternion.Euler(0f, 0f, 120 * (targetIndex + 1));

        bool puzzleComplete = false;
        bool reSpin = false;

        if (Panels[currentPanelIndex].IsActive) {
            reSpin = true;
            AudioManager.PlaySFX(Panels[currentPanelIndex].SeeNSayPanelSoundFmodEvent, null, transform);
            Debug.Log("Current SeeNSay pannel is correct!");
            currentPanelIndex++;

            // sharedMaterials returns a copy, so the changed array must be assigned back to take
            // effect.
            Material[] mats = LidRenderer.sharedMaterials;
            if (currentPanelIndex == 1) {
                mats[2] = GlowMaterial;
            }
            if (currentPanelIndex == 2) {
                mats[3] = GlowMaterial;
            }
            if (currentPanelIndex == 3) {
                mats[1] = GlowMaterial;
            }
            LidRenderer.sharedMaterials = mats;

            if (currentPanelIndex == Panels.Length) {
                reSpin = false;
                Debug.Log("SeeNSay puzzle complete! Release the spiders!");
                // A kinematic body ignores forces, so the lid is released before the impulse
                // pushes it along its forward axis.
                lidRigidbody.isKinematic = false;
                lidRigidbody.AddForce(lidRigidbody.transform.forward * 10, ForceMode.Impulse);
                yield return new WaitForFixedUpdate();

                AnimationManager.Instance.PlayAnimation(SpiderScurryClip, null);
                AudioManager.PlaySFX(SeeNSayPopSound, null, transform);
                puzzleComplete = true;
                if (DorvodorSteamworks.Instance != null) {
                    DorvodorSteamworks.Instance.UnlockAchievement("WEATHER_ACHIEVEMENT_1_5");
                }
                SaveManager.Instance.Data.CurrentPuzzleSolved = true;
                SaveManager.Instance.Save(true);
                yield break;
            } else {
                // Waits for the panel that was just checked to finish its sound before spinning
                // again.
                yield return new WaitForSeconds(AudioManager.GetFmodEventLength(Panels[currentPanelIndex - 1].SeeNSayPanelSoundFmodEvent));
            }
        } else {
            AudioManager.PlaySFX(SeeNSayWrongSoundFmodEvent, null, transform);
            Debug.Log("Current SeeNSay pannel is not active! Incorrect!");
        }

        // A re-spin goes through ClickedOnLever, which replays the lever sound and animation while
        // the lever stays locked.
        if (reSpin) {
            ClickedOnLever(LeverClickable.gameObject);
        }
        else if (!puzzleComplete) {
            LeverClickable.SetClickable(true);
        }
    }
}
