/*
 * Plays this button's press sound through AudioManager, with an FMOD parameter named "batteries"
 * set to 1 when the voice should play and 0 when it should not. Awake caches the sibling
 * ClickableObject, which RequireComponent keeps present, so other code can read it.
 */
using UnityEngine;
using FMODUnity;
using TalmeRa.Dorvodor.FirstGame;

namespace TalmeRa.Dorvodor.FirstGame
{
    [RequireComponent(typeof(ClickableObject))]
    public class BlabbotButton : MonoBehaviour
    {
        public ClickableObject Clickable { get; private set; }
        public BlabButtonType ButtonType;
        public EventReference ButtonPressedFmodEvent;

        private void Awake()
        {
            Clickable = GetComponent<ClickableObject>();
        }

        public void ButtonPressed(bool playVoice)
        {
            FMODParamater voiceParam = null;
            // The event gets the same parameter name either way; only its value tells the sound
            // whether to include the voice.
            if (playVoice) voiceParam = new FMODParamater("batteries", 1f);
            else voiceParam = new FMODParamater("batteries", 0);

            AudioManager.PlaySFXWithParam(ButtonPressedFmodEvent, voiceParam, transform);
        }
    }
}
