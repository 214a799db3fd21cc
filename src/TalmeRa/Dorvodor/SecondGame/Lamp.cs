/*
 * The lamp is a clickable light switch. Awake wires each click-up to Toggle and reads the starting
 * state from `light.enabled`. SetToggle is the one path that changes state: it skips repeated
 * states, plays the on or off animation and sound only while the object is active, then sets both
 * lights and the bulb material and notifies `onToggle`. Reset and EnableTrigger force the lamp
 * off. OnEnable starts a coroutine that blocks clicks when the player already has an interactable.
 */
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;

namespace TalmeRa.Dorvodor.SecondGame {
    [RequireComponent(typeof(ClickableObject))]
    public class Lamp : Resettable {
        public Action<bool> onToggle;
        public bool isOn;
        public Light light;
        public Light lampLight;

        public ClickableObject clickable;

        public AnimationClip turnOn;
        public AnimationClip turnOff;

        public EventReference onSfx;
        public EventReference offSfx;

        public Material lightBulbOn;
        public Material lightBulbOff;
        public GameObject lampModel;

        /// <summary>
        /// The scene's setting of `light.enabled` decides `isOn`, and `lampLight` and the bulb
        /// material are forced to match it, so all three start in agreement.
        /// </summary>
        private void Awake() {
            clickable.OnClickUpEvent += Toggle;

            isOn = light.enabled;
            lampLight.enabled = isOn;

            if (light.enabled)
                lampModel.GetComponent<Renderer>().material = lightBulbOn;
            else
                lampModel.GetComponent<Renderer>().material = lightBulbOff;
        }

        private void OnEnable() {
            // HandleState waits one frame before checking the player's current interactable.
            StartCoroutine(HandleState());
        }

        /// <summary>
        /// The lamp can be clicked only while no interactable is active; any non-null interactable
        /// blocks clicks.
        /// </summary>
        public override void OnInteractableChanged(InteractableObject interactable) {
            // We don't want the lamp to be interactable during cutscenes
            clickable.SetClickable(interactable == null, false);
        }

        public void Toggle(GameObject go) {
            SetToggle(!isOn);
        }

        public void SetToggle(bool state) {
            // Because of this early return, asking for the current state replays no animation or
            // sound and fires no `onToggle`. For example, Reset on a lamp that is already off does
            // nothing.
            if (isOn == state)
                return;

            isOn = state;
            // The state change still applies when the object is inactive; only the animation and
            // sound are skipped.
            if (gameObject.activeSelf) {
                if (state) {
                    Singleton<AnimationManager>.Instance.PlayAnimation(turnOn);
                    AudioManager.PlaySFX(onSfx, null, transform);
                }
                else {
                    Singleton<AnimationManager>.Instance.PlayAnimation(turnOff);
                    AudioManager.PlaySFX(offSfx, null, transform);
                }
            }

            light.enabled = isOn;
            lampLight.enabled = isOn;
            if (light.enabled)
                lampModel.GetComponent<Renderer>().material = lightBulbOn;
            else
                lampModel.GetComponent<Renderer>().material = lightBulbOff;

            // Listeners run after both lights and the material are updated, and they receive the
            // new state.
            onToggle?.Invoke(state);
        }

        private IEnumerator HandleState() {
            yield return null;

            // For some reason, clicking on the lamp while in the Door Puzzle doesn't properly unclick it.
            if (Singleton<PlayerInputController>.Instance.CurrentInteractable != null) {
                clickable.SetClickable(false, false);
            }
        }

        public override void EnableTrigger() {
            base.EnableTrigger();
            // base.EnableTrigger runs first, then the lamp is switched off through the same path
            // as a click.
            SetToggle(false);
        }

        public override void Reset() {
            SetToggle(false);
        }
    }
}
