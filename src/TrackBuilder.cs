using UnityEngine;

/// <summary>
/// Construit les tracés calculés (itinéraires) sur le terrain, hors des noeuds du contenu.
/// </summary>
public static class TrackBuilder
{
    /// <summary>
    /// Apparence d'un tracé, lue dans le style (clés de Track), modifiable ensuite.
    /// </summary>
    public class TrackInfos
    {
        public Color mainColor;

        public TrackInfos(Style pStyle)
        {
            mainColor = pStyle.GetColor(TrackStyle.mainColor);
        }
    }

    /// <summary>
    /// Un objet pName qui trace la ligne des points pWorldPoints (positions dans le monde) dans la couleur de pInfos.
    /// </summary>
    public static GameObject CreateTrack(Vector3[] pWorldPoints, TrackInfos pInfos, string pName)
    {
        GameObject lTrack = new GameObject(pName);
        LineRenderer lLine = lTrack.AddComponent<LineRenderer>();
        lLine.positionCount = pWorldPoints.Length;
        lLine.SetPositions(pWorldPoints);
        lLine.startColor = pInfos.mainColor;
        lLine.endColor = pInfos.mainColor;
        return lTrack;
    }
}
