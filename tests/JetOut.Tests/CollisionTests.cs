/*
 * Checks CollisionHelper's swept-sphere and ray tests against one triangle lying flat in the plane
 * y = 0. Each sweep case starts from a position and a velocity and asserts how far the sphere
 * travels before contact. Each ray case asserts the distance along the ray, or null.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace JetOut.Tests
{
    public class CollisionTests
    {
        /// <summary>
        /// The triangle runs from x -10..10 at z = -10 to its apex at z = 10, so the origin lies
        /// inside it and at z = 0 it only spans x -5..5.
        /// </summary>
        private static readonly Vector3 A = new Vector3(-10, 0, -10);
        private static readonly Vector3 B = new Vector3(10, 0, -10);
        private static readonly Vector3 C = new Vector3(0, 0, 10);

        /// <summary>
        /// A fresh CollisionData for each case keeps one case's hit from carrying into the next.
        /// The distances below assume a sphere of radius 1.
        /// </summary>
        private static CollisionHelper.CollisionData Move(Vector3 position, Vector3 velocity)
        {
            CollisionHelper.CollisionData data = new CollisionHelper.CollisionData();
            data.Reset(position, velocity, 1.0f, 0.6f);
            return data;
        }

        [Fact]
        public void SweptSphereHitsTheFaceFromEitherSideAndMissesAlongIt()
        {
            CollisionHelper.CollisionData down = Move(new Vector3(0, 5, 0), new Vector3(0, -10, 0));
            Assert.True(CollisionHelper.CollideWithTriangle(ref down, A, B, C));
            Assert.True(down.collision);
            // The unit sphere touches the face after 4 of its 10 units.
            Assert.Equal(4.0f, down.nearestDistance, 3);

            CollisionHelper.CollisionData up = Move(new Vector3(0, -5, 0), new Vector3(0, 10, 0));
            Assert.True(CollisionHelper.CollideWithTriangle(ref up, A, B, C));
            Assert.Equal(4.0f, up.nearestDistance, 3);

            CollisionHelper.CollisionData along = Move(new Vector3(0, 5, 0), new Vector3(0, 0, 10));
            Assert.False(CollisionHelper.CollideWithTriangle(ref along, A, B, C));
            Assert.False(along.collision);
        }

        [Fact]
        public void SweptSphereHitsAnEdgeItPassesWithinItsRadius()
        {
            // Beside the triangle's far corner, half a radius above its plane's edge.
            CollisionHelper.CollisionData data = Move(new Vector3(-20, 0.5f, -10), new Vector3(40, 0, 0));
            // The centre passes 0.5 above edge AB, which lies along z = -10, and that is within
            // the radius.
            Assert.True(CollisionHelper.CollideWithTriangle(ref data, A, B, C));

            // Here the centre stays sqrt(1.5² + 0.5²) ≈ 1.58 from that edge, beyond the radius, so
            // there is no hit.
            CollisionHelper.CollisionData clear = Move(new Vector3(-20, 0.5f, -11.5f), new Vector3(40, 0, 0));
            Assert.False(CollisionHelper.CollideWithTriangle(ref clear, A, B, C));
        }

        [Fact]
        public void TheNearestHitIsKept()
        {
            Vector3 below = new Vector3(0, -3, 0);
            CollisionHelper.CollisionData data = Move(new Vector3(0, 5, 0), new Vector3(0, -10, 0));

            // Lowered by 3, the triangle is met when the centre reaches y = -2, after 7 units.
            Assert.True(CollisionHelper.CollideWithTriangle(ref data, A + below, B + below, C + below));
            Assert.Equal(7.0f, data.nearestDistance, 3);
            Assert.True(CollisionHelper.CollideWithTriangle(ref data, A, B, C));
            Assert.Equal(4.0f, data.nearestDistance, 3);
            // A farther hit still counts for its triangle, but the nearest one stays.
            Assert.True(CollisionHelper.CollideWithTriangle(ref data, A + below, B + below, C + below));
            Assert.Equal(4.0f, data.nearestDistance, 3);
            // A D of 0 shows that the kept plane passes through y = 0, not through the lowered
            // triangle.
            Assert.Equal(0.0f, data.nearestCollisionPlane.D, 3);
        }

        [Fact]
        public void RayMeetsTheTriangleFromEitherSideWithinReach()
        {
            Assert.Equal(5.0f, CollisionHelper.IntersectTriangle(new Ray(new Vector3(0, 5, 0), Vector3.Down), 100, A, B, C).Value, 3);
            Assert.Equal(5.0f, CollisionHelper.IntersectTriangle(new Ray(new Vector3(0, -5, 0), Vector3.Up), 100, A, B, C).Value, 3);
            // x = 20 lies outside the triangle's -5..5 span at z = 0.
            Assert.Null(CollisionHelper.IntersectTriangle(new Ray(new Vector3(20, 5, 0), Vector3.Down), 100, A, B, C));
            Assert.Null(CollisionHelper.IntersectTriangle(new Ray(new Vector3(0, 5, 0), Vector3.Up), 100, A, B, C));
            // A reach of 4 stops short of the hit at 5.
            Assert.Null(CollisionHelper.IntersectTriangle(new Ray(new Vector3(0, 5, 0), Vector3.Down), 4, A, B, C));
        }
    }
}
