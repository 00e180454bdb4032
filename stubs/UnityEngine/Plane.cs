// Stand-in for Unity's engine (not rebuilt here): Plane, and where a ray crosses it.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 mNormal;
        private float mDistance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            mNormal = inNormal.normalized;
            mDistance = -Vector3.Dot(mNormal, inPoint);
        }

        /// <summary>False when the ray is parallel to the plane or points away from it.</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float lAlong = Vector3.Dot(ray.direction, mNormal);
            float lFromOrigin = -Vector3.Dot(ray.origin, mNormal) - mDistance;
            if (Mathf.Abs(lAlong) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = lFromOrigin / lAlong;
            return enter > 0f;
        }
    }
}
