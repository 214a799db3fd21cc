/*
 * Tracks whether an object is pooled and keeps its GameObject's active state in step.
 */
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
    public bool IsPooled;

    public virtual void Pool()
    {
        IsPooled = true;
        gameObject.SetActive(false);
    }

    public virtual void Unpool()
    {
        IsPooled = false;
        gameObject.SetActive(true);
    }
}
