// Stand-in for Unity's engine (not rebuilt here): CanvasGroup and the layout components as plain state. The stand-in
// draws nothing and measures no text, so layout groups keep their settings and a rebuild places nothing.
using System;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        // Each object keeps its own padding (the prefab's is not shared by its copies).
        [NonSerialized] private RectOffset mPadding = new RectOffset();

        public RectOffset padding
        {
            get { return mPadding; }
            set { mPadding = value; }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        /// <summary>Unity places the children down the group; no layout is computed here.</summary>
        public void SetLayoutVertical()
        {
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Unity recomputes the sizes and places of the layout at once; no layout is computed here.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
