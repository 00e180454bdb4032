// Stand-in for Unity's engine (not rebuilt here): Renderer and MeshRenderer, which draw nothing and keep their material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mMaterial;

        /// <summary>The renderer's own material (Unity copies the shared one on first access).</summary>
        public Material material
        {
            get { return mMaterial ?? (mMaterial = new Material(Shader.Find("Standard"))); }
            set { mMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
