// Stand-in for the XNA Framework 1.0 API (see README): blank textures and render targets. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Texture2D : Texture
    {
        private int width;
        private int height;

        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// The texture is blank: the array is filled with default values.
        /// </summary>
        public void GetData<T>(T[] data) where T : struct
        {
            Array.Clear(data, 0, data.Length);
        }
    }

    public class Texture3D : Texture
    {
        internal Texture3D()
        {
        }
    }

    public class TextureCube : Texture
    {
        internal TextureCube()
        {
        }
    }

    public class ResolveTexture2D : Texture2D
    {
        /// <summary>
        /// The device, level count and format are ignored; only the size is kept.
        /// </summary>
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(width, height)
        {
        }
    }

    public class RenderTarget2D : IDisposable
    {
        private int width;
        private int height;
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            this.width = width;
            this.height = height;
            texture = new Texture2D(width, height);
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, MultiSampleType multiSampleType, int multiSampleQuality)
            : this(graphicsDevice, width, height, numberLevels, format)
        {
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// This returns the blank texture made in the constructor, while XNA gives what was
        /// rendered into the target.
        /// </summary>
        public Texture2D GetTexture()
        {
            return texture;
        }

        public void Dispose()
        {
        }
    }
}
