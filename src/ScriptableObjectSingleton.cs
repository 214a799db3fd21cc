/*
 * Lazily loads and caches the asset of type T from Resources under Singletons, named by T's full
 * type name; a failed load is retried on the next access.
 */
using System.IO;
using UnityEngine;

public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
{
    static T _instance;

    const string singletonFolder = "Singletons";
    public static T Instance 
    { 
        get
        {
            if(_instance == null)
            {
                _instance = GetInstance();
            }

            return _instance;
        } 
    }

    static T GetInstance()
    {
        return Resources.Load<T>(Path.Combine(singletonFolder, typeof(T).ToString()));
    }
}
