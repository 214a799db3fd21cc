// Stand-in for the engine's AudioSource: plays its clip silently, in real time, until the clip's length has passed.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float time;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>False while paused, as the engine's.</summary>
        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            time = 0f;
            paused = false;
            playing = clip != null && isActiveAndEnabled;
            if (!isActiveAndEnabled) Debug.LogWarning("Can not play a disabled audio source");
        }

        public void Pause() { paused = playing; }

        public void UnPause() { paused = false; }

        public void Stop() { playing = paused = false; time = 0f; }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.unscaledDeltaTime;
            if (time >= clip.length) Stop();
        }

        void OnDisable() { Stop(); }
    }
}
