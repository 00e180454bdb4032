// Stand-in for Unity's engine (not rebuilt here): the line renderer as a plain holder of what it would draw.
namespace UnityEngine
{
    public sealed class LineRenderer : Component
    {
        private Vector3[] mPositions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { System.Array.Resize(ref mPositions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, mPositions, System.Math.Min(positions.Length, mPositions.Length));
        }

        public Vector3 GetPosition(int index)
        {
            return mPositions[index];
        }
    }
}
