// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONObject : JSONNode
    {
        private readonly List<string> mKeys = new List<string>();
        private readonly Dictionary<string, JSONNode> mValues = new Dictionary<string, JSONNode>();

        public override JSONNode this[string pKey]
        {
            get
            {
                JSONNode lValue;
                if (pKey != null && mValues.TryGetValue(pKey, out lValue))
                {
                    lValue.Key = pKey;
                    return lValue;
                }
                return new JSONLazyCreator(this, pKey);
            }
            set
            {
                // SimpleJSON's JSONObject passes the key straight to its Dictionary, which throws
                // ArgumentNullException on null; this stub ignores the assignment, and its getter
                // gives a missing node for a null key.
                if (pKey == null)
                {
                    return;
                }
                JSONNode lValue = ToStored(value);
                if (!mValues.ContainsKey(pKey))
                {
                    mKeys.Add(pKey);
                }
                mValues[pKey] = lValue;
                lValue.Key = pKey;
            }
        }

        public override JSONNode this[int pIndex]
        {
            get
            {
                if (pIndex < 0 || pIndex >= mKeys.Count)
                {
                    return new JSONLazyCreator(this);
                }
                return this[mKeys[pIndex]];
            }
            set
            {
                if (pIndex >= 0 && pIndex < mKeys.Count)
                {
                    this[mKeys[pIndex]] = value;
                }
            }
        }

        public override int Count
        {
            get
            {
                return mKeys.Count;
            }
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            for (int i = 0; i < mKeys.Count; i++)
            {
                yield return new KeyValuePair<string, JSONNode>(mKeys[i], this[mKeys[i]]);
            }
        }

        public override JSONNode Clone()
        {
            JSONObject lClone = new JSONObject();
            for (int i = 0; i < mKeys.Count; i++)
            {
                lClone[mKeys[i]] = mValues[mKeys[i]].Clone();
            }
            return lClone;
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            pBuilder.Append('{');
            for (int i = 0; i < mKeys.Count; i++)
            {
                if (i > 0)
                {
                    pBuilder.Append(',');
                }
                JSONString.WriteQuoted(pBuilder, mKeys[i]);
                pBuilder.Append(':');
                mValues[mKeys[i]].WriteTo(pBuilder);
            }
            pBuilder.Append('}');
        }
    }
}
