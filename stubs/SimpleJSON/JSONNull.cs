// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Text;

namespace SimpleJSON
{
    // JSON null: reads like a missing key (equals null, Value "", string conversion null) but is written as null.
    internal sealed class JSONNull : JSONNode
    {
        public override JSONNode Clone()
        {
            return new JSONNull();
        }

        internal override bool IsMissing
        {
            get
            {
                return true;
            }
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            pBuilder.Append("null");
        }
    }
}
