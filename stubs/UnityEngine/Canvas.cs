// Stand-in for Unity's engine (not rebuilt here): Canvas and the art holders (Sprite, Material, Shader), which draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    /// <summary>A root Canvas in overlay mode covers the Screen: its world space is screen pixels.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        /// <summary>Unity brings every canvas's layout up to date; the stand-in computes none.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        /// <summary>The whole texture: nothing is drawn, so the rectangle and pivot are not kept.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    /// <summary>Where a text stands in its rect (the stand-in lays out no text).</summary>
    public enum TextAnchor
    {
        UpperLeft,
        LowerRight
    }

    /// <summary>A font asset: a placeholder named after what was asked.</summary>
    public sealed class Font : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            mName = shader == null ? "" : shader.name;
        }

        // Resources' placeholder for missing art.
        private Material() : this(null)
        {
        }

        public Texture mainTexture
        {
            get { return mProperties.TryGetValue("_MainTex", out object lValue) ? lValue as Texture : null; }
            set { SetTexture("_MainTex", value); }
        }

        public Color color { get; set; } = Color.white;

        public void SetVector(string name, Vector4 value)
        {
            mVectors[name] = value;
        }

        // The properties set on the material (textures, numbers, colours, buffers), which nothing draws.
        private readonly Dictionary<string, object> mProperties = new Dictionary<string, object>();

        public bool enableInstancing { get; set; }

        /// <summary>No shader source here: every property exists.</summary>
        public bool HasProperty(string name)
        {
            return true;
        }

        public void SetTexture(string name, Texture value) { mProperties[name] = value; }
        public void SetFloat(string name, float value) { mProperties[name] = value; }
        public void SetInt(string name, int value) { mProperties[name] = value; }
        public void SetColor(string name, Color value) { mProperties[name] = value; }
        public void SetBuffer(string name, ComputeBuffer value) { mProperties[name] = value; }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> mShaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>A placeholder shader named after what was asked.</summary>
        public static Shader Find(string name)
        {
            if (!mShaders.TryGetValue(name, out Shader lShader))
            {
                lShader = new Shader { mName = name };
                mShaders[name] = lShader;
            }
            return lShader;
        }
    }
}
