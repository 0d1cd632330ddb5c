/*
 * Builds a square terrain tile from a height map and uses it for drawing, collision and ray
 * picking. The constructor stores the tile's placement and scale, then builds a single
 * full-resolution LodLevel from it. That level samples the tile's GetVertex to make vertex
 * positions, texture coordinates, triangle-strip indices and normals, and the tile then takes its
 * bounding box from those vertices. CreateBuffers copies level 0 into device buffers and must run
 * before Draw. Collide and Intersects do not read the stored vertices: they rebuild each triangle
 * from the height map through GetVertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public class Patch
    {
        public BoundingBox Bounds { get { return bounds; } }

        /// <summary>
        /// Fixed four-slot array returned by reference through Neighbours, so writes made through
        /// the property change this patch's own array.
        /// </summary>
        private Patch[] neighbours = new Patch[4];

        /// <summary>
        /// Built levels; the constructor adds only level 0, at the patch's own resolution, and
        /// Draw, CreateBuffers and CalculateBounds all read lods[0].
        /// </summary>
        private List<LodLevel> lods;
        private int currentLod;
        private BoundingBox bounds;

 

        /// <summary>
        /// Every field that GetVertex and NumQuadsPerSide read is set before the LodLevel is made,
        /// because LodLevel calls back into this patch while it builds its vertices and normals.
        /// </summary>
        public Patch(int resolution, float posX, float posZ, float size, int heightPosX, int heightPosY, HeightMap heightMap, float heightMultiplier, float worldSize)
        {

            numQuadsPerSide = resolution;
            this.size = size;
            numVertsPerSide = numQuadsPerSide + 1;
            this.heightMultiplier = heightMultiplier;
            this.heightMap = heightMap;
            this.heightPosX = heightPosX;
            this.heightPosY = heightPosY;
            position = new Vector3(posX, 0, posZ);

            lods = new List<LodLevel>();

            LodLevel lod0 = new LodLevel(resolution, posX, posZ, size, heightPosX, heightPosY, heightMap, heightMultiplier, worldSize, this);
            lods.Add(lod0);

            // Runs after lods.Add because it reads lods[0].
            CalculateBounds();
        }

        /// <summary>
        /// Level 0 has (resolution + 1) squared vertices, which matches the vertex buffer size
        /// computed here from numVertsPerSide.
        /// </summary>
        public void CreateBuffers()
        {
            vertexBuffer = new VertexBuffer(BaseGame.Device, Terrain.TerrainVertex.SizeInBytes * numVertsPerSide * numVertsPerSide, ResourceUsage.None);
            vertexBuffer.SetData<Terrain.TerrainVertex>(lods[0].Vertices);

            // The size is in bytes: two per 16-bit index.
            indexBuffer = new IndexBuffer(BaseGame.Device, 2 * lods[0].NumIndices, ResourceUsage.None, ResourceManagementMode.Automatic, IndexElementSize.SixteenBits);
            indexBuffer.SetData<ushort>(lods[0].Indices);
        }

        /// <summary>
        /// Can be called more than once; the null checks skip buffers that are already gone.
        /// </summary>
        public void DeleteBuffers()
        {
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                vertexBuffer = null;
            }
            if (indexBuffer != null)
            {
                indexBuffer.Dispose();
                indexBuffer = null;
            }
        }

        private void CalculateBounds()
        {
            // The extremes start inverted, so the first vertex sets both corners and later
            // vertices only widen them.
            Vector3 minPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 maxPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            LodLevel lod = lods[0];
            for (int i = 0; i < lod.NumVertices; i++)
            {
                Vector3 p = lod.Vertices[i].Position;
                minPos = Vector3.Min(minPos, p);
                maxPos = Vector3.Max(maxPos, p);
            }

            bounds.Min = minPos;
            bounds.Max = maxPos;


        }

        /// <summary>
        /// Only level 0 is ever built, so it is selected whatever the view position, projection or
        /// vres are.
        /// </summary>
        public void SelectLod(Vector3 viewPosition, Matrix projection, int vres)
        {
            currentLod = 0;
        }

        /// <summary>
        /// Requires CreateBuffers to have run. The vertex declaration and effect are not set here,
        /// so the caller must set them first.
        /// </summary>
        public void Draw()
        {
            BaseGame.Device.Vertices[0].SetSource(vertexBuffer, 0, Terrain.TerrainVertex.SizeInBytes);
            BaseGame.Device.Indices = indexBuffer;
            // The count comes from NumPrimitives, which includes the degenerate triangles joining
            // the strip's rows.
            BaseGame.Device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, lods[0].NumVertices, 0, lods[0].NumPrimitives);
        }


        public int TrianglesRendered { get { return trianglesRendered; } }

        public Patch[] Neighbours { get { return neighbours; } }

        public int NumQuadsPerSide { get { return numQuadsPerSide; } }

        public void Build()
        {
        }



        public void Collide(ref World.CollisionData data)
        {
            // The velocity is one step of movement, so the bounds are hit only when the box is
            // reached within that step's length along its direction.
            Ray r = new Ray(data.colData.position, data.colData.normalizedVelocity);
            float len = data.colData.velocity.Length();
            float? bp = r.Intersects(bounds);

            // The per-triangle scan runs only when the box is reached within this step, so most
            // patches cost a single ray-box test.
            if (bp != null && bp.Value < len)
            {
                CollideWithFaces(ref data);
            }
        }

        /// <summary>
        /// Scans quads in row-major order from (0,0), two triangles per quad. It returns at the
        /// first triangle CollisionHelper reports, which is the first in scan order and not
        /// necessarily the nearest.
        /// </summary>
        private void CollideWithFaces(ref World.CollisionData data)
        {
            // get the faces to collide against
            for (int r = 0; r < numQuadsPerSide; r++)
            {
                for (int c = 0; c < numQuadsPerSide; c++)
                {
                    // upper left triangle
                    Vector3 upperLeft = GetVertex(c, r);
                    Vector3 lowerLeft = GetVertex(c, (r + 1));
                    Vector3 upperRight = GetVertex((c + 1), r);

                    if (CollisionHelper.CollideWithTriangle(ref data.colData, upperRight, lowerLeft, upperLeft))
                    {
                        return;
                    }

                    // lower right triangle
                    Vector3 leftLower = GetVertex(c, r + 1);
                    Vector3 rightUpper = GetVertex(c + 1, r + 1);
                    Vector3 rightLower = GetVertex(c + 1, r);
                    if (CollisionHelper.CollideWithTriangle(ref data.colData, rightLower, rightUpper, leftLower))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// x and z count quads from the patch corner, and the spacing is size / numQuadsPerSide.
        /// Example: size 64 and resolution 32 give a spacing of 2, so x = 5 lands at position.X +
        /// 10.
        /// </summary>
        public Vector3 GetVertex(int x, int z)
        {
            float vx = position.X + x * (size / (numVertsPerSide-1));
            float vz = position.Z + z * (size / (numVertsPerSide - 1));
            // Samples the height map at the patch's offset plus x and z. Callers such as
            // CalculateNormals pass -1 or numVertsPerSide here, which reads samples just outside
            // the patch.
            float vy = heightMap.GetHeight(heightPosX + x, heightPosY + z) * heightMultiplier;
            return new Vector3(vx, vy, vz);
        }

        /// <summary>
        /// Writes numVertices entries of the shared static vertex array into the buffer. The byte
        /// offset is vertexOffset times the vertex size.
        /// </summary>
        public void GetVertices(ref VertexBuffer vertexBuffer, int vertexOffset, SetDataOptions options)
        {
            vertexBuffer.SetData<Terrain.TerrainVertex>(vertexOffset * Terrain.TerrainVertex.SizeInBytes, vertices, 0, numVertices, Terrain.TerrainVertex.SizeInBytes, options);
        }

        public void GetIndices(ref IndexBuffer indexBuffer, int indexOffset)
        {
            // The byte offset is indexOffset times two. Discard is always used here, unlike
            // GetVertices, which takes its options from the caller.
            indexBuffer.SetData<ushort>(indexOffset * sizeof(ushort), indices, 0, numIndices, SetDataOptions.Discard);
        }

        /// <summary>
        /// One detail level: a grid of numQuadsPerSide quads whose vertices are taken from the
        /// owning patch every (patch quads / level quads) samples.
        /// </summary>
        private class LodLevel
        {
            public LodLevel(int numQuadsPerSide, float posX, float posZ, float size, int heightPosX, int heightPosY, HeightMap heightMap, float heightMultiplier, float worldSize, Patch patch)
            {
                this.numQuadsPerSide = numQuadsPerSide;
                numVertsPerSide = numQuadsPerSide + 1;
                position = new Vector3(posX, 0, posZ);
                this.size = size;
                numVerts = (numVertsPerSide) * (numVertsPerSide);
                this.heightPosX = heightPosX;
                this.heightPosY = heightPosY;
                this.heightMultiplier = heightMultiplier;
                this.heightMap = heightMap;
                this.patch = patch;
                // Normals come last because CalculateNormals writes into the vertex array that
                // CreateVertices allocates. CreateIndices reads only the counts.
                CreateVertices(worldSize);
                CreateIndices();
                CalculateNormals();

            }

            private void CreateVertices(float worldSize)
            {
                vertices = new Terrain.TerrainVertex[numVerts];
                for (int r = 0; r < numVertsPerSide; r++)
                {
                    for (int c = 0; c < numVertsPerSide; c++)
                    {
                        // Integer step between sampled patch columns. A patch of 32 quads and a
                        // level of 8 give a step of 4, so level column 2 samples patch column 8.
                        // Level 0 has a step of 1.
                        int aC = c * (patch.NumQuadsPerSide / numQuadsPerSide);
                        int aR = r * (patch.NumQuadsPerSide / numQuadsPerSide);
                        Vector3 pos = patch.GetVertex(aC, aR);
                        // Maps world X and Z from the range -worldSize/2 to worldSize/2 onto 0 to
                        // 1. With worldSize 1024, X = -512 gives 0 and X = 0 gives 0.5.
                        float tu = (pos.X + worldSize * 0.5f) / worldSize;
                        float tv = (pos.Z + worldSize * 0.5f) / worldSize;
                        vertices[r * numVertsPerSide + c].Position = pos;
                        vertices[r * numVertsPerSide + c].TextureCoord0 = new Vector2(tu, tv);
                    }
                }
            }

            private void CalculateNormals()
            {

                // init normals
                for (int i = 0; i < numVerts; i++)
                {
                    // Must be zeroed because the loop below adds to Normal with += instead of
                    // assigning it.
                    vertices[i].Normal = Vector3.Zero;
                }

                int delta = patch.NumQuadsPerSide / numQuadsPerSide;

                // loop while collecting normals
                for (int r = 0; r < numVertsPerSide; r++)
                {
                    for (int c = 0; c < numVertsPerSide; c++)
                    {
                        int aC = c * delta;
                        int aR = r * delta;
                        // middle vert
                        Vector3 v0 = patch.GetVertex(aC, aR);

                        // around mid vertex
                        Vector3 v1 = patch.GetVertex(aC - 1, aR);
                        Vector3 v2 = patch.GetVertex(aC + 1, aR);
                        Vector3 v3 = patch.GetVertex(aC, aR + 1);
                        Vector3 v4 = patch.GetVertex(aC, aR - 1);

                        Vector3 d1 = v1 - v0;
                        Vector3 d2 = v2 - v0;
                        Vector3 d3 = v3 - v0;
                        Vector3 d4 = v4 - v0;

                        // Each cross product pairs two adjacent edges around the centre. On flat
                        // ground with spacing s, every one comes out (0, s², 0), so the normalized
                        // sum is (0, 1, 0).
                        Vector3 n1 = Vector3.Cross(d2, d4);
                        Vector3 n2 = Vector3.Cross(d4, d1);
                        Vector3 n3 = Vector3.Cross(d1, d3);
                        Vector3 n4 = Vector3.Cross(d3, d2);

                        Vector3 n = n1 + n2 + n3 + n4;
                        n.Normalize();

                        // Perpendicular to the normal and to the +X edge. On flat ground it is (0,
                        // 0, 1).
                        Vector3 t = Vector3.Cross(d2, n);
                        t.Normalize();

                        vertices[r * numVertsPerSide + c].Normal += n;
                        vertices[r * numVertsPerSide + c].Tangent = t;
                    }
                }

                // normalize
                for (int i = 0; i < numVerts; i++)
                {
                    // A final pass that normalizes the accumulated normals.
                    vertices[i].Normal.Normalize();
                    
                }
            }

            /// <summary>
            /// Builds one serpentine triangle strip. Even rows run left to right and odd rows right
            /// to left, each emitting a (row vertex, next-row vertex) pair per column. An extra
            /// repeated index between rows makes degenerate triangles that turn the strip around.
            /// </summary>
            private void CreateIndices()
            {
                // Two indices per vertex per row, plus one joining index for each of the
                // numQuadsPerSide - 1 row boundaries. Resolution 2 gives 3*2*2 + 1 = 13 indices
                // and 11 primitives: 0,3,1,4,2,5,5,5,8,4,7,3,6.
                numIndices = numVertsPerSide * 2 * (numQuadsPerSide) + (numVertsPerSide - 2);
                numPrimitives = numIndices - 2;

                indices = new ushort[numIndices];

                int k = 0;
                for (int row = 0; row < numVertsPerSide - 1; row++)
                {
                    if (row % 2 == 0)
                    {
                        for (int col = 0; col < numVertsPerSide; col++)
                        {
                            // The cast to ushort wraps indices above 65535, so numVertsPerSide
                            // squared must stay at or below 65536 (resolution 255 or less).
                            indices[k] = (ushort)(col + (row * numVertsPerSide));
                            k++;
                            indices[k] = (ushort)(col + (row * numVertsPerSide) + numVertsPerSide);
                            k++;
                        }

                        // The last row gets no joining index because no row follows it.
                        if (row != numVertsPerSide - 2)
                        {
                            int col = numVertsPerSide - 1;
                            indices[k] = (ushort)(col + (row * numVertsPerSide) + numVertsPerSide);
                            k++;
                        }

                    }
                    else
                    {
                        // Starting at the right edge reuses the previous row's last bottom vertex,
                        // so the strip continues without a gap.
                        for (int col = numVertsPerSide - 1; col >= 0; col--)
                        {
                            indices[k] = (ushort)(col + (row * numVertsPerSide));
                            ++k;
                            indices[k] = (ushort)(col + (row * numVertsPerSide) + numVertsPerSide);
                            ++k;
                        }

                        if (row != numVertsPerSide - 2)
                        {
                            int col = 0;
                            indices[k] = (ushort)(col + (row * numVertsPerSide) + numVertsPerSide);
                            ++k;
                        }
                    }

                }
            }

            public Terrain.TerrainVertex[] Vertices { get { return vertices; } }
            public ushort[] Indices { get { return indices; } }
            public int NumIndices { get { return numIndices; } }
            public int NumVertices { get { return numVerts; } }
            public int NumPrimitives { get { return numPrimitives; } }
            public int NumQuadsPerSide { get { return numQuadsPerSide; } }

            public int NumVertsPerSide { get { return numVertsPerSide; } }

            private Terrain.TerrainVertex[] vertices;
            private ushort[] indices;
            private int numPrimitives, numIndices, numVerts;
            private int numQuadsPerSide, numVertsPerSide;
            private Vector3 position;
            private float size;
            private int heightPosX, heightPosY;
            private float heightMultiplier;
            private HeightMap heightMap;
            private Patch patch;
        }

 
        
        public int NumVertices { get { return numVertices; } }
        public int NumIndices { get { return numIndices; } }

        /// <summary>
        /// Static, so these arrays are shared by every patch; GetVertices and GetIndices copy from
        /// them.
        /// </summary>
        private static Terrain.TerrainVertex[] vertices;
        private static ushort[] indices;

        private int numVertices, numIndices;

        private static int maxVertices = 0, maxIndices = 0;

        private int trianglesRendered;
        
        private int numQuadsPerSide, numVertsPerSide;
        private int heightPosX, heightPosY;
        private float size, heightMultiplier;
        private Vector3 position;
        private HeightMap heightMap;

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;




        /// <summary>
        /// Tests both triangles of every quad and keeps the smallest hit distance, returning null
        /// when none is hit. Unlike Collide, no bounding-box test is done first.
        /// </summary>
        public float? Intersects(Ray ray)
        {
            float? result = null;

            float closest = float.MaxValue;
            bool hit = false;

            for (int r = 0; r < numQuadsPerSide; r++)
            {
                for (int c = 0; c < numQuadsPerSide; c++)
                {
                    // upper left triangle
                    Vector3 upper_left = GetVertex(c, r);
                    Vector3 lower_left = GetVertex(c, (r + 1));
                    Vector3 upper_right = GetVertex((c + 1), r);
                    result = IntersectsTriangle(ray, upper_left, lower_left, upper_right);
                    if (result != null)
                    {
                        if (result.Value < closest)
                        {
                            hit = true;
                            closest = result.Value;
                        }
                    }

                    // lower right triangle
                    Vector3 left_lower = GetVertex(c, r + 1);
                    Vector3 right_upper = GetVertex(c + 1, r + 1);
                    Vector3 right_lower = GetVertex(c + 1, r);

                    result = IntersectsTriangle(ray, left_lower, right_upper, right_lower);
                    if (result != null)
                    {
                        if (result.Value < closest)
                        {
                            hit = true;
                            closest = result.Value;
                        }
                    }
                }
            }

            if (hit)
                return closest;


            return null;
        }


        /// <summary>
        /// Finds where the ray meets the triangle's plane, then accepts that point only if
        /// CollisionHelper places it inside the triangle. The distance is measured in units of
        /// ray.Direction.
        /// </summary>
        public float? IntersectsTriangle(Ray ray, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            float? res = null;

            Plane pl = new Plane(v1, v2, v3);

            res = ray.Intersects(pl);
            if (res != null)
            {
                float d = res.Value;
                Vector3 p = ray.Position + ray.Direction * d;
                if (CollisionHelper.PointInTriangle(v1, v2, v3, p))
                    return res;
            }

            return null;
        }
    }
}
