// Stand-in for Unity's engine (not rebuilt here): ColorUtility, reading "#RGB", "#RGBA", "#RRGGBB" and "#RRGGBBAA".
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 1f);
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
            if ((lHex.Length != 6 && lHex.Length != 8) || !uint.TryParse(lHex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint lValue))
            {
                return false;
            }
            if (lHex.Length == 6)
            {
                lValue = (lValue << 8) | 0xFF;
            }
            color = new Color((lValue >> 24) / 255f, ((lValue >> 16) & 0xFF) / 255f, ((lValue >> 8) & 0xFF) / 255f, (lValue & 0xFF) / 255f);
            return true;
        }
    }
}
