using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    /// <summary>
    /// A cube of the given size kept centred on the eye, textured with a cube map through its own
    /// effect.
    /// </summary>
    public class Skybox
    {
        private float size;
        private string cubeMapAsset;
        private Effect effect;
        private VertexDeclaration vertexDecl;

        private VertexPositionColor[] vertices = new VertexPositionColor[8];

        /// <summary>
        /// Two triangles a side, indexing the corners numbered x + 2y + 4z.
        /// </summary>
        private short[] indices = new short[]
        {
            0, 2, 1, 1, 2, 3,
            4, 5, 6, 5, 7, 6,
            0, 1, 4, 1, 5, 4,
            2, 6, 3, 3, 6, 7,
            0, 4, 2, 2, 4, 6,
            1, 3, 5, 3, 7, 5
        };

        public Skybox(float size, string cubeMapAsset)
        {
            this.size = size;
            this.cubeMapAsset = cubeMapAsset;

            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f,
                                             (i & 2) == 0 ? -0.5f : 0.5f,
                                             (i & 4) == 0 ? -0.5f : 0.5f);
                vertices[i] = new VertexPositionColor(corner * size, Color.White);
            }
        }

        public void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                effect = BaseGame.Content.Load<Effect>("Content\\Shaders\\skybox");
                TextureCube cubeMap = BaseGame.Content.Load<TextureCube>(cubeMapAsset);
                effect.Parameters["cubeMap"].SetValue(cubeMap);
                vertexDecl = new VertexDeclaration(BaseGame.Device, VertexPositionColor.VertexElements);
            }
        }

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
            }
        }

        /// <summary>
        /// Draws the cube around the eye of the view, with its own projection reaching past the
        /// cube's corners, without writing depth, so the scene drawn later covers it.
        /// </summary>
        public void Render(Matrix view, float fov, float aspect)
        {
            Matrix skyView = view;
            skyView.Translation = Vector3.Zero;
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(fov, aspect, 1.0f, size);

            effect.Parameters["worldViewProj"].SetValue(skyView * projection);

            BaseGame.Device.VertexDeclaration = vertexDecl;
            BaseGame.Device.RenderState.CullMode = CullMode.None;
            BaseGame.Device.RenderState.DepthBufferWriteEnable = false;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                BaseGame.Device.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, vertices, 0, 8, indices, 0, 12);
                pass.End();
            }
            effect.End();

            BaseGame.Device.RenderState.DepthBufferWriteEnable = true;
            BaseGame.Device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        }
    }
}
