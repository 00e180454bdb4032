using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Caméra de la carte (posée sur l'objet de la caméra) : projection écran/monde, zone de centrage de la vue
/// et déplacements animés. Sa position est celle d'où le terrain est regardé.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraManager : MonoBehaviour
{
    private const float cDefaultPitch = 45f;
    private const float cGoToDuration = 1.5f;
    private const float cMinViewRadius = 250f;
    private const float cMinAltitudeAboveTerrain = 500f;
    private const float cMaxAltitude = 5000f;

    private Camera mCamera;
    private Coroutine mGoTo;
    private Quaternion mStartRotation;

    /// <summary>
    /// Ce que fait la caméra ; GoTo pendant un déplacement animé.
    /// </summary>
    public CamMode Mode { get; private set; } = CamMode.Basic;

    /// <summary>
    /// Vrai quand la caméra est arrivée là où on l'a envoyée (aucun déplacement animé en cours).
    /// </summary>
    public bool alignmentCompleted
    {
        get { return mGoTo == null; }
    }

    /// <summary>
    /// Partie de l'écran (en fractions) où l'on centre ce qu'on montre, hors des menus.
    /// </summary>
    public Rect RectView { get; private set; } = new Rect(0f, 0f, 1f, 1f);

    /// <summary>
    /// Altitudes de vol de la caméra, en unités du monde : la plus basse (500 m) et la plus haute (5000 m).
    /// </summary>
    public float minAltitudeAboveTerrain
    {
        get { return cMinAltitudeAboveTerrain * WorldScale(); }
    }

    public float maxAltitude
    {
        get { return cMaxAltitude * WorldScale(); }
    }

    private void Awake()
    {
        mCamera = GetComponent<Camera>();
        // Vue plongeante vers le nord, si rien n'a orienté la caméra.
        if (transform.rotation.Equals(Quaternion.identity))
        {
            transform.rotation = Quaternion.Euler(cDefaultPitch, 0f, 0f);
        }
        mStartRotation = transform.rotation;
    }

    public Camera GetCamera()
    {
        if (mCamera == null)
        {
            mCamera = GetComponent<Camera>();
        }
        return mCamera;
    }

    public void SetRectView(Rect pRectView)
    {
        RectView = pRectView;
    }

    /// <summary>
    /// Zone de centrage, et partie de l'écran où la caméra dessine la carte.
    /// </summary>
    public void SetRectView(Rect pRectView, Rect pViewport)
    {
        RectView = pRectView;
        GetCamera().rect = pViewport;
    }

    public Ray ScreenPointToRay(Vector2 pScreenPosition)
    {
        return GetCamera().ScreenPointToRay(pScreenPosition);
    }

    public Vector3 WorldToScreenPoint(Vector3 pWorldPosition)
    {
        return GetCamera().WorldToScreenPoint(pWorldPosition);
    }

    /// <summary>
    /// Position de la caméra, à l'altitude donnée et avec son orientation de départ (que GoTo lui rend avec pResetRotation),
    /// qui montre pTarget au centre de RectView.
    /// </summary>
    public Vector3 CenteringCoordsOn(Vector3 pTarget, float pAltitude)
    {
        Vector3 lDirection = mStartRotation * Quaternion.Inverse(transform.rotation) * RectViewCenterDirection();
        float lDistance = lDirection.y < -1e-4f ? (pAltitude - pTarget.y) / -lDirection.y : 0f;
        return pTarget - lDirection * lDistance;
    }

    /// <summary>
    /// Position de la caméra, avec son orientation, qui montre tous les points dans RectView.
    /// </summary>
    public Vector3 CenteringCoordsOn(IEnumerable<Vector3> pPoints)
    {
        List<Vector3> lPoints = new List<Vector3>(pPoints);
        if (lPoints.Count == 0)
        {
            return transform.position;
        }
        Vector3 lMin = lPoints[0];
        Vector3 lMax = lPoints[0];
        foreach (Vector3 lPoint in lPoints)
        {
            lMin = Vector3.Min(lMin, lPoint);
            lMax = Vector3.Max(lMax, lPoint);
        }
        Vector3 lCenter = (lMin + lMax) / 2f;
        float lRadius = Mathf.Max(Vector3.Distance(lMin, lMax) / 2f, cMinViewRadius * WorldScale());

        // Demi-angle sous lequel la caméra voit RectView, dans sa plus petite dimension.
        Camera lCamera = GetCamera();
        float lTan = Mathf.Tan(lCamera.fieldOfView * Mathf.Deg2Rad / 2f);
        float lHalfAngle = Mathf.Min(Mathf.Atan(lTan * RectView.height / lCamera.rect.height), Mathf.Atan(lTan * lCamera.aspect * RectView.width / lCamera.rect.width));
        return lCenter - RectViewCenterDirection() * (lRadius / Mathf.Sin(lHalfAngle));
    }

    /// <summary>
    /// Amène la caméra à pPosition, en glissant si pAnimate ; Mode vaut GoTo pendant le trajet, puis pMode.
    /// Si pResetRotation, elle reprend en même temps son orientation de départ.
    /// </summary>
    public void GoTo(Vector3 pPosition, bool pAnimate, CamMode pMode = CamMode.Basic, bool pResetRotation = false)
    {
        if (mGoTo != null)
        {
            StopCoroutine(mGoTo);
            mGoTo = null;
        }
        Quaternion lRotation = pResetRotation ? mStartRotation : transform.rotation;
        if (!pAnimate || !gameObject.activeInHierarchy)
        {
            transform.position = pPosition;
            transform.rotation = lRotation;
            Mode = pMode;
            return;
        }
        mGoTo = StartCoroutine(GoToAnimation(pPosition, lRotation, pMode));
    }

    private IEnumerator GoToAnimation(Vector3 pPosition, Quaternion pRotation, CamMode pMode)
    {
        Mode = CamMode.GoTo;
        Vector3 lStart = transform.position;
        Quaternion lStartRotation = transform.rotation;
        float lStartTime = Time.time;
        float lProgress = 0f;
        while (lProgress < 1f)
        {
            yield return null;
            lProgress = Mathf.Clamp01((Time.time - lStartTime) / cGoToDuration);
            transform.position = Vector3.Lerp(lStart, pPosition, Mathf.SmoothStep(0f, 1f, lProgress));
            transform.rotation = Quaternion.Slerp(lStartRotation, pRotation, Mathf.SmoothStep(0f, 1f, lProgress));
        }
        Mode = pMode;
        mGoTo = null;
    }

    /// <summary>
    /// Le point de la carte au centre de la vue : là où l'axe de la caméra coupe le plan horizontal y = 0.
    /// </summary>
    public Vector3 CamCenterOnMap()
    {
        Ray lRay = new Ray(transform.position, transform.forward);
        float lDistance;
        new Plane(Vector3.up, Vector3.zero).Raycast(lRay, out lDistance);
        return lRay.GetPoint(lDistance);
    }

    /// <summary>
    /// Tourne la caméra de pAngle degrés (sens horaire vu d'en haut) autour de la verticale du centre de la vue.
    /// </summary>
    public void RotateCamAround(float pAngle)
    {
        Vector3 lCenter = CamCenterOnMap();
        Quaternion lTurn = Quaternion.Euler(0f, pAngle, 0f);
        transform.position = lCenter + lTurn * (transform.position - lCenter);
        transform.rotation = lTurn * transform.rotation;
    }

    /// <summary>
    /// La même rotation, étalée sur pDuration secondes.
    /// </summary>
    public void AnimateRotAround(float pAngle, float pDuration)
    {
        StartCoroutine(RotAroundAnimation(pAngle, pDuration));
    }

    private IEnumerator RotAroundAnimation(float pAngle, float pDuration)
    {
        float lStartTime = Time.time;
        float lTurned = 0f;
        while (lTurned != pAngle)
        {
            yield return null;
            float lAngle = pAngle * Mathf.Clamp01((Time.time - lStartTime) / pDuration);
            RotateCamAround(lAngle - lTurned);
            lTurned = lAngle;
        }
    }

    /// <summary>
    /// Unités du monde par mètre.
    /// </summary>
    private static float WorldScale()
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        return lApp != null && lApp.CoordSystem != null ? lApp.CoordSystem.Scale : 1f;
    }

    /// <summary>
    /// Direction, dans le monde, du rayon qui passe par le centre de RectView.
    /// </summary>
    private Vector3 RectViewCenterDirection()
    {
        Vector2 lCenter = new Vector2((RectView.x + RectView.width / 2f) * Screen.width, (RectView.y + RectView.height / 2f) * Screen.height);
        return GetCamera().ScreenPointToRay(lCenter).direction;
    }
}
