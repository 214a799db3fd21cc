/*
 * The radio plays a looping music event whose loudness is the radio's own 0–1 volume times the
 * global `AudioManager.Volume`. Each click raises the volume by 0.1 and wraps back to 0 after 1.
 * Every change goes through SetVolume, which updates the event, notifies `onAdjustVolume` and
 * redraws a ten-character text bar. Awake subscribes to global volume changes and OnDisable stops
 * the music and unsubscribes.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using TMPro;
using UnityEngine;

namespace TalmeRa.Dorvodor.SecondGame {
    [RequireComponent(typeof(ClickableObject))]
    public class Radio : Resettable {
        public TextMeshPro volumeText;
        public float volume;

        public EventReference music;
        EventInstance musicInstance;
        public EventReference onClickSfx;

        public Action<float> onAdjustVolume;

        void Awake() {
            musicInstance = AudioManager.PlaySFX(music, null, transform);
            musicInstance.setVolume(volume * AudioManager.Volume);
            GetComponent<ClickableObject>().OnClickUpEvent += OnClick;
            AudioManager.onVolumeChanged += SetGlobalVolume;
            // This call overrides the inspector value applied two lines up, so the radio always
            // starts at 0.5.
            SetVolume(0.5f);
        }

        void OnDisable() {
            AudioManager.StopSFX(music, false);
            AudioManager.onVolumeChanged -= SetGlobalVolume;
        }

        void Update() {
        }

        public void OnClick(GameObject go) {
            AudioManager.PlaySFX(onClickSfx);
            AdjustVolume(0.1f);
        }

        public void AdjustVolume(float normalizedAmount) {
            float newVol = volume + normalizedAmount;
            // Rounding to hundredths removes float drift, so 0.7 + 0.1 becomes exactly 0.8. The
            // step cycles 0, 0.1, …, 1.0, then 1.1 > 1 wraps to 0.
            newVol = MathF.Round(newVol * 100) / 100f;
            if (newVol > 1)
                newVol = 0;

            SetVolume(newVol);
        }

        public void SetGlobalVolume(float globalVolume) {
            musicInstance.setVolume(volume * globalVolume);
        }

        public void SetVolume(float normalizedValue) {
            // The bar below is built from `normalizedValue` with `i < value*10`. For 0.5, that is
            // 5.0, giving "Volume: IIIII.....". For 0.35, it is 3.5, giving four I's.
            volume = Mathf.Clamp(normalizedValue, 0, 1);
            musicInstance.setVolume(volume * AudioManager.Volume);
            onAdjustVolume?.Invoke(volume);

            string volumeDisplay = "Volume: ";

            float floatDisplay = normalizedValue * 10f;
            Debug.Log(floatDisplay);

            for (int i = 0; i < 10; i++) {
                if (i < floatDisplay)
                    volumeDisplay += "I";
                else
                    volumeDisplay += ".";
            }

            volumeText.text = volumeDisplay;
        }

        public override void EnableTrigger() {
            base.EnableTrigger();

            SetVolume(0.5f);
        }

        public override void Reset() {
            SetVolume(0.5f);
        }
    }
}
