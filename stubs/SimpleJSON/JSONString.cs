// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    internal sealed class JSONString : JSONNode
    {
        private readonly string mValue;

        internal JSONString(string pValue)
        {
            mValue = pValue;
        }

        public override string Value
        {
            get
            {
                return mValue;
            }
        }

        public override JSONNode Clone()
        {
            return new JSONString(mValue);
        }

        internal override double GetNumber()
        {
            return ParseNumber(mValue);
        }

        // "true"/"false" as written; otherwise a number is true when not 0, any other text when not empty.
        internal override bool GetBool()
        {
            bool lBool;
            if (bool.TryParse(mValue, out lBool))
            {
                return lBool;
            }
            // SimpleJSON's AsBool stops after bool.TryParse and is true for any other non-empty
            // text, so "0" is true there but false here.
            double lNumber;
            if (double.TryParse(mValue, NumberStyles.Float, CultureInfo.InvariantCulture, out lNumber))
            {
                return lNumber != 0;
            }
            return mValue.Length > 0;
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            WriteQuoted(pBuilder, mValue);
        }

        internal static void WriteQuoted(StringBuilder pBuilder, string pText)
        {
            pBuilder.Append('"');
            foreach (char lChar in pText)
            {
                switch (lChar)
                {
                    case '"':
                        pBuilder.Append("\\\"");
                        break;
                    case '\\':
                        pBuilder.Append("\\\\");
                        break;
                    case '\n':
                        pBuilder.Append("\\n");
                        break;
                    case '\r':
                        pBuilder.Append("\\r");
                        break;
                    case '\t':
                        pBuilder.Append("\\t");
                        break;
                    case '\b':
                        pBuilder.Append("\\b");
                        break;
                    case '\f':
                        pBuilder.Append("\\f");
                        break;
                    default:
                        if (lChar < ' ')
                        {
                            // SimpleJSON writes these hex digits in upper case (X4); both forms
                            // parse back the same.
                            pBuilder.Append("\\u").Append(((int)lChar).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            pBuilder.Append(lChar);
                        }
                        break;
                }
            }
            pBuilder.Append('"');
        }
    }
}
