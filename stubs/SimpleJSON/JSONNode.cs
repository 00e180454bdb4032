// Stand-in for the SimpleJSON library (not served by any registry), written from the program's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. Reading a missing key (or an index past the end of an array) gives a node that
    /// equals null and reads as empty; assigning into it creates the missing containers in its parent.
    /// </summary>
    public abstract class JSONNode
    {
        internal JSONNode()
        {
        }

        /// <summary>The key under which this node was last stored in, or read from, an object.</summary>
        public string Key { get; internal set; }

        public virtual JSONNode this[string pKey]
        {
            get
            {
                return new JSONLazyCreator(this, pKey);
            }
            set
            {
            }
        }

        public virtual JSONNode this[int pIndex]
        {
            get
            {
                return new JSONLazyCreator(this);
            }
            set
            {
            }
        }

        public virtual int Count
        {
            get
            {
                return 0;
            }
        }

        /// <summary>The text of a string, number or bool; "" for anything else.</summary>
        public virtual string Value
        {
            get
            {
                return "";
            }
        }

        public bool AsBool
        {
            get
            {
                return GetBool();
            }
        }

        public int AsInt
        {
            get
            {
                return (int)GetNumber();
            }
        }

        public float AsFloat
        {
            get
            {
                return (float)GetNumber();
            }
        }

        public virtual void Add(JSONNode pItem)
        {
        }

        public abstract JSONNode Clone();

        // foreach over a node: an object's entries in order; an array's items, with a null key.
        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        /// <summary>Compact JSON that JSON.Parse reads back.</summary>
        public override string ToString()
        {
            StringBuilder lBuilder = new StringBuilder();
            WriteTo(lBuilder);
            return lBuilder.ToString();
        }

        public override bool Equals(object pOther)
        {
            return this == pOther;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>True for a missing node (unresolved lazy creator) and for JSON null.</summary>
        internal virtual bool IsMissing
        {
            get
            {
                return false;
            }
        }

        internal virtual double GetNumber()
        {
            return 0;
        }

        internal virtual bool GetBool()
        {
            return false;
        }

        internal abstract void WriteTo(StringBuilder pBuilder);

        /// <summary>What a container keeps when given this node: null and missing nodes become JSON null.</summary>
        internal static JSONNode ToStored(JSONNode pNode)
        {
            JSONLazyCreator lLazy = pNode as JSONLazyCreator;
            if (!(lLazy is null))
            {
                pNode = lLazy.Created;
            }
            return pNode ?? new JSONNull();
        }

        internal static double ParseNumber(string pText)
        {
            double lResult;
            if (double.TryParse(pText, NumberStyles.Float, CultureInfo.InvariantCulture, out lResult))
            {
                return lResult;
            }
            return 0;
        }

        private static bool IsNullLike(object pValue)
        {
            if (pValue is null)
            {
                return true;
            }
            JSONNode lNode = pValue as JSONNode;
            return !(lNode is null) && lNode.IsMissing;
        }

        public static bool operator ==(JSONNode pA, object pB)
        {
            if (ReferenceEquals(pA, pB))
            {
                return true;
            }
            bool lANull = IsNullLike(pA);
            bool lBNull = IsNullLike(pB);
            if (lANull || lBNull)
            {
                return lANull && lBNull;
            }
            return false;
        }

        public static bool operator !=(JSONNode pA, object pB)
        {
            return !(pA == pB);
        }

        public static implicit operator string(JSONNode pNode)
        {
            return IsNullLike(pNode) ? null : pNode.Value;
        }

        public static implicit operator JSONNode(string pValue)
        {
            return pValue == null ? (JSONNode)new JSONNull() : new JSONString(pValue);
        }

        public static implicit operator bool(JSONNode pNode)
        {
            return !(pNode is null) && pNode.GetBool();
        }

        public static implicit operator float(JSONNode pNode)
        {
            return pNode is null ? 0f : (float)pNode.GetNumber();
        }

        public static implicit operator JSONNode(float pValue)
        {
            return new JSONNumber(pValue.ToString("R", CultureInfo.InvariantCulture));
        }

        public static implicit operator JSONNode(int pValue)
        {
            return new JSONNumber(pValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
