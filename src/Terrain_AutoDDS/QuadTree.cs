using UnityEngine;

/// <summary>
/// The terrain's level-of-detail quadtree, addressed by node names: the root is "0" and each level appends the child's
/// digit, 0 = north-west, 1 = south-west, 2 = north-east, 3 = south-east (north = +z), as the tile files are named.
/// A tree of pMaxDepth levels has its leaves at level pMaxDepth - 1 (names of pMaxDepth characters): the finest tiles
/// that WorldModule.GetFinestTileNameAndUVUnder names. The boxes keep the root's height.
/// In the global namespace: ManualWorld uses it too.
/// </summary>
public class QuadTree
{
    private readonly Bounds mBounds;
    private readonly int mMaxDepth;

    /// <summary>
    /// pMaxActiveNodes is not needed here: WorldModule's distance ranges bound the nodes it selects.
    /// </summary>
    public QuadTree(Bounds pBounds, int pMaxDepth, int pMaxActiveNodes)
    {
        mBounds = pBounds;
        mMaxDepth = pMaxDepth;
    }

    public Bounds GetAABB(string pNode)
    {
        Vector3 lCenter = mBounds.center;
        float lSizeX = mBounds.size.x;
        float lSizeZ = mBounds.size.z;
        for (int i = 1; i < pNode.Length; ++i)
        {
            lSizeX *= 0.5f;
            lSizeZ *= 0.5f;
            char lDigit = pNode[i];
            lCenter.x += (lDigit == '0' || lDigit == '1') ? -0.5f * lSizeX : 0.5f * lSizeX;
            lCenter.z += (lDigit == '0' || lDigit == '2') ? 0.5f * lSizeZ : -0.5f * lSizeZ;
        }
        return new Bounds(lCenter, new Vector3(lSizeX, mBounds.size.y, lSizeZ));
    }

    public int GetLevel(string pNode)
    {
        return pNode.Length - 1;
    }

    public bool IsLeaf(string pNode)
    {
        return GetLevel(pNode) >= mMaxDepth - 1;
    }

    public string GetChild(string pNode, int pIndex)
    {
        return pNode + (char)('0' + pIndex);
    }

    /// <summary>
    /// Squared distance from pPoint to the node's box (0 inside it).
    /// </summary>
    public float SqrDistance(string pNode, Vector3 pPoint)
    {
        Bounds lBox = GetAABB(pNode);
        float lDx = Mathf.Max(0f, Mathf.Abs(pPoint.x - lBox.center.x) - lBox.extents.x);
        float lDy = Mathf.Max(0f, Mathf.Abs(pPoint.y - lBox.center.y) - lBox.extents.y);
        float lDz = Mathf.Max(0f, Mathf.Abs(pPoint.z - lBox.center.z) - lBox.extents.z);
        return lDx * lDx + lDy * lDy + lDz * lDz;
    }
}
