/*
 * Activates every object in enableObjects or deactivates every object in disableObjects, one
 * public method per list, each walking its array in order.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour
{
    public GameObject[] enableObjects;
    public GameObject[] disableObjects;
    
    public void EnableObjects()
    {
        foreach (GameObject go in enableObjects)
        {
            go.SetActive(true);
        }
    }

    public void DisableObjects()
    {
        foreach (GameObject go in disableObjects)
        {
            go.SetActive(false);
        }
    }
}
