// Stand-in for Unity's engine (not rebuilt here): renderers, property blocks and compute buffers, plain holders since nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private MaterialPropertyBlock mPropertyBlock;

        private Material mMaterial;

        /// <summary>The renderer's own material (Unity copies the shared one on first access).</summary>
        public Material material
        {
            // With no shared material to copy, the first read makes a new Standard material, while
            // Unity copies the renderer's shared material.
            get { return mMaterial ?? (mMaterial = new Material(Shader.Find("Standard"))); }
            set { mMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            mPropertyBlock = new MaterialPropertyBlock();
            mPropertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public void Clear()
        {
            mFloats.Clear();
        }

        public void SetFloat(string name, float value)
        {
            mFloats[name] = value;
        }

        internal void CopyFrom(MaterialPropertyBlock pOther)
        {
            foreach (KeyValuePair<string, float> lEntry in pOther.mFloats)
            {
                mFloats[lEntry.Key] = lEntry.Value;
            }
        }
    }

    public sealed class ComputeBuffer
    {
        private readonly int mCount;
        private readonly int mStride;
        private bool mReleased;

        public ComputeBuffer(int count, int stride)
        {
            mCount = count;
            mStride = stride;
        }

        /// <summary>The data must fit the buffer, as Unity checks; it goes to no GPU.</summary>
        public void SetData(Array data)
        {
            if (mReleased || data.Length * Marshal.SizeOf(data.GetType().GetElementType()) > mCount * mStride)
            {
                throw new ArgumentException("ComputeBuffer.SetData: released buffer or too much data");
            }
        }

        public void Release()
        {
            // Only marks the buffer, while Unity also frees its GPU memory.
            mReleased = true;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredShading = 3
    }
}
