/*
 * Destroys its GameObject once its renderer is no longer visible to any camera.
 */
using UnityEngine;

public class RemoveWhenOutOfView : MonoBehaviour
{
    private void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
}
