// Stand-in for the engine's AudioClip: a silent placeholder whose length comes from its sample count and frequency.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        int samples;
        int frequency;

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
