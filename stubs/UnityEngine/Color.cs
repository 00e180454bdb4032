// Stand-in for Unity's engine (not rebuilt here): Color.
namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }

        /// <summary>Nearly equal, as Unity compares colours.</summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            float lR = lhs.r - rhs.r;
            float lG = lhs.g - rhs.g;
            float lB = lhs.b - rhs.b;
            float lA = lhs.a - rhs.a;
            return lR * lR + lG * lG + lB * lB + lA * lA < 9.99999944E-11f;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Color lOther && r.Equals(lOther.r) && g.Equals(lOther.g) && b.Equals(lOther.b) && a.Equals(lOther.a);
        }

        public override int GetHashCode()
        {
            // Hashes with System.HashCode, which is seeded anew on each run, so the value changes
            // from run to run; Unity hashes the colour as a Vector4 instead.
            return System.HashCode.Combine(r, g, b, a);
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
