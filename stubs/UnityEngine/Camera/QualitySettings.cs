// Stand-in for the engine's QualitySettings: the engine's six named levels, the current one and vSyncCount, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int level = 5;

        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return level; }

        /// <summary>Sets the level, kept within the levels there are.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }

        internal static void Reset() { level = 5; vSyncCount = 1; }
    }
}
