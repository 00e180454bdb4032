/*
 * Turns a Polygon's or MultiPolygon's coordinates into rings of world points, grouped by polygon,
 * and draws each ring as its own LineRenderer. Build fills mPointsList, which GetOutline and the
 * PointsList getter read. The getter calls EnsurePlaced first, so callers such as ZoneModule get
 * the list only after that step.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Zone (Polygon ou MultiPolygon) posée sur le terrain : son contour. On la sélectionne par le ZoneModule.
/// </summary>
public class Zone : MapObject
{

    private readonly List<List<List<Vector3>>> mPointsList = new List<List<List<Vector3>>>();

    /// <summary>
    /// Polygones, chacun fait d'anneaux fermés (le contour puis les trous), chacun fait de points du monde.
    /// </summary>
    public List<List<List<Vector3>>> PointsList
    {
        get
        {
            EnsurePlaced();
            return mPointsList;
        }
    }

    protected override void Build(JSONNode pCoordinates, System.Func<JSONNode, List<Vector3>> pToWorld)
    {
        mPointsList.Clear();
        // A Polygon's coordinates are rings of positions, so [0][0][0] is a number, whose
        // SimpleJSON Count is 0. A MultiPolygon's coordinates nest one level deeper, so [0][0][0]
        // is a position with Count 2.
        if (pCoordinates[0][0][0].Count == 0)
        {
            mPointsList.Add(BuildPolygon(pCoordinates, pToWorld));
        }
        else
        {
            for (int i = 0; i < pCoordinates.Count; ++i)
            {
                mPointsList.Add(BuildPolygon(pCoordinates[i], pToWorld));
            }
        }

        int lIndex = 0;
        for (int i = 0; i < mPointsList.Count; ++i)
        {
            for (int j = 0; j < mPointsList[i].Count; ++j)
            {
                // lIndex runs across all polygons, so each ring gets its own index. For example,
                // polygons with 2 and 1 rings give Ring 0.0, Ring 0.1 and Ring 1.0 with indices 0,
                // 1 and 2.
                LineRenderer lRenderer = Track.MapLine(transform, "Ring " + i + "." + j, lIndex++);
                lRenderer.positionCount = mPointsList[i][j].Count;
                lRenderer.SetPositions(mPointsList[i][j].ToArray());
            }
        }
    }

    private static List<List<Vector3>> BuildPolygon(JSONNode pRings, System.Func<JSONNode, List<Vector3>> pToWorld)
    {
        List<List<Vector3>> lRings = new List<List<Vector3>>();
        for (int i = 0; i < pRings.Count; ++i)
        {
            List<Vector3> lRing = pToWorld(pRings[i]);
            // Closes an open ring by repeating its first point, so [A, B, C] becomes [A, B, C, A].
            // An empty ring, or one that already ends on its first point, is left as is.
            if (lRing.Count > 0 && lRing[0] != lRing[lRing.Count - 1])
            {
                lRing.Add(lRing[0]);
            }
            lRings.Add(lRing);
        }
        return lRings;
    }

    protected override List<Vector3> GetOutline()
    {
        List<Vector3> lOutline = new List<Vector3>();
        foreach (List<List<Vector3>> lPolygon in mPointsList)
        {
            if (lPolygon.Count > 0)
            {
                // Only the first ring of each polygon, its outer edge, goes into the outline, so
                // holes are left out and the polygons' edges follow one another in one list.
                lOutline.AddRange(lPolygon[0]);
            }
        }
        return lOutline;
    }

    protected override void ApplyLook()
    {
        ColorLines(CurrentStyle.GetColor(ZoneStyle.mainColor));
    }
}
