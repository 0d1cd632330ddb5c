using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace JetOut.Tests
{
    public class QuadTreeTests
    {
        private List<Patch> patches = new List<Patch>();
        private QuadTree tree;

        /// <summary>
        /// Four by four patches of 100 units on the flat sample height map, from -200 to 200.
        /// </summary>
        public QuadTreeTests()
        {
            HeightMap heightMap = new HeightMap("suzuka.raw");
            for (int z = 0; z < 4; z++)
            {
                for (int x = 0; x < 4; x++)
                {
                    patches.Add(new Patch(16, -200 + x * 100, -200 + z * 100, 100, x * 16, z * 16, heightMap, 100, 400));
                }
            }
            tree = new QuadTree(patches, 100);
        }

        private List<Patch> Visible(Vector3 eye, Vector3 target, Vector3 up)
        {
            Matrix viewProjection = Matrix.CreateLookAt(eye, target, up) * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 1000);
            List<Patch> visible = new List<Patch>();
            Dictionary<WorldObject, WorldObject> objects = new Dictionary<WorldObject, WorldObject>();
            tree.GetVisiblePatches(new BoundingFrustum(viewProjection), ref visible, ref objects);
            return visible;
        }

        [Fact]
        public void OnlyThePatchesInViewAreVisible()
        {
            // Low over the middle of the patch from (0, 0) to (100, 100), looking straight down.
            List<Patch> below = Visible(new Vector3(50, 20, 50), new Vector3(50, 0, 50), Vector3.Forward);
            Assert.Equal(new Patch[] { patches[10] }, below);

            Assert.Empty(Visible(new Vector3(50, 20, 50), new Vector3(50, 40, 50), Vector3.Forward));
            Assert.Equal(16, Visible(new Vector3(0, 1000, 0), Vector3.Zero, Vector3.Forward).Count);
        }

        [Fact]
        public void RayHitsTheNearestPatchOrNothing()
        {
            Vector3 direction = new Vector3(1, -1, 0);
            direction.Normalize();
            float? hit = tree.Intersects(new Ray(new Vector3(-150, 50, 30), direction));
            Assert.Equal(50 * 1.41421356f, hit.Value, 2);

            Assert.Null(tree.Intersects(new Ray(new Vector3(-150, 50, 30), Vector3.Up)));
            Assert.Null(tree.Intersects(new Ray(new Vector3(300, 50, 30), Vector3.Down)));
        }
    }
}
