using UnityEngine;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// Where a ray meets the ground, and in which tile; tileGameObject is null when it meets none.
    /// </summary>
    public struct RaymarchingResultStruct
    {
        public GameObject tileGameObject;
        public Vector3 point;

        public RaymarchingResultStruct(GameObject pTile, Vector3 pPoint)
        {
            tileGameObject = pTile;
            point = pPoint;
        }
    }
}
