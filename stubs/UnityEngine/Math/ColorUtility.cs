// Stand-in for the engine's ColorUtility: parses HTML colour strings (#RGB, #RGBA, #RRGGBB, #RRGGBBAA, colour names).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ToHtmlStringRGB and ToHtmlStringRGBA are absent here; only parsing is given.
    /// </summary>
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = "FF0000", ["cyan"] = "00FFFF", ["blue"] = "0000FF", ["darkblue"] = "0000A0",
            ["lightblue"] = "ADD8E6", ["purple"] = "800080", ["yellow"] = "FFFF00", ["lime"] = "00FF00",
            ["fuchsia"] = "FF00FF", ["white"] = "FFFFFF", ["silver"] = "C0C0C0", ["grey"] = "808080",
            ["gray"] = "808080", ["black"] = "000000", ["orange"] = "FFA500", ["brown"] = "A52A2A",
            ["maroon"] = "800000", ["green"] = "008000", ["olive"] = "808000", ["navy"] = "000080",
            ["teal"] = "008080", ["aqua"] = "00FFFF", ["magenta"] = "FF00FF",
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString)) return false;

            string hex;
            if (htmlString[0] == '#') hex = htmlString.Substring(1);
            else if (!Names.TryGetValue(htmlString, out hex)) return false;

            // Short forms: each digit stands for a doubled digit (#2E3 = #22EE33).
            if (hex.Length == 3 || hex.Length == 4)
            {
                char[] longForm = new char[hex.Length * 2];
                for (int i = 0; i < hex.Length; i++) longForm[2 * i] = longForm[2 * i + 1] = hex[i];
                hex = new string(longForm);
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint value)) return false;
            if (hex.Length == 6) value = (value << 8) | 0xFF;

            color = new Color(
                ((value >> 24) & 0xFF) / 255f,
                ((value >> 16) & 0xFF) / 255f,
                ((value >> 8) & 0xFF) / 255f,
                (value & 0xFF) / 255f);
            return true;
        }
    }
}
