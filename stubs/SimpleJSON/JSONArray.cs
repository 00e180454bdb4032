// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> mItems = new List<JSONNode>();

        // An index outside the array reads as a missing node; assigning to it appends.
        public override JSONNode this[int pIndex]
        {
            get
            {
                if (pIndex < 0 || pIndex >= mItems.Count)
                {
                    return new JSONLazyCreator(this);
                }
                return mItems[pIndex];
            }
            set
            {
                if (pIndex < 0 || pIndex >= mItems.Count)
                {
                    Add(value);
                }
                else
                {
                    mItems[pIndex] = ToStored(value);
                }
            }
        }

        public override int Count
        {
            get
            {
                return mItems.Count;
            }
        }

        public override void Add(JSONNode pItem)
        {
            mItems.Add(ToStored(pItem));
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                yield return new KeyValuePair<string, JSONNode>(null, mItems[i]);
            }
        }

        public override JSONNode Clone()
        {
            JSONArray lClone = new JSONArray();
            for (int i = 0; i < mItems.Count; i++)
            {
                lClone.Add(mItems[i].Clone());
            }
            return lClone;
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            pBuilder.Append('[');
            for (int i = 0; i < mItems.Count; i++)
            {
                if (i > 0)
                {
                    pBuilder.Append(',');
                }
                mItems[i].WriteTo(pBuilder);
            }
            pBuilder.Append(']');
        }
    }
}
