// Stand-in for Unity's engine (not rebuilt here): the Camera's rendering settings, held as plain state since nothing is drawn.
using System.Reflection;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public bool usePhysicalProperties { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public int cullingMask { get; set; } = -1;

        /// <summary>Takes the other camera's settings and placement.</summary>
        public void CopyFrom(Camera other)
        {
            foreach (FieldInfo lField in typeof(Camera).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                lField.SetValue(this, lField.GetValue(other));
            }
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>Renders the scene into the cube map: nothing is drawn here, so it stays as it was.</summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return cubemap != null;
        }
    }
}
