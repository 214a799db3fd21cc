using UnityEngine;
using UnityEngine.UI;

namespace TalmeRa.Dorvodor.FirstGame {
    public class StringReceiver : MonoBehaviour
    {
        [SerializeField] private GameObject hyperRainObject;
        [SerializeField] private Text albumObjective;
        [SerializeField] private GameObject musicSheet;

        void Awake() {
            this.gameObject.SetActive(true);
            hyperRainObject.SetActive(false);
            /// <summary>
            /// Method tells what gameobjects will be visible on screen and what will not, satisfies puzzle inferences
            /// </summary>
            ///
            albumObjective.text = "Find the album to play me";

            // The text was just set to this value, so the music sheet always starts hidden.
            if (albumObjective.text == "Find the album to play me") {
                musicSheet.SetActive(false);
            }

        }

        /// <summary>
        /// Reveals Hyper Rain and updates the objective; the music sheet is not shown again here.
        /// </summary>
        void OnMouseDown() {
            
            /// <summary>
            /// Invokes the following things, turns on a gameobject and prints something to the screen, satisfies puzzle inferences
            /// </summary>
            ///

            hyperRainObject.SetActive(true);
            albumObjective.text = "Now reveal the cards you've won with Hyper Rain";

        }
    }
}
