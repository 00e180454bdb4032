// Stand-in for Unity's engine (not rebuilt here): the UI components as plain state (Graphic, Image, RawImage, Text, Outline, Mask, Button, Toggle, Slider, InputField, ScrollRect), and a TextGenerator that measures text roughly.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public Font font;
        public int fontSize;
        public Vector2 generationExtents;
    }

    public class TextGenerator
    {
        /// <summary>
        /// Unity lays the text out with its font; the stand-in has no glyphs: each character is half the font size wide,
        /// each line (wrapped at the width of the extents) the font size high.
        /// </summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int lPerLine = Math.Max(1, (int)(settings.generationExtents.x / (settings.fontSize * 0.5f)));
            int lLines = 0;
            foreach (string lLine in str.Split('\n'))
            {
                lLines += Math.Max(1, (lLine.Length + lPerLine - 1) / lPerLine);
            }
            return lLines * settings.fontSize;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material mDefaultMaterial;

        private Color mColor = Color.white;
        private Material mMaterial;
        private bool mRaycastTarget = true;

        public Color color
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public Material material
        {
            get { return mMaterial ?? (mDefaultMaterial ?? (mDefaultMaterial = new Material(Shader.Find("UI/Default")))); }
            set { mMaterial = value; }
        }

        public bool raycastTarget
        {
            get { return mRaycastTarget; }
            set { mRaycastTarget = value; }
        }

        /// <summary>
        /// Does nothing in this stub; Unity marks the material for rebuild before the next draw.
        /// </summary>
        public void SetMaterialDirty()
        {
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>The texture that the graphic shows.</summary>
        public virtual Texture mainTexture { get { return null; } }
    }

    public class Image : Graphic
    {
        private Sprite mSprite;

        public Sprite sprite
        {
            get { return mSprite; }
            set { mSprite = value; }
        }

        public override Texture mainTexture { get { return mSprite == null ? null : mSprite.texture; } }

        /// <summary>
        /// Any value is kept in this stub; Unity clamps fillAmount to 0-1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;

        public bool preserveAspect { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        /// <summary>The part of the texture shown, in UV (a repeating texture may be shown beyond 0-1).</summary>
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture { get { return texture; } }
    }

    public class Text : Graphic
    {
        private string mText = "";

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { font = font, fontSize = fontSize, generationExtents = extents };
        }
    }

    /// <summary>An outline around a text or an image (drawn by Unity; kept as its colour here).</summary>
    public class Outline : UIBehaviour
    {
        public Color effectColor { get; set; } = Color.black;
    }

    /// <summary>Clips raycasts (and, in Unity, drawing) of its children to its rect.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
    }

    /// <summary>What lets the EventSystem find a Canvas's graphics under a touch; the stand-in raycasts every Canvas.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }

    /// <summary>The tints of a Selectable in its states.</summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool mInteractable = true;

        /// <summary>The Image that shows the Selectable: the object's own, unless one is set.</summary>
        public Image image
        {
            get { return mImage != null ? mImage : GetComponent<Image>(); }
            set { mImage = value; }
        }

        private Image mImage;

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, selectedColor = Color.white };

        public bool interactable
        {
            get { return mInteractable; }
            set { mInteractable = value; }
        }

        // Unity changes the look here; these make a Selectable the target of the press, as in Unity.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return mOnClick; }
            set { mOnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                mOnClick.Invoke();
            }
        }
    }

    /// <summary>A check box: a click switches isOn; each change of isOn raises onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool mIsOn = true;
        private ToggleEvent mOnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return mOnValueChanged; }
            set { mOnValueChanged = value; }
        }

        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn != value)
                {
                    mIsOn = value;
                    mOnValueChanged.Invoke(mIsOn);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        private float mValue;

        public float value
        {
            get { return mValue; }
            // Clamped to 0-1 in this stub; Unity clamps to minValue-maxValue, which default to 0
            // and 1, and raises onValueChanged on a change, which this stub does not.
            set { mValue = Mathf.Clamp01(value); }
        }
    }

    /// <summary>
    /// A text field: a click gives it the focus; setting its text shows it in textComponent and raises onValueChanged.
    /// The stand-in has no hardware keyboard: what types into it is the program's own (an on-screen keyboard).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string mText = "";
        private OnChangeEvent mOnValueChanged = new OnChangeEvent();

        public Text textComponent;

        public OnChangeEvent onValueChanged
        {
            get { return mOnValueChanged; }
            set { mOnValueChanged = value; }
        }

        public bool isFocused { get; private set; }

        public string text
        {
            get { return mText; }
            set
            {
                string lText = value ?? "";
                if (lText == mText)
                {
                    return;
                }
                mText = lText;
                if (textComponent != null)
                {
                    textComponent.text = mText;
                }
                mOnValueChanged.Invoke(mText);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable)
            {
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }
    }

    /// <summary>
    /// Drags move the content; when released outside its bounds the content goes straight back (Unity eases it back,
    /// and keeps an inertia that is left out here).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>How the content behaves past its bounds; here it always goes straight back.</summary>
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        private RectTransform mContent;
        private RectTransform mViewport;
        [NonSerialized] private bool mDragging;
        [NonSerialized] private Vector2 mPointerStart;
        [NonSerialized] private Vector2 mContentStart;

        public RectTransform content
        {
            get { return mContent; }
            set { mContent = value; }
        }

        public MovementType movementType { get; set; } = MovementType.Elastic;

        public RectTransform viewport
        {
            get { return mViewport; }
            set { mViewport = value; }
        }

        private RectTransform ViewRect { get { return mViewport != null ? mViewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        private float GetNormalizedPosition(int pAxis)
        {
            if (!GetBounds(out Vector2 lViewMin, out Vector2 lViewSize, out Vector2 lContentMin, out Vector2 lContentSize))
            {
                return 0f;
            }
            if (lContentSize[pAxis] <= lViewSize[pAxis])
            {
                return lViewMin[pAxis] > lContentMin[pAxis] ? 1f : 0f;
            }
            return (lViewMin[pAxis] - lContentMin[pAxis]) / (lContentSize[pAxis] - lViewSize[pAxis]);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (GetBounds(out Vector2 lViewMin, out Vector2 lViewSize, out Vector2 lContentMin, out Vector2 lContentSize))
            {
                float lHidden = lContentSize[axis] - lViewSize[axis];
                Vector2 lPosition = mContent.anchoredPosition;
                lPosition[axis] += lViewMin[axis] - value * lHidden - lContentMin[axis];
                mContent.anchoredPosition = lPosition;
            }
        }

        /// <summary>The view and content bounds in the view's space; a content smaller than the view counts as the view's size.</summary>
        private bool GetBounds(out Vector2 pViewMin, out Vector2 pViewSize, out Vector2 pContentMin, out Vector2 pContentSize)
        {
            RectTransform lView = ViewRect;
            Rect lViewRect = lView.rect;
            pViewMin = lViewRect.min;
            pViewSize = lViewRect.size;
            pContentMin = pContentSize = Vector2.zero;
            if (mContent == null)
            {
                return false;
            }
            Rect lContentRect = mContent.rect;
            pContentMin = lView.InverseTransformPoint(mContent.TransformPoint(lContentRect.min));
            Vector2 lContentMax = lView.InverseTransformPoint(mContent.TransformPoint(lContentRect.max));
            pContentSize = lContentMax - pContentMin;
            for (int lAxis = 0; lAxis < 2; lAxis++)
            {
                float lExcess = pViewSize[lAxis] - pContentSize[lAxis];
                if (lExcess > 0f)
                {
                    pContentMin[lAxis] -= lExcess * mContent.pivot[lAxis];
                    pContentSize[lAxis] = pViewSize[lAxis];
                }
            }
            return true;
        }

        private Vector2 ToViewSpace(Vector2 pScreenPosition)
        {
            return ViewRect.InverseTransformPoint(pScreenPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && mContent != null)
            {
                mPointerStart = ToViewSpace(eventData.position);
                mContentStart = mContent.anchoredPosition;
                mDragging = true;
            }
        }

        /// <summary>
        /// Both axes follow the drag in this stub; Unity moves only the axes its horizontal and
        /// vertical flags allow.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (mDragging && eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled)
            {
                mContent.anchoredPosition = mContentStart + ToViewSpace(eventData.position) - mPointerStart;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                mDragging = false;
            }
        }

        protected virtual void LateUpdate()
        {
            if (mDragging || !GetBounds(out Vector2 lViewMin, out Vector2 lViewSize, out Vector2 lContentMin, out Vector2 lContentSize))
            {
                return;
            }
            Vector2 lPosition = mContent.anchoredPosition;
            for (int lAxis = 0; lAxis < 2; lAxis++)
            {
                if (lContentMin[lAxis] > lViewMin[lAxis])
                {
                    lPosition[lAxis] += lViewMin[lAxis] - lContentMin[lAxis];
                }
                else if (lContentMin[lAxis] + lContentSize[lAxis] < lViewMin[lAxis] + lViewSize[lAxis])
                {
                    lPosition[lAxis] += lViewMin[lAxis] + lViewSize[lAxis] - lContentMin[lAxis] - lContentSize[lAxis];
                }
            }
            mContent.anchoredPosition = lPosition;
        }
    }
}
