// Stand-in for the engine's Playables namespace: src only imports it. A namespace with no type does not reach another assembly, so it holds one internal placeholder.
namespace UnityEngine.Playables
{
    internal static class NamespacePlaceholder
    {
    }
}
