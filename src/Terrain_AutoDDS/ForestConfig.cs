using UnityEngine;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// Forest shading settings (forest config file): tiling (x, y) and offset (z, w) of the data texture, tessellation.
    /// </summary>
    public class ForestConfig
    {
        public Vector4 m_ScaleOffset;
        public float m_Tess;

        public ForestConfig(float pTesselation)
        {
            m_ScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            m_Tess = pTesselation;
        }
    }
}
