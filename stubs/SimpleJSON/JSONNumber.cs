// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Text;

namespace SimpleJSON
{
    // Keeps the number as written (invariant culture), so Value and ToString give it back unchanged.
    internal sealed class JSONNumber : JSONNode
    {
        /// <summary>
        /// SimpleJSON's JSONNumber stores a double, not the text.
        /// </summary>
        private readonly string mText;

        internal JSONNumber(string pText)
        {
            mText = pText;
        }

        public override string Value
        {
            get
            {
                return mText;
            }
        }

        public override JSONNode Clone()
        {
            return new JSONNumber(mText);
        }

        internal override double GetNumber()
        {
            return ParseNumber(mText);
        }

        internal override bool GetBool()
        {
            return GetNumber() != 0;
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            pBuilder.Append(mText);
        }
    }
}
