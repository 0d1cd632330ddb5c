/*
 * Checks the quad tree built over a four-by-four grid of terrain patches for view culling, ray
 * picking and collision, and checks the terrain's point height against a downward ray. The
 * constructor builds the same sixteen patches row by row in z, so a patch's index is z * 4 + x,
 * and every query in the first three tests goes through the tree over them. The last test builds
 * its own terrain from a height file written just for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
                    // Patch x, z starts at -200 + 100 * x and -200 + 100 * z; for x = 2, z = 2
                    // that is index 10, covering 0 to 100 on both axes.
                    patches.Add(new Patch(16, -200 + x * 100, -200 + z * 100, 100, x * 16, z * 16, heightMap, 100, 400));
                }
            }
            tree = new QuadTree(patches, 100);
        }

        private List<Patch> Visible(Vector3 eye, Vector3 target, Vector3 up)
        {
            // A 45-degree field of view with aspect 1 and planes at 1 and 1000; the frustum built
            // from this matrix is the only input to the culling.
            Matrix viewProjection = Matrix.CreateLookAt(eye, target, up) * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 1000);
            List<Patch> visible = new List<Patch>();
            // The tree fills this object map as well, but the tests only look at the patch list.
            Dictionary<WorldObject, WorldObject> objects = new Dictionary<WorldObject, WorldObject>();
            tree.GetVisiblePatches(new BoundingFrustum(viewProjection), ref visible, ref objects);
            return visible;
        }

        [Fact]
        public void OnlyThePatchesInViewAreVisible()
        {
            // Low over the middle of the patch from (0, 0) to (100, 100), looking straight down.
            List<Patch> below = Visible(new Vector3(50, 20, 50), new Vector3(50, 0, 50), Vector3.Forward);
            // From 20 up, the 45-degree view reaches about 20 * tan(22.5°) = 8.3 units from (50,
            // 50) on the ground, well inside patch 10.
            Assert.Equal(new Patch[] { patches[10] }, below);

            // Looking up from the same point, away from the ground, no patch is in view.
            Assert.Empty(Visible(new Vector3(50, 20, 50), new Vector3(50, 40, 50), Vector3.Forward));
            // From 1000 straight above the origin the view spans about 414 units each way, more
            // than the 200 the grid reaches, so all 16 patches show.
            Assert.Equal(16, Visible(new Vector3(0, 1000, 0), Vector3.Zero, Vector3.Forward).Count);
        }

        [Fact]
        public void RayHitsTheNearestPatchOrNothing()
        {
            Vector3 direction = new Vector3(1, -1, 0);
            direction.Normalize();
            // Heading down at 45 degrees from 50 above, the ray meets the flat ground after 50
            // along x, at x = -100, so its distance is 50 times the square root of two, about
            // 70.71.
            float? hit = tree.Intersects(new Ray(new Vector3(-150, 50, 30), direction));
            Assert.Equal(50 * 1.41421356f, hit.Value, 2);

            // Straight up meets no patch.
            Assert.Null(tree.Intersects(new Ray(new Vector3(-150, 50, 30), Vector3.Up)));
            // Straight down at x = 300 lies outside the grid, which ends at 200.
            Assert.Null(tree.Intersects(new Ray(new Vector3(300, 50, 30), Vector3.Down)));
        }

        [Fact]
        public void AShortStepDownOntoAPatchCollides()
        {
            // A sphere of radius 0.1, 0.4 above the ground, moving 0.5 down: it lands after 0.3.
            World.CollisionData data = new World.CollisionData();
            data.colData.Reset(new Vector3(50, 0.4f, 50), new Vector3(0, -0.5f, 0), 0.1f, 0.6f);
            tree.Collide(ref data);
            Assert.True(data.colData.collision);
        }

        [Fact]
        public void TerrainHeightLiesOnTheSurfaceInEvenAndOddRows()
        {
            // A height map whose cells are not flat, so each cell's two triangles differ.
            string name = "heights-" + Guid.NewGuid().ToString("N") + ".raw";
            // A fresh name in the Content folder keeps this file apart from the shared sample map
            // and from other runs.
            string file = Path.Combine(AppContext.BaseDirectory, "Content", name);
            byte[] heights = new byte[513 * 513];
            for (int z = 0; z < 16; z++)
            {
                for (int x = 0; x < 16; x++)
                {
                    // Only the 16 by 16 corner gets heights x * z, at most 15 * 15 = 225, so each
                    // fits a byte; the rest of the 513 by 513 map stays 0.
                    heights[z * 513 + x] = (byte)(x * z);
                }
            }
            File.WriteAllBytes(file, heights);
            Terrain terrain = new Terrain(name, 16, 5000, 100);
            // The file is gone before any query, so the terrain must hold its heights by then.
            File.Delete(file);

            // Cells from x = 3 to 4, in row 2 and in row 5, on each side of their diagonal.
            float cell = 5000 / 512.0f;
            foreach (float z in new float[] { 2.3f, 2.7f, 5.3f, 5.7f })
            {
                foreach (float x in new float[] { 3.2f, 3.8f })
                {
                    // The terrain spans -2500 to 2500, so x = 3.2 lies 3.2 cells, 31.25 units, in
                    // from the -2500 edge.
                    Vector3 above = new Vector3(-2500 + x * cell, 1000, -2500 + z * cell);
                    // The downward ray from 1000 gives the surface height as 1000 minus the hit
                    // distance; GetHeight must match it to two decimals.
                    float surface = 1000 - terrain.Intersects(new Ray(above, Vector3.Down)).Value;
                    Assert.Equal(surface, terrain.GetHeight(above.X, above.Z), 2);
                }
            }
        }
    }
}
