// Stand-in for the engine's Light: a component that keeps its intensity (lights nothing).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
