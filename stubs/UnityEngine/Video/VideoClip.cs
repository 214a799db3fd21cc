// Stand-in for the engine's VideoClip: a blank clip with a name, a length in seconds and a frame rate.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(string name, double length, double frameRate = 30)
        {
            this.name = name;
            this.length = length;
            this.frameRate = frameRate;
        }

        public double length { get; }
        public double frameRate { get; }
        public ulong frameCount { get { return (ulong)Math.Round(length * frameRate); } }
    }
}
