// Stand-in for the XNA Framework 1.0 API (see README): loads assets from <exe folder>/<name>.xnb; textures, effects and fonts come back blank. Nothing is rasterised.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The asset file must exist. Texture2D, Texture3D, TextureCube, Effect and SpriteFont come
    /// back blank; a Model is built from a placeholder text of one part name per line; any other
    /// type is read with the ContentTypeReader for it. Assets are cached by name until Unload.
    /// </summary>
    public class ContentManager
    {
        private IServiceProvider serviceProvider;
        private Dictionary<string, object> loadedAssets = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        public T Load<T>(string assetName)
        {
            object asset;
            if (loadedAssets.TryGetValue(assetName, out asset))
            {
                return (T)asset;
            }

            string path = TitlePath.Resolve(assetName + ".xnb");
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Asset file not found: " + path);
            }

            asset = ReadAsset(typeof(T), assetName, path);
            loadedAssets.Add(assetName, asset);
            return (T)asset;
        }

        public void Unload()
        {
            loadedAssets.Clear();
        }

        private object ReadAsset(Type type, string assetName, string path)
        {
            if (type == typeof(Texture2D))
            {
                return new Texture2D(1, 1);
            }
            if (type == typeof(Texture3D))
            {
                return new Texture3D();
            }
            if (type == typeof(TextureCube))
            {
                return new TextureCube();
            }
            if (type == typeof(Effect))
            {
                return new Effect();
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(Model))
            {
                return BuildModel(File.ReadAllLines(path));
            }

            using (FileStream stream = File.OpenRead(path))
            {
                using (ContentReader reader = new ContentReader(this, stream, assetName))
                {
                    return reader.ReadObject(type);
                }
            }
        }

        /// <summary>
        /// Bone 0 is "root"; each part gets a bone named after it and, under that, a mesh bone
        /// named part + "_mesh" which is the parent bone of the part's one mesh.
        /// </summary>
        private static Model BuildModel(string[] lines)
        {
            List<ModelBone> bones = new List<ModelBone>();
            List<ModelMesh> meshes = new List<ModelMesh>();
            ModelBone root = new ModelBone("root", 0, null);
            bones.Add(root);

            foreach (string line in lines)
            {
                string part = line.Trim();
                if (part.Length == 0)
                {
                    continue;
                }
                ModelBone partBone = new ModelBone(part, bones.Count, root);
                bones.Add(partBone);
                ModelBone meshBone = new ModelBone(part + "_mesh", bones.Count, partBone);
                bones.Add(meshBone);

                VertexDeclaration declaration = new VertexDeclaration(null, new VertexElement[0]);
                ModelMeshPart meshPart = new ModelMeshPart(0, 0, 8, 0, 12, 12, declaration);
                ModelMesh mesh = new ModelMesh(part,
                                               meshBone,
                                               new BoundingSphere(Vector3.Zero, 1),
                                               new VertexBuffer(null, 0, ResourceUsage.None),
                                               new IndexBuffer(null, 0, ResourceUsage.None, IndexElementSize.SixteenBits),
                                               new ModelMeshPart[] { meshPart });
                meshes.Add(mesh);
            }

            return new Model(bones, meshes);
        }
    }
}
