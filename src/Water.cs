/*
 * Draws one flat square of water at a set height, shaded by an effect that reads a cube map, a
 * noise volume, a reflection texture and the elapsed time. The constructor scales a unit square to
 * the requested size and sets its height, and LoadGraphicsContent later loads the effect and
 * copies those vertices into device buffers. Before Render, the caller brackets a scene pass with
 * BeginReflection and EndReflection, which supply a view mirrored in the water plane and a clip
 * plane, and then passes the resulting texture and matrix to Render. Update and Render both use
 * the effect, so they need LoadGraphicsContent to have run first.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace JetOut
{
    public class Water
    {
        #region Vertex Structure
        /// <summary>
        /// Twenty bytes per vertex: the position at offset 0 and the texture coordinate at offset
        /// 12, as VertexElements declares.
        /// </summary>
        [Serializable]
        public struct WaterVertex
        {
            public Vector3 Position;
            public Vector2 TexCoord;

            public WaterVertex(Vector3 pos, Vector2 tex)
            {
                Position = pos;
                TexCoord = tex;
            }

            public static int SizeInBytes { get { return 5 * sizeof(float); } }

            public static readonly VertexElement[] VertexElements =
                new VertexElement[] {
                    new VertexElement(0, 0, VertexElementFormat.Vector3, 
                        VertexElementMethod.Default, VertexElementUsage.Position, 0),
                    new VertexElement(0, 12, VertexElementFormat.Vector2, 
                        VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
                        };

        }
        #endregion

        private Effect effect;

        private VertexDeclaration vertexDecl;

        private float waterHeight;

        private VertexBuffer vertexBuffer;

        private IndexBuffer indexBuffer;

        private bool loaded;

        /// <summary>
        /// A unit square centred on the origin. Reload multiplies X and Z by size * 2, so size 100
        /// puts the corners at ±100.
        /// </summary>
        private WaterVertex[] vertices = new WaterVertex[]
        {
            new WaterVertex(new Vector3(-0.5f, 0, -0.5f), new Vector2(0,0)),
            new WaterVertex(new Vector3(0.5f, 0, -0.5f), new Vector2(1,0)),
            new WaterVertex(new Vector3(-0.5f, 0, 0.5f), new Vector2(0,1)),
            new WaterVertex(new Vector3(0.5f, 0, 0.5f), new Vector2(1,1))
        };

        /// <summary>
        /// As a triangle strip, these four indices make the triangles (0,1,2) and (1,2,3), covering
        /// the square.
        /// </summary>
        private ushort[] indices = new ushort[]
        {
            0, 1, 2, 3
        };

        private const float waterWaveSpeed = 0.1f;
        private const float waterNoiseSpeed = 0.01f;

        private Texture2D[] reflectionMap = new Texture2D[2];

        public Water(float size, float waterHeight)
        {
            Reload(size, waterHeight);
        }

        /// <summary>
        /// Scaling multiplies the current positions, so it assumes they still hold the unit square;
        /// it is skipped once loaded is true. The height is assigned, not added, on every call.
        /// </summary>
        private void Reload(float size, float waterHeight)
        {
            this.waterHeight = waterHeight;
            if (!loaded)
            {
                for (int i = 0; i < 4; i++)
                {
                    vertices[i].Position.X = vertices[i].Position.X * size * 2;
                    vertices[i].Position.Z = vertices[i].Position.Z * size * 2;
                }
            }
            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.Y = waterHeight;
            }
           
            
        }


        /// <summary>
        /// Nothing is loaded unless loadAllContent is true, so effect and the buffers stay null
        /// after a call with false.
        /// </summary>
        public void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                effect = BaseGame.Content.Load<Effect>(@"Content\Shaders\water2");
                TextureCube reflection = BaseGame.Content.Load<TextureCube>(@"Content\Textures\cubemap");
                Texture3D noise = BaseGame.Content.Load<Texture3D>(@"Content\Textures\NoiseVolume");

                // Fog values are read only here, so later changes to the settings take effect only
                // on the next full load.
                effect.Parameters["fogDistance"].SetValue(GameSettings.Instance.FogStart);
                effect.Parameters["fogDepth"].SetValue(GameSettings.Instance.FogDepth);
                effect.Parameters["fogColor"].SetValue(World.FogColor);

                effect.Parameters["ReflectionMap"].SetValue(reflection);
                effect.Parameters["NoiseMap"].SetValue(noise);

                effect.Parameters["waveSpeed"].SetValue(waterWaveSpeed);
                effect.Parameters["noiseSpeed"].SetValue(waterNoiseSpeed);

                vertexDecl = new VertexDeclaration(BaseGame.Device, WaterVertex.VertexElements);

                vertexBuffer = new VertexBuffer(BaseGame.Device,
                    WaterVertex.SizeInBytes * 4,
                    ResourceUsage.None);

                // Copies the vertices as they are now, so a height set after this point does not
                // reach the device buffer.
                vertexBuffer.SetData<WaterVertex>(vertices);

                indexBuffer = new IndexBuffer(BaseGame.Device,
                    sizeof(ushort) * 4,
                    ResourceUsage.None,
                    IndexElementSize.SixteenBits);

                indexBuffer.SetData<ushort>(indices);
            }
        }

        /// <summary>
        /// The effect is only dropped from its field, while the declaration and both buffers are
        /// disposed.
        /// </summary>
        public void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                effect = null;
                if (vertexDecl != null)
                {
                    vertexDecl.Dispose();
                    vertexDecl = null;
                }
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
        }


        /// <summary>
        /// Enables clip plane 0 on the device, and it stays on for every draw until EndReflection
        /// is called.
        /// </summary>
        public Matrix BeginReflection(Matrix view, Matrix projection)
        {
            Matrix m = CreateReflectionMatrix(view,projection);
            SetClipPlane(m, projection);
            return m;
        }

        public void EndReflection()
        {
            DisableClipPlane();
        }

        /// <summary>
        /// The camera position comes from the inverse view, and the target is 10 units along its
        /// forward axis. Both are mirrored by y' = 2h - y, so with the water at 5, a camera at
        /// height 12 moves to -2, seven units below the surface.
        /// </summary>
        private Matrix CreateReflectionMatrix(Matrix view, Matrix proj)
        {
            Matrix inv = Matrix.Invert(view);
            Vector3 pos = inv.Translation;
            Vector3 target = pos + inv.Forward * 10.0f;

            Vector3 left = inv.Left;

            float mirroredHeight = -pos.Y + 2 * waterHeight;
            float mirroredTargetHeight = -target.Y + 2 * waterHeight;

            Vector3 mirroredPos = new Vector3(pos.X, mirroredHeight, pos.Z);
            Vector3 mirroredTarget = new Vector3(target.X, mirroredTargetHeight, target.Z);

            Vector3 look = mirroredTarget - mirroredPos;

            // The up vector is built perpendicular to the camera's left axis and to the mirrored
            // look direction.
            Vector3 up = Vector3.Cross(left, look);
            Matrix m = Matrix.CreateLookAt(mirroredPos, mirroredTarget, up);

            return m;
        }

        /// <summary>
        /// The world plane is y = waterHeight - 1, with points above it kept. With the water at 5,
        /// geometry below height 4 is clipped from the reflection pass.
        /// </summary>
        private void SetClipPlane(Matrix reflectionViewMatrix, Matrix projection)
        {
            Vector3 normal = new Vector3(0, 1, 0);
            normal.Normalize();
            Vector4 clipPlane = new Vector4(normal, -(waterHeight-1));

            // A plane is transformed by the inverse transpose of the point transform; this moves
            // it into the clip space of the reflection view and projection.
            Matrix viewProjection = reflectionViewMatrix * projection;
            Matrix inv = Matrix.Invert(viewProjection);
            inv = Matrix.Transpose(inv);
            clipPlane = Vector4.Transform(clipPlane, inv);

            BaseGame.Device.ClipPlanes[0].Plane = new Plane(clipPlane);
            BaseGame.Device.ClipPlanes[0].IsEnabled = true;
        }

        private void DisableClipPlane()
        {
            BaseGame.Device.ClipPlanes[0].IsEnabled = false;
        }

        public void Render(Matrix view, Matrix projection, Matrix reflectionViewMatrix,Texture2D reflectionMap)
        {
            // There is no world matrix because the vertices are already in world space.
            effect.Parameters["worldViewProj"].SetValue(view * projection);
            effect.Parameters["viewPos"].SetValue(Matrix.Invert(view).Translation);
            effect.Parameters["lightDir"].SetValue(World.LightDirection);
   
            effect.Parameters["ReflectionTexture"].SetValue(reflectionMap);
           
            effect.Parameters["reflectionViewProj"].SetValue(reflectionViewMatrix * projection);

            // The cull mode is left set on the device after this call returns.
            BaseGame.Device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            BaseGame.Device.VertexDeclaration = vertexDecl;

            BaseGame.Device.Vertices[0].SetSource(vertexBuffer, 0,
                WaterVertex.SizeInBytes);

            BaseGame.Device.Indices = indexBuffer;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                BaseGame.Device.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, 4, 0, 2);

                pass.End();
            }
            effect.End();

        }

        public float Height { get { return waterHeight; } }

        /// <summary>
        /// Seconds since the game started, sent to the effect; this needs the effect to be loaded.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float time = (float)gameTime.TotalGameTime.TotalSeconds;
            effect.Parameters["time0"].SetValue(time);

        }

    }
}
