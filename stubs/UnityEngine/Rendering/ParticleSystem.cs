// Stand-in for the engine's ParticleSystem: plays for its duration in game time and then stops (emits nothing).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        float endTime;

        /// <summary>Seconds a Play lasts, emission and particles' lives together; set by whoever builds the scene.</summary>
        public float duration { get; set; } = 5f;

        public bool isPlaying { get { return Time.time < endTime; } }

        /// <summary>Starts it, unless it is playing already.</summary>
        public void Play()
        {
            if (!isPlaying) endTime = Time.time + duration;
        }
    }
}
