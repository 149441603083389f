/*
 * Reuses square textures of one surface format and mip setting, grouped by edge length. Callers
 * lend a texture of a size and later hand it back with ReturnPooledTexture. A side dictionary
 * marks each texture as lent or free, and free ones of the right size are handed out before any
 * new texture is created. The pool never removes or disposes textures.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class TexturePool
    {
        private readonly GraphicsDevice GraphicsDevice;
        private readonly bool mips;
        private readonly SurfaceFormat format;

        private Dictionary<int, List<Texture2D>> pooledTextures = new Dictionary<int, List<Texture2D>>();
        /// <summary>
        /// Holds every texture the pool has created, true while free; its keys answer
        /// IsPooledTexture for lent and free textures alike.
        /// </summary>
        private Dictionary<Texture2D, bool> pooledTexturesFree = new Dictionary<Texture2D,bool>();

        public TexturePool(GraphicsDevice gd, bool _mips, SurfaceFormat fmt)
        {
            GraphicsDevice = gd;
            mips = _mips;
            format = fmt;
        }
        public bool IsPooledTexture(Texture2D rt)
        {
            return pooledTexturesFree.ContainsKey(rt);
        }
        public Texture2D LendPooledTexture(int Log2Size)
        {
            // The size is an exponent: 5 gives a 32 by 32 texture.
            return LendPooledTexture(1 << Log2Size, 1 << Log2Size);
        }
        public Texture2D LendPooledTexture(int Width, int Height)
        {
            GraphicsDevice gd = GraphicsDevice;

            System.Diagnostics.Debug.Assert(Width == Height, "non-square textures NIY");
            System.Diagnostics.Debug.Assert(Width > 0);
            // The pool is keyed by width alone and relies on the square-size assertion, which runs
            // only in debug builds.
            int index = Width;
            List<Texture2D> poolForSize;
            if (pooledTextures.TryGetValue(index, out poolForSize) == false)
            {
                poolForSize = new List<Texture2D>();
                pooledTextures[index] = poolForSize;
            }
            // The first free texture of this width wins; if none is free, a new one is created,
            // added to the width's list and marked lent.
            for (int i = 0; i < poolForSize.Count; i++)
            {
                if (pooledTexturesFree[poolForSize[i]])
                {
                    pooledTexturesFree[poolForSize[i]] = false;
                    return poolForSize[i];
                }
            }
            Texture2D newTex = new Texture2D(GraphicsDevice, Width, Height, mips, format);
            poolForSize.Add(newTex);
            pooledTexturesFree[newTex] = false;
            return newTex;
        }

        public void ReturnPooledTexture(Texture2D tex)
        {
            System.Diagnostics.Debug.Assert(null != tex);
            System.Diagnostics.Debug.Assert(pooledTexturesFree.ContainsKey(tex));
            // Nothing is disposed or cleared; the texture just becomes available to the next lend
            // of its width.
            int index = tex.Width;
            System.Diagnostics.Debug.Assert(pooledTextures.ContainsKey(index));
            //Free for reuse.
            pooledTexturesFree[tex] = true;
        }
    }
}
