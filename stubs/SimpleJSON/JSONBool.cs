// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Text;

namespace SimpleJSON
{
    internal sealed class JSONBool : JSONNode
    {
        private readonly bool mValue;

        internal JSONBool(bool pValue)
        {
            mValue = pValue;
        }

        /// <summary>
        /// Lowercase here, unlike SimpleJSON's JSONBool, whose Value is bool.ToString(): "True" or
        /// "False".
        /// </summary>
        public override string Value
        {
            get
            {
                return mValue ? "true" : "false";
            }
        }

        public override JSONNode Clone()
        {
            return new JSONBool(mValue);
        }

        internal override double GetNumber()
        {
            return mValue ? 1 : 0;
        }

        internal override bool GetBool()
        {
            return mValue;
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            pBuilder.Append(Value);
        }
    }
}
