// Stand-in for the XNA Framework 1.0 API (see README): Ray, written from the game's calls.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Intersection distances are along Direction in units of its length, so they are world
    /// distances only when Direction is a unit vector.
    /// </summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }

        /// <summary>Two-sided; null when parallel to the plane or when the hit lies behind Position.</summary>
        public float? Intersects(Plane plane)
        {
            float denom = Vector3.Dot(Direction, plane.Normal);
            if (Math.Abs(denom) < 1e-5f)
            {
                return null;
            }
            float t = -(Vector3.Dot(plane.Normal, Position) + plane.D) / denom;
            if (t < 0f)
            {
                return null;
            }
            return t;
        }

        /// <summary>Slab test; 0 when Position is inside the box, null on a miss or a box behind.</summary>
        public float? Intersects(BoundingBox box)
        {
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            if (!Slab(Position.X, Direction.X, box.Min.X, box.Max.X, ref tMin, ref tMax)
                || !Slab(Position.Y, Direction.Y, box.Min.Y, box.Max.Y, ref tMin, ref tMax)
                || !Slab(Position.Z, Direction.Z, box.Min.Z, box.Max.Z, ref tMin, ref tMax))
            {
                return null;
            }
            if (tMax < 0f)
            {
                return null;
            }
            if (tMin < 0f)
            {
                return 0f;
            }
            return tMin;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(dir) < 1e-12f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / dir;
            float t2 = (max - origin) / dir;
            if (t1 > t2)
            {
                float tmp = t1;
                t1 = t2;
                t2 = tmp;
            }
            if (t1 > tMin)
            {
                tMin = t1;
            }
            if (t2 < tMax)
            {
                tMax = t2;
            }
            return tMin <= tMax;
        }

        /// <summary>0 when Position is inside the sphere, else the nearest hit ahead, or null.</summary>
        public float? Intersects(BoundingSphere sphere)
        {
            Vector3 offset = Position - sphere.Center;
            float c = offset.LengthSquared() - sphere.Radius * sphere.Radius;
            if (c <= 0f)
            {
                return 0f;
            }
            float a = Direction.LengthSquared();
            if (a == 0f)
            {
                return null;
            }
            float b = 2f * Vector3.Dot(offset, Direction);
            float disc = b * b - 4f * a * c;
            if (disc < 0f)
            {
                return null;
            }
            // Outside the sphere both roots have the same sign; the nearer one is the entry point.
            float t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            if (t < 0f)
            {
                return null;
            }
            return t;
        }
    }
}
