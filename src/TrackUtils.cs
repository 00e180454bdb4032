using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profil altimétrique d'un tracé, depuis ses points dans le monde.
/// </summary>
public class TrackUtils
{
    /// <summary>
    /// Pour chaque point du tracé : la distance parcourue depuis le départ le long du tracé (km, comptée comme le marcheur
    /// de SimulationModule la compte) et son altitude (m).
    /// </summary>
    public List<Vector2> track = new List<Vector2>();

    public TrackUtils(List<Vector3> pPoints)
    {
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        float lDistance = 0f;
        for (int i = 0; i < pPoints.Count; i++)
        {
            if (i > 0)
            {
                lDistance += Vector3.Distance(pPoints[i - 1], pPoints[i]) / lScale;
            }
            track.Add(new Vector2(lDistance / 1000f, pPoints[i].y / lScale));
        }
    }
}
