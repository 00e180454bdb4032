// Stand-in for Unity's engine (not rebuilt here): Physics ray casts against the colliders of the active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Each collider shape answers where a ray enters it.</summary>
    public abstract class Collider : Component
    {
        internal abstract bool Raycast(Ray pRay, out float pDistance);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast", as Unity's DefaultRaycastLayers.
        private const int cDefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, Mathf.Infinity, cDefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>Every collider of an active object on the mask's layers that the ray enters within maxDistance, unsorted.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> lHits = new List<RaycastHit>();
            foreach (GameObject lRoot in PlayerLoop.mRoots)
            {
                foreach (Collider lCollider in lRoot.GetComponentsInChildren<Collider>())
                {
                    if ((layerMask & (1 << lCollider.gameObject.layer)) != 0 && lCollider.Raycast(ray, out float lDistance) && lDistance <= maxDistance)
                    {
                        lHits.Add(new RaycastHit { collider = lCollider, point = ray.GetPoint(lDistance), distance = lDistance });
                    }
                }
            }
            return lHits.ToArray();
        }

        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool lHit = false;
            foreach (RaycastHit lCandidate in RaycastAll(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal))
            {
                if (!lHit || lCandidate.distance < hitInfo.distance)
                {
                    hitInfo = lCandidate;
                    lHit = true;
                }
            }
            return lHit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }
}
