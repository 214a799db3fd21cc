/*
 * Piano key that caches its required ClickableObject in Awake and plays its FMOD note at its own
 * position. PlayNote sets the "piano tune" parameter to 0 for a correct press and to 1 for a wrong
 * one.
 */
using FMODUnity;
using UnityEngine;


namespace TalmeRa.Dorvodor.FirstGame
{
    [RequireComponent(typeof(ClickableObject))]

    public class PianoKey : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Compared with the entries of the active PianoCode when the key is played as part of a
        /// sequence.
        /// </summary>
        public Key Key;
        public EventReference KeyNoteFmodEvent;

        public ClickableObject Clickable
        {
            get; private set;
        }

        #endregion

        #region Event Methods

        private void Awake()
        {
            Clickable = GetComponent<ClickableObject>();
        }
        
        public void PlayNote(bool onKey)
        {
            FMODParamater parameters = null;

            if (onKey)
            {
                parameters = new FMODParamater("piano tune", 0f);
            }
            else
            {
                parameters = new FMODParamater("piano tune", 1f);
            }

            AudioManager.PlaySFXWithParam(KeyNoteFmodEvent, parameters, transform);
        }

        #endregion
    }
}
