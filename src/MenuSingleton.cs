/*
 * Each subclass exposes one cached instance, found in the scene on first access. A later copy
 * destroys its own GameObject in Awake. Subclasses re-check InstanceAlreadyExists before their own
 * setup.
 */
using UnityEngine;

public class MenuSingleton<T>: Menu where T : Menu
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    public override void Awake()
    {
        base.Awake();

        InstanceAlreadyExists();
    }

    public bool InstanceAlreadyExists(bool destroyThis = true)
    {
        if (Instance != this)
        {
            if (destroyThis)
                Destroy(gameObject);
            return true;
        }
        return false;
    }
}
