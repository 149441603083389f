/*
 * Draws text with a soft shadow and keeps going when a draw call fails. DrawShadowedString paints
 * four faint black copies offset diagonally by 1.5 pixels, then the text on top. Every draw goes
 * through TryDrawString, which on an exception logs once per text and retries with non-ASCII
 * characters replaced by X. Two static hash sets, shared by all callers, remember which texts have
 * already been logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public static class TextUtils
    {
        /// <summary>
        /// Draws a string and colored shadows.
        /// If center_string is set, the string is centered, otherwise centring
        /// must be done before
        /// </summary>
        public static void DrawShadowedString(SpriteBatch batch, SpriteFont font,
            string cap, Vector2 center, Color color, bool center_string = false)
        {
            // Centering shifts the position by half the measured size, so center becomes the
            // top-left corner. Example: size (100, 20) at (400, 300) draws from (350, 290).
            if (center_string)
            {
                var size = font.MeasureString(cap);
                size *= 0.5f;
                center -= size;
            }

            // The shadow is black with one fifth of the text's alpha. The float constructor takes
            // alpha in the range 0 to 1, so an alpha of 255 gives 0.2.
            Color shadow = new Color(0f, 0f, 0f, color.A * 0.2f / 255f);

            TryDrawString(batch, font, cap, center + new Vector2(1.5f, 1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(1.5f, -1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(-1.5f, 1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(-1.5f, -1.5f), shadow);
            // Drawn last so that it lies on top of the four shadows.
            TryDrawString(batch, font, cap, center, color);
        }


        public static void DrawShadowedString(SpriteBatch batch, SpriteFont font,
            string cap, Vector2 center, Color color, out Vector4 outBoundingRectangle, bool center_string = false)
        {
            // Measured even without centering, because the bounding rectangle needs the full size.
            var size = font.MeasureString(cap);
            size *= 0.5f;
            if (center_string)
                center -= size;
            

            // The rectangle holds left, top, right and bottom in X, Y, Z and W. Example: size
            // (100, 20) centered at (400, 300) gives (350, 290, 450, 310); the shadows reach 1.5
            // pixels beyond it.
            outBoundingRectangle.X = center.X;
            outBoundingRectangle.Y = center.Y;
            outBoundingRectangle.Z = center.X + size.X * 2;
            outBoundingRectangle.W = center.Y + size.Y * 2;

            Color shadow = new Color(0f, 0f, 0f, color.A * 0.2f / 255f);

            TryDrawString(batch, font, cap, center + new Vector2(1.5f, 1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(1.5f, -1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(-1.5f, 1.5f), shadow);
            TryDrawString(batch, font, cap, center + new Vector2(-1.5f, -1.5f), shadow);
            TryDrawString(batch, font, cap, center, color);
        }

        private static HashSet<int> errorLoggedStrings = new HashSet<int>();
        private static HashSet<int> errorLoggedFallbackStrings = new HashSet<int>();
        public static void TryDrawString(SpriteBatch batch, SpriteFont font,
            string text, Vector2 position, Color color)
        {
            try
            {
                batch.DrawString(font, text, position, color);
            }
            catch (Exception exc)
            {
                // The first failure is logged before the fallback is drawn. If the fallback also
                // throws, that second exception is logged and swallowed.
                try
                {
                    OnTextdrawFail(text, exc);

                    batch.DrawString(font, ConvertToFallbackString(text), position, color);
                }
                catch (Exception exc2)
                {                   
                    OnTextdrawFallbackFail(text, exc2);
                }
            }
        }


        public static void TryDrawString(SpriteBatch batch, SpriteFont font,
            string text, Vector2 position, Color color, float rotation, 
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            try
            {
                batch.DrawString(font, text, position, color, rotation, origin, scale, effects, layerDepth);
            }
            catch (Exception exc)
            {
                try
                {
                    OnTextdrawFail(text, exc);

                    batch.DrawString(font, ConvertToFallbackString(text), position, color, rotation, origin, scale, effects, layerDepth);
                }
                catch (Exception exc2)
                {
                    OnTextdrawFallbackFail(text, exc2);
                }
            }
        }

        private static void OnTextdrawFail(string text, Exception exc)
        {
            // Repeats are detected by hash code, so two texts with equal hash codes share one log
            // entry; the set is never cleared.
            int hash = text.GetHashCode();
            if (!errorLoggedStrings.Contains(hash)) //only log each text-error once (avoid spam)
            {
                errorLoggedStrings.Add(hash);
                GameManager.Logger.LogError("TextUtils", "TryDrawString", "Unable to draw string: \"" + text + "\". Trying to draw fallback. Exception: " + exc.Message);
            }
        }

        private static void OnTextdrawFallbackFail(string text, Exception exc)
        {
            int hash = text.GetHashCode();
            if (!errorLoggedFallbackStrings.Contains(hash)) //only log each text-error once (avoid spam)
            {
                errorLoggedFallbackStrings.Add(hash);
                GameManager.Logger.LogError("TextUtils", "TryDrawString", "Unable to draw string fallback. Exception: " + exc.Message);
            }
        }

        private static string ConvertToFallbackString(string text)
        {
            string fallback = "";
            foreach (var c in text)
            {
                // Each UTF-16 code unit is tested on its own, so a character outside the Basic
                // Multilingual Plane becomes XX. Example: Café gives CafX.
                if (c < 128)
                    fallback += c;
                else
                    fallback += "X";
            }

            return fallback;
        }
    }
}
