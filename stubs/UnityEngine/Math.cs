// Stand-in for Unity's engine (not rebuilt here): vectors, quaternions, Rect, Ray and Mathf.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public float this[int pIndex]
        {
            // Any index other than 0 reads or writes y in this stub, while Unity throws
            // IndexOutOfRangeException for an index outside 0 and 1. An index of 2 or -1 therefore
            // quietly reaches y here.
            get { return pIndex == 0 ? x : y; }
            set { if (pIndex == 0) x = value; else y = value; }
        }

        public float sqrMagnitude { get { return x * x + y * y; } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static bool operator ==(Vector2 lhs, Vector2 rhs) { return (lhs - rhs).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            return other is Vector2 lOther && x == lOther.x && y == lOther.y;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        /// <summary>The angle in degrees from one vector to the other, positive counterclockwise.</summary>
        public static float SignedAngle(Vector2 from, Vector2 to)
        {
            float lDenominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (lDenominator < 1e-15f)
            {
                return 0f;
            }
            float lAngle = (float)(Math.Acos(Math.Clamp((from.x * to.x + from.y * to.y) / lDenominator, -1f, 1f)) * 180.0 / Math.PI);
            return from.x * to.y - from.y * to.x < 0f ? -lAngle : lAngle;
        }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString()
        {
            return "(" + Mathf.Format(x) + ", " + Mathf.Format(y) + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public static float Dot(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public Vector3 normalized
        {
            get
            {
                float lLength = magnitude;
                return lLength > 1e-5f ? this / lLength : zero;
            }
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 Min(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y), Math.Min(lhs.z, rhs.z));
        }

        public static Vector3 Max(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y), Math.Max(lhs.z, rhs.z));
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        /// <summary>Equal when closer than 1e-5, as Unity compares.</summary>
        public static bool operator ==(Vector3 lhs, Vector3 rhs) { return (lhs - rhs).magnitude < 1e-5f; }
        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            return other is Vector3 lOther && x == lOther.x && y == lOther.y && z == lOther.z;
        }

        public override int GetHashCode()
        {
            // HashCode.Combine is seeded anew in each process, so this hash changes from one run
            // to the next. Unity's Vector3 mixes the three component hashes by shifts and XOR and
            // gives the same value in every run. Equal vectors still hash alike within one run.
            return HashCode.Combine(x, y, z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public override string ToString()
        {
            return "(" + Mathf.Format(x) + ", " + Mathf.Format(y) + ", " + Mathf.Format(z) + ")";
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

        public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
        public static implicit operator Vector4(Vector2 v) { return new Vector4(v.x, v.y, 0f, 0f); }
        public static Vector4 operator /(Vector4 a, float d) { return new Vector4(a.x / d, a.y / d, a.z / d, a.w / d); }
        public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }

        /// <summary>The point a fraction t (clamped) of the way from a to b.</summary>
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        }

        public static bool operator ==(Vector4 a, Vector4 b)
        {
            float lX = a.x - b.x, lY = a.y - b.y, lZ = a.z - b.z, lW = a.w - b.w;
            return lX * lX + lY * lY + lZ * lZ + lW * lW < 1e-10f;
        }

        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public override bool Equals(object pOther)
        {
            return pOther is Vector4 lOther && x == lOther.x && y == lOther.y && z == lOther.z && w == lOther.w;
        }

        public override int GetHashCode()
        {
            // As with Vector3, HashCode.Combine gives a hash seeded per process that changes
            // between runs. Unity's Vector4 hash is a fixed shift-and-XOR mix of the four
            // component hashes.
            return HashCode.Combine(x, y, z, w);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Rotation by z, then x, then y degrees, as Unity orders them.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float lX = x * Mathf.Deg2Rad / 2f, lY = y * Mathf.Deg2Rad / 2f, lZ = z * Mathf.Deg2Rad / 2f;
            Quaternion lRotX = new Quaternion(Mathf.Sin(lX), 0f, 0f, Mathf.Cos(lX));
            Quaternion lRotY = new Quaternion(0f, Mathf.Sin(lY), 0f, Mathf.Cos(lY));
            Quaternion lRotZ = new Quaternion(0f, 0f, Mathf.Sin(lZ), Mathf.Cos(lZ));
            return lRotY * lRotX * lRotZ;
        }

        /// <summary>The rotation a fraction t (clamped) of the way from a to b, along the shortest arc.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float lDot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float lSign = lDot < 0f ? -1f : 1f;
            lDot *= lSign;
            float lWa = 1f - t, lWb = t * lSign;
            if (lDot < 0.9995f)
            {
                float lAngle = (float)Math.Acos(lDot);
                float lSin = (float)Math.Sin(lAngle);
                lWa = (float)Math.Sin(lWa * lAngle) / lSin;
                lWb = (float)Math.Sin(t * lAngle) / lSin * lSign;
            }
            Quaternion lResult = new Quaternion(a.x * lWa + b.x * lWb, a.y * lWa + b.y * lWb, a.z * lWa + b.z * lWb, a.w * lWa + b.w * lWb);
            float lNorm = (float)Math.Sqrt(lResult.x * lResult.x + lResult.y * lResult.y + lResult.z * lResult.z + lResult.w * lResult.w);
            return new Quaternion(lResult.x / lNorm, lResult.y / lNorm, lResult.z / lNorm, lResult.w / lNorm);
        }

        /// <summary>The angles of Euler (degrees, 0 to 360) that give this rotation.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                float lX = (float)Math.Asin(Mathf.Clamp(2f * (w * x - y * z), -1f, 1f));
                float lY = Mathf.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                float lZ = Mathf.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3((lX * Mathf.Rad2Deg + 360f) % 360f, (lY * Mathf.Rad2Deg + 360f) % 360f, (lZ * Mathf.Rad2Deg + 360f) % 360f);
            }
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), u being the vector part.
            float lTx = 2f * (q.y * v.z - q.z * v.y);
            float lTy = 2f * (q.z * v.x - q.x * v.z);
            float lTz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * lTx + (q.y * lTz - q.z * lTy),
                v.y + q.w * lTy + (q.z * lTx - q.x * lTz),
                v.z + q.w * lTz + (q.x * lTy - q.y * lTx));
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public Vector2 min { get { return new Vector2(x, y); } }
        public Vector2 max { get { return new Vector2(x + width, y + height); } }
        public Vector2 size { get { return new Vector2(width, height); } }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }

    public struct RectInt
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public RectInt(int xMin, int yMin, int width, int height)
        {
            x = xMin;
            y = yMin;
            this.width = width;
            this.height = height;
        }

        public int xMin { get { return x; } }
        public int yMin { get { return y; } }
        public int xMax { get { return x + width; } }
        public int yMax { get { return y + height; } }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        /// <summary>
        /// Setting direction stores the vector as given in this stub, while Unity's setter
        /// normalizes it. Only the constructor normalizes here, so a direction of (0, 0, 2) set
        /// afterwards makes GetPoint(1) land 2 units out rather than 1.
        /// </summary>
        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Exp(float power) { return (float)Math.Exp(power); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Atan(float f) { return (float)Math.Atan(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static float Clamp01(float value)
        {
            return value < 0f ? 0f : (value > 1f ? 1f : value);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>One decimal, as Unity's runtime prints a float: 7 significant digits, halves away from zero, no "-0.0".</summary>
        internal static string Format(float pValue)
        {
            if (float.IsNaN(pValue) || float.IsInfinity(pValue) || Math.Abs(pValue) > 1e20f)
            {
                return pValue.ToString("F1", CultureInfo.InvariantCulture);
            }
            decimal lRounded = Math.Round((decimal)pValue, 1, MidpointRounding.AwayFromZero);
            return (lRounded == 0m ? 0m : lRounded).ToString("F1", CultureInfo.InvariantCulture);
        }
    }
}
