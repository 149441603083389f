/*
 * Keeps reusable square render targets grouped by width. It lends a free target when one is
 * available and otherwise creates a new one, with up to MAX_ATTEMPTS tries. A lent target stays
 * marked busy in pooledRTsFree until ReturnPooledRT marks it free again, and no target is ever
 * removed from the pool. GetTextureForRT records a texture-to-target mapping that GetRTForTexture
 * later looks up. Each lend and return is logged with the current pool counts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Pooled render targets (of power of two dimensions, i.e. 2^i by 2^i)
    /// </summary>
    public class RenderTargetPool
    {
        /// <summary>
        /// Number of tries for creating a target or getting its texture before giving up and
        /// returning null.
        /// </summary>
        public const int MAX_ATTEMPTS = 4;
        private readonly GraphicsDevice GraphicsDevice;
        private readonly bool mips;
        private readonly SurfaceFormat format;

        /// <summary>
        /// Pooled render targets (idx is the Width/Height) (inv: all RTs are square)
        /// </summary>
        private Dictionary<int, List<RenderTarget2D>> pooledRTs = new Dictionary<int, List<RenderTarget2D>>();
        /// <summary>
        /// Pooled render targets (true means free)
        /// </summary>
        private Dictionary<RenderTarget2D, bool> pooledRTsFree = new Dictionary<RenderTarget2D, bool>();

        /// <summary>
        /// Filled only by GetTextureForRT, so a texture handed out there can be traced back to its
        /// pooled target.
        /// </summary>
        private Dictionary<Texture2D, RenderTarget2D> rtByTex = new Dictionary<Texture2D, RenderTarget2D>();

        public RenderTargetPool(GraphicsDevice gd, bool _mips, SurfaceFormat fmt)
		{
            GraphicsDevice = gd;
            mips = _mips;
            format = fmt;
		}

        /// <summary>
        /// True for any target this pool has created, whether it is currently lent or free.
        /// </summary>
        public bool IsPooledRT(RenderTarget2D rt)
        {
            return pooledRTsFree.ContainsKey(rt);
        }
        /// <summary>
        /// Returns a pooled texture of the size 2^L by 2^L (Log2Size = L), (can allocate a new one if none are free, fails (returns null) if the new allocation fails)
        /// </summary>
        public RenderTarget2D LendPooledRT(int Log2Size)
        {
            // Turns the exponent into a side length; for example, Log2Size 3 lends an 8x8 target.
            return LendPooledRT(1 << Log2Size, 1 << Log2Size);
        }

        public RenderTarget2D GetRTForTexture(Texture2D tex)
        {
            RenderTarget2D rt;
            // Gives null for any texture that never went through GetTextureForRT.
            if (rtByTex.TryGetValue(tex, out rt))
                return rt;
            else
                return null;
        }
        public Texture2D GetTextureForRT(RenderTarget2D rt)
        {
            Debug.Assert(IsPooledRT(rt));

            Texture2D tex = null;

            // Logs each exception and tries again; tex stays null if every attempt fails.
            for (int i = 0; i < MAX_ATTEMPTS; i++)
            {
                try
                {
                    tex = rt as Texture2D;
                }
                catch (Exception e)
                {
                    GameManager.Logger.LogInformation("LendPooledRT: [create-new] :" + e.ToString() + " " + FormatPoolInfo());
                    continue;
                }

                break;
            }
            if (tex == null)
                return null;

            // A texture may map to only one target, so repeat calls for the same target just store
            // the same pair again.
            Debug.Assert(!rtByTex.ContainsKey(tex) || rtByTex[tex] == rt);
            rtByTex[tex] = rt;

            return tex;
        }
        /// <summary>
        /// Returns a pooled texture of the size Width by Height, (can allocate a new one if none are free, fails (returns null) if the new allocation fails)
        /// </summary>
        public RenderTarget2D LendPooledRT(int Width, int Height)
        {
            GraphicsDevice GD = this.GraphicsDevice;

            Debug.Assert(Width == Height);
            Debug.Assert(Width > 0);
            // Despite its name, the key is the side length itself, for example 256 for a 256x256
            // target.
            int Log2Size = Width;

            List<RenderTarget2D> list;
            // The first request for a size creates its empty list, so a new target can be added to
            // it below.
            if (!pooledRTs.TryGetValue(Log2Size, out list))
            {
                list = new List<RenderTarget2D>();
                pooledRTs[Log2Size] = list;
            }

            // Linear scan that reuses the first free target of this size and marks it busy.
            for (int i = 0; i < list.Count; i++)
            {
                if (pooledRTsFree[list[i]])
                {
                    pooledRTsFree[list[i]] = false;

                    GameManager.Logger.LogInformation("LendPooledRT: [reuse] " + FormatTexInfo(list[i]) + " " + FormatPoolInfo());
                    return list[i];
                }
            }

            RenderTarget2D rt = null;
            // Each failed creation is logged, and rt stays null unless a later attempt succeeds.
            for (int i = 0; i < MAX_ATTEMPTS; i++)
            {
                try
                {
                    rt = new RenderTarget2D(GraphicsDevice, Width, Height, mips, format, DepthFormat.Depth16, 0, RenderTargetUsage.PlatformContents);
                }
                catch (Exception e)
                {
                    GameManager.Logger.LogInformation("LendPooledRT: [create-new] :" + e.ToString() + " " + FormatPoolInfo());
                    continue;
                }

                break;
            }
            // Every attempt failed, so nothing is added to the pool.
            if (rt == null)
                return null;

            // A new target joins the pool already lent out and becomes free only through
            // ReturnPooledRT.
            list.Add(rt);
            pooledRTsFree[rt] = false;

            GameManager.Logger.LogInformation("LendPooledRT: [create-new] " + FormatTexInfo(rt) + " " + FormatPoolInfo());
            return rt;
        }

        public void ReturnPooledRT(RenderTarget2D tex)
        {
            Debug.Assert(tex != null);
            Debug.Assert(pooledRTsFree.ContainsKey(tex));

            // Width alone is the key because pooled targets are square.
            int Log2Size = tex.Width; // also tex.Height
            Debug.Assert(pooledRTs.ContainsKey(Log2Size));

            // Only flips the flag; the target stays allocated and in its size list for the next
            // borrower.
            pooledRTsFree[tex] = true;

            GameManager.Logger.LogInformation("ReturnPooledRT: " + FormatTexInfo(tex) + " " + FormatPoolInfo());
        }
        private static string FormatTexInfo(RenderTarget2D tex)
        {
            return tex.Width + "x" + tex.Height + " @ " + tex.Format.ToString();
        }
        private string FormatPoolInfo()
        {
            // Counts targets of every size, both lent and free.
            int numTotal = 0;
            foreach (KeyValuePair<int, List<RenderTarget2D>> kv in pooledRTs)
                numTotal += kv.Value.Count;

            return "; pools: " + pooledRTs.Count + " pooled RTs: " + numTotal;
        }
    }
}
