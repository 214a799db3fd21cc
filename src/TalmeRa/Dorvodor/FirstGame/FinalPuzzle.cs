using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalmeRa.Dorvodor.FirstGame {
    public class FinalPuzzle : MonoBehaviour
    {
        [SerializeField] private Key clefKey;
        [SerializeField] private Text musicDisplay;
        [SerializeField] private GameObject clefToDisappear;

        void Positive() //An exception method, should the player have placed the clef in the right spot
        {
            this.gameObject.SetActive(false);
            clefToDisappear.SetActive(false);
        }
        /// <summary>
        /// Acts only on the exact string "Negative".
        /// </summary>
        void Negative(string hyperDoorString) //An exception method for what will be displayed if comparison fails
        {
            if (hyperDoorString == "Negative") {
            StartCoroutine( "Displayed");
            }
        }
        IEnumerator Displayed() //Timer method for how long red output will be visible on screen
        {
            yield return new WaitForSeconds(3f); //Stays on for 3 seconds
            musicDisplay.text = ""; //Then it disappears              
        }
        
        /// <summary>
        /// Only Clef-tagged colliders are checked, and they must carry a Clef component for
        /// GetMusic to be reached.
        /// </summary>
        void OnTriggerEnter(Collider other) //Method to be invoked when the clef has collided successfully with the sheet music
        {
            if (other.tag == "Clef")
            {
                Music fetchedMusic = other.GetComponent<Clef>().GetMusic();
                // A wrong key shows red text that clears after three seconds. A matching key runs
                // the attached ClickableObject click, if any, then hides this object and the clef.
                if (fetchedMusic.clefKey != clefKey) {
                    musicDisplay.color = Color.red;
                    musicDisplay.text = "Your music doesn't add up!";
                    StartCoroutine("Displayed");
                }
                else {
                ClickableObject clickable = GetComponent<ClickableObject>();
                if (clickable != null) clickable.onClick();
                Positive();
                }
            }
        }
    }

    
}
