// Stand-in for the engine's VideoPlayer: plays a clip by the clock (its time advancing each frame while playing), reports the frame, seeks, prepares, and raises its events; nothing is decoded or shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None, AudioSource, Direct }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted, seekCompleted, loopPointReached;

        VideoClip _clip;
        double _time;
        bool preparing, seeking;
        readonly Dictionary<ushort, AudioSource> targetAudioSources = new Dictionary<ushort, AudioSource>();
        readonly Dictionary<ushort, bool> audioTracksEnabled = new Dictionary<ushort, bool>();

        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount { get; set; }

        /// <summary>A new clip stops the player; it must be prepared (or played) again.</summary>
        public VideoClip clip
        {
            get { return _clip; }
            set
            {
                if (value == _clip) return;
                Stop();
                _clip = value;
            }
        }

        public ulong frameCount { get { return _clip == null ? 0UL : _clip.frameCount; } }

        /// <summary>The playback time in seconds; setting it seeks, and seekCompleted follows on the next frame.</summary>
        public double time
        {
            get { return _time; }
            set
            {
                if (_clip == null) return;
                _time = Math.Max(0d, Math.Min(value, _clip.length));
                seeking = true;
            }
        }

        /// <summary>The frame shown at the current time, or -1 while no clip is prepared; setting it seeks to that frame's time.</summary>
        public long frame
        {
            get
            {
                if (_clip == null || !isPrepared || frameCount == 0) return -1;
                return Math.Min((long)Math.Floor(_time * _clip.frameRate + 1e-6), (long)frameCount - 1);
            }
            set { time = _clip == null || _clip.frameRate <= 0 ? 0d : value / _clip.frameRate; }
        }

        /// <summary>Starts preparing the clip; isPrepared turns true, and prepareCompleted is raised, on the player's next frame.</summary>
        public void Prepare()
        {
            if (_clip != null && !isPrepared) preparing = true;
        }

        public void Play()
        {
            if (_clip == null) return;
            if (_time >= _clip.length) _time = 0d;
            isPrepared = true;
            preparing = false;
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            if (_clip == null) return;
            isPrepared = true;
            preparing = false;
            isPlaying = false;
            isPaused = true;
        }

        /// <summary>Stops playback, goes back to the start and lets the prepared clip go.</summary>
        public void Stop()
        {
            isPlaying = isPaused = isPrepared = preparing = seeking = false;
            _time = 0d;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { audioTracksEnabled[trackIndex] = enabled; }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { targetAudioSources[trackIndex] = source; }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (seeking)
            {
                seeking = false;
                seekCompleted?.Invoke(this);
            }
            if (!isPlaying || _clip == null) return;
            _time += Time.deltaTime;
            if (_time < _clip.length) return;
            // The clip's end: it starts over when looping, else it stops on its last frame.
            if (isLooping) _time = _clip.length > 0d ? _time % _clip.length : 0d;
            else { _time = _clip.length; isPlaying = false; }
            loopPointReached?.Invoke(this);
        }
    }
}
