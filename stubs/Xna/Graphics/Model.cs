// Stand-in for the XNA Framework 1.0 API (see README): models with bones, meshes and blank mesh parts. Nothing is rasterised.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        private ModelBoneCollection bones;
        private ModelMeshCollection meshes;

        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            this.bones = new ModelBoneCollection(bones);
            this.meshes = new ModelMeshCollection(meshes);
        }

        public ModelBoneCollection Bones
        {
            get { return bones; }
        }

        public ModelMeshCollection Meshes
        {
            get { return meshes; }
        }

        public ModelBone Root
        {
            get { return bones[0]; }
        }

        /// <summary>
        /// Each bone's transform composed with its parents' up to the root, indexed by bone index.
        /// </summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            foreach (ModelBone bone in bones)
            {
                Matrix absolute = bone.Transform;
                for (ModelBone parent = bone.Parent; parent != null; parent = parent.Parent)
                {
                    absolute = absolute * parent.Transform;
                }
                destinationBoneTransforms[bone.Index] = absolute;
            }
        }
    }

    public class ModelBone
    {
        private string name;
        private int index;
        private ModelBone parent;
        private Matrix transform = Matrix.Identity;

        internal ModelBone(string name, int index, ModelBone parent)
        {
            this.name = name;
            this.index = index;
            this.parent = parent;
        }

        public string Name
        {
            get { return name; }
        }

        public int Index
        {
            get { return index; }
        }

        public ModelBone Parent
        {
            get { return parent; }
        }

        public Matrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }
    }

    /// <summary>
    /// Unlike XNA's ModelMesh, this one has no Effects collection and no Draw method, so a mesh
    /// cannot be drawn through it.
    /// </summary>
    public class ModelMesh
    {
        private string name;
        private ModelBone parentBone;
        private BoundingSphere boundingSphere;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private ModelMeshPartCollection meshParts;

        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, IList<ModelMeshPart> meshParts)
        {
            this.name = name;
            this.parentBone = parentBone;
            this.boundingSphere = boundingSphere;
            this.vertexBuffer = vertexBuffer;
            this.indexBuffer = indexBuffer;
            this.meshParts = new ModelMeshPartCollection(meshParts);
        }

        public string Name
        {
            get { return name; }
        }

        public ModelBone ParentBone
        {
            get { return parentBone; }
        }

        public BoundingSphere BoundingSphere
        {
            get { return boundingSphere; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public IndexBuffer IndexBuffer
        {
            get { return indexBuffer; }
        }

        public ModelMeshPartCollection MeshParts
        {
            get { return meshParts; }
        }
    }

    /// <summary>
    /// XNA's ModelMeshPart also carries an Effect; this one holds only the draw ranges and vertex
    /// layout.
    /// </summary>
    public class ModelMeshPart
    {
        private int streamOffset;
        private int baseVertex;
        private int numVertices;
        private int startIndex;
        private int primitiveCount;
        private int vertexStride;
        private VertexDeclaration vertexDeclaration;

        internal ModelMeshPart(int streamOffset, int baseVertex, int numVertices, int startIndex, int primitiveCount, int vertexStride, VertexDeclaration vertexDeclaration)
        {
            this.streamOffset = streamOffset;
            this.baseVertex = baseVertex;
            this.numVertices = numVertices;
            this.startIndex = startIndex;
            this.primitiveCount = primitiveCount;
            this.vertexStride = vertexStride;
            this.vertexDeclaration = vertexDeclaration;
        }

        public int StreamOffset
        {
            get { return streamOffset; }
        }

        public int BaseVertex
        {
            get { return baseVertex; }
        }

        public int NumVertices
        {
            get { return numVertices; }
        }

        public int StartIndex
        {
            get { return startIndex; }
        }

        public int PrimitiveCount
        {
            get { return primitiveCount; }
        }

        public int VertexStride
        {
            get { return vertexStride; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
        }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> bones)
            : base(bones)
        {
        }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }
}
