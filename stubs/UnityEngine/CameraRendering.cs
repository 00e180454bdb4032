// Stand-in for Unity's engine (not rebuilt here): the Camera's rendering settings, held as plain state since nothing is drawn.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
