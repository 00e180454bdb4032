namespace Terrain_AutoDDS
{
    /// <summary>
    /// What is known of a quadtree node before streaming it: its altitude range in metres (-1000 when unknown)
    /// and its heightmap file.
    /// </summary>
    public class NodeStaticData
    {
        public const int cUnknownAltitude = -1000;

        public int minAltitude;
        public int maxAltitude;
        public bool heightmapExistsOnDisk;
        public string hPath;

        public NodeStaticData(int pMinAltitude, int pMaxAltitude, string pHeightmapPath)
        {
            minAltitude = pMinAltitude;
            maxAltitude = pMaxAltitude;
            hPath = pHeightmapPath;
            heightmapExistsOnDisk = pHeightmapPath != null;
        }
    }
}
