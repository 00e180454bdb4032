// Stand-in for Unity's engine (not rebuilt here): UIBehaviour, EventSystem, pointer events and their handlers, and the
// input module's work: raycasting the UI under a touch and delivering the events to the first handler up the hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void Awake()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first active EventSystem of the scene.</summary>
        public static EventSystem current
        {
            get { return FindObjectOfType<EventSystem>(); }
        }

        /// <summary>The UI under the pointer's position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<GameObject> lHits = new List<GameObject>();
            PointerInput.RaycastAll(eventDataCurrentPosition.position, lHits);
            for (int i = lHits.Count - 1; i >= 0; i--)
            {
                raycastResults.Add(new RaycastResult { gameObject = lHits[i] });
            }
        }
    }

    /// <summary>
    /// Only the hit object is kept here; Unity's RaycastResult also carries the raycaster module,
    /// the distance, depth and sorting values, and the hit's screen position.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>
    /// Empty here: PointerInput produces the pointer events whenever an EventSystem exists, with or
    /// without this module, while Unity needs an input module on the EventSystem, and Unity's
    /// StandaloneInputModule also reads the mouse.
    /// </summary>
    public class StandaloneInputModule : UIBehaviour
    {
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        internal PointerEventData()
        {
        }

        /// <summary>
        /// The EventSystem argument is ignored here; Unity keeps it on the event data for its
        /// selection and input-module lookups.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        /// <summary>The touch's id: the player's one touch is 0.</summary>
        public int pointerId { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>
    /// What Unity's EventSystem, input module and graphic raycaster do with the touch of the frame (when an active
    /// EventSystem exists): press, drag past 10 pixels, release and click, as in Unity's touch handling.
    /// </summary>
    internal static class PointerInput
    {
        private const float cDragThreshold = 10f;

        private static PointerEventData mData;
        private static GameObject mPress;
        private static GameObject mDrag;
        private static bool mDragging;
        private static bool mEligibleForClick;
        private static List<GameObject> mHovered = new List<GameObject>();

        internal static void Reset()
        {
            mData = null;
            mPress = mDrag = null;
            mDragging = mEligibleForClick = false;
            mHovered.Clear();
        }

        internal static void Process()
        {
            if (!Input.mTouching || EventSystem.current == null)
            {
                return;
            }
            Vector2 lPosition = Input.mTouchPosition;
            GameObject lOver = RaycastAll(lPosition);
            if (Input.mTouchPhase == TouchPhase.Began)
            {
                Reset();
                mData = new PointerEventData { position = lPosition, pressPosition = lPosition, button = PointerEventData.InputButton.Left };
                UpdateHovered(lOver);
                mPress = ExecuteHierarchy<IPointerDownHandler>(lOver, pHandler => pHandler.OnPointerDown(mData)) ?? GetEventHandler<IPointerClickHandler>(lOver);
                mEligibleForClick = true;
                mDrag = GetEventHandler<IDragHandler>(lOver);
                return;
            }
            if (mData == null)
            {
                return;
            }
            mData.delta = lPosition - mData.position;
            mData.position = lPosition;
            if (Input.mTouchPhase != TouchPhase.Ended)
            {
                UpdateHovered(lOver);
                ProcessDrag();
                return;
            }
            Execute<IPointerUpHandler>(mPress, pHandler => pHandler.OnPointerUp(mData));
            if (mPress != null && mEligibleForClick && mPress == GetEventHandler<IPointerClickHandler>(lOver))
            {
                Execute<IPointerClickHandler>(mPress, pHandler => pHandler.OnPointerClick(mData));
            }
            if (mDragging)
            {
                Execute<IEndDragHandler>(mDrag, pHandler => pHandler.OnEndDrag(mData));
            }
            UpdateHovered(null);
            Reset();
        }

        private static void ProcessDrag()
        {
            if (mDrag == null || mData.delta.sqrMagnitude == 0f)
            {
                return;
            }
            if (!mDragging && (mData.position - mData.pressPosition).sqrMagnitude >= cDragThreshold * cDragThreshold)
            {
                Execute<IBeginDragHandler>(mDrag, pHandler => pHandler.OnBeginDrag(mData));
                mDragging = true;
            }
            if (mDragging)
            {
                if (mPress != mDrag)
                {
                    Execute<IPointerUpHandler>(mPress, pHandler => pHandler.OnPointerUp(mData));
                    mEligibleForClick = false;
                    mPress = null;
                }
                Execute<IDragHandler>(mDrag, pHandler => pHandler.OnDrag(mData));
            }
        }

        /// <summary>A click delivered to an object directly (the player's "click" command): down, up, click.</summary>
        internal static GameObject Click(GameObject pTarget, Vector2 pPosition)
        {
            PointerEventData lData = new PointerEventData { position = pPosition, pressPosition = pPosition, button = PointerEventData.InputButton.Left };
            GameObject lPress = ExecuteHierarchy<IPointerDownHandler>(pTarget, pHandler => pHandler.OnPointerDown(lData)) ?? GetEventHandler<IPointerClickHandler>(pTarget);
            Execute<IPointerUpHandler>(lPress, pHandler => pHandler.OnPointerUp(lData));
            if (lPress != null && lPress == GetEventHandler<IPointerClickHandler>(pTarget))
            {
                Execute<IPointerClickHandler>(lPress, pHandler => pHandler.OnPointerClick(lData));
            }
            return lPress;
        }

        /// <summary>Exit events for the objects that the pointer left (the pointed object and its parents are hovered).</summary>
        private static void UpdateHovered(GameObject pOver)
        {
            // Only exit events are sent here, since no enter handler exists; Unity's input module
            // also sends OnPointerEnter to each object the pointer newly covers.
            List<GameObject> lHovered = new List<GameObject>();
            for (Transform lCurrent = pOver == null ? null : pOver.transform; lCurrent != null; lCurrent = lCurrent.parent)
            {
                lHovered.Add(lCurrent.gameObject);
            }
            foreach (GameObject lLeft in mHovered)
            {
                if (!lHovered.Contains(lLeft))
                {
                    Execute<IPointerExitHandler>(lLeft, pHandler => pHandler.OnPointerExit(mData));
                }
            }
            mHovered = lHovered;
        }

        /// <summary>
        /// The topmost (last drawn) active Graphic that is a raycast target under the point, on an overlay Canvas; pHits
        /// receives all of them, in drawing order.
        /// </summary>
        internal static GameObject RaycastAll(Vector2 pScreenPosition, List<GameObject> pHits = null)
        {
            pHits = pHits ?? new List<GameObject>();
            foreach (GameObject lRoot in PlayerLoop.mRoots.ToArray())
            {
                Raycast(lRoot, pScreenPosition, false, pHits);
            }
            return pHits.Count > 0 ? pHits[pHits.Count - 1] : null;
        }

        private static void Raycast(GameObject pObject, Vector2 pPosition, bool pInCanvas, List<GameObject> pHits)
        {
            if (!pObject.activeSelf)
            {
                return;
            }
            Canvas lCanvas = pObject.GetComponent<Canvas>();
            // Any enabled Canvas makes its subtree hittable here, with or without a
            // GraphicRaycaster, whereas in Unity only Graphics under a canvas that has a
            // GraphicRaycaster receive UI hits.
            pInCanvas |= lCanvas != null && lCanvas.enabled;
            if (pInCanvas)
            {
                foreach (Graphic lGraphic in pObject.GetComponents<Graphic>())
                {
                    if (lGraphic.enabled && lGraphic.raycastTarget && Contains(lGraphic.transform, pPosition))
                    {
                        pHits.Add(pObject);
                        break;
                    }
                }
            }
            foreach (Transform lChild in pObject.transform.mChildren)
            {
                Raycast(lChild.mGameObject, pPosition, pInCanvas, pHits);
            }
        }

        /// <summary>Inside the object's rect and inside the rect of every enabled Mask above it.</summary>
        private static bool Contains(Transform pTransform, Vector2 pPosition)
        {
            if (!(pTransform is RectTransform lRect) || !RectTransformUtility.RectangleContainsScreenPoint(lRect, pPosition))
            {
                return false;
            }
            for (Transform lAbove = pTransform; lAbove != null; lAbove = lAbove.parent)
            {
                Mask lMask = lAbove.gameObject.GetComponent<Mask>();
                if (lMask != null && lMask.enabled && !RectTransformUtility.RectangleContainsScreenPoint((RectTransform)lAbove, pPosition))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The object itself or the first parent with an active handler of that kind.</summary>
        internal static GameObject GetEventHandler<T>(GameObject pObject)
        {
            for (Transform lCurrent = pObject == null ? null : pObject.transform; lCurrent != null; lCurrent = lCurrent.parent)
            {
                foreach (Component lComponent in lCurrent.gameObject.mComponents)
                {
                    if (lComponent is T && IsValid(lComponent))
                    {
                        return lCurrent.gameObject;
                    }
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject pObject, Action<T> pCall)
        {
            GameObject lHandler = GetEventHandler<T>(pObject);
            Execute(lHandler, pCall);
            return lHandler;
        }

        private static void Execute<T>(GameObject pObject, Action<T> pCall)
        {
            if (pObject == null)
            {
                return;
            }
            foreach (Component lComponent in pObject.mComponents.ToArray())
            {
                if (lComponent is T lHandler && IsValid(lComponent))
                {
                    try
                    {
                        pCall(lHandler);
                    }
                    catch (Exception lException)
                    {
                        Debug.LogException(lException);
                    }
                }
            }
        }

        private static bool IsValid(Component pComponent)
        {
            return !(pComponent is Behaviour lBehaviour) || lBehaviour.isActiveAndEnabled;
        }
    }
}
