using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gestes sur la carte : un toucher sans déplacement sélectionne (MenuManager.OnTouchClick),
/// un glissé déplace la caméra en gardant sous le doigt le point du sol touché.
/// </summary>
public class TouchManager : MonoBehaviour
{
    private const float cTapThreshold = 10f;

    private bool mPressed;
    private bool mDragging;
    private Vector2 mStartPosition;
    private Vector2 mLastPosition;
    private Plane mDragPlane;
    private readonly List<Vector2> mIgnoredPositions = new List<Vector2>();

    /// <summary>
    /// Position d'un toucher pris par un élément de l'interface (RadialSliderSnow) pendant cette image : le geste en
    /// cours ne déplace plus la carte et ne sélectionne rien.
    /// </summary>
    public void AddIgnoredPosition(Vector2 pPosition)
    {
        mIgnoredPositions.Add(pPosition);
    }

    /// <summary>
    /// Fenêtre de l'interface ouverte sur la carte (en pixels) : un appui sur l'interface hors d'elle ne touche pas la carte.
    /// </summary>
    public Rect UIMaskZone = new Rect(0, 0, 0, 0);

    private void Update()
    {
        Vector2 lPosition = Input.mousePosition;
        bool lIgnored = mIgnoredPositions.Contains(lPosition);
        mIgnoredPositions.Clear();
        if (lIgnored)
        {
            mPressed = false;
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            mPressed = !Utils.IsPointerOverUIObject(UIMaskZone.Contains(lPosition));
            mDragging = false;
            mStartPosition = lPosition;
            mLastPosition = lPosition;
        }
        else if (mPressed && Input.GetMouseButton(0))
        {
            if (!mDragging && (lPosition - mStartPosition).magnitude > cTapThreshold)
            {
                mDragging = true;
                mDragPlane = new Plane(Vector3.up, GroundUnder(mStartPosition));
            }
            if (mDragging)
            {
                Pan(mLastPosition, lPosition);
            }
            mLastPosition = lPosition;
        }

        if (mPressed && Input.GetMouseButtonUp(0))
        {
            mPressed = false;
            if (!mDragging && BaseApplication.GetInstance().MenuMgr != null)
            {
                BaseApplication.GetInstance().MenuMgr.OnTouchClick(lPosition);
            }
        }
    }

    /// <summary>
    /// Le point du sol sous une position de l'écran (le plan horizontal y = 0 sans terrain).
    /// </summary>
    private Vector3 GroundUnder(Vector2 pScreenPosition)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        Ray lRay = lApp.CameraMgr.ScreenPointToRay(pScreenPosition);
        Vector3 lGround;
        if (lApp.WorldMng != null && lApp.WorldMng.RaycastOnTerrain(lRay, out lGround))
        {
            return lGround;
        }
        return Vector3.zero;
    }

    private void Pan(Vector2 pFrom, Vector2 pTo)
    {
        CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
        if (lCamera.Mode != CamMode.Basic)
        {
            return;
        }
        Ray lFromRay = lCamera.ScreenPointToRay(pFrom);
        Ray lToRay = lCamera.ScreenPointToRay(pTo);
        float lFromDistance;
        float lToDistance;
        if (mDragPlane.Raycast(lFromRay, out lFromDistance) && mDragPlane.Raycast(lToRay, out lToDistance))
        {
            lCamera.transform.position += lFromRay.GetPoint(lFromDistance) - lToRay.GetPoint(lToDistance);
        }
    }
}
