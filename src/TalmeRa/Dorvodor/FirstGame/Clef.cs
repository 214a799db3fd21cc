using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    /// <summary>
    /// Sits on a Clef-tagged collider and tells the sheet music it touches which key it carries.
    /// </summary>
    public class Clef : MonoBehaviour {
        [SerializeField] private Music music = new Music();

        public Music GetMusic() {
            return music;
        }
    }
}
