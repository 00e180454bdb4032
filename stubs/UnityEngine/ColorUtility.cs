// Stand-in for Unity's engine (not rebuilt here): Color32 (with Lerp) and ColorUtility's HTML colour parsing.
using System.Globalization;

namespace UnityEngine
{
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        }
    }

    public static class ColorUtility
    {
        /// <summary>"#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA" (alpha 1 when absent).</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
            // A string without a leading '#' fails here, colour names such as "red" included,
            // whereas Unity's ColorUtility also accepts a set of named colours.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }
            string lHex = htmlString.Substring(1);
            if (lHex.Length == 3 || lHex.Length == 4)
            {
                string lLong = "";
                foreach (char lDigit in lHex)
                {
                    lLong += new string(lDigit, 2);
                }
                lHex = lLong;
            }
            if ((lHex.Length != 6 && lHex.Length != 8) || !uint.TryParse(lHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint lValue))
            {
                return false;
            }
            if (lHex.Length == 6)
            {
                lValue = (lValue << 8) | 0xff;
            }
            color = new Color((lValue >> 24) / 255f, ((lValue >> 16) & 0xff) / 255f, ((lValue >> 8) & 0xff) / 255f, (lValue & 0xff) / 255f);
            return true;
        }
    }
}
