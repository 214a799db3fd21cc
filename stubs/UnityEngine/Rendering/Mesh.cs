// Stand-in for the engine's Mesh and MeshFilter: a blank mesh placeholder and the component that holds one.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
