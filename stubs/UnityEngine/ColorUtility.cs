// Stand-in for Unity's UnityEngine.ColorUtility (the engine is not here): parses "#RGB", "#RGBA", "#RRGGBB" and "#RRGGBBAA".
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default(Color);
            // This stub rejects any string without a leading '#', whereas Unity also accepts
            // colour names such as "red".
            if (htmlString == null || !htmlString.StartsWith("#"))
            {
                return false;
            }
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex += "FF";
            }
            uint value;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            color = new Color((value >> 24) / 255f, ((value >> 16) & 255) / 255f, ((value >> 8) & 255) / 255f, (value & 255) / 255f);
            return true;
        }
    }
}
