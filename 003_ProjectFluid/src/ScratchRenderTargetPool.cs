/*
 * Caches square render targets by size and slot number, so repeated scratch requests reuse one
 * surface instead of allocating a new one. GetScratchRT creates a target on the first request and
 * returns the cached target afterwards. Every target stays owned by the pool until
 * DisposeScratchRTs disposes and forgets them all.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class ScratchRenderTargetPool
    {
        public const int MAX_TEXTURE_RES = 200;
        public const int MAX_ATTEMPTS = 4;

        readonly GraphicsDevice GraphicsDevice;
        readonly bool mips;
        readonly SurfaceFormat format;

        /// <summary>
        /// The key is Log2TextureSize + number * MAX_TEXTURE_RES. The assert keeps the size below
        /// the multiplier, so distinct non-negative (size, number) pairs map to distinct keys.
        /// </summary>
        Dictionary<int, RenderTarget2D> scratchRTs = new Dictionary<int, RenderTarget2D>();

        public ScratchRenderTargetPool(GraphicsDevice gd, bool _mips, SurfaceFormat fmt)
        {
            GraphicsDevice = gd;
            mips = _mips;
            format = fmt;
        }

        public RenderTarget2D GetScratchRT(int Log2TextureSize, int number = 0)
        {
            GraphicsDevice device = GraphicsDevice;

            System.Diagnostics.Debug.Assert(Log2TextureSize < MAX_TEXTURE_RES);
            // Example: Log2TextureSize 8 with number 1 gives key 208 and a 256x256 target; every
            // caller asking for the same pair receives the same object.
            int kind = Log2TextureSize + number * MAX_TEXTURE_RES;
            RenderTarget2D tex;

            if (!scratchRTs.TryGetValue(kind, out tex))
            {
                // Creation is tried up to MAX_ATTEMPTS times, and each exception is logged. If all
                // attempts fail, null is returned and nothing is cached, so a later call tries
                // again.
                for (int i = 0; i < MAX_ATTEMPTS; i++)
                {
                    try
                    {
                        tex = new RenderTarget2D(device, 1 << Log2TextureSize, 1 << Log2TextureSize, mips, format, DepthFormat.Depth16);
                    }
                    catch (Exception ex)
                    {
                        GameManager.Logger.LogInformation("GetScratchRT: [create-new] :" + ex.ToString() + " " + FormatPoolInfo());
                        continue;
                    }
                    break;
                }
                if (tex == null)
                    return null;

                scratchRTs[kind] = tex;
                GameManager.Logger.LogInformation("GetScratchRT: [create-new] " + FormatTexInfo(tex) + " " + FormatPoolInfo());            
            }
            else
            {
                GameManager.Logger.LogInformation("GetScratchRT: [reuse] " + FormatTexInfo(tex) + " " + FormatPoolInfo());            
            }

            return tex;
        }

        public void DisposeScratchRTs()
        {
            foreach (var pair in scratchRTs)
                pair.Value.Dispose();
            scratchRTs.Clear();
            GameManager.Logger.LogInformation("DisposeScratchRTs");
        }

        private static string FormatTexInfo(RenderTarget2D tex)
        {
            return tex.Width + "x" + tex.Height + " @ " + tex.Format;
        }

        private string FormatPoolInfo()
        {
            return "; pooled RTs: " + scratchRTs.Count;
        }
    }
}
