// Stand-in for Unity's engine (not rebuilt here): BoxCollider, a box in its object's space that rays hit.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Where the ray enters the box, taken into the object's space (an affine map keeps the ray's parameter, so the
        /// distance is the world one). A ray that starts inside the box does not hit it, as in Unity.
        /// </summary>
        internal override bool Raycast(Ray pRay, out float pDistance)
        {
            Vector3 lOrigin = transform.InverseTransformPoint(pRay.origin);
            Vector3 lDirection = transform.InverseTransformPoint(pRay.origin + pRay.direction) - lOrigin;
            float lEnter = float.NegativeInfinity;
            float lExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lO = i == 0 ? lOrigin.x : (i == 1 ? lOrigin.y : lOrigin.z);
                float lD = i == 0 ? lDirection.x : (i == 1 ? lDirection.y : lDirection.z);
                float lC = i == 0 ? center.x : (i == 1 ? center.y : center.z);
                float lHalf = Mathf.Abs(i == 0 ? size.x : (i == 1 ? size.y : size.z)) * 0.5f;
                if (lD == 0f)
                {
                    if (lO < lC - lHalf || lO > lC + lHalf)
                    {
                        pDistance = 0f;
                        return false;
                    }
                    continue;
                }
                float lT1 = (lC - lHalf - lO) / lD;
                float lT2 = (lC + lHalf - lO) / lD;
                lEnter = Mathf.Max(lEnter, Mathf.Min(lT1, lT2));
                lExit = Mathf.Min(lExit, Mathf.Max(lT1, lT2));
            }
            pDistance = lEnter;
            return lEnter <= lExit && lEnter >= 0f;
        }
    }
}
