// Stand-in for the XNA Framework 1.0 API (see README): graphics enumerations. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    public enum CullMode
    {
        None,
        CullClockwiseFace,
        CullCounterClockwiseFace
    }

    public enum FillMode
    {
        Point,
        WireFrame,
        Solid
    }

    public enum Blend
    {
        Zero,
        One,
        SourceColor,
        InverseSourceColor,
        SourceAlpha,
        InverseSourceAlpha,
        DestinationAlpha,
        InverseDestinationAlpha,
        DestinationColor,
        InverseDestinationColor,
        SourceAlphaSaturation,
        BlendFactor,
        InverseBlendFactor
    }

    public enum BlendFunction
    {
        Add,
        Subtract,
        ReverseSubtract,
        Min,
        Max
    }

    public enum PrimitiveType
    {
        PointList,
        LineList,
        LineStrip,
        TriangleList,
        TriangleStrip,
        TriangleFan
    }

    [Flags]
    public enum ResourceUsage
    {
        None = 0,
        AutoGenerateMipMap = 1,
        Dynamic = 2,
        Points = 4,
        WriteOnly = 8,
        SoftwareProcessing = 16
    }

    public enum ResourceManagementMode
    {
        Automatic,
        Manual
    }

    public enum IndexElementSize
    {
        SixteenBits,
        ThirtyTwoBits
    }

    public enum SetDataOptions
    {
        None,
        Discard,
        NoOverwrite
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        Texture,
        BackToFront,
        FrontToBack
    }

    public enum SaveStateMode
    {
        None,
        SaveState
    }

    /// <summary>
    /// Only some of XNA's surface formats are listed here.
    /// </summary>
    public enum SurfaceFormat
    {
        Unknown,
        Color,
        Bgr32,
        Bgra5551,
        Bgr565,
        Alpha8,
        Single,
        HalfVector4,
        Vector4
    }

    public enum MultiSampleType
    {
        None,
        NonMaskable,
        TwoSamples,
        FourSamples,
        EightSamples
    }

    /// <summary>
    /// Only some of XNA's vertex element formats are listed here.
    /// </summary>
    public enum VertexElementFormat
    {
        Single,
        Vector2,
        Vector3,
        Vector4,
        Color,
        Byte4,
        Short2,
        Short4,
        HalfVector2,
        HalfVector4,
        Unused
    }

    public enum VertexElementMethod
    {
        Default,
        PartialU,
        PartialV,
        CrossUV,
        UV,
        LookUp,
        LookUpPresampled
    }

    public enum VertexElementUsage
    {
        Position,
        BlendWeight,
        BlendIndices,
        Normal,
        PointSize,
        TextureCoordinate,
        Tangent,
        Binormal,
        TessellateFactor,
        Color,
        Fog,
        Depth,
        Sample
    }
}
