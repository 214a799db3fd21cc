using UnityEngine;

namespace TalmeRa.Dorvodor.FirstGame {
    public class LookUntilHit : MonoBehaviour {
        [SerializeField] private Key keyBeStruck;
        void OnTriggerEnter(Collider other) {
            /// <summary>
            /// Method handles the special collisional conditions that can happen (for now, specifically to satisfy album puzzle condition)
            /// </summary>
            /// 
            ///
            if (other.tag == "Clef") {
                Music music = other.GetComponent<Clef>().GetMusic();
                // Only a clef of exactly this key hides the object; other keys and non-clef
                // colliders are ignored.
                if (music.clefKey == keyBeStruck)
                    {
                        gameObject.SetActive(false);
                    }
            }
        }
    }
}
