// Stand-in for Unity's engine (not rebuilt here): Transform, the hierarchy and its local/world maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value); }
        }

        public int childCount { get { return mChildren.Count; } }

        /// <summary>The children, as they are when the loop starts.</summary>
        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws its own exception for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        /// <summary>Finds a child by name or by a path of names ("a/b/c"), inactive ones too.</summary>
        public Transform Find(string n)
        {
            Transform lCurrent = this;
            foreach (string lName in n.Split('/'))
            {
                lCurrent = lCurrent.mChildren.Find(pChild => pChild.mGameObject.mName == lName);
                if (lCurrent == null)
                {
                    return null;
                }
            }
            return lCurrent;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Unlike Unity, which refuses a parent that is this transform or one of its descendants,
        /// this stub sets any parent it is given, so such a call builds a loop in the hierarchy.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)mParent)
            {
                return;
            }
            GameObject lObject = mGameObject;
            bool lWasActive = lObject.activeInHierarchy;
            Vector3 lPosition = position;
            Quaternion lRotation = rotation;
            Vector3 lScale = LossyScale;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            else if (!lObject.mIsAsset)
            {
                PlayerLoop.mRoots.Remove(lObject);
            }
            mParent = parent;
            if (parent != null)
            {
                parent.mChildren.Add(this);
            }
            else if (!lObject.mIsAsset)
            {
                PlayerLoop.mRoots.Add(lObject);
            }
            if (worldPositionStays)
            {
                Vector3 lParentScale = parent == null ? Vector3.one : parent.LossyScale;
                mLocalRotation = parent == null ? lRotation : Quaternion.Inverse(parent.rotation) * lRotation;
                mLocalScale = new Vector3(Divide(lScale.x, lParentScale.x), Divide(lScale.y, lParentScale.y), Divide(lScale.z, lParentScale.z));
                position = lPosition;
            }
            PlayerLoop.OnActiveChanged(lObject, lWasActive);
        }

        public int GetSiblingIndex()
        {
            return mParent != null ? mParent.mChildren.IndexOf(this) : PlayerLoop.mRoots.IndexOf(mGameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (mParent != null)
            {
                Move(mParent.mChildren, this, index);
            }
            else
            {
                Move(PlayerLoop.mRoots, mGameObject, index);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        private static void Move<T>(List<T> pList, T pItem, int pIndex)
        {
            if (pList.Remove(pItem))
            {
                pList.Insert(pIndex < 0 ? 0 : (pIndex > pList.Count ? pList.Count : pIndex), pItem);
            }
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return mLocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 pPosition)
        {
            mLocalPosition = pPosition;
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
        }

        public Vector3 right
        {
            get { return rotation * new Vector3(1f, 0f, 0f); }
        }

        /// <summary>Turns the forward axis towards the point, without roll (the up axis stays in the vertical plane).</summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 lDirection = (worldPosition - position).normalized;
            rotation = Quaternion.Euler((float)-System.Math.Asin(lDirection.y) / Mathf.Deg2Rad, (float)System.Math.Atan2(lDirection.x, lDirection.z) / Mathf.Deg2Rad, 0f);
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        internal Vector3 LossyScale
        {
            get
            {
                if (mParent == null)
                {
                    return mLocalScale;
                }
                Vector3 lParent = mParent.LossyScale;
                return new Vector3(lParent.x * mLocalScale.x, lParent.y * mLocalScale.y, lParent.z * mLocalScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 lScaled = new Vector3(position.x * mLocalScale.x, position.y * mLocalScale.y, position.z * mLocalScale.z);
            Vector3 lInParent = localPosition + mLocalRotation * lScaled;
            return mParent == null ? lInParent : mParent.TransformPoint(lInParent);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if (mParent != null)
            {
                position = mParent.InverseTransformPoint(position);
            }
            Vector3 lLocal = Quaternion.Inverse(mLocalRotation) * (position - localPosition);
            return new Vector3(Divide(lLocal.x, mLocalScale.x), Divide(lLocal.y, mLocalScale.y), Divide(lLocal.z, mLocalScale.z));
        }

        private static float Divide(float pValue, float pBy)
        {
            return pBy == 0f ? 0f : pValue / pBy;
        }

        /// <summary>Copies the local placement of another transform (Instantiate).</summary>
        internal virtual void CopyPlacement(Transform pSource)
        {
            mLocalPosition = pSource.mLocalPosition;
            mLocalRotation = pSource.mLocalRotation;
            mLocalScale = pSource.mLocalScale;
        }
    }
}
