// Stand-in for Unity's engine (not rebuilt here): VideoPlayer, a plain holder (nothing is decoded or drawn).
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
    }
}
