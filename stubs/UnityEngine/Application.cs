// Stand-in for the engine's Application and PlayerPrefs: the data folder, quitting, and preferences kept in a file there.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        /// <summary>
        /// Always false in this stub, while Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always true in this stub, while in the Editor Unity gives false outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// A fixed string in this stub, while Unity returns the version set in Player Settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() { Engine.Quit(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> keys;

        static string FilePath { get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return keys;
            }
        }

        internal static void Forget() { keys = null; }

        public static bool HasKey(string key) { return Keys.ContainsKey(key); }
        public static void DeleteKey(string key) { Keys.Remove(key); }
        public static void DeleteAll() { Keys.Clear(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Keys[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetFloat(string key, float value) { Keys[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetString(string key, string value) { Keys[key] = JsonSerializer.SerializeToElement(value); }

        public static void Save()
        {
            if (keys == null) return;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(keys));
        }
    }
}
