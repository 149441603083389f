/*
 * Builds and caches, for each shader Effect, a list of setters that fill its standard parameters
 * from the camera, renderer, clock and a world matrix. The ParameterBlock constructor walks the
 * effect's parameters once, matches each name against fixed strings and stores a closure for every
 * match. Closures that need the world matrix run on every Setup call. Closures that depend only on
 * frame-wide state run at most once per GameManager.FrameIndex. EffectParameters holds one block
 * per Effect in a static dictionary and exposes the entry points that draw code calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid {
    /// <summary>
    /// The list itself holds the setters that depend on the world matrix and run on every Setup.
    /// The setters that run once per frame are kept in a separate list.
    /// </summary>
    public class ParameterBlock : List<ParameterSetterDelegate> {
        /// <summary>
        /// Passed to every setter so they can read the V and P values. Only the Effect constructor
        /// creates it; the parameterless constructor leaves it unset.
        /// </summary>
        private ParameterSharedState sharedState;
        private List<ParameterSetterDelegate> oncePerFrame = new List<ParameterSetterDelegate>();
        /// <summary>
        /// Holds the last frame for which Setup ran. It starts at -1, so the first Setup call in
        /// frame 0 or later runs the once-per-frame setters.
        /// </summary>
        private int frameIndex = -1;
        public ParameterBlock() {
        }

        /// <summary>
        /// Each effect parameter matches at most one name, because the names are all different. A
        /// parameter that matches none is left for other code to set.
        /// </summary>
        public ParameterBlock(Effect effect) {
            sharedState = new ParameterSharedState();

            foreach (EffectParameter effectParam in effect.Parameters) {
                // A new local is made on each pass, so each closure captures its own parameter and
                // not the loop variable.
                EffectParameter param = effectParam;
                ParameterSetterDelegate action = null;
                // Decides which list the closure joins: true means its value does not depend on W.
                bool perFrame = false;

                ParameterSetterDelegate Set_W = null;
                if (param.Name == _W) {
                    // When noW is true (the parameterless Setup), every world-dependent setter
                    // returns at once and leaves the effect's current value in place.
                    if (Set_W == null) Set_W = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        if (noW) return;
                        param.SetValue(W);
                    };
                    action = Set_W;
                }
                ParameterSetterDelegate Set_V = null;
                if (param.Name == _V) {
                    perFrame = true;
                    if (Set_V == null) Set_V = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(shared.V);
                    };
                    action = Set_V;
                }
                ParameterSetterDelegate Set_V_ZVEC = null;
                if (param.Name == _V_ZVEC) {
                    perFrame = true;
                    if (Set_V_ZVEC == null) Set_V_ZVEC = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        Matrix V = shared.V;
                        // Takes the third column of the view matrix. With XNA's row-vector
                        // convention, its dot product with (x, y, z, 1) in world space gives the
                        // view-space z.
                        param.SetValue(new Vector4(V.M13, V.M23, V.M33, V.M43));
                    };
                    action = Set_V_ZVEC;
                }
                ParameterSetterDelegate Set_WV_ZVEC = null;
                if (param.Name == _WV_ZVEC) {
                    if (Set_WV_ZVEC == null) Set_WV_ZVEC = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        if (noW) return;
                        // World comes before view under XNA's row-vector order, so this column
                        // maps object-space positions straight to view-space depth.
                        Matrix V = W * shared.V;
                        param.SetValue(new Vector4(V.M13, V.M23, V.M33, V.M43));
                    };
                    action = Set_WV_ZVEC;
                }
                ParameterSetterDelegate Set_Z_PLANES = null;
                if (param.Name == _Z_PLANES) {
                    perFrame = true;
                    if (Set_Z_PLANES == null) Set_Z_PLANES = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        ICamera camera = GameManager.Camera;
                        // For example, near 1 and far 100 give (1, 100, -99, 0.01).
                        param.SetValue(new Vector4(camera.NearPlane, camera.FarPlane,
                                                   camera.NearPlane - camera.FarPlane, 1 / camera.FarPlane)
                            );
                    };
                    action = Set_Z_PLANES;
                }
                ParameterSetterDelegate Set_WVP = null;
                if (param.Name == _WVP) {
                    if (Set_WVP == null) Set_WVP = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        if (noW) return;
                        param.SetValue(W * GameManager.Camera.ViewProjection);
                    };
                    action = Set_WVP;
                }
                ParameterSetterDelegate Set_WIT = null;
                if (param.Name == _WIT) {
                    if (Set_WIT == null) Set_WIT = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        if (noW) return;
                        // Shaders can use this inverse transpose of W to transform normals so they
                        // stay perpendicular under non-uniform scale.
                        param.SetValue(Matrix.Transpose(Matrix.Invert(W)));
                    };
                    action = Set_WIT;
                }

                ParameterSetterDelegate Set_CAM_POS = null;
                if (param.Name == _CAM_POS) {
                    perFrame = true;
                    if (Set_CAM_POS == null) Set_CAM_POS = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.Camera.Position);
                    };
                    action = Set_CAM_POS;
                }
                ParameterSetterDelegate Set_SCREENDIM = null;
                if (param.Name == _SCREENDIM) {
                    perFrame = true;
                    if (Set_SCREENDIM == null) Set_SCREENDIM = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        // These are the current render target's dimensions, which can differ from
                        // the viewport size set further down.
                        param.SetValue(new Vector2(GameManager.Renderer.currentRTWidth, GameManager.Renderer.currentRTHeight));
                    };
                    action = Set_SCREENDIM;
                }
                ParameterSetterDelegate Set_INV_SCREENDIM = null;
                if (param.Name == _INV_SCREENDIM) {
                    perFrame = true;
                    if (Set_INV_SCREENDIM == null) Set_INV_SCREENDIM = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        // This is float division, so a zero width or height gives infinity, not an
                        // exception.
                        param.SetValue(new Vector2(1f / GameManager.Renderer.currentRTWidth, 1f / GameManager.Renderer.currentRTHeight));
                    };
                    action = Set_INV_SCREENDIM;
                }
                ParameterSetterDelegate Set_VIEWPORT_SIZE = null;
                if (param.Name == _VIEWPORT_SIZE) {
                    perFrame = true;
                    if (Set_VIEWPORT_SIZE == null) Set_VIEWPORT_SIZE = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        Viewport viewport = GameManager.Renderer.GraphicsDevice.Viewport;
                        param.SetValue(new Vector2(viewport.Width, viewport.Height));
                    };
                    action = Set_VIEWPORT_SIZE;
                }
                ParameterSetterDelegate Set_INV_VIEWPORT_SIZE = null;
                if (param.Name == _INV_VIEWPORT_SIZE) {
                    perFrame = true;
                    if (Set_INV_VIEWPORT_SIZE == null) Set_INV_VIEWPORT_SIZE = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        Viewport viewport = GameManager.Renderer.GraphicsDevice.Viewport;
                        param.SetValue(new Vector2(1f / viewport.Width, 1f / viewport.Height));
                    };
                    action = Set_INV_VIEWPORT_SIZE;
                }
                ParameterSetterDelegate Set_VI = null;
                if (param.Name == _VI) {
                    perFrame = true;
                    if (Set_VI == null) Set_VI = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.Camera.ViewInverse);
                    };
                    action = Set_VI;
                }
                ParameterSetterDelegate Set_P = null;
                if (param.Name == _P) {
                    perFrame = true;
                    if (Set_P == null) Set_P = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(shared.P);
                    };
                    action = Set_P;
                }
                ParameterSetterDelegate Set_WV = null;
                if (param.Name == _WV) {
                    if (Set_WV == null) Set_WV = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        if (noW) return;
                        param.SetValue(W * shared.V);
                    };
                    action = Set_WV;
                }
                ParameterSetterDelegate Set_PI = null;
                if (param.Name == _PI) {
                    perFrame = true;
                    if (Set_PI == null) Set_PI = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.Camera.ProjectionInverse);
                    };
                    action = Set_PI;
                }
                ParameterSetterDelegate Set_VP = null;
                if (param.Name == _VP) {
                    perFrame = true;
                    if (Set_VP == null) Set_VP = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.Camera.ViewProjection);
                    };
                    action = Set_VP;
                }
                ParameterSetterDelegate Set_VPI = null;
                if (param.Name == _VPI) {
                    perFrame = true;
                    if (Set_VPI == null) Set_VPI = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.Camera.ViewProjectionInverse);
                    };
                    action = Set_VPI;
                }
                ParameterSetterDelegate Set_TIME = null;
                if (param.Name == _TIME) {
                    perFrame = true;
                    if (Set_TIME == null) Set_TIME = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        param.SetValue(GameManager.AbsTime);
                    };
                    action = Set_TIME;
                }
                ParameterSetterDelegate Set_CORNER_FRUSTRUM = null;
                if (param.Name == _CORNER_FRUSTRUM) {
                    perFrame = true;
                    // Builds the top-right corner of the far plane in view space. For example,
                    // FieldOfView 90 (in degrees), far 100 and aspect 2 give Y = tan(45°)·100 =
                    // 100, X = 200 and Z = 100.
                    if (Set_CORNER_FRUSTRUM == null) Set_CORNER_FRUSTRUM = delegate(ref Matrix W, bool noW, ParameterSharedState shared) {
                        ICamera camera = GameManager.Camera;
                        Vector3 corner3D = Vector3.Zero;
                        corner3D.Y = (float)Math.Tan(MathHelper.ToRadians(camera.FieldOfView) / 2d) * camera.FarPlane;
                        corner3D.X = corner3D.Y * camera.Aspect;
                        corner3D.Z = camera.FarPlane;
                        param.SetValue(corner3D);
                    };
                    action = Set_CORNER_FRUSTRUM;
                }

                // A matched parameter goes to exactly one of the two lists, never to both.
                if (action != null) {
                    if (perFrame) {
                        oncePerFrame.Add(action);
                    }
                    else {
                        this.Add(action);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the shared state before any setter reads V or P. Then it applies the
        /// world-dependent setters with this W.
        /// </summary>
        public void Setup(ref Matrix W) {
            sharedState.Reset();
            foreach (ParameterSetterDelegate setter in this) {
                setter(ref W, false, sharedState);
            }

            int currFrameIndex = GameManager.FrameIndex;
            // A second call in the same frame skips the frame-wide setters and relies on the
            // values uploaded earlier in that frame. If FrameIndex moved backwards, they stay
            // skipped until it passes the stored value again.
            if (frameIndex < currFrameIndex) {
                foreach (ParameterSetterDelegate setter in oncePerFrame) {
                    setter(ref W, false, sharedState);
                }
            }
            frameIndex = currFrameIndex;
        }
        /// <summary>
        /// Used when there is no world matrix. The identity W is only a placeholder, since noW is
        /// true and every setter that reads W returns before using it.
        /// </summary>
        public void Setup() {
            Matrix W = Matrix.Identity;
            sharedState.Reset();
            foreach (ParameterSetterDelegate setter in this) {
                setter(ref W, true, sharedState);
            }

            int currFrameIndex = GameManager.FrameIndex;
            if (frameIndex < currFrameIndex) {
                foreach (ParameterSetterDelegate setter in oncePerFrame) {
                    setter(ref W, true, sharedState);
                }
            }
            frameIndex = currFrameIndex;
        }

        
        /// <summary>
        /// These are the effect parameter names that are recognised. _CORNER_FRUSTRUM holds
        /// "CORNER_FRUSTUM", so the shader parameter must be spelled that way.
        /// </summary>
        static string _W = "W";
        static string _V = "V";
        static string _V_ZVEC = "V_ZVEC";
        static string _WV_ZVEC = "WV_ZVEC";
        static string _Z_PLANES = "Z_PLANES";
        static string _WVP = "WVP";
        static string _WIT = "WIT";
        static string _CAM_POS = "CAM_POS";
        static string _SCREENDIM = "SCREENDIM";
        static string _INV_SCREENDIM = "INV_SCREENDIM";
        static string _VIEWPORT_SIZE = "VIEWPORT_SIZE";
        static string _INV_VIEWPORT_SIZE = "INV_VIEWPORT_SIZE";
        static string _VI = "VI";
        static string _P = "P";
        static string _WV = "WV";
        static string _PI = "PI";
        static string _VP = "VP";
        static string _VPI = "VPI";
        static string _TIME = "TIME";
        static string _CORNER_FRUSTRUM = "CORNER_FRUSTUM";
    }

    public class EffectParameters : ParameterBlock {
        /// <summary>
        /// Keyed by Effect instance, so each effect builds its setter list only once. The frame
        /// tracking stays per effect, which lets two effects each receive their frame-wide values
        /// within one frame.
        /// </summary>
        static Dictionary<Effect, ParameterBlock> knownEffects = new Dictionary<Effect, ParameterBlock>();

        /// <summary>
        /// Puts Scale on the diagonal of a translation matrix, giving a uniform scale followed by
        /// the move. For example, Position (1, 2, 3) and Scale 2 give M11 = M22 = M33 = 2 and a
        /// translation row of (1, 2, 3).
        /// </summary>
        public static void SetupStandardEffectParameters(Effect effect, Vector3 Position, float Scale = 1f) {
            Matrix W = Matrix.CreateTranslation(Position);
            W.M11 = W.M22 = W.M33 = Scale;
            SetupStandardEffectParameters(effect, ref W);
        }

        /// <summary>
        /// Copies the matrix into a local so it can be passed by reference to the cached path.
        /// </summary>
        public static void SetupStandardEffectParameters(Effect effect, Matrix W) {
            SetupStandardEffectParameters(effect, ref W);
        }

        
        /// <summary>
        /// On the first call for an effect, this builds and stores its block. Later calls reuse the
        /// block, so the parameter names are matched only once per effect.
        /// </summary>
        public static void SetupStandardEffectParameters(Effect effect, ref Matrix W) {
            ParameterBlock paramBlock;
            if (!knownEffects.TryGetValue(effect, out paramBlock)) {
                knownEffects[effect] = paramBlock = new ParameterBlock(effect);
            }
            paramBlock.Setup(ref W);
        }

        public static void SetupStandardEffectParameters_NoWorld(Effect effect) {
            // Always builds a new block and overwrites any cached one for this effect. Because a
            // fresh block starts with frameIndex at -1, the frame-wide setters run on every call,
            // and the world overloads then use this new block as well.
            ParameterBlock paramBlock = knownEffects[effect] = new ParameterBlock(effect);
            paramBlock.Setup();
        }
    }
}
