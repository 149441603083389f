using System;
using System.Drawing;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid;

namespace ProjectFluidEditor
{
    public static class EditorHelper
    {
        /// <summary>
        /// Builds a thumbnail of a block colour map, sampled down to the given size. Returns null
        /// while the texture cannot be had (for example before the game manager is initialized),
        /// so callers can try again later.
        /// </summary>
        public static Image TextureToBitmap(int textureIndex, int width, int height)
        {
            try
            {
                Texture2D texture = BlockTextureLibrary.GetBlockColorMap(textureIndex);
                Microsoft.Xna.Framework.Color[] pixels = new Microsoft.Xna.Framework.Color[texture.Width * texture.Height];
                texture.GetData(pixels);

                Bitmap bitmap = new Bitmap(width, height);
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Microsoft.Xna.Framework.Color c = pixels[(y * texture.Height / height) * texture.Width + x * texture.Width / width];
                        bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                }
                return bitmap;
            }
            catch (Exception ex)
            {
                if (EditorManager.GetLogger() != null)
                    EditorManager.GetLogger().LogException("EditorHelper", "TextureToBitmap", ex);
                return null;
            }
        }
    }
}
