// Stand-in for the CommandTerminal console's namespace: src only imports it. A namespace with no type does not reach another assembly, so it holds one internal placeholder.
namespace CommandTerminal
{
    internal static class NamespacePlaceholder
    {
    }
}
