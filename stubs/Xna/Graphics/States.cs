// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics BlendState, DepthStencilState, RasterizerState, SamplerState and the state collections); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Blend settings; they are kept, and nothing is drawn with them.
    /// </summary>
    public class BlendState
    {
        public static readonly BlendState Opaque = new BlendState(Blend.One, Blend.Zero);
        public static readonly BlendState AlphaBlend = new BlendState(Blend.One, Blend.InverseSourceAlpha);
        public static readonly BlendState Additive = new BlendState(Blend.SourceAlpha, Blend.One);

        /// <summary>
        /// Every setter here takes a new value at any time, while XNA throws once a state object
        /// has been bound to a device, and its static presets cannot be changed at all.
        /// </summary>
        public BlendState()
            : this(Blend.One, Blend.Zero)
        {
        }

        private BlendState(Blend source, Blend destination)
        {
            ColorSourceBlend = AlphaSourceBlend = source;
            ColorDestinationBlend = AlphaDestinationBlend = destination;
            ColorWriteChannels = ColorWriteChannels.All;
        }

        public Blend ColorSourceBlend { get; set; }

        public Blend ColorDestinationBlend { get; set; }

        public Blend AlphaSourceBlend { get; set; }

        public Blend AlphaDestinationBlend { get; set; }

        public ColorWriteChannels ColorWriteChannels { get; set; }
    }

    /// <summary>
    /// Depth and stencil settings; they are kept, and nothing is drawn with them.
    /// </summary>
    public class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState();
        public static readonly DepthStencilState DepthRead = new DepthStencilState { DepthBufferWriteEnable = false };
        public static readonly DepthStencilState None = new DepthStencilState { DepthBufferEnable = false, DepthBufferWriteEnable = false };

        public DepthStencilState()
        {
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            DepthBufferFunction = CompareFunction.LessEqual;
            StencilFunction = CompareFunction.Always;
            StencilPass = StencilOperation.Keep;
        }

        public bool DepthBufferEnable { get; set; }

        public bool DepthBufferWriteEnable { get; set; }

        public CompareFunction DepthBufferFunction { get; set; }

        public bool StencilEnable { get; set; }

        public CompareFunction StencilFunction { get; set; }

        public StencilOperation StencilPass { get; set; }

        public int ReferenceStencil { get; set; }
    }

    /// <summary>
    /// The culling presets the code binds.
    /// </summary>
    public class RasterizerState
    {
        /// <summary>
        /// These presets carry no settings and differ only as objects, where XNA's set CullMode to
        /// None, Clockwise and CounterClockwise.
        /// </summary>
        public static readonly RasterizerState CullNone = new RasterizerState();
        public static readonly RasterizerState CullClockwise = new RasterizerState();
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState();
    }

    /// <summary>
    /// The sampler presets the code binds.
    /// </summary>
    public class SamplerState
    {
        public static readonly SamplerState LinearClamp = new SamplerState();
        public static readonly SamplerState PointClamp = new SamplerState();
        public static readonly SamplerState PointWrap = new SamplerState();
    }

    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
        }

        public SamplerState this[int index]
        {
            get { return states[index]; }
            set { states[index] = value; }
        }
    }

    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        internal TextureCollection()
        {
        }

        public Texture this[int index]
        {
            // This collection can only be written here, while XNA's TextureCollection also reads
            // textures back.
            set { textures[index] = value; }
        }
    }
}
