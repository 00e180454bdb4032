// Stand-in for Unity's engine (not rebuilt here): RectTransform (anchors, pivot, size, rect) and RectTransformUtility.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 mPivot = new Vector2(0.5f, 0.5f);
        internal Vector2 mSizeDelta = new Vector2(100f, 100f);
        internal Vector2 mAnchoredPosition;
        internal float mZ;

        public Vector2 anchorMin
        {
            get { return mAnchorMin; }
            set { mAnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return mAnchorMax; }
            set { mAnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return mPivot; }
            set { mPivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return mAnchoredPosition; }
            set { mAnchoredPosition = value; }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(mAnchoredPosition.x, mAnchoredPosition.y, mZ); }
            set
            {
                mAnchoredPosition = value;
                mZ = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return mAnchoredPosition - Multiply(mSizeDelta, mPivot); }
            set
            {
                Vector2 lOffset = value - offsetMin;
                mSizeDelta -= lOffset;
                mAnchoredPosition += Multiply(lOffset, new Vector2(1f - mPivot.x, 1f - mPivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return mAnchoredPosition + Multiply(mSizeDelta, new Vector2(1f - mPivot.x, 1f - mPivot.y)); }
            set
            {
                Vector2 lOffset = value - offsetMax;
                mSizeDelta += lOffset;
                mAnchoredPosition += Multiply(lOffset, mPivot);
            }
        }

        /// <summary>The rectangle in local space, computed from the parent's rect; a root overlay Canvas covers the Screen.</summary>
        public Rect rect
        {
            get
            {
                Vector2 lSize = IsScreenCanvas() ? new Vector2(Screen.width, Screen.height) : Multiply(ParentRect().size, mAnchorMax - mAnchorMin) + mSizeDelta;
                return new Rect(-mPivot.x * lSize.x, -mPivot.y * lSize.y, lSize.x, lSize.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int lAxis = (int)axis;
            Vector2 lSizeDelta = mSizeDelta;
            lSizeDelta[lAxis] = size - ParentRect().size[lAxis] * (mAnchorMax[lAxis] - mAnchorMin[lAxis]);
            mSizeDelta = lSizeDelta;
        }

        internal override Vector3 GetLocalPosition()
        {
            if (IsScreenCanvas())
            {
                Vector3 lCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
                return mParent == null ? lCenter : mParent.InverseTransformPoint(lCenter);
            }
            Vector2 lReference = AnchorReference();
            return new Vector3(lReference.x + mAnchoredPosition.x, lReference.y + mAnchoredPosition.y, mZ);
        }

        internal override void SetLocalPosition(Vector3 pPosition)
        {
            if (!IsScreenCanvas())
            {
                mAnchoredPosition = (Vector2)pPosition - AnchorReference();
                mZ = pPosition.z;
            }
        }

        internal override void CopyPlacement(Transform pSource)
        {
            base.CopyPlacement(pSource);
            RectTransform lSource = (RectTransform)pSource;
            mAnchorMin = lSource.mAnchorMin;
            mAnchorMax = lSource.mAnchorMax;
            mPivot = lSource.mPivot;
            mSizeDelta = lSource.mSizeDelta;
            mAnchoredPosition = lSource.mAnchoredPosition;
            mZ = lSource.mZ;
        }

        /// <summary>Where the anchors put the pivot when anchoredPosition is zero, in the parent's space.</summary>
        private Vector2 AnchorReference()
        {
            Rect lParent = ParentRect();
            return new Vector2(
                lParent.x + lParent.width * (mAnchorMin.x + (mAnchorMax.x - mAnchorMin.x) * mPivot.x),
                lParent.y + lParent.height * (mAnchorMin.y + (mAnchorMax.y - mAnchorMin.y) * mPivot.y));
        }

        private Rect ParentRect()
        {
            return mParent is RectTransform lParent ? lParent.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private bool IsScreenCanvas()
        {
            Canvas lCanvas = mGameObject.GetComponent<Canvas>();
            if (lCanvas == null || lCanvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                return false;
            }
            for (Transform lAbove = mParent; lAbove != null; lAbove = lAbove.mParent)
            {
                if (lAbove.mGameObject.GetComponent<Canvas>() != null)
                {
                    return false;
                }
            }
            return true;
        }

        private static Vector2 Multiply(Vector2 pA, Vector2 pB)
        {
            return new Vector2(pA.x * pB.x, pA.y * pB.y);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen-space overlay: world space is screen pixels.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return rect.rect.Contains(rect.InverseTransformPoint(screenPoint));
        }
    }
}
