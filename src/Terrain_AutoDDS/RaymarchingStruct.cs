using UnityEngine;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// A segment of a ray inside one tile's box: where the ray enters it and where it leaves it.
    /// </summary>
    public struct RaymarchingStruct
    {
        public GameObject tileGameObject;
        public Vector3 start;
        public Vector3 end;

        public RaymarchingStruct(GameObject pTile, Vector3 pStart, Vector3 pEnd)
        {
            tileGameObject = pTile;
            start = pStart;
            end = pEnd;
        }
    }
}
