// Stand-in for the XNA Framework 1.0 API (see README): Quaternion, written from the game's calls.
namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion Identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>The axis must be of unit length.</summary>
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return FromNumerics(System.Numerics.Quaternion.CreateFromAxisAngle(Vector3.ToNumerics(axis), angle));
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Quaternion Normalize(Quaternion value)
        {
            return FromNumerics(System.Numerics.Quaternion.Normalize(ToNumerics(value)));
        }

        /// <summary>Hamilton product q1 * q2, as System.Numerics.Quaternion computes it.</summary>
        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            return FromNumerics(System.Numerics.Quaternion.Multiply(ToNumerics(q1), ToNumerics(q2)));
        }

        internal static System.Numerics.Quaternion ToNumerics(Quaternion q)
        {
            return new System.Numerics.Quaternion(q.X, q.Y, q.Z, q.W);
        }

        internal static Quaternion FromNumerics(System.Numerics.Quaternion q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }
    }
}
