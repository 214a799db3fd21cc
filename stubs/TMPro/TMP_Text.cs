// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro): graphics that keep their text, font size and font material; no mesh is built.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        static Material defaultFontMaterial;
        Material _fontSharedMaterial;

        public string text { get; set; } = "";
        public float fontSizeMax { get; set; } = 72f;

        /// <summary>The font's material: the one set, or else the default font's, which all texts share.</summary>
        public Material fontSharedMaterial
        {
            get
            {
                if (_fontSharedMaterial != null) return _fontSharedMaterial;
                if (defaultFontMaterial == null) defaultFontMaterial = new Material("Default Font Material");
                return defaultFontMaterial;
            }
            set { _fontSharedMaterial = value; }
        }

        /// <summary>Does nothing: there is no text mesh to rebuild.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
