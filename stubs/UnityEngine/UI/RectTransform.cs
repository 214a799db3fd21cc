// Stand-in for the engine's RectTransform: a Transform that also keeps a UI rectangle's anchored position and size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }
}
