// Stand-in for Unity's engine (not rebuilt here): sphere colliders, hit by rays in world space (position and scale of their transform).
namespace UnityEngine
{
    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>As Unity does, the radius is scaled by the largest axis of the transform's scale.</summary>
        internal override bool Raycast(Ray pRay, out float pDistance)
        {
            Vector3 lScale = transform.LossyScale;
            float lRadius = radius * Mathf.Max(Mathf.Abs(lScale.x), Mathf.Max(Mathf.Abs(lScale.y), Mathf.Abs(lScale.z)));
            Vector3 lToCenter = transform.TransformPoint(center) - pRay.origin;
            float lAlong = Vector3.Dot(lToCenter, pRay.direction);
            Vector3 lGap = lToCenter - pRay.direction * lAlong;
            float lSquaredGap = Vector3.Dot(lGap, lGap);
            float lSquaredRadius = lRadius * lRadius;
            pDistance = lAlong - Mathf.Sqrt(Mathf.Max(0f, lSquaredRadius - lSquaredGap));
            return lSquaredGap <= lSquaredRadius && pDistance >= 0f;
        }
    }
}
