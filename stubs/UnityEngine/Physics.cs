// Stand-in for Unity's engine (not rebuilt here): Physics.RaycastAll against the colliders of the active objects.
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
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> lHits = new List<RaycastHit>();
            foreach (GameObject lRoot in PlayerLoop.mRoots)
            {
                foreach (Collider lCollider in lRoot.GetComponentsInChildren<Collider>())
                {
                    if (lCollider.Raycast(ray, out float lDistance))
                    {
                        lHits.Add(new RaycastHit { collider = lCollider });
                    }
                }
            }
            return lHits.ToArray();
        }
    }
}
