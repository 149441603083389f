/*
 * Builds blurred variance shadow maps for spot lights and manages the GPU and CPU buffers they
 * need. CreateSpotShadowMap draws every scene entity into a pooled render target using the Shadow
 * effect and the light's view-projection, then blurs that target in place. Next it either copies
 * the result level by level into a pooled texture, when mips is on, or hands out the render
 * target's own texture. DestroyShadowMap returns the map to whichever pool it came from. A null
 * render target or texture from a pool yields the default texture instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace ProjectFluid
{
    public class ShadowMapper
    {
        RenderTargetPool rtPool;
        TexturePool texPool;
        ScratchRenderTargetPool scratchRtPool;

        /// <summary>
        /// CPU readback buffers keyed by square side length, kept until DisposeScratchRAMBuffers is
        /// called.
        /// </summary>
        private Dictionary<int, Vector2[]> scratchBuffers= new Dictionary<int, Vector2[]>();
        readonly bool mips = false;
        /// <summary>
        /// These initial values are overwritten in the constructor, whose defaults are mips off and
        /// HalfVector2.
        /// </summary>
        readonly SurfaceFormat format = SurfaceFormat.Vector2;

        readonly Effect ShadowMapFX;
        readonly Renderer Renderer;
        readonly GraphicsDevice GraphicsDevice;
        readonly EffectManager EffectManager;
        

        /// <summary>
        /// All three pools are created with the same mips flag and format, so the textures and
        /// render targets they hand out share one layout.
        /// </summary>
        public ShadowMapper( Renderer _Renderer, bool _mips = false, SurfaceFormat _format = SurfaceFormat.HalfVector2)
        {
            Renderer = _Renderer;
            GraphicsDevice = Renderer.GraphicsDevice;
            EffectManager = Renderer.EffectManager;
            ShadowMapFX = EffectManager.Get( "Shadow" );

            mips = _mips;
            format = _format;
            rtPool = new RenderTargetPool( GraphicsDevice, mips, format );
            texPool = new TexturePool( GraphicsDevice, mips, format );
            scratchRtPool = new ScratchRenderTargetPool( GraphicsDevice, mips, format );

        }

        /// <summary>
        /// Creates a render target for drawing the shadow map into.
        /// </summary>
        private RenderTarget2D GetPersistentRT( int ShadowMapResLog2 )
        {
            GraphicsDevice graphicsDevice = GraphicsDevice;

            // Each side is 2^ShadowMapResLog2, so 10 gives 1024 x 1024.
            return new RenderTarget2D( graphicsDevice, 1 << ShadowMapResLog2, 1 << ShadowMapResLog2, mips, format, DepthFormat.Depth16 );
        }

        /// <summary>
        /// Shadow map blurring requires scratch RAM pretty much equal to the largest possible shadow map size,
        /// so we'll just cache one big enough to avoid any allocations.
        /// </summary>
        private Vector2[] GetScratchBuffer( int Width, int Height )
        {
            // The cache is keyed by width alone, so only square sizes are allowed.
            Debug.Assert( Width == Height );

            int ShadowMapBufferSize = Width;
            Vector2[] Buffer;
            if ( !scratchBuffers.TryGetValue( ShadowMapBufferSize, out Buffer ) )
            {
                // A side of 512 allocates 512 * 512 = 262,144 Vector2 entries once; later calls
                // for 512 reuse the same array.
                Buffer = new Vector2[Width * Height];
                scratchBuffers[ShadowMapBufferSize] = Buffer;
            }
            return Buffer;
        }

        public void DisposeScratchRAMBuffers()
        {
            // Drops every cached array; the next request of any size allocates again.
            scratchBuffers.Clear();
        }

        public void DestroyShadowMap( ref Texture2D tex )
        {
            // The two branches mirror CreateSpotShadowMap: the mips path produces pooled textures,
            // and the other path produces a render target's texture, which goes back together with
            // that render target.
            if ( texPool.IsPooledTexture( tex ) )
            {
                texPool.ReturnPooledTexture( tex );
            }
            else
            {
                var rt = rtPool.GetRTForTexture( tex );
                Debug.Assert( rt != null );
                rtPool.ReturnPooledRT( rt );
            }
            // The caller's reference is cleared so the returned map is not used again through it.
            tex = null;
        }
        
        public void CreateSpotShadowMap( ref Texture2D ShadowMap, ref Matrix lightViewProjection, int ShadowMapResLog2)
        {
            GraphicsDevice graphicsDevice = GraphicsDevice;

            // High quality raises the resolution by one step, up to log2 13: 11 becomes 12 (2048
            // to 4096), 12 becomes 13, and 13 stays 13.
            if ( GameManager.PcQualityLevel >= 4 && ShadowMapResLog2 < 13 )
            {
                ShadowMapResLog2++;
            }

            // With mips, the map is drawn into a scratch render target at index 0 and later copied
            // out. Without mips, a render target is lent from the pool and its texture becomes the
            // map.
            RenderTarget2D rt = mips ? scratchRtPool.GetScratchRT( ShadowMapResLog2, 0) : rtPool.LendPooledRT( ShadowMapResLog2 );

            if ( rt == null)
            {
                // On failure, ShadowMap is replaced by the default texture, dropping any earlier
                // value held in the caller's reference.
                ShadowMap = GameManager.TextureManager.GetDefaultTexture<Texture2D>();
                return;
            }

            FluidScene scene = GameManager.Scene;
            List<Entity> sceneEntities = scene.AllSceneEntities;

            EffectParameters.SetupStandardEffectParameters_NoWorld( ShadowMapFX );
            // LVP is set once and shared by every entity drawn below.
            ShadowMapFX.Parameters["LVP"].SetValue( lightViewProjection );

            //First, draw into the VSM level 0 texture (full res)


            graphicsDevice.SetRenderTarget(rt);
            // Colour and depth are both cleared here, so no old contents remain.
            graphicsDevice.Clear( ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1, 0 );

            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.BlendState = BlendState.Opaque;
            // No culling, so both faces of each occluder write depth.
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            foreach ( Entity e in sceneEntities )
            {
                // Every scene entity gets the call; each one decides what it draws with the shared
                // effect.
                e.DrawToShadowMap( ref lightViewProjection, ShadowMapFX );
            }
            graphicsDevice.SetRenderTarget( null );

            //Second, blur the solid occluder VSM to produce a soft shadow map
            RenderTarget2D blurScratch = scratchRtPool.GetScratchRT( ShadowMapResLog2, mips ? 1 : 0 );
            if ( blurScratch == null )
            {
                ShadowMap = GameManager.TextureManager.GetDefaultTexture<Texture2D>();
                return;
            }

            // blurScratch asks for index 1 in the mips case, because index 0 of the same size
            // already supplied rt. The blur runs in place on rt with the arguments 1.0 and 3.
            Renderer.ComputeInPlaceBlur_Slow_Times( rt, 1.0f, 3, blurScratch );

            graphicsDevice.SetRenderTarget( null );
            //Third, copy the mapped render target into our persistent ShadowMap texture
            if ( mips )
            {
                CopyToTexture( ref ShadowMap, rt );
            }
            else
            {
                // Without mips no copy is made: the map is the texture belonging to the lent
                // render target, which DestroyShadowMap later returns.
                ShadowMap = rtPool.GetTextureForRT( rt );
                if ( ShadowMap == null )
                {
                    ShadowMap = GameManager.TextureManager.GetDefaultTexture<Texture2D>();
                    return;
                }
            }

            GameManager.Logger.LogInformation( "Generating VSM: " + ShadowMap.Width + "x" + ShadowMap.Height, 3 );
        }
        
        public void DrawPointShadowMap( ref Texture2D ShadowMapFront, ref Texture2D ShadowMapBack, ref Matrix lightViewProjection, int ShadowMapResLog2, bool mips = true)
        {
            Debug.Assert( false );
        }

        private void CopyToTexture(ref Texture2D ShadowMap, RenderTarget2D rt)
        {
            Debug.Assert( rt.Width == rt.Height );

            if ( ShadowMap == null )
            {
                // A pooled texture is lent only when the caller has none; an existing one is
                // written over.
                ShadowMap = texPool.LendPooledTexture( rt.Width, rt.Height );
            }

            for ( int i = 0; i < rt.LevelCount; i++ )
            {
                // The RT will have mipmaps, but the texture will only have been initialized with base resolution
                int width = (int)Math.Max( ( rt.Width / Math.Pow( 2, i ) ), 1 );
                // Each level halves the base size, with a floor of 1: a 1024 target gives 128 at
                // level 3 and 1 at level 10.
                int height = (int)Math.Max( ( rt.Height / Math.Pow( 2, i ) ), 1 );

                // HalfVector2 levels use a fresh array per level; other formats are read through
                // the cached Vector2 scratch buffer for that size.
                if ( format == SurfaceFormat.HalfVector2 )
                {
                    HalfVector2[] HalfBuffer = new HalfVector2[width * height];
                    rt.GetData<HalfVector2>( i, null, HalfBuffer, 0, HalfBuffer.Length );
                    ShadowMap.SetData<HalfVector2>( i, null, HalfBuffer, 0, HalfBuffer.Length );
                    continue;
                }

                Vector2[] ShadowMapBuffer = GetScratchBuffer( width, height );
                rt.GetData<Vector2>( i, null, ShadowMapBuffer, 0, ShadowMapBuffer.Length );
                ShadowMap.SetData<Vector2>( i, null, ShadowMapBuffer, 0, ShadowMapBuffer.Length );
            }
        }
    }
}
