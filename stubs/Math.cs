// Stand-in for the Unity engine (UnityEngine): the math types that the ARDanceSDK scripts call. The
// arithmetic is handed on to System.Numerics where it does that work.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    }

    /// <summary>
    /// Equality here is the struct's default field-by-field Equals, the same exact test that
    /// Unity's Vector3.Equals makes; this stub has no == operator, whereas Unity's treats vectors
    /// less than 1e-5 apart as equal.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => Numerics.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.Numerics, b.Numerics);

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.Numerics + b.Numerics);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.Numerics - b.Numerics);
        public static Vector3 operator *(Vector3 a, float d) => From(a.Numerics * d);
        public static Vector3 operator *(float d, Vector3 a) => From(a.Numerics * d);
        public static Vector3 operator /(Vector3 a, float d) => From(a.Numerics / d);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);

        internal N.Vector3 Numerics => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Quaternion
    {
        const float Deg2Rad = MathF.PI / 180f;

        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Numerics * b.Numerics);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(N.Vector3.Transform(v.Numerics, q.Numerics));

        public static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Numerics));

        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.Numerics), angle * Deg2Rad));

        /// <summary>The shortest rotation that turns from's direction into to's; identity for a zero vector.</summary>
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            if (from.magnitude < 1e-5f || to.magnitude < 1e-5f)
                return identity;
            N.Vector3 a = N.Vector3.Normalize(from.Numerics), b = N.Vector3.Normalize(to.Numerics);
            float dot = N.Vector3.Dot(a, b);
            if (dot < -0.999999f)
            {
                // Opposite directions: half a turn about any axis at right angles to from.
                N.Vector3 axis = N.Vector3.Cross(N.Vector3.UnitX, a);
                if (axis.LengthSquared() < 1e-6f)
                    axis = N.Vector3.Cross(N.Vector3.UnitY, a);
                return From(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), MathF.PI));
            }
            return From(N.Quaternion.Normalize(new N.Quaternion(N.Vector3.Cross(a, b), 1 + dot)));
        }

        /// <summary>Degrees, turning about z first, then x, then y (yaw y, pitch x, roll z).</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            From(N.Quaternion.CreateFromYawPitchRoll(y * Deg2Rad, x * Deg2Rad, z * Deg2Rad));

        /// <summary>The angles that Euler takes, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Entries of the rotation matrix Ry * Rx * Rz.
                float m12 = 2 * (y * z - w * x);
                float ex = MathF.Asin(Math.Clamp(-m12, -1f, 1f)), ey, ez;
                if (MathF.Abs(m12) < 0.99999f)
                {
                    ey = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                    ez = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else
                {
                    // Pitch at a right angle: yaw and roll turn about one axis, so roll is taken as 0.
                    ey = MathF.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                    ez = 0;
                }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        /// <summary>t is clamped to [0, 1].</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            From(N.Quaternion.Slerp(a.Numerics, b.Numerics, Math.Clamp(t, 0f, 1f)));

        static float Degrees(float radians)
        {
            float degrees = radians / Deg2Rad % 360f;
            if (degrees <= 0)
                degrees += 360f;
            return degrees >= 360f ? 0 : degrees;
        }

        internal N.Quaternion Numerics => new N.Quaternion(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
    }

    public struct Matrix4x4
    {
        N.Matrix4x4 matrix;

        public static Matrix4x4 Rotate(Quaternion q) => new Matrix4x4 { matrix = N.Matrix4x4.CreateFromQuaternion(q.Numerics) };

        public Vector3 MultiplyVector(Vector3 v) => Vector3.From(N.Vector3.TransformNormal(v.Numerics, matrix));
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Rad2Deg = 57.29578f;

        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }
    }
}
