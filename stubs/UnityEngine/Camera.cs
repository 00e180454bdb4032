// Stand-in for Unity's engine (not rebuilt here): the Camera's perspective projection, from its transform, field of view, viewport rect and the Screen size.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get
            {
                Rect lPixels = pixelRect;
                return lPixels.height > 0f ? lPixels.width / lPixels.height : 1f;
            }
        }

        /// <summary>The ray from the near plane through a pixel of the screen (z ignored).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect lPixels = pixelRect;
            float lTan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float lX = ((pos.x - lPixels.x) / lPixels.width * 2f - 1f) * lTan * aspect;
            float lY = ((pos.y - lPixels.y) / lPixels.height * 2f - 1f) * lTan;
            Vector3 lOnNearPlane = transform.rotation * (new Vector3(lX, lY, 1f) * nearClipPlane);
            return new Ray(transform.position + lOnNearPlane, lOnNearPlane);
        }

        /// <summary>The pixel where a world point is seen; z is its depth in front of the camera, in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect lPixels = pixelRect;
            Vector3 lLocal = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float lTan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float lX = lLocal.x / (lLocal.z * lTan * aspect);
            float lY = lLocal.y / (lLocal.z * lTan);
            return new Vector3(lPixels.x + (lX + 1f) / 2f * lPixels.width, lPixels.y + (lY + 1f) / 2f * lPixels.height, lLocal.z);
        }
    }
}
