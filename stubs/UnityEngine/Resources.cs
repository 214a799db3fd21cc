// Stand-in for the engine's Resources and TextAsset: loads src/Resources data copied beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; } = "";
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly string[] textEndings = { ".txt", ".srt", ".json", ".bytes", ".csv" };

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static void Forget() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/');
            if (loaded.TryGetValue((path, type), out Object cached) && cached) return cached;
            Object result = null;
            string basePath = Path.Combine(Folder, path);
            // Only ScriptableObjects from a .json file and TextAssets from the text endings above
            // load here; any other type gives null, unlike Unity, which also loads textures,
            // prefabs and other assets.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(basePath + ".json"))
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(basePath + ".json"), so);
                so.name = Path.GetFileName(path);
                result = so;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ending in textEndings)
                    if (File.Exists(basePath + ending)) { result = new TextAsset(File.ReadAllText(basePath + ending)) { name = Path.GetFileName(path) }; break; }
            }
            if (result != null) loaded[(path, type)] = result;
            return result;
        }
    }
}
