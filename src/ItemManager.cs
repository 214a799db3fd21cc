/*
 * At Awake, finds every Resettable, including inactive ones, and calls Initialize on each.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour {

    Resettable[] items;

    private void Awake() {
        items = FindObjectsOfType<Resettable>(true);

        for (int i = 0; i < items.Length; i++) {
            items[i].Initialize();
        }
    }
}
