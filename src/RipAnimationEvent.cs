/*
 * Runs at the end of the rip animation: it stops the Animator and enables each direct child's
 * collider.
 */
using UnityEngine;

public class RipAnimationEvent : MonoBehaviour
{
    public GameObject handSocket;
    
    void EndRippingToy(float isWooly) // called at the end of the animation
    {
        print("Rip");
        
        GetComponent<Animator>().enabled = false;
        foreach(Transform child in transform)
        {
            if(child.GetComponent<Collider>() != null)
            {
                child.GetComponent<Collider>().enabled = true;
            }
        }

        if(isWooly == 1)
        {
            transform.GetChild(0).SetParent(handSocket.transform);
            // Moving child 0 shifts the indices, so this takes what was the fifth child.
            transform.GetChild(3).SetParent(handSocket.transform);
        }
    }
}
