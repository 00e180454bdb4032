using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Représentation 3D d'un noeud sur le terrain (point, tracé ou zone).
/// </summary>
public abstract class MapObject : MonoBehaviour
{
    private const float cLineWidth = 15f;
    private const float cSelectedWidthFactor = 2f;

    /// <summary>
    /// Apparence de l'objet : affiché, ou sélectionné (menu ou fiche du noeud ouvert).
    /// </summary>
    public enum Mode
    {
        DISPLAY = 0,
        SELECTED = 1
    }

    private const string cGeometryKey = "geometry";
    private const string cTypeKey = "type";
    private const string cCoordinatesKey = "coordinates";

    private static readonly List<MapObject> mAllMapObjects = new List<MapObject>();

    private JSONNode mCoordinates;
    private bool mPlaced;
    private bool mPlacing;
    private Vector3 mWorldCoordinates;

    public DataNode Data { get; set; }

    protected Style CurrentStyle { get; private set; }

    protected Mode CurrentMode { get; private set; }

    /// <summary>
    /// Position dans le monde : le point, ou le centre de l'emprise du tracé ou de la zone.
    /// </summary>
    public Vector3 WorldCoordinates
    {
        get
        {
            EnsurePlaced();
            return mWorldCoordinates;
        }
    }

    /// <summary>
    /// Crée l'objet décrit par la géométrie de behaviour.world (coordonnées Lambert-93, en mètres) :
    /// Point, LineString ou MultiLineString (tracé), Polygon ou MultiPolygon (zone). Null sans entrée world.
    /// </summary>
    public static MapObject CreateMapObject(JSONNode pWorldNode, DataNode pData, Style pWorldStyle)
    {
        if (pWorldNode == null || pWorldNode[cGeometryKey] == null)
        {
            return null;
        }

        JSONNode lGeometry = pWorldNode[cGeometryKey];
        string lType = lGeometry[cTypeKey];
        string lName = pData != null ? pData.Id : lType;
        GameObject lObject = new GameObject(lType + " " + lName);
        MapObject lMapObject;
        switch (lType)
        {
            case "Point":
                lMapObject = lObject.AddComponent<Point>();
                break;
            case "LineString":
            case "MultiLineString":
                lMapObject = lObject.AddComponent<Track>();
                break;
            case "Polygon":
            case "MultiPolygon":
                lMapObject = lObject.AddComponent<Zone>();
                break;
            default:
                Destroy(lObject);
                throw new System.ArgumentException("Géométrie inconnue : " + lType);
        }

        lMapObject.Data = pData;
        lMapObject.CurrentStyle = pWorldStyle ?? Style.GetStyle(Style.cDefaultStyle);
        lMapObject.mCoordinates = lGeometry[cCoordinatesKey];
        try
        {
            lMapObject.EnsurePlaced();
        }
        catch
        {
            Destroy(lObject);
            throw;
        }
        lObject.SetActive(false);
        return lMapObject;
    }

    /// <summary>
    /// Tous les objets de la carte encore en vie, affichés ou non.
    /// </summary>
    internal static List<MapObject> GetAllMapObjects()
    {
        mAllMapObjects.RemoveAll(pObject => pObject == null);
        return new List<MapObject>(mAllMapObjects);
    }

    public void SetMode(int pMode)
    {
        SetMode((Mode)pMode);
    }

    public void SetMode(Mode pMode)
    {
        CurrentMode = pMode;
        ApplyLook();
    }

    /// <summary>
    /// Position de la caméra qui cadre l'objet dans la zone de centrage de la vue.
    /// </summary>
    public Vector3 GetCamPositionToViewObject()
    {
        return BaseApplication.GetInstance().CameraMgr.CenteringCoordsOn(GetOutline());
    }

    /// <summary>
    /// Les points qui délimitent l'objet dans le monde.
    /// </summary>
    protected abstract List<Vector3> GetOutline();

    /// <summary>
    /// Construit l'objet depuis les coordonnées GeoJSON ; pToWorld place une liste de positions dans le monde.
    /// </summary>
    protected abstract void Build(JSONNode pCoordinates, System.Func<JSONNode, List<Vector3>> pToWorld);

    /// <summary>
    /// Applique le style selon le mode courant.
    /// </summary>
    protected abstract void ApplyLook();

    /// <summary>
    /// Couleur et largeur (doublée si sélectionné) des lignes des enfants.
    /// </summary>
    protected void ColorLines(Color pColor)
    {
        float lWidth = cLineWidth * WorldScale * (CurrentMode == Mode.SELECTED ? cSelectedWidthFactor : 1f);
        for (int i = 0; i < transform.childCount; ++i)
        {
            LineRenderer lRenderer = transform.GetChild(i).GetComponent<LineRenderer>();
            lRenderer.startColor = pColor;
            lRenderer.endColor = pColor;
            lRenderer.widthMultiplier = lWidth;
        }
    }

    /// <summary>
    /// Echelle du monde (unités du monde par mètre).
    /// </summary>
    protected static float WorldScale
    {
        get
        {
            BaseApplication lApp = BaseApplication.GetInstance();
            return lApp != null && lApp.CoordSystem != null ? lApp.CoordSystem.Scale : 1f;
        }
    }

    protected virtual void Awake()
    {
        mAllMapObjects.Add(this);
    }

    protected virtual void OnEnable()
    {
        EnsurePlaced();
    }

    protected virtual void OnDestroy()
    {
        mAllMapObjects.Remove(this);
    }

    /// <summary>
    /// Place l'objet tant que le terrain n'était pas prêt : coordonnées du monde par le système de coordonnées,
    /// hauteurs par le terrain. Sans application (pas de système de coordonnées), les coordonnées Lambert-93 servent telles quelles.
    /// </summary>
    protected void EnsurePlaced()
    {
        if (mPlaced || mPlacing || mCoordinates == null)
        {
            return;
        }
        mPlacing = true;

        BaseApplication lApp = BaseApplication.GetInstance();
        ICoordinatesSystem lCoordSystem = lApp != null ? lApp.CoordSystem : null;
        IWorldManager lWorld = lApp != null ? lApp.WorldMng : null;
        bool lOnTerrain = lWorld != null && lWorld.IsReady();
        mPlaced = lApp == null || (lCoordSystem != null && (lWorld == null || lOnTerrain));

        Build(mCoordinates, pPositions =>
        {
            GPSCoords[] lCoords = new GPSCoords[pPositions.Count];
            for (int i = 0; i < pPositions.Count; ++i)
            {
                lCoords[i] = new GPSCoords(pPositions[i][0].AsFloat, pPositions[i][2].AsFloat, pPositions[i][1].AsFloat);
            }
            Vector3[] lWorldPositions = new Vector3[lCoords.Length];
            for (int i = 0; i < lCoords.Length; ++i)
            {
                lWorldPositions[i] = lCoordSystem != null ? lCoordSystem.GPSToWorld(lCoords[i]) : new Vector3(lCoords[i].longitude, lCoords[i].altitude, lCoords[i].latitude);
            }
            if (lOnTerrain && lWorldPositions.Length > 0)
            {
                lWorldPositions = lWorld.VerticalProjectPositionsOnTerrain(lWorldPositions);
            }
            return new List<Vector3>(lWorldPositions);
        });

        List<Vector3> lOutline = GetOutline();
        Vector3 lMin = lOutline.Count > 0 ? lOutline[0] : Vector3.zero;
        Vector3 lMax = lMin;
        foreach (Vector3 lPoint in lOutline)
        {
            lMin = Vector3.Min(lMin, lPoint);
            lMax = Vector3.Max(lMax, lPoint);
        }
        mWorldCoordinates = (lMin + lMax) / 2f;
        transform.position = mWorldCoordinates;
        mPlacing = false;
        ApplyLook();
    }
}
