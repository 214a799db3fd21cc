using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    public class ParkBench : ClickableObject
    {
        [SerializeField] private GameObject futurePuzzle;
        
        void Awake() //Method that gets invoked as soon as scene is loaded
        {
            gameObject.SetActive(true);
        }
        void OnMouseDown() //Method that gets invoked when player has clicked on stow key card
        {
            // The follow-up puzzle is optional; without it a click does nothing, and base.onClick
            // is not called.
            if (futurePuzzle != null) {
                futurePuzzle.SetActive(true); //The future puzzle, Hyper Rain, has activated, but stow key has been obtained
            }
        }
    }
}
