// Stand-in for the engine's UI graphics (Graphic, Image, Text): components that keep their colour, material, sprite and text.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;
        Material _material;

        public Color color { get; set; } = Color.white;

        /// <summary>The material set on it, or else the one default UI material all graphics share, as in the engine.</summary>
        public Material material
        {
            get
            {
                if (_material != null) return _material;
                if (defaultMaterial == null) defaultMaterial = new Material("Default UI Material");
                return defaultMaterial;
            }
            set { _material = value; }
        }

        /// <summary>The object's RectTransform, added beside its Transform if it has none.</summary>
        public RectTransform rectTransform { get { return GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public static class LayoutRebuilder
    {
        /// <summary>Does nothing: the stand-in lays nothing out, so sizes stay as set.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
