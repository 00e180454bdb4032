// Stand-in for Unity's engine (not rebuilt here): box colliders, hit by rays in world space (position, rotation and scale of their transform).
namespace UnityEngine
{
    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Slab test in the box's local space: the local ray keeps the world parameter, so t is the world distance. The ray
        /// is taken from its point nearest the box, so that a far origin keeps the local direction precise.
        /// </summary>
        internal override bool Raycast(Ray pRay, out float pDistance)
        {
            float lShift = Vector3.Dot(transform.position - pRay.origin, pRay.direction);
            Vector3 lNear = pRay.GetPoint(lShift);
            Vector3 lOrigin = transform.InverseTransformPoint(lNear);
            Vector3 lDirection = transform.InverseTransformPoint(lNear + pRay.direction) - lOrigin;
            Vector3 lMin = center - size / 2f;
            Vector3 lMax = center + size / 2f;
            float lEnter = float.NegativeInfinity;
            float lExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lO = i == 0 ? lOrigin.x : (i == 1 ? lOrigin.y : lOrigin.z);
                float lD = i == 0 ? lDirection.x : (i == 1 ? lDirection.y : lDirection.z);
                float lLow = i == 0 ? lMin.x : (i == 1 ? lMin.y : lMin.z);
                float lHigh = i == 0 ? lMax.x : (i == 1 ? lMax.y : lMax.z);
                if (Mathf.Abs(lD) < 1e-9f)
                {
                    if (lO < lLow || lO > lHigh)
                    {
                        pDistance = 0f;
                        return false;
                    }
                    continue;
                }
                float lT1 = (lLow - lO) / lD;
                float lT2 = (lHigh - lO) / lD;
                lEnter = Mathf.Max(lEnter, Mathf.Min(lT1, lT2));
                lExit = Mathf.Min(lExit, Mathf.Max(lT1, lT2));
            }
            // Comme Unity, un rayon qui part de l'intérieur ne touche pas le collider.
            pDistance = lShift + lEnter;
            return pDistance >= 0f && lEnter <= lExit;
        }
    }
}
