// Stand-in for Unity's engine (not rebuilt here): VideoPlayer, a plain holder (nothing is decoded or drawn): Prepare
// makes a player with a url prepared, Play, Pause and Stop set its state, frame is where it stands.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public long frame { get; set; }

        public void Prepare()
        {
            isPrepared = !string.IsNullOrEmpty(url);
        }

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = isPrepared = false;
            frame = 0;
        }
    }
}
