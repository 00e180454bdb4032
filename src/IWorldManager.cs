using UnityEngine;

/// <summary>
/// Le terrain : mise en place, modes (0 actif, 1 désactivé, 2 été, 3 hiver), hauteurs du sol et lancers de rayon sur le sol.
/// </summary>
public interface IWorldManager
{
    void Setup(Style pStyle);
    bool IsReady();
    void SetMode(int pMode);

    Vector3 VerticalProjectPositionsOnTerrain(Vector3 pPosition);
    Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pPositions);
    bool RaycastOnTerrain(Ray pRay, out Vector3 pCollisionPoint);
    bool RaycastOnTerrain(Ray pRay, out Vector3 pCollisionPoint, out GameObject pTile);
}
