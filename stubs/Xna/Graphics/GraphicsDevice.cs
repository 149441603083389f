// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.GraphicsDevice); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A device that keeps its settings and states and draws nothing. It is never lost, and its
    /// viewport follows the back buffer and the bound render target as on a real device.
    /// </summary>
    public class GraphicsDevice
    {
        private PresentationParameters presentationParameters;

        internal GraphicsDevice(GraphicsAdapter adapter, PresentationParameters presentationParameters)
        {
            Adapter = adapter;
            this.presentationParameters = presentationParameters;
            // All slots of both sampler collections start null here, whereas XNA starts each
            // pixel-shader sampler at SamplerState.LinearWrap.
            SamplerStates = new SamplerStateCollection();
            VertexSamplerStates = new SamplerStateCollection();
            Textures = new TextureCollection();
            VertexTextures = new TextureCollection();
            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;
            RasterizerState = RasterizerState.CullCounterClockwise;
            Viewport = BackBufferViewport();
        }

        /// <summary>
        /// Never raised: the device is never lost.
        /// </summary>
        public event EventHandler<EventArgs> DeviceLost
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> DeviceReset;

        public GraphicsAdapter Adapter { get; private set; }

        public DisplayMode DisplayMode
        {
            get { return Adapter.CurrentDisplayMode; }
        }

        public GraphicsDeviceStatus GraphicsDeviceStatus
        {
            get { return GraphicsDeviceStatus.Normal; }
        }

        public PresentationParameters PresentationParameters
        {
            get { return presentationParameters; }
        }

        public Viewport Viewport { get; set; }

        public BlendState BlendState { get; set; }

        public DepthStencilState DepthStencilState { get; set; }

        public RasterizerState RasterizerState { get; set; }

        public int ReferenceStencil { get; set; }

        public IndexBuffer Indices { get; set; }

        public SamplerStateCollection SamplerStates { get; private set; }

        public SamplerStateCollection VertexSamplerStates { get; private set; }

        public TextureCollection Textures { get; private set; }

        public TextureCollection VertexTextures { get; private set; }

        /// <summary>
        /// Takes the new back-buffer settings, fits the viewport to them and tells DeviceReset.
        /// </summary>
        public void Reset(PresentationParameters presentationParameters)
        {
            this.presentationParameters = presentationParameters;
            Viewport = BackBufferViewport();
            // Only DeviceReset is raised here; XNA also raises DeviceResetting before the reset,
            // and this stub declares no such event.
            if (DeviceReset != null)
                DeviceReset(this, EventArgs.Empty);
        }

        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            Viewport = renderTarget == null ? BackBufferViewport() : new Viewport(0, 0, renderTarget.Width, renderTarget.Height);
        }

        public void SetRenderTargets(params RenderTargetBinding[] renderTargets)
        {
            SetRenderTarget(renderTargets == null || renderTargets.Length == 0 ? null : (RenderTarget2D)renderTargets[0].RenderTarget);
        }

        public void SetVertexBuffer(VertexBuffer vertexBuffer)
        {
        }

        public void SetVertexBuffers(params VertexBufferBinding[] vertexBuffers)
        {
        }

        public void Clear(Color color)
        {
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        /// <summary>
        /// The draw calls make no checks. XNA throws InvalidOperationException when a draw is made
        /// without a valid vertex buffer, or an index buffer for indexed drawing, while every call
        /// here just returns.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices,
            int startIndex, int primitiveCount)
        {
        }

        public void DrawInstancedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices,
            int startIndex, int primitiveCount, int instanceCount)
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            int[] indexData, int indexOffset, int primitiveCount) where T : struct, IVertexType
        {
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            short[] indexData, int indexOffset, int primitiveCount) where T : struct, IVertexType
        {
        }

        /// <summary>
        /// Nothing is drawn, so the back buffer reads back blank.
        /// </summary>
        public void GetBackBufferData<T>(T[] data) where T : struct
        {
            Array.Clear(data, 0, data.Length);
        }

        private Viewport BackBufferViewport()
        {
            return new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }
    }
}
