// Stand-in for the XNA Framework 1.0 API (see README): Plane, written from the game's calls.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>Points p on the plane satisfy Dot(Normal, p) + D = 0.</summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        public Plane(float a, float b, float c, float d)
        {
            Normal = new Vector3(a, b, c);
            D = d;
        }

        public Plane(Vector3 normal, float d)
        {
            Normal = normal;
            D = d;
        }

        public Plane(Vector4 value)
        {
            Normal = new Vector3(value.X, value.Y, value.Z);
            D = value.W;
        }

        /// <summary>Normal = normalize(cross(point2 - point1, point3 - point1)), through point1.</summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            D = -Vector3.Dot(Normal, point1);
        }

        /// <summary>Signed distance of a point (in units of the normal's length).</summary>
        public float DotCoordinate(Vector3 value)
        {
            return Vector3.Dot(Normal, value) + D;
        }

        public float DotNormal(Vector3 value)
        {
            return Vector3.Dot(Normal, value);
        }

        /// <summary>Scales Normal and D so the normal has unit length.</summary>
        public void Normalize()
        {
            float inv = 1f / Normal.Length();
            Normal = Normal * inv;
            D = D * inv;
        }
    }
}
