// Stand-in for the engine's AudioSource: keeps its volume; nothing here starts it, so it is never playing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public bool isPlaying { get { return false; } }

        public void Pause() { }

        public void UnPause() { }

        public void Stop() { }
    }
}
