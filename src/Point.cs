using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Point d'intérêt : une icône qui garde sa taille à l'écran (Point_size, en pixels) et qu'on touche pour ouvrir le noeud.
/// </summary>
public class Point : MapObject
{
    private const float cDefaultIconSize = 64f;
    private const float cSelectedScale = 1.5f;

    private Vector3 mPosition;
    private Vector2 mIconSize;

    /// <summary>
    /// Coordonnées Lambert-93 du point (X, Y en mètres, altitude donnée par la géométrie).
    /// </summary>
    public GPSCoords GPSCoord { get; private set; }

    protected override void Build(JSONNode pCoordinates, System.Func<JSONNode, List<Vector3>> pToWorld)
    {
        GPSCoord = new GPSCoords(pCoordinates[0].AsFloat, pCoordinates[2].AsFloat, pCoordinates[1].AsFloat);
        JSONArray lPositions = new JSONArray();
        lPositions.Add(pCoordinates);
        mPosition = pToWorld(lPositions)[0];

        if (GetComponent<SphereCollider>() == null)
        {
            gameObject.AddComponent<SphereCollider>();
            PritetroSelectable lSelectable = gameObject.AddComponent<PritetroSelectable>();
            lSelectable.mapObj = this;
            lSelectable.isClickable = true;
        }
    }

    protected override List<Vector3> GetOutline()
    {
        return new List<Vector3> { mPosition };
    }

    protected override void ApplyLook()
    {
        mIconSize = CurrentStyle.InfoExistAndNotNullOrEmpty(PointStyle.size) ? CurrentStyle.GetVec2(PointStyle.size) : new Vector2(cDefaultIconSize, cDefaultIconSize);
        if (CurrentMode == Mode.SELECTED)
        {
            mIconSize = mIconSize * cSelectedScale;
        }
        FitIconToScreen();
    }

    private void LateUpdate()
    {
        FitIconToScreen();
    }

    /// <summary>
    /// Met l'icône (et sa sphère de collision, de diamètre 1 avant échelle) à sa taille en pixels, vue de la caméra.
    /// </summary>
    private void FitIconToScreen()
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        if (lApp == null || lApp.CameraMgr == null)
        {
            return;
        }
        Camera lCamera = lApp.CameraMgr.GetCamera();
        float lDepth = lCamera.WorldToScreenPoint(transform.position).z;
        if (lDepth <= 0f)
        {
            return;
        }
        float lWorldPerPixel = 2f * lDepth * Mathf.Tan(lCamera.fieldOfView * Mathf.Deg2Rad / 2f) / lCamera.pixelRect.height;
        transform.localScale = new Vector3(mIconSize.x, mIconSize.y, mIconSize.x) * lWorldPerPixel;
    }
}
