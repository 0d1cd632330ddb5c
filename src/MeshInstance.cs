/*
 * Pairs one model mesh part and its vertex and index buffers with a per-instance world transform
 * and material, so one piece of geometry can be placed with its own matrix and material. The
 * buffers and mesh part are fixed at construction, while the matrix and material can be replaced
 * at any time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace JetOut
{
    public class MeshInstance
    {
        private Matrix worldMatrix;
        private Material material;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
		private ModelMeshPart meshPart;

        /// <summary>
        /// Arguments are stored as given, with no null check.
        /// </summary>
        public MeshInstance(VertexBuffer vb, IndexBuffer ib, ModelMeshPart meshPart)
        {
            vertexBuffer = vb;
            indexBuffer = ib;
			this.meshPart = meshPart;
        }

        public Material Material
        {
            get { return material; }
            set { material = value; }
        }

        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
            set { worldMatrix = value; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public IndexBuffer IndexBuffer
        {
            get { return indexBuffer; }
        }

        public ModelMeshPart MeshPart
        {
            get { return meshPart; }
        }


	}
}
