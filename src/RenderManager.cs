/*
 * Gathers the mesh instances for one frame in a static list and draws them all with the effect
 * loaded from Content\Shaders\mesh. Callers clear the list with StartNewFrame, add instances with
 * AddToRender, then call Render with the view and projection. LoadGraphicsContent must have run
 * with loadAllContent true before Render. Light and fog parameters are set once per Render call,
 * while each instance's matrices, textures and material values are set before its own draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    /// <summary>
    /// Collects the mesh instances to draw in a frame and draws each with its material's textures
    /// and colours and the world's light, through one effect.
    /// </summary>
    public class RenderManager
    {
        private static List<MeshInstance> meshInstances = new List<MeshInstance>();
        private static Effect effect;

        public static void StartNewFrame()
        {
            // Without this, instances added in earlier frames would be drawn again.
            meshInstances.Clear();
        }

        public static void AddToRender(MeshInstance meshInstance)
        {
            meshInstances.Add(meshInstance);
        }

        public static void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // The effect is loaded only when all content is loaded; otherwise the one from an
                // earlier load is kept.
                effect = BaseGame.Content.Load<Effect>("Content\\Shaders\\mesh");
            }
        }

        public static void Render(Matrix view, Matrix projection)
        {
            GraphicsDevice device = BaseGame.Device;

            // The inverse of the view matrix is the camera's own world transform.
            effect.Parameters["viewInverse"].SetValue(Matrix.Invert(view));
            effect.Parameters["lightDir"].SetValue(World.LightDirection);
            effect.Parameters["lightColor"].SetValue(World.LightColor);
            effect.Parameters["ambientLightColor"].SetValue(World.AmbientLightColor);
            effect.Parameters["fogColor"].SetValue(World.FogColor);

            foreach (MeshInstance meshInstance in meshInstances)
            {
                Material material = meshInstance.Material;
                ModelMeshPart part = meshInstance.MeshPart;

                effect.Parameters["world"].SetValue(meshInstance.WorldMatrix);
                // XNA matrices multiply in row-vector order, so this applies world, then view,
                // then projection.
                effect.Parameters["worldViewProj"].SetValue(meshInstance.WorldMatrix * view * projection);
                effect.Parameters["diffuseTexture"].SetValue(material.DiffuseTexture);
                effect.Parameters["normalTexture"].SetValue(material.NormalTexture);
                effect.Parameters["environmentTexture"].SetValue(material.EnvironmentTexture);
                effect.Parameters["diffuseColor"].SetValue(material.DiffuseColor);
                effect.Parameters["ambientColor"].SetValue(material.AmbientColor);
                effect.Parameters["specularColor"].SetValue(material.SpecularColor);
                effect.Parameters["specularPower"].SetValue(material.SpecularPower);
                effect.Parameters["envMapAmount"].SetValue(material.EnvMapAmount);

                device.VertexDeclaration = part.VertexDeclaration;
                // Stream 0 reads the instance's own vertex buffer at the part's offset and stride.
                device.Vertices[0].SetSource(meshInstance.VertexBuffer, part.StreamOffset, part.VertexStride);
                device.Indices = meshInstance.IndexBuffer;

                // Parameters set above are applied when the effect begins, so each instance gets
                // its own Begin and End.
                effect.Begin();
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // BaseVertex is added to every index, and PrimitiveCount triangles are drawn
                    // starting at StartIndex.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    pass.End();
                }
                effect.End();
            }
        }
    }
}
