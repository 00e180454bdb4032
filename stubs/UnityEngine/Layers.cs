// Stand-in for Unity's engine (not rebuilt here): layer names (Unity's built-in ones and the project's "Terrain" = 8), LayerMask.
using System;

namespace UnityEngine
{
    public static class LayerMask
    {
        private static readonly string[] mNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Terrain" };

        /// <summary>The layer's number, -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(mNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int lMask = 0;
            foreach (string lName in layerNames)
            {
                int lLayer = NameToLayer(lName);
                if (lLayer >= 0)
                {
                    lMask |= 1 << lLayer;
                }
            }
            return lMask;
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }
}
