using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Regroupement de points proches affiché comme un seul : le toucher rapproche la caméra pour les séparer.
/// </summary>
public class ClusterClick : MonoBehaviour
{
    public List<MapObject> mapObjects = new List<MapObject>();

    public void OnSelection()
    {
        List<Vector3> lPositions = new List<Vector3>();
        foreach (MapObject lObject in mapObjects)
        {
            if (lObject != null)
            {
                lPositions.Add(lObject.WorldCoordinates);
            }
        }
        if (lPositions.Count > 0)
        {
            CameraManager lCamera = BaseApplication.GetInstance().CameraMgr;
            lCamera.GoTo(lCamera.CenteringCoordsOn(lPositions), true);
        }
    }
}
