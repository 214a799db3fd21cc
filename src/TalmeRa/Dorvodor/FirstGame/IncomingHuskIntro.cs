using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    public class IncomingHuskIntro : MonoBehaviour
    {
        void OnMouseDown() //Method that gets invoked to satisfy script "HallwayDoor"
        {
            // Requires a HallwayDoor on this same GameObject before hiding it.
            GetComponent<HallwayDoor>().enabled = true;
            this.gameObject.SetActive(false); //Sets it to false, essentially disables it. 
        }
    }
}
