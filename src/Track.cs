using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Tracé (LineString ou MultiLineString) posé sur le terrain, avec sa longueur et son dénivelé.
/// </summary>
public class Track : MapObject
{
    private const float cColliderMargin = 50f;

    private readonly List<List<Vector3>> mLines = new List<List<Vector3>>();
    private readonly List<Vector3> mPoints = new List<Vector3>();
    private float mDistance;
    private float mMaxAltitude;
    private float mMinAltitude;
    private float mCumulatedHeightPositive;

    /// <summary>
    /// Les points du tracé dans le monde, parties mises bout à bout.
    /// </summary>
    public List<Vector3> Points
    {
        get
        {
            EnsurePlaced();
            return mPoints;
        }
    }

    /// <summary>
    /// Longueur du tracé, en kilomètres.
    /// </summary>
    public float Distance
    {
        get
        {
            EnsurePlaced();
            return mDistance;
        }
    }

    /// <summary>
    /// Altitude la plus haute, en mètres.
    /// </summary>
    public float maxAltitude
    {
        get
        {
            EnsurePlaced();
            return mMaxAltitude;
        }
    }

    /// <summary>
    /// Altitude la plus basse, en mètres.
    /// </summary>
    public float minAltitude
    {
        get
        {
            EnsurePlaced();
            return mMinAltitude;
        }
    }

    /// <summary>
    /// Somme des montées le long du tracé, en mètres.
    /// </summary>
    public float CumulatedHeight_Positive
    {
        get
        {
            EnsurePlaced();
            return mCumulatedHeightPositive;
        }
    }

    protected override void Build(JSONNode pCoordinates, System.Func<JSONNode, List<Vector3>> pToWorld)
    {
        mLines.Clear();
        if (pCoordinates[0][0].Count == 0)
        {
            mLines.Add(pToWorld(pCoordinates));
        }
        else
        {
            for (int i = 0; i < pCoordinates.Count; ++i)
            {
                mLines.Add(pToWorld(pCoordinates[i]));
            }
        }

        float lScale = WorldScale;
        mPoints.Clear();
        mDistance = 0f;
        mCumulatedHeightPositive = 0f;
        mMaxAltitude = float.MinValue;
        mMinAltitude = float.MaxValue;
        foreach (List<Vector3> lLine in mLines)
        {
            for (int i = 0; i < lLine.Count; ++i)
            {
                mMaxAltitude = Mathf.Max(mMaxAltitude, lLine[i].y / lScale);
                mMinAltitude = Mathf.Min(mMinAltitude, lLine[i].y / lScale);
                if (i > 0)
                {
                    mDistance += Vector3.Distance(lLine[i - 1], lLine[i]) / lScale / 1000f;
                    mCumulatedHeightPositive += Mathf.Max(0f, lLine[i].y - lLine[i - 1].y) / lScale;
                }
            }
            mPoints.AddRange(lLine);
        }
        if (mPoints.Count == 0)
        {
            mMaxAltitude = 0f;
            mMinAltitude = 0f;
        }

        for (int i = 0; i < mLines.Count; ++i)
        {
            LineRenderer lRenderer = MapLine(transform, "Line " + i, i);
            lRenderer.positionCount = mLines[i].Count;
            lRenderer.SetPositions(mLines[i].ToArray());
        }

        BoxCollider lCollider = GetComponent<BoxCollider>();
        if (lCollider == null)
        {
            lCollider = gameObject.AddComponent<BoxCollider>();
            PritetroSelectable lSelectable = gameObject.AddComponent<PritetroSelectable>();
            lSelectable.mapObj = this;
            lSelectable.isClickable = true;
        }
        // Emprise du tracé : la sélection fine se fait ensuite sur la polyligne (MenuManager.OnTouchClick).
        Vector3 lMin = mPoints.Count > 0 ? mPoints[0] : Vector3.zero;
        Vector3 lMax = lMin;
        foreach (Vector3 lPoint in mPoints)
        {
            lMin = Vector3.Min(lMin, lPoint);
            lMax = Vector3.Max(lMax, lPoint);
        }
        lCollider.center = Vector3.zero;
        lCollider.size = lMax - lMin + Vector3.one * (cColliderMargin * lScale);
    }

    protected override List<Vector3> GetOutline()
    {
        return mPoints;
    }

    protected override void ApplyLook()
    {
        ColorLines(CurrentStyle.GetColor(TrackStyle.mainColor));
    }

    /// <summary>
    /// Le LineRenderer de l'enfant pIndex de pParent, créé au premier placement.
    /// </summary>
    internal static LineRenderer MapLine(Transform pParent, string pName, int pIndex)
    {
        if (pIndex < pParent.childCount)
        {
            return pParent.GetChild(pIndex).GetComponent<LineRenderer>();
        }
        GameObject lLine = new GameObject(pName);
        lLine.transform.SetParent(pParent, false);
        return lLine.AddComponent<LineRenderer>();
    }
}
