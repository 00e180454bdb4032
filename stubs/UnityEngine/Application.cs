// Stand-in for Unity's engine (not rebuilt here): Application paths and the Screen size.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // Unity's property is read-only; the player sets it from its command line.
        public static string streamingAssetsPath { get; internal set; } = Path.GetFullPath("StreamingAssets");
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }
}
