using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
///     A slider that allows you to select a value by dragging around a circle.
/// </summary>
public class RadialSliderSnow : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    ///     Invokes when the value of the slider changes.
    /// </summary>
    public UnityAction<float> onValueChanged { get; set; }

    /// <summary>
    ///     Set the amount on the slider (for the UI or whatever).
    /// </summary>
    public void SetAmount(float percent)
    {
        if(fillImage != null)
        {
            fillImage.fillAmount = percent;
        }
        // The angle is kept in degrees, 0..360, for example 0.25 becomes 90. The drag-jump check
        // below compares against it.
        currentAngle = percent * 360f;
    }

    private int id = -1;
    public Image fillImage;
    private TouchManager touchMng;
    private float currentAngle;
    private void Awake()
    {
        touchMng = BaseApplication.GetInstance().TouchMng;
    }

    /// <summary>
    ///     Called by Unity when the player drags the slider.
    /// </summary>
    /// <param name="eventData">PointerEventData from the UI System.</param>
    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.pointerId == id)
        {

            touchMng.AddIgnoredPosition(eventData.position);
            //FIND ANGLE.
            float lNewAngle = Vector2.SignedAngle((Vector2)transform.InverseTransformPoint(eventData.position) - GetComponent<RectTransform>().anchoredPosition, -Vector2.up);

            // SignedAngle returns -180..180 measured from straight down. It is wrapped to 0..360
            // so it matches fillAmount, for example -90 becomes 270.
            if (lNewAngle < 0)
            {
                lNewAngle = 360 + lNewAngle;
            }

            // Jumps of 180 degrees or more are ignored. This stops a drag across the top from
            // flipping the fill straight from full to empty.
            if (Mathf.Abs(currentAngle - lNewAngle) < 180f)
            {
                if (fillImage != null)
                {
                    fillImage.fillAmount = lNewAngle / 360f;
                }
                // INVOKE UNITY EVENTS.
                if (onValueChanged != null)
                    onValueChanged(lNewAngle / 360f);
                currentAngle = lNewAngle;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only the first pointer claims the slider. Other pointers are ignored until that one is
        // released.
        if (id == -1)
        {
            id = eventData.pointerId;
            touchMng.AddIgnoredPosition(eventData.position);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerId == id)
        {
            id = -1;
        }
    }
}
