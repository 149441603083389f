// Stand-in for XNA 4.0 (the enums of Microsoft.Xna.Framework.Graphics); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum GraphicsDeviceStatus
    {
        Normal,
        Lost,
        NotReset
    }

    public enum GraphicsProfile
    {
        HiDef
    }

    public enum SurfaceFormat
    {
        Color,
        Single,
        HalfSingle,
        HalfVector2,
        HalfVector4,
        HdrBlendable,
        Rgba64,
        Alpha8,
        Vector2,
        Vector4
    }

    public enum DepthFormat
    {
        None,
        Depth16,
        Depth24,
        Depth24Stencil8
    }

    public enum RenderTargetUsage
    {
        PreserveContents,
        PlatformContents
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    public enum PrimitiveType
    {
        TriangleList
    }

    public enum BufferUsage
    {
        WriteOnly
    }

    public enum SetDataOptions
    {
        Discard
    }

    public enum IndexElementSize
    {
        SixteenBits,
        ThirtyTwoBits
    }

    public enum Blend
    {
        One,
        Zero,
        SourceColor,
        SourceAlpha,
        InverseSourceAlpha,
        DestinationAlpha
    }

    [Flags]
    public enum ColorWriteChannels
    {
        /// <summary>
        /// XNA also defines the Red, Green, Blue and Alpha flags (1, 2, 4, 8) that make up All;
        /// this stub has only None and All.
        /// </summary>
        None = 0,
        All = 15
    }

    public enum CompareFunction
    {
        Always,
        Equal,
        LessEqual
    }

    public enum StencilOperation
    {
        Keep,
        Replace
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        BackToFront
    }

    [Flags]
    public enum SpriteEffects
    {
        /// <summary>
        /// XNA also has FlipHorizontally and FlipVertically; this stub defines only None.
        /// </summary>
        None = 0
    }

    public enum VertexElementFormat
    {
        Single,
        Vector2,
        Vector3,
        Vector4,
        Short2,
        HalfVector4
    }

    public enum VertexElementUsage
    {
        Position,
        Color,
        TextureCoordinate,
        Normal,
        Binormal,
        Tangent
    }
}
