// Stand-in for the engine's AudioMixerGroup: a placeholder type that scenes assign (nothing is mixed).
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
