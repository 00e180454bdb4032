using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fonctions d'interpolation et de géométrie.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Interpolation avec rebond : dépasse la cible puis s'y stabilise.
    /// </summary>
    public static float Berp(float pStart, float pEnd, float pValue)
    {
        pValue = Mathf.Clamp01(pValue);
        float lProgress = 1f - Mathf.Cos(pValue * Mathf.PI * 2.5f) * Mathf.Exp(-5f * pValue);
        return pStart + (pEnd - pStart) * lProgress;
    }

    /// <summary>
    /// Point le plus proche de pPoint sur la polyligne (segments entre points successifs), et sa distance.
    /// Sans point, renvoie pPoint à une distance infinie.
    /// </summary>
    public static Vector3 GetNearestPoint(Vector3 pPoint, IEnumerable<Vector3> pPolyline, out float pDistance)
    {
        Vector3 lNearest = pPoint;
        pDistance = float.PositiveInfinity;
        bool lFirst = true;
        Vector3 lPrevious = Vector3.zero;
        foreach (Vector3 lCurrent in pPolyline)
        {
            Vector3 lCandidate = lFirst ? lCurrent : NearestPointOnSegment(pPoint, lPrevious, lCurrent);
            float lDistance = Vector3.Distance(pPoint, lCandidate);
            if (lDistance < pDistance)
            {
                pDistance = lDistance;
                lNearest = lCandidate;
            }
            lPrevious = lCurrent;
            lFirst = false;
        }
        return lNearest;
    }

    private static Vector3 NearestPointOnSegment(Vector3 pPoint, Vector3 pStart, Vector3 pEnd)
    {
        Vector3 lSegment = pEnd - pStart;
        float lSquaredLength = Vector3.Dot(lSegment, lSegment);
        if (lSquaredLength < 1e-12f)
        {
            return pStart;
        }
        return pStart + lSegment * Mathf.Clamp01(Vector3.Dot(pPoint - pStart, lSegment) / lSquaredLength);
    }
}
