// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    // What a missing key or an index past the end gives: equals null until something is assigned into it,
    // which creates the container in the parent (under the key, or appended to the parent array).
    internal sealed class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode mParent;
        private readonly bool mHasKey;

        internal JSONLazyCreator(JSONNode pParent, string pKey)
        {
            mParent = pParent;
            mHasKey = true;
            Key = pKey;
        }

        internal JSONLazyCreator(JSONNode pParent)
        {
            mParent = pParent;
        }

        internal JSONNode Created { get; private set; }

        public override JSONNode this[string pKey]
        {
            get
            {
                // After creation this forwards to the created container; SimpleJSON's
                // JSONLazyCreator getters always return a fresh lazy creator instead.
                return Created is null ? new JSONLazyCreator(this, pKey) : Created[pKey];
            }
            set
            {
                Create(new JSONObject())[pKey] = value;
            }
        }

        public override JSONNode this[int pIndex]
        {
            get
            {
                return Created is null ? new JSONLazyCreator(this) : Created[pIndex];
            }
            set
            {
                Create(new JSONArray())[pIndex] = value;
            }
        }

        public override int Count
        {
            get
            {
                return Created is null ? 0 : Created.Count;
            }
        }

        public override string Value
        {
            get
            {
                return Created is null ? "" : Created.Value;
            }
        }

        public override void Add(JSONNode pItem)
        {
            Create(new JSONArray()).Add(pItem);
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return Created is null ? base.GetEnumerator() : Created.GetEnumerator();
        }

        public override JSONNode Clone()
        {
            return Created is null ? new JSONNull() : Created.Clone();
        }

        internal override bool IsMissing
        {
            get
            {
                return Created is null || Created.IsMissing;
            }
        }

        /// <summary>
        /// Returns 0 and leaves the parent as it is; SimpleJSON's lazy creator, read as int, float
        /// or double, also adds that number to its parent.
        /// </summary>
        internal override double GetNumber()
        {
            return Created is null ? 0 : Created.GetNumber();
        }

        /// <summary>
        /// Same for false; SimpleJSON's AsBool adds it.
        /// </summary>
        internal override bool GetBool()
        {
            return !(Created is null) && Created.GetBool();
        }

        internal override void WriteTo(StringBuilder pBuilder)
        {
            if (Created is null)
            {
                pBuilder.Append("null");
            }
            else
            {
                Created.WriteTo(pBuilder);
            }
        }

        private JSONNode Create(JSONNode pContainer)
        {
            if (Created is null)
            {
                Created = pContainer;
                if (mHasKey)
                {
                    mParent[Key] = pContainer;
                }
                else
                {
                    mParent.Add(pContainer);
                }
            }
            return Created;
        }
    }
}
