// Stand-in for the XNA Framework 1.0 API (see README): BoundingSphere, written from the game's calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// An enclosing sphere, not the smallest one: centred on the points' axis-aligned box,
        /// with the radius reaching the farthest point.
        /// </summary>
        public static BoundingSphere CreateFromPoints(IEnumerable<Vector3> points)
        {
            BoundingBox box = BoundingBox.CreateFromPoints(points);
            Vector3 center = (box.Min + box.Max) * 0.5f;
            float maxSquared = 0f;
            foreach (Vector3 p in points)
            {
                maxSquared = Math.Max(maxSquared, Vector3.DistanceSquared(center, p));
            }
            return new BoundingSphere(center, (float)Math.Sqrt(maxSquared));
        }

        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }

        public bool Intersects(BoundingBox box)
        {
            return box.Intersects(this);
        }

        public ContainmentType Contains(Vector3 point)
        {
            if (Vector3.DistanceSquared(Center, point) <= Radius * Radius)
            {
                return ContainmentType.Contains;
            }
            return ContainmentType.Disjoint;
        }
    }
}
