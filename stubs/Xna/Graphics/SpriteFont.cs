// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.SpriteFont); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A blank font (its font file is not there) that measures text as fixed-width characters.
    /// </summary>
    public sealed class SpriteFont
    {
        private const float CharacterWidth = 10f;
        private const float LineHeight = 20f;

        internal SpriteFont()
        {
        }

        /// <summary>
        /// The widest line's width and the height of all lines.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Vector2.Zero;
            string[] lines = text.Replace("\r", string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.Length);
            return new Vector2(longest * CharacterWidth, lines.Length * LineHeight);
        }
    }
}
