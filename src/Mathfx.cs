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
}
