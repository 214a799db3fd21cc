// Stand-in for the engine's AnimationClip, AnimationEvent and RuntimeAnimatorController: placeholders that carry a name, a length, events and a clip list.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds; set by whoever builds the placeholder (the engine reads it from the clip's curves).</summary>
        public float length { get; set; } = 1f;

        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
