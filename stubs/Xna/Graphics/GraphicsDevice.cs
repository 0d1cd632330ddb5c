// Stand-in for the XNA Framework 1.0 API (see README): the graphics device, which keeps its state and counts what is drawn. Nothing is rasterised.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Counts the primitives of the current frame by kind (points, lines, triangles) and records
    /// the texts drawn with SpriteBatch.DrawString; the game host resets both at each frame start.
    /// </summary>
    public class GraphicsDevice : IDisposable
    {
        private PresentationParameters presentationParameters = new PresentationParameters();
        private RenderState renderState = new RenderState();
        private Viewport viewport;
        private RenderTarget2D[] renderTargets = new RenderTarget2D[4];
        private VertexStreamCollection vertices = new VertexStreamCollection();
        private TextureCollection textures = new TextureCollection();
        private ClipPlaneCollection clipPlanes = new ClipPlaneCollection();
        private IndexBuffer indices;
        private VertexDeclaration vertexDeclaration;

        internal int PointsDrawn;
        internal int LinesDrawn;
        internal int TrianglesDrawn;
        internal List<string> DrawnTexts = new List<string>();

        internal GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            ResizeBackBuffer(backBufferWidth, backBufferHeight);
        }

        public PresentationParameters PresentationParameters
        {
            get { return presentationParameters; }
        }

        public RenderState RenderState
        {
            get { return renderState; }
        }

        public Viewport Viewport
        {
            get { return viewport; }
            set { viewport = value; }
        }

        public VertexStreamCollection Vertices
        {
            get { return vertices; }
        }

        public TextureCollection Textures
        {
            get { return textures; }
        }

        public ClipPlaneCollection ClipPlanes
        {
            get { return clipPlanes; }
        }

        public IndexBuffer Indices
        {
            get { return indices; }
            set { indices = value; }
        }

        public VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
            set { vertexDeclaration = value; }
        }

        /// <summary>
        /// Clearing does nothing in this stub; XNA fills the chosen buffers with the given color,
        /// depth and stencil.
        /// </summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void Clear(Color color)
        {
        }

        /// <summary>
        /// Setting target 0 sets the viewport to the target's size; null restores the back buffer's.
        /// </summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            renderTargets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex != 0)
            {
                return;
            }
            if (renderTarget != null)
            {
                viewport = FullViewport(renderTarget.Width, renderTarget.Height);
            }
            else
            {
                viewport = FullViewport(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            }
        }

        public void ResolveRenderTarget(int renderTargetIndex)
        {
        }

        /// <summary>
        /// Nothing is copied here, so the resolve texture stays blank; XNA copies the back buffer
        /// into it.
        /// </summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }

        /// <summary>
        /// Only the kind and count of primitives are used: nothing is drawn, and the other
        /// arguments and the device's streams, indices and declaration are not read, where XNA
        /// renders from them.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            CountPrimitives(primitiveType, primitiveCount);
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            CountPrimitives(primitiveType, primitiveCount);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            CountPrimitives(primitiveType, primitiveCount);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            CountPrimitives(primitiveType, primitiveCount);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            CountPrimitives(primitiveType, primitiveCount);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The count passed in is added as given, not derived from vertices: a TriangleStrip drawn
        /// with count 3 adds 3 to TrianglesDrawn, and strips and fans fall to the default case with
        /// lists.
        /// </summary>
        internal void CountPrimitives(PrimitiveType primitiveType, int primitiveCount)
        {
            switch (primitiveType)
            {
                case PrimitiveType.PointList:
                    PointsDrawn += primitiveCount;
                    break;
                case PrimitiveType.LineList:
                case PrimitiveType.LineStrip:
                    LinesDrawn += primitiveCount;
                    break;
                default:
                    TrianglesDrawn += primitiveCount;
                    break;
            }
        }

        internal void ResetFrameStatistics()
        {
            PointsDrawn = 0;
            LinesDrawn = 0;
            TrianglesDrawn = 0;
            DrawnTexts.Clear();
        }

        /// <summary>
        /// Resizes the back buffer and presentation parameters; the viewport follows unless a
        /// render target is set.
        /// </summary>
        internal void ResizeBackBuffer(int width, int height)
        {
            presentationParameters.BackBufferWidth = width;
            presentationParameters.BackBufferHeight = height;
            if (renderTargets[0] == null)
            {
                viewport = FullViewport(width, height);
            }
        }

        private static Viewport FullViewport(int width, int height)
        {
            Viewport full = new Viewport();
            full.Width = width;
            full.Height = height;
            full.MinDepth = 0;
            full.MaxDepth = 1;
            return full;
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; } = SurfaceFormat.Color;
        public MultiSampleType MultiSampleType { get; set; } = MultiSampleType.None;
        public int MultiSampleQuality { get; set; }
    }

    public class RenderState
    {
        public bool DepthBufferEnable { get; set; } = true;
        public bool DepthBufferWriteEnable { get; set; } = true;
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public FillMode FillMode { get; set; } = FillMode.Solid;
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public BlendFunction BlendFunction { get; set; } = BlendFunction.Add;
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
    }

    public class VertexStream
    {
        private VertexBuffer vertexBuffer;
        private int offsetInBytes;
        private int vertexStride;

        internal VertexStream()
        {
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public int OffsetInBytes
        {
            get { return offsetInBytes; }
        }

        public int VertexStride
        {
            get { return vertexStride; }
        }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            this.vertexBuffer = vertexBuffer;
            this.offsetInBytes = offsetInBytes;
            this.vertexStride = vertexStride;
        }
    }

    public class VertexStreamCollection
    {
        private VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < streams.Length; i++)
            {
                streams[i] = new VertexStream();
            }
        }

        public VertexStream this[int index]
        {
            get { return streams[index]; }
        }
    }

    public class TextureCollection
    {
        private Texture[] textures = new Texture[16];

        internal TextureCollection()
        {
        }

        public Texture this[int index]
        {
            get { return textures[index]; }
            set { textures[index] = value; }
        }
    }

    public class ClipPlane
    {
        internal ClipPlane()
        {
        }

        public Plane Plane { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class ClipPlaneCollection
    {
        private ClipPlane[] planes = new ClipPlane[32];

        internal ClipPlaneCollection()
        {
            for (int i = 0; i < planes.Length; i++)
            {
                planes[i] = new ClipPlane();
            }
        }

        public ClipPlane this[int index]
        {
            get { return planes[index]; }
        }
    }
}
