// Stand-in for the XNA Framework 1.0 API (see README): reads asset files and dispatches to content type readers. Nothing is rasterised.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// A List is an Int32 count then its items; Vector3 is three singles; Plane is the normal's
    /// three singles then D; int, float, bool and string are read as by BinaryReader; any other type
    /// is read by its ContentTypeReader.
    /// </summary>
    public sealed class ContentReader : BinaryReader
    {
        private ContentManager contentManager;
        private string assetName;

        internal ContentReader(ContentManager contentManager, Stream input, string assetName)
            : base(input)
        {
            this.contentManager = contentManager;
            this.assetName = assetName;
        }

        public ContentManager ContentManager
        {
            get { return contentManager; }
        }

        public string AssetName
        {
            get { return assetName; }
        }

        public T ReadObject<T>()
        {
            return (T)ReadObject(typeof(T));
        }

        /// <summary>
        /// The reader is chosen from the requested type alone. An XNB file read by XNA starts with
        /// a header and a list of type readers, and each object is preceded by a reader index. None
        /// of these is read in this stub.
        /// </summary>
        internal object ReadObject(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type itemType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                int count = ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(ReadObject(itemType));
                }
                return list;
            }
            if (type == typeof(Vector3))
            {
                return ReadVector3();
            }
            if (type == typeof(Plane))
            {
                Vector3 normal = ReadVector3();
                float d = ReadSingle();
                return new Plane(normal, d);
            }
            if (type == typeof(int))
            {
                return ReadInt32();
            }
            if (type == typeof(float))
            {
                return ReadSingle();
            }
            if (type == typeof(bool))
            {
                return ReadBoolean();
            }
            if (type == typeof(string))
            {
                return ReadString();
            }
            return ContentTypeReader.Find(type).ReadBoxed(this);
        }

        private Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }
    }

    public abstract class ContentTypeReader
    {
        private static Dictionary<Type, ContentTypeReader> readers = new Dictionary<Type, ContentTypeReader>();

        internal abstract object ReadBoxed(ContentReader input);

        /// <summary>
        /// Finds a non-abstract subclass of ContentTypeReader&lt;T&gt; for the type, looking in the
        /// type's own assembly first and then in every loaded assembly.
        /// </summary>
        internal static ContentTypeReader Find(Type targetType)
        {
            ContentTypeReader reader;
            if (readers.TryGetValue(targetType, out reader))
            {
                return reader;
            }

            // This stub finds a reader by searching assemblies for a subclass of
            // ContentTypeReader<T> and caches the first one found. XNA instead uses the readers
            // named in the asset's header.
            Type readerBase = typeof(ContentTypeReader<>).MakeGenericType(targetType);
            List<Assembly> assemblies = new List<Assembly>();
            assemblies.Add(targetType.Assembly);
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type candidate in LoadableTypes(assembly))
                {
                    if (candidate != null && !candidate.IsAbstract && readerBase.IsAssignableFrom(candidate))
                    {
                        reader = (ContentTypeReader)Activator.CreateInstance(candidate, true);
                        readers[targetType] = reader;
                        return reader;
                    }
                }
            }
            throw new ContentLoadException("No ContentTypeReader found for " + targetType.FullName);
        }

        private static Type[] LoadableTypes(Assembly assembly)
        {
            if (assembly.IsDynamic)
            {
                return new Type[0];
            }
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader()
        {
        }

        protected internal abstract T Read(ContentReader input, T existingInstance);

        internal override object ReadBoxed(ContentReader input)
        {
            return Read(input, default(T));
        }
    }
}
