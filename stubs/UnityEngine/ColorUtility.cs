// Stand-in for Unity's ColorUtility: parses HTML colour strings ("#RGB", "#RRGGBB", "#RGBA", "#RRGGBBAA", names) and writes hex.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = "FF0000FF", ["cyan"] = "00FFFFFF", ["blue"] = "0000FFFF", ["darkblue"] = "0000A0FF",
            ["lightblue"] = "ADD8E6FF", ["purple"] = "800080FF", ["yellow"] = "FFFF00FF", ["lime"] = "00FF00FF",
            ["fuchsia"] = "FF00FFFF", ["white"] = "FFFFFFFF", ["silver"] = "C0C0C0FF", ["grey"] = "808080FF",
            ["gray"] = "808080FF", ["black"] = "000000FF", ["orange"] = "FFA500FF", ["brown"] = "A52A2AFF",
            ["maroon"] = "800000FF", ["green"] = "008000FF", ["olive"] = "808000FF", ["navy"] = "000080FF",
            ["teal"] = "008080FF", ["aqua"] = "00FFFFFF", ["magenta"] = "FF00FFFF",
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            string hex;
            if (htmlString[0] == '#')
            {
                string digits = htmlString.Substring(1);
                if (digits.Length == 3 || digits.Length == 4)
                {
                    hex = "";
                    foreach (char c in digits)
                    {
                        hex += new string(c, 2);
                    }
                }
                else if (digits.Length == 6 || digits.Length == 8)
                {
                    hex = digits;
                }
                else
                {
                    return false;
                }
                if (hex.Length == 6)
                {
                    hex += "FF";
                }
            }
            else if (!Names.TryGetValue(htmlString, out hex))
            {
                return false;
            }
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint rgba))
            {
                return false;
            }
            color = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
            return true;
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }
    }
}
