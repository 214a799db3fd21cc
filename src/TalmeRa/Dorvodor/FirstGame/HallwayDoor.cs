using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalmeRa.Dorvodor.FirstGame {
    public class HallwayDoor : ClickableObject
    {
        void OnMouseDown ()
        {
            // The scene loads next frame, so the base click still runs here.
            SceneManager.LoadScene ("HallwayScene"); //Loads the hallway scene
            base.onClick(); //Invokes the base method from script "ClickableObject" to satisfy rotation requirements
        }
    }
}
