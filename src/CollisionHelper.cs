using System;
using Microsoft.Xna.Framework;

namespace JetOut
{
    /// <summary>
    /// Swept sphere against triangles, tested from both sides, and ray against triangle. The
    /// sweep is solved in the sphere's own space, where the sphere has radius one.
    /// </summary>
    public class CollisionHelper
    {
        /// <summary>
        /// One movement of a sphere, and the nearest hit found for it so far.
        /// </summary>
        public class CollisionData
        {
            public Vector3 position;
            public Vector3 velocity;
            public float radius;
            public float distanceToTravel;
            public Vector3 normalizedVelocity;
            public Ray ray;

            public bool collision;
            public float nearestDistance;
            public Vector3 intersectionPoint;
            public Plane nearestCollisionPlane;

            /// <summary>
            /// Starts a new movement from position by velocity, with no hit found yet. The last
            /// value is the caller's response factor; the test does not use it.
            /// </summary>
            public void Reset(Vector3 position, Vector3 velocity, float radius, float response)
            {
                this.position = position;
                this.velocity = velocity;
                this.radius = radius;
                distanceToTravel = velocity.Length();
                normalizedVelocity = velocity;
                if (distanceToTravel > 0)
                {
                    normalizedVelocity.Normalize();
                }
                ray = new Ray(position, normalizedVelocity);
                collision = false;
                nearestDistance = float.MaxValue;
            }
        }

        public static bool CollideWithTriangle(ref CollisionData data, Vector3 a, Vector3 b, Vector3 c)
        {
            return CollideWithTriangle(ref data, a, b, c, new Plane(a, b, c));
        }

        /// <summary>
        /// Sweeps the sphere along its velocity against the triangle's face, corners and edges.
        /// Returns whether it hits this triangle; the nearest hit of all the tests is kept in data.
        /// </summary>
        public static bool CollideWithTriangle(ref CollisionData data, Vector3 a, Vector3 b, Vector3 c, Plane plane)
        {
            float scale = 1.0f / data.radius;
            Vector3 basePoint = data.position * scale;
            Vector3 velocity = data.velocity * scale;
            Vector3 p1 = a * scale;
            Vector3 p2 = b * scale;
            Vector3 p3 = c * scale;

            Vector3 normal = plane.Normal;
            float signedDistance = Vector3.Dot(normal, basePoint) + plane.D * scale;
            // Both sides count: the normal is turned toward the sphere.
            if (signedDistance < 0)
            {
                normal = -normal;
                signedDistance = -signedDistance;
            }
            float normalDotVelocity = Vector3.Dot(normal, velocity);

            float t0, t1;
            bool embeddedInPlane = false;
            if (Math.Abs(normalDotVelocity) < 0.000001f)
            {
                if (signedDistance >= 1.0f)
                {
                    return false;
                }
                embeddedInPlane = true;
                t0 = 0.0f;
                t1 = 1.0f;
            }
            else
            {
                t0 = (1.0f - signedDistance) / normalDotVelocity;
                t1 = (-1.0f - signedDistance) / normalDotVelocity;
                if (t0 > t1)
                {
                    float temp = t0;
                    t0 = t1;
                    t1 = temp;
                }
                if (t0 > 1.0f || t1 < 0.0f)
                {
                    return false;
                }
                t0 = MathHelper.Clamp(t0, 0.0f, 1.0f);
                t1 = MathHelper.Clamp(t1, 0.0f, 1.0f);
            }

            bool found = false;
            float t = 1.0f;
            Vector3 point = Vector3.Zero;

            // The sphere meets the inside of the face first, if it meets it at all.
            if (!embeddedInPlane)
            {
                Vector3 planePoint = basePoint - normal + velocity * t0;
                if (PointInTriangle(p1, p2, p3, planePoint))
                {
                    found = true;
                    t = t0;
                    point = planePoint;
                }
            }

            if (!found)
            {
                float velocityLengthSquared = velocity.LengthSquared();
                Vector3[] corners = new Vector3[] { p1, p2, p3 };

                // Corners: |basePoint + velocity * t - corner| = 1.
                foreach (Vector3 corner in corners)
                {
                    float cornerB = 2.0f * Vector3.Dot(velocity, basePoint - corner);
                    float cornerC = (corner - basePoint).LengthSquared() - 1.0f;
                    float root;
                    if (LowestRoot(velocityLengthSquared, cornerB, cornerC, t, out root))
                    {
                        t = root;
                        found = true;
                        point = corner;
                    }
                }

                // Edges: the sphere centre's line meets the edge's cylinder within the edge.
                for (int i = 0; i < 3; i++)
                {
                    Vector3 start = corners[i];
                    Vector3 edge = corners[(i + 1) % 3] - start;
                    Vector3 baseToVertex = start - basePoint;
                    float edgeLengthSquared = edge.LengthSquared();
                    float edgeDotVelocity = Vector3.Dot(edge, velocity);
                    float edgeDotBaseToVertex = Vector3.Dot(edge, baseToVertex);

                    float edgeA = edgeLengthSquared * -velocityLengthSquared + edgeDotVelocity * edgeDotVelocity;
                    float edgeB = edgeLengthSquared * (2.0f * Vector3.Dot(velocity, baseToVertex)) - 2.0f * edgeDotVelocity * edgeDotBaseToVertex;
                    float edgeC = edgeLengthSquared * (1.0f - baseToVertex.LengthSquared()) + edgeDotBaseToVertex * edgeDotBaseToVertex;
                    float root;
                    if (LowestRoot(edgeA, edgeB, edgeC, t, out root))
                    {
                        float f = (edgeDotVelocity * root - edgeDotBaseToVertex) / edgeLengthSquared;
                        if (f >= 0.0f && f <= 1.0f)
                        {
                            t = root;
                            found = true;
                            point = start + edge * f;
                        }
                    }
                }
            }

            if (!found)
            {
                return false;
            }

            float distance = t * data.distanceToTravel;
            if (!data.collision || distance < data.nearestDistance)
            {
                data.collision = true;
                data.nearestDistance = distance;
                data.intersectionPoint = point * data.radius;
                data.nearestCollisionPlane = plane;
            }

            return true;
        }

        /// <summary>
        /// The smaller root of a*t*t + b*t + c = 0 that lies between 0 and maxRoot.
        /// </summary>
        private static bool LowestRoot(float a, float b, float c, float maxRoot, out float root)
        {
            root = 0.0f;
            float determinant = b * b - 4.0f * a * c;
            if (determinant < 0.0f || Math.Abs(a) < 0.000001f)
            {
                return false;
            }

            float sqrtD = (float)Math.Sqrt(determinant);
            float r1 = (-b - sqrtD) / (2.0f * a);
            float r2 = (-b + sqrtD) / (2.0f * a);
            if (r1 > r2)
            {
                float temp = r2;
                r2 = r1;
                r1 = temp;
            }

            if (r1 > 0.0f && r1 < maxRoot)
            {
                root = r1;
                return true;
            }
            if (r2 > 0.0f && r2 < maxRoot)
            {
                root = r2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Distance along the ray to the triangle, from either side, or null when the ray misses
        /// it or the hit lies beyond maxDistance.
        /// </summary>
        public static float? IntersectTriangle(Ray ray, float maxDistance, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 edge1 = b - a;
            Vector3 edge2 = c - a;
            Vector3 p = Vector3.Cross(ray.Direction, edge2);
            float determinant = Vector3.Dot(edge1, p);
            if (Math.Abs(determinant) < 0.000001f)
            {
                return null;
            }

            float inverse = 1.0f / determinant;
            Vector3 s = ray.Position - a;
            float u = Vector3.Dot(s, p) * inverse;
            if (u < 0.0f || u > 1.0f)
            {
                return null;
            }

            Vector3 q = Vector3.Cross(s, edge1);
            float v = Vector3.Dot(ray.Direction, q) * inverse;
            if (v < 0.0f || u + v > 1.0f)
            {
                return null;
            }

            float distance = Vector3.Dot(edge2, q) * inverse;
            if (distance < 0.0f || distance > maxDistance)
            {
                return null;
            }
            return distance;
        }

        /// <summary>
        /// Whether p, a point in the triangle's plane, lies inside the triangle or on its edges.
        /// </summary>
        public static bool PointInTriangle(Vector3 a, Vector3 b, Vector3 c, Vector3 p)
        {
            Vector3 v0 = c - a;
            Vector3 v1 = b - a;
            Vector3 v2 = p - a;
            float dot00 = Vector3.Dot(v0, v0);
            float dot01 = Vector3.Dot(v0, v1);
            float dot02 = Vector3.Dot(v0, v2);
            float dot11 = Vector3.Dot(v1, v1);
            float dot12 = Vector3.Dot(v1, v2);
            float denominator = dot00 * dot11 - dot01 * dot01;
            if (denominator == 0.0f)
            {
                return false;
            }

            float u = (dot11 * dot02 - dot01 * dot12) / denominator;
            float v = (dot00 * dot12 - dot01 * dot02) / denominator;
            const float Tolerance = 0.00001f;
            return u >= -Tolerance && v >= -Tolerance && u + v <= 1.0f + Tolerance;
        }
    }
}
