/*
 * Lazily finds and caches the scene's T; InstanceAlreadyExists destroys the GameObject of any
 * other copy. Subclasses with their own Awake, such as SaveManager and SubtitleManager, call it
 * themselves.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    public static T Instance 
    { 
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        } 
    }

    void Awake()
    {
        InstanceAlreadyExists(true);
    }

    public bool InstanceAlreadyExists(bool destroyThis = true)
    {
        if (Instance != this)
        {
            if(destroyThis) Destroy(gameObject);
            return true;
        }

        return false;
    }
}
