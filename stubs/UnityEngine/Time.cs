// Stand-in for the engine's Time: scaled and unscaled clocks advanced by the stand-in's frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}
