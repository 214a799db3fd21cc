/*
 * Lazily loads and caches the GameSettings asset from Resources under the type's name. If the
 * asset is missing it logs an error and returns null, and tries again on the next access.
 */
using UnityEngine;

public class GameSettings : ScriptableObject {
    private static GameSettings instance;
    public static GameSettings Instance {
        get {
            if (instance == null) {
                string name = typeof(GameSettings).Name;
                instance = Resources.Load<GameSettings>(name);
                if (instance == null) {
                    Debug.LogError("Could not find GameSettings in Resources at: " + name);
                    return null;
                }
            }
            return instance;
        }
    }

    public double VideoFrameRate = 2;
}
