// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics Texture, Texture2D, RenderTarget2D, RenderTargetBinding); own code, written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }

        public int LevelCount { get; protected set; }
    }

    /// <summary>
    /// A texture that keeps its size, format and the data set on each mip level, and gives it back
    /// with GetData; a level never set reads back blank.
    /// </summary>
    public class Texture2D : Texture
    {
        private readonly Dictionary<int, Array> levels = new Dictionary<int, Array>();

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color)
        {
        }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
            // A full mip chain halves the larger side down to 1.
            LevelCount = 1;
            if (mipMap)
            {
                for (int size = Math.Max(width, height); size > 1; size /= 2)
                    LevelCount++;
            }
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Reads an image file (PNG, JPEG, BMP or GIF) into a Color texture of its size.
        /// </summary>
        public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
            {
                Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);
                int[] argb = new int[bitmap.Width * bitmap.Height];
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < bitmap.Height; y++)
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, argb, y * bitmap.Width, bitmap.Width);
                bitmap.UnlockBits(bits);

                Color[] pixels = new Color[argb.Length];
                for (int i = 0; i < argb.Length; i++)
                    pixels[i] = new Color((argb[i] >> 16) & 0xFF, (argb[i] >> 8) & 0xFF, argb[i] & 0xFF, (argb[i] >> 24) & 0xFF);
                texture.SetData(pixels);
                return texture;
            }
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(0, null, data, 0, data.Length);
        }

        /// <summary>
        /// Keeps the elements as the level's data. Every caller sets whole levels, so the rectangle
        /// is not looked at.
        /// </summary>
        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            T[] copy = new T[elementCount];
            Array.Copy(data, startIndex, copy, 0, elementCount);
            levels[level] = copy;
        }

        public void GetData<T>(T[] data) where T : struct
        {
            GetData(0, null, data, 0, data.Length);
        }

        /// <summary>
        /// Gives back the data last set on the level, as far as it fits; the rest, or a level that
        /// was never set (or was set as another element type), reads back blank.
        /// </summary>
        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Array.Clear(data, startIndex, elementCount);
            Array stored;
            if (levels.TryGetValue(level, out stored) && stored is T[])
                Array.Copy(stored, 0, data, startIndex, Math.Min(elementCount, stored.Length));
        }

        /// <summary>
        /// Writes the texture's Color data (blank if it has none) as a PNG image of the given size.
        /// </summary>
        public void SaveAsPng(Stream stream, int width, int height)
        {
            Color[] pixels = new Color[Width * Height];
            GetData(pixels);
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, PixelFormat.Format32bppArgb))
            {
                int[] argb = new int[pixels.Length];
                for (int i = 0; i < pixels.Length; i++)
                    argb[i] = (pixels[i].A << 24) | (pixels[i].R << 16) | (pixels[i].G << 8) | pixels[i].B;
                BitmapData bits = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, Width, Height),
                    ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < Height; y++)
                    Marshal.Copy(argb, y * Width, bits.Scan0 + y * bits.Stride, Width);
                bitmap.UnlockBits(bits);
                using (System.Drawing.Bitmap scaled = new System.Drawing.Bitmap(bitmap, width, height))
                    scaled.Save(stream, ImageFormat.Png);
            }
        }
    }

    /// <summary>
    /// A texture the device draws into; nothing is drawn, so its data reads back blank.
    /// </summary>
    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat,
            DepthFormat preferredDepthFormat)
            : base(graphicsDevice, width, height, mipMap, preferredFormat)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat,
            DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage)
            : this(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat)
        {
        }
    }

    public struct RenderTargetBinding
    {
        private readonly RenderTarget2D renderTarget;

        public RenderTargetBinding(RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
        }

        public Texture RenderTarget
        {
            get { return renderTarget; }
        }
    }
}
