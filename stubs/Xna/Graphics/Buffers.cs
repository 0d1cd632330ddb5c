// Stand-in for the XNA Framework 1.0 API (see README): vertex and index buffers and vertex formats; data is not kept. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : IDisposable
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage)
        {
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode)
            : this(graphicsDevice, sizeInBytes, usage)
        {
        }

        /// <summary>
        /// The array is ignored in this stub, while XNA copies it into the vertex buffer, so data
        /// set here cannot be read back.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
        }

        public void Dispose()
        {
        }
    }

    public class IndexBuffer : IDisposable
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, IndexElementSize elementSize)
        {
        }

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, ResourceUsage usage, ResourceManagementMode resourceManagementMode, IndexElementSize elementSize)
            : this(graphicsDevice, sizeInBytes, usage, elementSize)
        {
        }

        /// <summary>
        /// Index data is ignored here as well; XNA stores it in the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
        }

        public void Dispose()
        {
        }
    }

    public class VertexDeclaration : IDisposable
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
        }

        public void Dispose()
        {
        }
    }

    public struct VertexElement
    {
        public short Stream;
        public short Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public const int SizeInBytes = 16;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }
}
