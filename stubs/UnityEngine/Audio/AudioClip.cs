// Stand-in for the engine's AudioClip: a silent placeholder type that scenes assign.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
