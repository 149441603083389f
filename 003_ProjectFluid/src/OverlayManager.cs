/*
 * Keeps named 2D screen overlays in one keyed table: plain text, word-wrapped info boxes and
 * images. Each frame it advances their lifetimes and then draws them all in one sprite batch. Each
 * overlay tracks lifeDur, the seconds it has been updated, against lifeLength, where -1 means it
 * never expires; subclasses read these two values in Draw to fade in or out. OverlayManager.Set
 * adds, replaces or removes an overlay by key, Update advances every overlay and then drops the
 * dead ones, and Draw renders what remains. TextOverlay and ImageOverlay place themselves by
 * fractions of the viewport, while InfoTextOverlay lays itself out in pixels from the lower-left
 * corner.
 */
namespace ProjectFluid {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Base overlay that holds the lifetime clock shared by all subclasses; Draw does nothing here
    /// and Update only advances the clock, so a subclass overriding Update must call the base to
    /// keep aging.
    /// </summary>
    public class Overlay {
        protected float lifeLength;
        protected float lifeDur;

        /// <summary>
        /// Only finite lifetimes die, once the accumulated time strictly exceeds lifeLength; e.g.
        /// lifeLength 3 with 0.5 s updates is dead after the seventh update (3.5 &gt; 3), not the
        /// sixth (3.0).
        /// </summary>
        public bool IsDead { get { return lifeLength != -1 && lifeDur > lifeLength; } }

        public Overlay(float lifeLength = -1) {
            this.lifeLength = lifeLength;
            this.lifeDur = 0;
        }

        public virtual void Draw(SpriteBatch d) {
        }

        /// <summary>
        /// Called by OverlayManager.Update with the frame delta in seconds; IsDead is checked right
        /// after.
        /// </summary>
        public virtual void Update(float d) {
            lifeDur += d;
        }
    }

    /// <summary>
    /// Draws a string at a viewport-relative position, optionally centred, shadowed or scaled, with
    /// an alpha ramp in over fadeIn seconds and out over the last second of a finite lifetime.
    /// </summary>
    public class TextOverlay : Overlay {
        public string text;
        public Vector2 pos;
        public Color col;
        public SpriteFont font;
        public bool center, shadow;

        public TextOverlay(string text, Vector2 pos,
            Color col, bool center = true,
            SpriteFont font = null, bool shadow = false, float lifeLength = -1, float _sizeFactor = 1f, float fadeIn = 0f)
            : base(lifeLength) {
            this.text = text;
            this.pos = pos;
            this.col = col;
            this.center = center;
            // A null font falls back to the default font loaded through the game's content
            // manager.
            this.font = font ?? GameManager.GameContentManager.Load<SpriteFont>(GameConstants.DefaultFontResName);
            this.shadow = shadow;
            this.sizeFactor = new Vector2(_sizeFactor);
            this.fadeIn = fadeIn;
            // Set here, so Draw takes the scaled TryDrawString path unless shadow is set.
            this.nonDefaultSize = true;
        }

        public TextOverlay(string text, Vector2 pos,
            Color col, bool center,
            string fontName, float lifeLength = -1, float _sizeFactor = 1f)
            : base(lifeLength) {
            this.text = text;
            this.pos = pos;
            this.col = col;
            this.center = center;
            this.font = font ?? GameManager.GameContentManager.Load<SpriteFont>(fontName);
            this.sizeFactor = new Vector2(_sizeFactor);
            this.nonDefaultSize = true;
        }

        /// <summary>
        /// Per-axis text scale built from the single _sizeFactor argument; 1 keeps the font's
        /// native size.
        /// </summary>
        Vector2 sizeFactor = new Vector2(1);
        bool nonDefaultSize = false;
        float fadeIn = 0f;

        public override void Draw(SpriteBatch d) {
            Viewport vp = GameManager.GraphicsDevice.Viewport;
            // pos is a fraction of the viewport: (0.5, 0.25) on a 1280x720 viewport gives (640,
            // 180); centring then subtracts half the unscaled measured string size.
            Vector2 basePos = new Vector2(vp.Width * pos.X, vp.Height * pos.Y);
            if (center) {
                basePos -= (font.MeasureString(text) * 0.5f);
            }

            Color localCol = col;
            // Fade-in takes priority over fade-out: while lifeDur < fadeIn only the alpha byte is
            // scaled linearly, e.g. fadeIn 0.5 and lifeDur 0.25 halve it. With fadeIn 0 this
            // branch never runs.
            if (lifeDur < fadeIn) {
                localCol.A = (byte)(localCol.A*(lifeDur/fadeIn));
            } else if (lifeLength != -1) {
                if (lifeDur > lifeLength) {
                    localCol = new Color(0, 0, 0, 0);
                } else {
                    float diff = lifeLength - lifeDur;
                    // Linear fade over the final second: diff 0.4 leaves 40% of col's alpha, with
                    // its RGB unchanged.
                    if (diff < 1) {
                        localCol = new Color(new Vector4(
                            ((Vector3)col.ToVector3()), (col.A / 255f) * diff));
                    } else {
                        localCol = col;
                    }
                }
            }

            if (shadow) {
                ProjectFluid.TextUtils.DrawShadowedString(
                    d, font, text, basePos,
                    localCol,
                    false);
            } else if (nonDefaultSize) {
                ProjectFluid.TextUtils.TryDrawString(d, font, text, basePos, localCol, 0, new Vector2(0, 0), sizeFactor, SpriteEffects.None, 0f);
            } else {
                ProjectFluid.TextUtils.TryDrawString(d, font, text, basePos, localCol);
            }
        }
    }

    /// <summary>
    /// Bottom-left info box that word-wraps its text once in the constructor, then draws it over a
    /// translucent background texture with a prompt line below: either a count of remaining pages
    /// or a close hint.
    /// </summary>
    public class InfoTextOverlay : TextOverlay {

        private readonly Color contCol = Color.Chartreuse;
        private readonly Color closeCol = Color.Red;
        private readonly Color textCol = Color.White;

        private const float BORDER_RIGHT = 0.6f;
        private const float SPACE_BETWEEN_LINES = 0.0f;
        private const int ABS_MAX_WIDTH = 800;
        private const float FADE_IN_TIME = 0.3f;
        private const int ABS_SCREEN_BORDER = 50;
        /// <summary>
        /// Largest background alpha, 120/255 (about 0.47); every fade multiplies into it.
        /// </summary>
        private const float boxMaxAlpha = (1f / 255f) * 120f;

        /// <summary>
        /// Pixel height of one text line, measured once from the font and used both as line spacing
        /// and to place the block.
        /// </summary>
        private readonly int ABS_TEXT_HEIGHT;

        private readonly Texture2D backgroundBox = GameManager.TextureManager.LoadNoAsync<Texture2D>("infotextbox");

        private string fullText;

        private string[] linebreakText;

        private readonly int maxIndex, currentIndex;

        private readonly float initialTTL;

        /// <summary>
        /// Passes center false and shadow false to TextOverlay, so the base font fallback still
        /// applies; currentIndex and maxIndex only drive the prompt line.
        /// </summary>
        public InfoTextOverlay(string text, Vector2 pos,
            Color col, int currentIndex,
            int maxIndex, SpriteFont font = null, float lifeLength = -1)
            : base(text, pos, col, false, font, false, lifeLength, 1, 0f) {

            this.currentIndex = currentIndex;
            this.initialTTL = lifeLength;
            this.maxIndex = maxIndex;

            this.fullText = text;

            List<string> tmp = new List<string>();

            // An empty separator array makes Split break on whitespace; Split always returns at
            // least one element, so the wrap yields at least one line, which Draw's use of
            // lineOffsets[0] relies on.
            var split = text.Split(new char[0]);
            foreach (var item in split) {
                tmp.Add(item);
            }

            List<string> newText = new List<string>();

            // Greedy wrap: each pass takes words from the front of tmp while the joined line stays
            // narrower than min(0.6, 800 / viewport width) of the viewport. On a 1920-wide
            // viewport the limit is 800/1920 ≈ 0.42, i.e. 800 px; on a 1024-wide one it is 0.6,
            // about 614 px.
            while (tmp.Count > 0) {
                string newLine = "";
                do {
                    string tmpp = newLine + (newLine.Length == 0 ? "" : " ") + tmp[0];
                    float sz = ((float)this.font.MeasureString(tmpp).X) / Math.Max(1, GameManager.GraphicsDevice.Viewport.Width);

                    bool ok = sz < Math.Min(BORDER_RIGHT, (float)ABS_MAX_WIDTH / GameManager.GraphicsDevice.Viewport.Width);

                    // Without forcing a word onto an empty line, a single word wider than the
                    // limit would never leave tmp and the outer loop would add empty lines
                    // forever.
                    if (newLine.Length == 0 && !ok) { ok = true; /* at least one entry per line */ }

                    if (ok) {
                        newLine = tmpp;
                        tmp.RemoveAt(0);
                    } else {
                        break;
                    }
                } while (tmp.Count > 0);
                newText.Add(newLine);
            }

            ABS_TEXT_HEIGHT = (int)(this.font.MeasureString("Test").Y);
            linebreakText = newText.ToArray();
        }

        public override void Draw(SpriteBatch d) {
            Viewport vp = GameManager.GraphicsDevice.Viewport;
            // Anchor of the prompt line: 50 px from the left edge and one line height plus 50 px
            // above the bottom; the text lines stack upward from here.
            Vector2 basePos = new Vector2(ABS_SCREEN_BORDER, vp.Height - (ABS_TEXT_HEIGHT + ABS_SCREEN_BORDER));

            Color textDrawColour;
            Color actionDrawColour;
            Color closeDrawColour;
            Color boxDrawColour;

            // Infinite lifetime: linear 0.3 s fade-in, skipped when this overlay replaced another
            // under the same key so it shows at full strength at once. Finite lifetime: no
            // fade-in, and a quadratic fade over the last second.
            if (lifeLength == -1) {
                if (!wasReplaced && lifeDur < FADE_IN_TIME) {
                    float alpha = lifeDur / (FADE_IN_TIME / 1f);
                    textDrawColour = new Color(new Vector4(textCol.ToVector3(), alpha));
                    actionDrawColour = new Color(new Vector4(contCol.ToVector3(), alpha));
                    closeDrawColour = new Color(new Vector4(closeCol.ToVector3(), alpha));
                    boxDrawColour = new Color(new Vector4(Color.Black.ToVector3(), alpha * boxMaxAlpha));
                } else {
                    textDrawColour = textCol;
                    actionDrawColour = contCol;
                    closeDrawColour = closeCol;
                    boxDrawColour = new Color(new Vector4(Color.Black.ToVector3(), boxMaxAlpha));
                }
            } else {
                // Fade out
                if (lifeDur > lifeLength) {
                    boxDrawColour = new Color(0, 0, 0, 0);
                    textDrawColour =
                        actionDrawColour =
                        (closeDrawColour = boxDrawColour);
                } else {
                    float diff = lifeLength - lifeDur;
                    if (diff < 1) {
                        // Quadratic fade: diff 0.5 gives alpha 0.25, and the box then reaches 0.25
                        // × 0.47 ≈ 0.12.
                        float alpha = (float)Math.Pow(diff, 2);
                        textDrawColour = new Color(new Vector4(
                            (textCol.ToVector3()), alpha));
                        actionDrawColour = new Color(new Vector4(
                            contCol.ToVector3(), alpha));
                        closeDrawColour = new Color(new Vector4(
                            closeCol.ToVector3(), alpha));
                        boxDrawColour = new Color(new Vector4(
                            Color.Black.ToVector3(), alpha * boxMaxAlpha));
                    } else {
                        textDrawColour = textCol;
                        actionDrawColour = contCol;
                        closeDrawColour = closeCol;
                        boxDrawColour = new Color(new Vector4(
                            Color.Black.ToVector3(), boxMaxAlpha));
                    }
                }
            }

            Vector2 basePosTmp = basePos;
            Vector2[] lineOffsets = new Vector2[linebreakText.Length];
            for (int i = linebreakText.Length - 1; i >= 0; i--) {
                basePosTmp -= new Vector2(0, ABS_TEXT_HEIGHT);
                lineOffsets[i] = basePosTmp;
            }

            // Background starts 80 px left of and 50 px above the top line, is 150 px wider than
            // the wrap limit capped at 800 px, and is 150 px taller than the text block.
            d.Draw(backgroundBox, new Rectangle(
                            (int)lineOffsets[0].X - 80,
                            (int)lineOffsets[0].Y - ABS_SCREEN_BORDER,
                            (int)Math.Min(BORDER_RIGHT * vp.Width, 800) + 150,
                            ABS_TEXT_HEIGHT * linebreakText.Length + (150)
                    ), boxDrawColour);

            for (int i = 0; i < linebreakText.Length; i++) {
                Vector2 offs = lineOffsets[i];
                ProjectFluid.TextUtils.TryDrawString(d, font, linebreakText[i],
                    offs, textDrawColour);
            }

            // Pages still ahead: currentIndex 1 with maxIndex 3 shows "2 remaining"; zero or less
            // shows the close hint in red instead.
            int toFlick = maxIndex - currentIndex;

            if (toFlick > 0) {
                string actionKeyStr = "[" + KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyAction) +
                    "] to read next (" + toFlick + " remaining)";
                ProjectFluid.TextUtils.TryDrawString(d, font, actionKeyStr, basePos + new Vector2(0, 5), actionDrawColour);
            } else {
                string closestr = "[" + KeyNameFormatter.Format(GameManager.GameSettingsTbl.KeyAction) +
                    "] to close";
                ProjectFluid.TextUtils.TryDrawString(d, font, closestr, basePos + new Vector2(0, 5), closeDrawColour);
            }
        }

        /// <summary>
        /// Called by OverlayManager.Set with whether the key already held an overlay; Draw reads
        /// the flag to skip the fade-in.
        /// </summary>
        internal void setReplaced(bool existsAlready) {
            this.wasReplaced = existsAlready;
        }

        volatile bool wasReplaced = false;
    }

    /// <summary>
    /// Draws a texture scaled by scale at a viewport-relative position, optionally centred; e.g. a
    /// 200x100 image at scale 0.5 is drawn 100x50 and, centred, shifted 50 px left and 25 px up.
    /// </summary>
    public class ImageOverlay : Overlay {
        public Vector2 pos;
        public Color col;
        public Texture2D image;
        public bool center;
        public float scale;

        public ImageOverlay(Texture2D _image, Vector2 pos,
            Color col, bool center = true, float scale = 1, float lifeLength = -1)
            : base(lifeLength) {
            this.image = _image;
            this.pos = pos;
            this.col = col;
            this.center = center;
            this.scale = scale;
        }

        public override void Draw(SpriteBatch d) {
            Viewport vp = GameManager.GraphicsDevice.Viewport;
            int x = (int)(vp.Width * pos.X);
            int y = (int)(vp.Height * pos.Y);
            if (center) {
                x -= (int)(image.Width * scale) / 2;
                y -= (int)(image.Height * scale) / 2;
            }
            d.Draw(image, new Rectangle(x, y, (int)(image.Width * scale), (int)(image.Height * scale)),
                col);
        }
    }

    /// <summary>
    /// Owns its own SpriteBatch and a key-to-overlay table; a key holds at most one overlay, and
    /// setting it again replaces the old one.
    /// </summary>
    public class OverlayManager {
        private SpriteBatch batch;
        private Dictionary<string, Overlay> items = new Dictionary<string, Overlay>();

        /// <summary>
        /// Keys of dead overlays, reused across Update calls and cleared at the start of each.
        /// </summary>
        readonly List<string> itemsToRemve = new List<string>();

        public OverlayManager(GraphicsDevice d) {
            this.batch = new SpriteBatch(d);
        }

        /// <summary>
        /// Null removes the key and returns true; otherwise stores the overlay and returns whether
        /// the key already held one. Nothing is called on a replaced overlay.
        /// </summary>
        public bool Set(string key, Overlay overlay) {
            if (overlay == null) {
                items.Remove(key);
                return true;
            } else {
                Overlay oldOverlay;
                items.TryGetValue(key, out oldOverlay);

                bool existsAlready = oldOverlay != null;

                items[key] = overlay;

                if (overlay is InfoTextOverlay) {
                    (overlay as InfoTextOverlay).setReplaced(existsAlready);
                }

                return existsAlready;
            }
        }

        public Overlay Get(string key) {
            Overlay found;
            if (items.TryGetValue(key, out found)) {
                return found;
            } else return null;
        }

        public void Update(float delta) {
            itemsToRemve.Clear();
            // Removal waits for the second loop because changing a Dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (var item in items) {
                item.Value.Update(delta);
                if (item.Value.IsDead) {
                    itemsToRemve.Add(item.Key);
                }
            }

            foreach (var item in itemsToRemve) {
                this.Set(item, null);
            }
        }

        public void Draw() {
            // In screenshot mode nothing is drawn; lifetimes are advanced only by Update, not
            // here.
            if (GameManager.ScreenShotMode) {
                return;
            }
            // Immediate sort mode draws each sprite as submitted, using the renderer's alpha-blend
            // state, linear clamped sampling, no depth test and no culling.
            batch.Begin(SpriteSortMode.Immediate, GameManager.Renderer.BlendState_AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            foreach (var item in items) {
                item.Value.Draw(batch);
            }
            batch.End();
        }
    }
}
