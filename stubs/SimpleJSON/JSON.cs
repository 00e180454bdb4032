// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        // Strict JSON. Empty text gives a JSON null node; malformed text throws a FormatException.
        public static JSONNode Parse(string pText)
        {
            int lPos = 0;
            pText = pText ?? "";
            if (pText.Length > 0 && pText[0] == '\uFEFF')
            {
                lPos = 1;
            }
            SkipSpaces(pText, ref lPos);
            if (lPos == pText.Length)
            {
                return new JSONNull();
            }
            JSONNode lRoot = ParseValue(pText, ref lPos);
            SkipSpaces(pText, ref lPos);
            if (lPos != pText.Length)
            {
                throw Error("unexpected text after the value", lPos);
            }
            return lRoot;
        }

        private static JSONNode ParseValue(string pText, ref int pPos)
        {
            SkipSpaces(pText, ref pPos);
            if (pPos >= pText.Length)
            {
                throw Error("unexpected end", pPos);
            }
            char lChar = pText[pPos];
            switch (lChar)
            {
                case '{':
                    return ParseObject(pText, ref pPos);
                case '[':
                    return ParseArray(pText, ref pPos);
                case '"':
                    return new JSONString(ParseString(pText, ref pPos));
                case 't':
                    ExpectWord(pText, ref pPos, "true");
                    return new JSONBool(true);
                case 'f':
                    ExpectWord(pText, ref pPos, "false");
                    return new JSONBool(false);
                case 'n':
                    ExpectWord(pText, ref pPos, "null");
                    return new JSONNull();
                default:
                    if (lChar == '-' || (lChar >= '0' && lChar <= '9'))
                    {
                        return ParseNumber(pText, ref pPos);
                    }
                    // SimpleJSON itself reads unquoted text as a bare token (true, false and null
                    // in any case, a number if it parses, otherwise a string); this stub throws a
                    // FormatException instead.
                    throw Error("unexpected character '" + lChar + "'", pPos);
            }
        }

        private static JSONNode ParseObject(string pText, ref int pPos)
        {
            JSONObject lObject = new JSONObject();
            pPos++;
            SkipSpaces(pText, ref pPos);
            if (pPos < pText.Length && pText[pPos] == '}')
            {
                pPos++;
                return lObject;
            }
            while (true)
            {
                SkipSpaces(pText, ref pPos);
                if (pPos >= pText.Length || pText[pPos] != '"')
                {
                    throw Error("expected a key", pPos);
                }
                string lKey = ParseString(pText, ref pPos);
                SkipSpaces(pText, ref pPos);
                Expect(pText, ref pPos, ':');
                lObject[lKey] = ParseValue(pText, ref pPos);
                SkipSpaces(pText, ref pPos);
                if (pPos < pText.Length && pText[pPos] == ',')
                {
                    pPos++;
                    continue;
                }
                Expect(pText, ref pPos, '}');
                return lObject;
            }
        }

        private static JSONNode ParseArray(string pText, ref int pPos)
        {
            JSONArray lArray = new JSONArray();
            pPos++;
            SkipSpaces(pText, ref pPos);
            if (pPos < pText.Length && pText[pPos] == ']')
            {
                pPos++;
                return lArray;
            }
            while (true)
            {
                lArray.Add(ParseValue(pText, ref pPos));
                SkipSpaces(pText, ref pPos);
                if (pPos < pText.Length && pText[pPos] == ',')
                {
                    pPos++;
                    continue;
                }
                Expect(pText, ref pPos, ']');
                return lArray;
            }
        }

        private static string ParseString(string pText, ref int pPos)
        {
            StringBuilder lBuilder = new StringBuilder();
            pPos++;
            while (true)
            {
                if (pPos >= pText.Length)
                {
                    throw Error("unterminated string", pPos);
                }
                char lChar = pText[pPos++];
                if (lChar == '"')
                {
                    return lBuilder.ToString();
                }
                if (lChar != '\\')
                {
                    lBuilder.Append(lChar);
                    continue;
                }
                if (pPos >= pText.Length)
                {
                    throw Error("unterminated string", pPos);
                }
                char lEscape = pText[pPos++];
                switch (lEscape)
                {
                    case '"':
                    case '\\':
                    case '/':
                        lBuilder.Append(lEscape);
                        break;
                    case 'b':
                        lBuilder.Append('\b');
                        break;
                    case 'f':
                        lBuilder.Append('\f');
                        break;
                    case 'n':
                        lBuilder.Append('\n');
                        break;
                    case 'r':
                        lBuilder.Append('\r');
                        break;
                    case 't':
                        lBuilder.Append('\t');
                        break;
                    case 'u':
                        int lCode;
                        if (pPos + 4 > pText.Length
                            || !int.TryParse(pText.Substring(pPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out lCode))
                        {
                            throw Error("bad \\u escape", pPos);
                        }
                        lBuilder.Append((char)lCode);
                        pPos += 4;
                        break;
                    default:
                        // SimpleJSON keeps an unknown escaped character as it stands, so \q gives
                        // q there; this stub throws.
                        throw Error("bad escape '\\" + lEscape + "'", pPos - 1);
                }
            }
        }

        private static JSONNode ParseNumber(string pText, ref int pPos)
        {
            int lStart = pPos;
            if (pText[pPos] == '-')
            {
                pPos++;
            }
            int lDigits = SkipDigits(pText, ref pPos);
            if (lDigits == 0)
            {
                throw Error("bad number", lStart);
            }
            if (pPos < pText.Length && pText[pPos] == '.')
            {
                pPos++;
                // SimpleJSON hands the whole token to double.TryParse, so looser forms such as 1.
                // pass there but throw here.
                if (SkipDigits(pText, ref pPos) == 0)
                {
                    throw Error("bad number", lStart);
                }
            }
            if (pPos < pText.Length && (pText[pPos] == 'e' || pText[pPos] == 'E'))
            {
                pPos++;
                if (pPos < pText.Length && (pText[pPos] == '+' || pText[pPos] == '-'))
                {
                    pPos++;
                }
                if (SkipDigits(pText, ref pPos) == 0)
                {
                    throw Error("bad number", lStart);
                }
            }
            return new JSONNumber(pText.Substring(lStart, pPos - lStart));
        }

        private static int SkipDigits(string pText, ref int pPos)
        {
            int lStart = pPos;
            while (pPos < pText.Length && pText[pPos] >= '0' && pText[pPos] <= '9')
            {
                pPos++;
            }
            return pPos - lStart;
        }

        private static void SkipSpaces(string pText, ref int pPos)
        {
            while (pPos < pText.Length && (pText[pPos] == ' ' || pText[pPos] == '\t' || pText[pPos] == '\n' || pText[pPos] == '\r'))
            {
                pPos++;
            }
        }

        private static void Expect(string pText, ref int pPos, char pChar)
        {
            if (pPos >= pText.Length || pText[pPos] != pChar)
            {
                throw Error("expected '" + pChar + "'", pPos);
            }
            pPos++;
        }

        private static void ExpectWord(string pText, ref int pPos, string pWord)
        {
            // The comparison is ordinal, so case must match: "True" throws here, whereas
            // SimpleJSON lowercases the token and reads it as true.
            if (string.CompareOrdinal(pText, pPos, pWord, 0, pWord.Length) != 0)
            {
                throw Error("unexpected word", pPos);
            }
            pPos += pWord.Length;
        }

        private static FormatException Error(string pMessage, int pPos)
        {
            return new FormatException("JSON: " + pMessage + " at position " + pPos);
        }
    }
}
