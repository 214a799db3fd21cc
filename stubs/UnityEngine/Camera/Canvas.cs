// Stand-in for the engine's Canvas: covers the screen (pixelRect) and keeps its event camera.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }
}
