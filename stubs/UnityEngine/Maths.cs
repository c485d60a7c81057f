// Stand-in for the Unity engine (not the engine): vectors, rotations and Mathf, the members this project calls.
using System;

namespace UnityEngine
{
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

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);

        public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return a + (b - a) * t;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            // A negative maxDistanceDelta leaves current where it is here, because Lerp clamps t
            // to 0; Unity's MoveTowards moves away from the target instead.
            return distance <= maxDistanceDelta ? target : Lerp(current, target, maxDistanceDelta / distance);
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    /// <summary>
    /// A rotation; Euler angles turn z first, then x, then y, as the engine does.
    /// </summary>
    public struct Quaternion
    {
        internal System.Numerics.Quaternion value;

        internal Quaternion(System.Numerics.Quaternion value)
        {
            this.value = value;
        }

        public static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), q.value);
            return new Vector3(r.X, r.Y, r.Z);
        }

        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            System.Numerics.Vector3 unit = System.Numerics.Vector3.Normalize(new System.Numerics.Vector3(axis.x, axis.y, axis.z));
            return new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(unit, angle * Mathf.Deg2Rad));
        }

        internal static Quaternion Euler(Vector3 e)
        {
            return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad));
        }

        /// <summary>
        /// Each angle in [0, 360); at a pitch of +-90 the roll is taken as 0.
        /// </summary>
        internal Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 r = this * Vector3.right;
                Vector3 u = this * Vector3.up;
                float x = MathF.Asin(Math.Clamp(-f.y, -1, 1));
                bool locked = Math.Abs(f.y) > 0.99999f;
                float y = locked ? Mathf.Atan2(-r.z, r.x) : Mathf.Atan2(f.x, f.z);
                float z = locked ? 0 : Mathf.Atan2(r.y, u.y);
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        private static float Degrees(float radians)
        {
            return (radians * Mathf.Rad2Deg % 360 + 360) % 360;
        }
    }

    public struct Matrix4x4
    {
        internal System.Numerics.Matrix4x4 value;

        internal Matrix4x4(System.Numerics.Matrix4x4 value)
        {
            this.value = value;
        }
    }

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
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        internal const float Rad2Deg = 180 / MathF.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0, 1);
        }

        /// <summary>
        /// The shortest signed turn from current to target, in (-180, 180].
        /// </summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = ((target - current) % 360 + 360) % 360;
            return delta > 180 ? delta - 360 : delta;
        }
    }
}
