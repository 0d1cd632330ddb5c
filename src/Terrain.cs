/*
 * Builds a square terrain from a heightmap, centred on the origin and split into a grid of patches
 * that are linked to their neighbours and indexed by a quad tree. Each frame, ResolveVisibility
 * culls patches and world objects against the view frustum, and Render then draws the visible
 * patches. Collision, ray tests and object placement go through the quad tree. GetHeight reads the
 * heightmap directly and rebuilds the triangle under a point. Graphics resources exist only
 * between a full LoadGraphicsContent and a full UnloadGraphicsContent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Runtime.InteropServices;

namespace JetOut
{
    public class Terrain
    {
        private VertexDeclaration quadVertexDecl;        
        private List<Patch> patches;
        private List<Patch> visiblePatches;
        
        /// <summary>
        /// Spatial index over all patches, built at the end of CreateFromHeightMap; visibility,
        /// collision, AddObject and Intersects all need it.
        /// </summary>
        private QuadTree rootQuad;
        private HeightMap heightMap;

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private Effect effect;

        private float maxHeight;
        private float worldSize;
        /// <summary>
        /// The world width of one heightmap cell: worldSize divided by the number of cells per
        /// side.
        /// </summary>
        private float quadSize;
        private int patchSize;

        /// <summary>
        /// The packed sequential layout keeps the fields at offsets 0, 12, 24 and 36, matching
        /// VertexElements, for 44 bytes in all.
        /// </summary>
        [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
        public struct TerrainVertex
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Vector3 Tangent;
            public Vector2 TextureCoord0;

            public static int SizeInBytes { get { return 4 * 3 + 4 * 3 + 4 * 3 + 4 * 2; } }

            public static readonly VertexElement[] VertexElements = new VertexElement[]
                {
                    new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(0, 4 * 3, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                    new VertexElement(0, (4 * 3) + (4 * 3), VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0),
                    new VertexElement(0, (4 * 3) + (4 * 3) + (4 * 3), VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                };
        }

        static readonly int maxVertices = 65535;

        List<WorldObject> visibleWorldObjects = new List<WorldObject>();
        /// <summary>
        /// Filled by the quad tree during visibility and keyed by object, so VisibleObjects lists
        /// each object once.
        /// </summary>
        Dictionary<WorldObject, WorldObject> visObjMap = new Dictionary<WorldObject, WorldObject>();

        public Terrain(string heightMapName, int patchSize, float worldSize, float maxHeight)
        {
			Reload(heightMapName, patchSize, worldSize, maxHeight);
        }

		private void Reload(string heightMapname, int patchSize, float worldSize, float maxHeight)
		{
			this.maxHeight = maxHeight;
			this.worldSize = worldSize;
			this.patchSize = patchSize;

			heightMap = new HeightMap(heightMapname);

			// For example, a 257-sample heightmap over a world 5000 wide gives 256 cells of about
			// 19.53 units each.
			quadSize = worldSize / (heightMap.Size - 1);

			CreateFromHeightMap(patchSize, worldSize, maxHeight);
		}

        public void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
				// The effect, textures, light and fog are set once here; Render refreshes only
				// fog, matrices and the technique.
				effect = BaseGame.Content.Load<Effect>("Content\\Shaders\\terrain3");
				Texture3D noiseTex = BaseGame.Content.Load<Texture3D>("Content\\Textures\\NoiseVolume");
				Texture2D altGradTex = BaseGame.Content.Load<Texture2D>("Content\\Textures\\ground_lookup");
				Texture3D colorTex = BaseGame.Content.Load<Texture3D>("Content\\Textures\\terrain_volume2");
				Texture2D normalTex = BaseGame.Content.Load<Texture2D>("Content\\Textures\\ground_bump");
				Texture2D shadowTex = BaseGame.Content.Load<Texture2D>("Content\\Textures\\paska_shadow");

				effect.Parameters["noiseTexture"].SetValue(noiseTex);
				effect.Parameters["altGradTexture"].SetValue(altGradTex);
				effect.Parameters["colorTexture"].SetValue(colorTex);
				effect.Parameters["normalTexture"].SetValue(normalTex);
				effect.Parameters["shadowTexture"].SetValue(shadowTex);

				effect.Parameters["lightDir"].SetValue(World.LightDirection);
				effect.Parameters["fogDistance"].SetValue(GameSettings.Instance.FogStart);
				effect.Parameters["fogDepth"].SetValue(GameSettings.Instance.FogDepth);
				effect.Parameters["fogColor"].SetValue(World.FogColor);

                quadVertexDecl = new VertexDeclaration(
                    BaseGame.Device, TerrainVertex.VertexElements);

                CreateBuffers(BaseGame.Device);
            }
        }

        public void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Only a full unload releases anything, as only a full load rebuilds it.
            if (unloadAllContent)
            {
                effect = null;

                // Each patch releases its own buffers before the shared vertex declaration is
                // disposed.
                foreach (Patch patch in patches)
                    patch.DeleteBuffers();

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
                if (quadVertexDecl != null)
                {
                    quadVertexDecl.Dispose();
                    quadVertexDecl = null;
                }
            }
        }

        public void CreateFromHeightMap(int patchSize, float worldSize, float height)
        {
            // This counts cells per side (samples minus one), and each patch covers patchSize
            // cells; 256 cells with patchSize 16 give 16 patches per side, each 312.5 units wide
            // in a world 5000 wide.
            int numVertices = heightMap.Size - 1;
            int numPatches = numVertices / patchSize;
            float patchWorldSize = worldSize / numPatches;
            
            patches = new List<Patch>();
            visiblePatches = new List<Patch>();

            for (int patchY = 0; patchY < numPatches; patchY++)
            {
                for (int patchX = 0; patchX < numPatches; patchX++)
                {
                    // Patch (0, 0) starts at the world's minimum corner, -worldSize/2, so the
                    // terrain is centred on the origin.
                    float worldX = -worldSize / 2.0f + patchX * patchWorldSize;
                    float worldZ = -worldSize / 2.0f + patchY * patchWorldSize;
                    
                    Patch patch = new Patch(
                        patchSize, 
                        worldX, worldZ, patchWorldSize,
                        patchX * patchSize, patchY * patchSize,
                        heightMap, 
                        height, 
                        worldSize);

                    // Patches are stored row by row, so patch (x, y) sits at index y * numPatches
                    // + x, which the neighbour pass relies on.
                    patches.Add(patch);
                }
            }

            // Find neighbours
            for (int patchY = 0; patchY < numPatches; patchY++)
            {
                for (int patchX = 0; patchX < numPatches; patchX++)
                {
                    Patch c = patches[patchY * numPatches + patchX];

                    // The slots are 0 for the previous row, 1 for the next row, 2 for the left and
                    // 3 for the right; slots at the grid edge stay null.
                    c.Neighbours[0] = null; c.Neighbours[1] = null;
                    c.Neighbours[2] = null; c.Neighbours[3] = null;

                    if (patchX > 0)
                        c.Neighbours[2] = patches[patchY * numPatches + (patchX-1)];
                    if (patchX < (numPatches - 1))
                        c.Neighbours[3] = patches[patchY * numPatches + (patchX+1)];
                    if (patchY > 0)
                        c.Neighbours[0] = patches[(patchY - 1) * numPatches + patchX];
                    if (patchY < (numPatches - 1))
                        c.Neighbours[1] = patches[(patchY+1) * numPatches + patchX];
                }
            }


            rootQuad = new QuadTree(patches, patchWorldSize);
        }

        private void CreateBuffers(GraphicsDevice device)
        {
            foreach (Patch patch in patches)
                patch.CreateBuffers();
        }

        /// <summary>
        /// Must run before Render and before VisibleObjects is read, since both use the lists
        /// filled here.
        /// </summary>
        public void ResolveVisibility(Matrix view, Matrix projection)
        {
            Matrix viewProj = view * projection;
            BoundingFrustum frustum = new BoundingFrustum(viewProj);

            // All three collections are refilled on each call, so they reflect only the latest
            // view.
            visiblePatches.Clear();
            visibleWorldObjects.Clear();
            visObjMap.Clear();
            
            rootQuad.GetVisiblePatches(frustum, ref visiblePatches, ref visObjMap);

            foreach(KeyValuePair<WorldObject, WorldObject> kv in visObjMap)
                visibleWorldObjects.Add(kv.Value);

        }

		public void Render(Matrix view, Matrix projection, bool lowRes)
		{
			Matrix viewProj = view * projection;

			if (lowRes)
				effect.CurrentTechnique = effect.Techniques["terrainLow"];
			else
				effect.CurrentTechnique = effect.Techniques["terrainHigh"];
			
			effect.Parameters["fogDistance"].SetValue(GameSettings.Instance.FogStart);
			effect.Parameters["fogDepth"].SetValue(GameSettings.Instance.FogDepth);
			effect.Parameters["worldViewProj"].SetValue(viewProj);
            // The world matrix is identity, so patch vertices are drawn as stored; viewInverse
            // passes the camera transform to the shader.
            effect.Parameters["world"].SetValue(Matrix.Identity);
            effect.Parameters["worldInverseTranspose"].SetValue(Matrix.Identity);
            effect.Parameters["viewInverse"].SetValue(Matrix.Invert(view));

			BaseGame.Device.VertexDeclaration = quadVertexDecl;

            // Terrain is drawn with clockwise faces culled; the cull mode is set back to
            // counter-clockwise afterwards for later drawing.
            BaseGame.Device.RenderState.CullMode = CullMode.CullClockwiseFace;

			effect.Begin();
			foreach (EffectPass pass in effect.CurrentTechnique.Passes)
			{
				pass.Begin();
				
                // Every pass of the chosen technique draws all visible patches.
                RenderPatches(visiblePatches);

				pass.End();
			}
			effect.End();


            BaseGame.Device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

		}

        public  void RenderPatches(List<Patch> patchList)
        {
            for (int i = 0; i < patchList.Count; i++)  	           
                patchList[i].Draw();
        }

        public List<WorldObject> VisibleObjects 
        { get { return visibleWorldObjects; } }

        public void Collide(ref World.CollisionData data)
        {
            // Moves of 0.01 or less skip the quad tree entirely.
            if (data.colData.distanceToTravel <= 0.01f)
                return;

            rootQuad.Collide(ref data);
        }

        public void AddObject(WorldObject wo)
        {
            rootQuad.AddObject(wo);
        }

        public float GetHeight(float x, float z)
        {
            // Converts the world position to fractional grid coordinates; with worldSize 5000 and
            // quadSize 19.53, x = 0 gives dx = 128, so xi is 128 and the fraction is 0.
            float dx = (x + worldSize * 0.5f) / (quadSize);
            float dz = (z + worldSize * 0.5f) / (quadSize);

            int xi = (int)dx;
            int zi = (int)dz;

            Vector3 p00 = GetVertex(xi, zi);
            Vector3 p10 = GetVertex(xi + 1, zi);
            Vector3 p11 = GetVertex(xi + 1, zi + 1);
            Vector3 p01 = GetVertex(xi, zi + 1);

            Vector3 side, up;

            // Each cell is split along its diagonal from p10 to p01, as the patches' collision and
            // ray tests split it; the side is found from the position inside the cell.
            if (zi % 2 == 0)
            {
                // A fraction sum below 1 puts the point on p00's side of the diagonal; fractions
                // 0.3 and 0.4 sum to 0.7, which selects triangle p00, p10, p01.
                if ((dx - xi) + (dz - zi) < 1) // first triangle
                {
                    side = p10 - p00;
                    up = p01 - p00;
                }
                else // Second triangle
                {
                    side = p01 - p11;
                    up = p10 - p11;
                }
            }
            else
            {
                // This is the even-row test rearranged: the z fraction below one minus the x
                // fraction.
                if ((dz - zi) < 1 - (dx - xi))
                {
                    side = p10 - p00;
                    up = p10 - p01;
                }
                else
                {
                    side = p10 - p01;
                    up = p11 - p01;
                }
            }

            // The cross product of two edges gives the triangle's normal; its sign does not
            // matter, since the height formula divides by normal.Y.
            Vector3 normal = Vector3.Cross(up, side);
            // Solves the plane equation n·(P − p10) = 0 for y; p10 lies on both triangles of the
            // cell, so it serves as the plane point either way.
            float height = (Vector3.Dot(normal, p10) - x * normal.X - z * normal.Z) / normal.Y;

            return height;
        }

        private Vector3 GetVertex(int x, int z)
        {
            float wx = -worldSize * 0.5f + x * quadSize;
            float wz = -worldSize * 0.5f + z * quadSize;
            // The heightmap sample is scaled by maxHeight, and x and z step from -worldSize/2 in
            // units of quadSize.
            float wy = heightMap.GetHeight(x, z) * maxHeight;
            return new Vector3(wx, wy, wz);
        }

        public float? Intersects(Ray ray)
        {
            // Returns the distance along the ray reported by the quad tree, or null when it
            // reports no hit.
            return rootQuad.Intersects(ray);
        }
    }
}
