/*
 * Keeps a panorama RawImage in step with the camera and lets horizontal drags on it turn the
 * camera. Only one pointer drives a drag at a time, and others are ignored until it ends. Update
 * caches the camera, the RectTransform and the RawImage on its first frames, then scrolls the
 * image horizontally by the camera's yaw each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ImageRotatorZone : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    private bool rotate = false;
    public int currentPointerId = -1;
    /// <summary>
    /// UV x offset at yaw 0; CamRotatorModule overwrites it with minus half the visible fraction of
    /// the panorama.
    /// </summary>
    public float textureDelta = 0.25f;

    #region IDragHandler implementation
    RectTransform rectTr;
    RawImage rawImg;
    Camera cam;
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (rotate)
            return;
        rotate = true;
        currentPointerId = eventData.pointerId;
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (rotate && eventData.pointerId == currentPointerId)
        {
            float vFOVRad = cam.fieldOfView * Mathf.Deg2Rad;
            float hFOVRad = 2f * Mathf.Atan(Mathf.Tan(vFOVRad / 2f) * cam.aspect);
            float hFOV = Mathf.Rad2Deg * hFOVRad;


            // The drag is measured in strip widths and scaled by the horizontal FOV, e.g. 30 px on
            // a 300 px strip at 91.5° gives about 9.2°, which is passed negated.
            float delta = eventData.delta.x / rectTr.rect.size.x;
            float angle = hFOV * delta;
            BaseApplication.GetInstance().CameraMgr.RotateCamAround(-angle);
            BaseApplication.GetInstance().TouchMng.AddIgnoredPosition(eventData.position);
        }
    }

    #endregion

    #region IEndDragHandler implementation
    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.pointerId == currentPointerId)
        {
            currentPointerId = int.MinValue;
            rotate = false;
        }
    }
    #endregion

    public float tilingX;
    public float offsetX;

    void Update()
    {
        if (rawImg != null)
        {
            var dc = BaseApplication.GetInstance().CameraMgr.GetCamera();

            float vFOVRad = dc.fieldOfView * Mathf.Deg2Rad;
            float hFOVRad = 2f * Mathf.Atan(Mathf.Tan(vFOVRad / 2f) * dc.aspect);

            // Adding 360000 before the modulo keeps the angle within 0–360 even for negative
            // inputs.
            float rot = (dc.transform.eulerAngles.y + 360000f) % 360f;
            Rect r = rawImg.uvRect;

            r.x = textureDelta + rot / 360f;
            rawImg.uvRect = r;
            return;
        }

        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();
        rectTr = GetComponent<RectTransform>();
        rawImg = GetComponentInChildren<RawImage>();
    }
}
