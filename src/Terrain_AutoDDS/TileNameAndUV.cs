namespace Terrain_AutoDDS
{
    /// <summary>
    /// A quadtree node name and a position inside that node: uv[0] from its west edge, uv[1] from its south edge, 0..1.
    /// </summary>
    public struct TileNameAndUV
    {
        public string name;
        public float[] uv;

        public TileNameAndUV(string pName, float pU, float pV)
        {
            name = pName;
            uv = new float[] { pU, pV };
        }
    }
}
