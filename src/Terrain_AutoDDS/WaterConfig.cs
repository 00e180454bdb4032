using UnityEngine;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// Water shading settings (water config file): tiling (x, y) and offset (z, w) of the data texture, wave centres,
    /// sea depth and colours, beach waves, littoral sea level.
    /// </summary>
    public class WaterConfig
    {
        public Vector4 m_ScaleOffset;
        public Vector2 m_WaveCenterA;
        public Vector2 m_WaveCenterB;
        public Vector2 m_WaveCenterC;
        public bool m_NoWave;
        public float m_SeaDepth;
        public Color m_SeaColor;
        public Texture2D m_SeaDepthColorMap;
        public float m_SeaDepthColorMapFactor;
        public float m_WaveLenght;
        public float m_BeachWaveStart;
        public float m_BeachWaveSpeed;
        public float m_BeachOrientationPerturbation;
        public float m_BeachWaveCenterMaxDistance;
        public int m_BeachMaxSizeWaveCenter;
        public float m_DeltaLittoralSeaLevel;

        /// <summary>
        /// defaultOcean: start from an open sea with beach waves, values the file may override; otherwise still water.
        /// </summary>
        public WaterConfig(bool defaultOcean)
        {
            // (1, 1, 0, 0) is identity tiling with no offset.
            m_ScaleOffset = new Vector4(1f, 1f, 0f, 0f);
            m_WaveCenterA = Vector2.zero;
            m_WaveCenterB = Vector2.zero;
            m_WaveCenterC = Vector2.zero;
            // In 0–255 terms this is about (23, 43, 61), with alpha 73.
            m_SeaColor = new Color(0.09f, 0.169f, 0.239f, 73.0f / 255.0f);
            m_SeaDepthColorMap = null;
            m_SeaDepthColorMapFactor = 1f;
            m_DeltaLittoralSeaLevel = 0f;

            // Both branches set every wave and beach field, so the file only needs to override the
            // values it changes.
            if (defaultOcean)
            {
                m_NoWave = false;
                m_SeaDepth = 10f;
                m_WaveLenght = 1f;
                m_BeachWaveStart = 0.5f;
                m_BeachWaveSpeed = 1f;
                m_BeachOrientationPerturbation = 0.1f;
                m_BeachWaveCenterMaxDistance = 100f;
                m_BeachMaxSizeWaveCenter = 3;
            }
            else
            {
                m_NoWave = true;
                m_SeaDepth = 0f;
                // The wave length stays non-zero even for still water.
                m_WaveLenght = 0.0001f;
                m_BeachWaveStart = 1f;
                m_BeachWaveSpeed = 0f;
                m_BeachOrientationPerturbation = 0f;
                m_BeachWaveCenterMaxDistance = 0f;
                m_BeachMaxSizeWaveCenter = 0;
            }
        }
    }
}
