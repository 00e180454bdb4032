/*
 * Extends ScrollRect so that releasing a drag snaps the list to a page. OnBeginDrag records the
 * start position, and OnEndDrag rounds the release position to a page, biased toward the drag
 * direction, and stores it as the target. LateUpdate then eases from the release position to that
 * target. Positions are normalized, with page i at i × stepSize.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A class to create paginated lists that snap on drag
/// </summary>
public class ScrollWithSwipe : ScrollRect
{
    #region Constants

    /// <summary>
    /// The easing reaches its target after ANIMATION_SPEED seconds, and LateUpdate keeps writing
    /// the position until MAX_ANIMATION_SPEED seconds have passed since the release.
    /// </summary>
    private const float MAX_ANIMATION_SPEED = 0.4f;
    private const float ANIMATION_SPEED = 0.2f;

    #endregion

    #region Public Types

    /// <summary>
    /// The orientation of the list
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// List moves horizontally
        /// </summary>
        Horizontal,
        /// <summary>
        /// List moves vertically
        /// </summary>
        Vertical
    }

    #endregion

    #region Public Instance Properties

    /// <summary>
    /// Determines if the scroll is Horizontal or Vertical
    /// </summary>
    public Orientation orientation
    {
        get;
        set;
    }

    /// <summary>
    /// number of pages in the scroll
    /// </summary>
    public int PagesCount
    {
        get
        {
            return mPagesCount;
        }
        set
        {
            mPagesCount = value;
            // Normalized distance between pages; 5 pages give 1/4 = 0.25.
            stepSize = 1 / (float)(PagesCount-1);
        }
    }

    public int Index
    {
        // Rounds the normalized position to the nearest page. With 5 pages, x = 0.6 gives 0.6 × 4
        // = 2.4, which is index 2.
        get { return Mathf.RoundToInt(orientation == Orientation.Horizontal ?  normalizedPosition.x * (PagesCount - 1) : normalizedPosition.y * (PagesCount - 1)); } 
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        base.OnBeginDrag(eventData);

        // Only left-button drags take part in snapping, but the base dragging still runs for other
        // buttons.
        if (eventData.button != PointerEventData.InputButton.Left) return;
        mDragging = true;
        if (orientation == Orientation.Horizontal)
        {
            StartDrag = normalizedPosition.x;
        }
        else
        {
            StartDrag = normalizedPosition.y;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (eventData.button != PointerEventData.InputButton.Left) return;

        mDragging = false;
        mGoToPage = true;

        if (orientation == Orientation.Horizontal)
        {
            startToGo = normalizedPosition.x;
        }
        else
        {
            startToGo = normalizedPosition.y;
        }

        //Find the nearest target page to the currently dragged position
        float lNearest = normalizedPosition.x * (PagesCount - 1);
        float diff = lNearest - Mathf.FloorToInt(lNearest);

        float lDrag = normalizedPosition.x;

        if (orientation == Orientation.Vertical)
        {
            lDrag = normalizedPosition.y;
            lNearest = lDrag * (PagesCount - 1);
            diff = lNearest - Mathf.FloorToInt(lNearest);
        }


        // Moving forward snaps up once a quarter page past; moving back snaps down unless three
        // quarters past. With 5 pages at 0.35, lNearest is 1.4 and diff is 0.4, giving page 2
        // forward but page 1 back.
        if (lDrag - StartDrag > 0)
        {
            if (diff > 0.25f)
            {
                lNearest = Mathf.CeilToInt(lNearest); 
            }
            else
            {
                lNearest = Mathf.FloorToInt(lNearest);
            }
        }
        else
        {
            if (diff < 0.75f)
            {
                lNearest = Mathf.FloorToInt(lNearest);
            }
            else
            {
                lNearest = Mathf.CeilToInt(lNearest);
            }

        }

        mToGo = lNearest * stepSize;

        if (mToGo <= 1)
        {
            mStartTime = Time.time;
        }
    }

    protected override void LateUpdate() {
        base.LateUpdate();

        // Runs only after a release and within the window since mStartTime. The lerp is clamped,
        // so the position holds at the target for the rest of the window.
        if(!mDragging && mGoToPage && Time.time - mStartTime <= MAX_ANIMATION_SPEED)
        {
            float lTo = Mathf.Lerp(startToGo, mToGo, Mathf.Clamp01((Time.time - mStartTime) / ANIMATION_SPEED));
            if (orientation == Orientation.Horizontal)
            {
                // The second argument is the axis: 0 for horizontal, 1 for vertical.
                SetNormalizedPosition(lTo, 0);
            }
            else
            {
                SetNormalizedPosition(lTo, 1);
            }
        }
    }
    #endregion

    #region Public Instance Methods

    public override void OnDrag(PointerEventData eventData)
    {
        RectTransform lRT = transform as RectTransform;
        // Dragging outside the list's own rect ends the drag there, so the snap starts from where
        // the pointer left.
        if (RectTransformUtility.RectangleContainsScreenPoint(lRT, eventData.position))
        {
            base.OnDrag(eventData);
        }
        else if (mDragging)
        {
            OnEndDrag(eventData);
        }

    }
    #endregion

    #region Private Instance Fields
    private int mPagesCount;
    private float stepSize;
    private bool mDragging;
    private bool mGoToPage;
    private float startToGo;

    private float StartDrag;
    private float mToGo;

    private float mStartTime;
    #endregion
}
