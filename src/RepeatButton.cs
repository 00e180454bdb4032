using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This button sends consecutive events if held hit
/// </summary>
public class RepeatButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    /// <summary>
    /// When clicked and held then the event will be triggered
    /// </summary>
    public event EventHandler<EventArgs> Clicked;
    
    /// <summary>
    /// Sent when the button releases the mouse, to let the method that uses this one that the work is done
    /// </summary>
    public event EventHandler<EventArgs> EndClick;

    #region Public Instance Properties

    /// <summary>
    /// Sent in update while clicked
    /// </summary>
    public void Update()
    {
        // Clicked fires once per frame while held, so handlers should scale their effect by frame
        // time.
        if (mClicked && Clicked != null)
        {
            // The EventArgs argument is always null here.
            Clicked(this, null);
        }
    }

    #endregion

    #region Implementation of pointer handlers

    /// <summary>
    /// Keep sending click events
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        mClicked = true;
    }

    /// <summary>
    /// Pointer Up to let the world know the operation is over
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        mClicked = false;
        if (EndClick != null)
        {
            EndClick(this, null);
        }
    }

    /// <summary>
    /// Pointer Exit to let the world know the operation is over
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        // An exit without a press sends no EndClick. After an exit, holding no longer repeats
        // until the next press.
        if (!mClicked)
        {
            return;
        }
        mClicked = false;
        if (EndClick != null)
        {
            EndClick(this, null);
        }
    }

    #endregion

    #region Private Instance Fields

    private bool   mClicked;
    #endregion
}
