/*
 * Places a textured quad (graffiti, decal or painting) on a block face and draws it in a decal or
 * alpha-blend render stage. The texture is picked by an index into static path tables. The
 * constructor sets orientation, the offset along the normal and the bounding box, picks the render
 * stage from a per-slot lookup and loads the texture at once. InitializeEntity then builds the
 * plane mesh, and DrawGeometry builds it lazily if that was skipped. Each frame OnBeginDraw binds
 * intensity, texture and transform and picks a technique, and DrawGeometry issues the draw; a slot
 * whose path is null leaves the texture null and every draw path returns early.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    /// <summary>
    /// Bear with me, this is all pretty hacky/hardcoded.
    /// 
    /// Wanted to create a class that interfaces with the EntityID system. Only here to support a specific editor "what-if"...
    /// </summary>
    public class GraffitiEntity : OrientedEntity
    {
        public const int DRAWORDER = 1085;

        #region BUILTIN GRAFFITI TEXTURES HACK 8-D
        /// <summary>
        /// Texture paths by slot, read at TextureIndex modulo the table length; null slots have no
        /// texture. The field is static, so swapping in the high-res table, in the constructor or
        /// in SetQuality, changes it for every instance, and nothing here swaps it back.
        /// </summary>
        public static string[] textureTable = new string[]
        {
            null, // 0
            null,
            null,
            null,
            null, // 4
            null,
            null,
            null,
            null,
            "graffitis_midres/ingredients", // 9
            null, // 10
            null, // 11
            null, // 12
            "graffitis/gravigun3", // 13
            null, // 14

            "decals_midres/risse", // 15
            "decals_midres/risse-dunkler", // 16
            "decals_midres/dreck-patina", // 17
            "decals_midres/dreck-patina-2", // 18
            "decals_midres/dreck-patina-3", // 19
            "decals_midres/dreck-patina_b", // 20
            "decals_midres/risse-dunkler_b", // 21
            "decals_midres/dreck-ecken", // 22
            "decals_midres/dreck-verlaufen", // 23
            "graffitis_midres/extra-bilder-2_cropped",
            "graffitis_midres/extra-bilder_cropped",
            "graffitis/strudel_cropped",
            "graffitis/boxart-decal",

            "hidden_paintings/pt_hourglass", // 28
            "hidden_paintings/pt_vortex", // 29
            "hidden_paintings/pt_building",
            "hidden_paintings/pt_burning",
            "hidden_paintings/pt_equilibrium",
            "hidden_paintings/pt_heart",
            "hidden_paintings/pt_intro",
            "hidden_paintings/pt_maze",
            "hidden_paintings/pt_pacifier",
            "hidden_paintings/pt_stairs",
            "hidden_paintings/pt_tower",
            "hidden_paintings/pt_trench",
        };

        /// <summary>
        /// High-res counterpart with the same 40 slots in the same order, so an index names the
        /// same image in both tables.
        /// </summary>
        public static string[] textureTableHighRes = new string[]
        {
            null, // 0
            null,
            null,
            null,
            null, // 4
            null,
            null,
            null,
            null,
            "graffitis/ingredients", // 9
            null, // 10
            null, // 11
            null, // 12
            "graffitis/gravigun3", // 13
            null, // 14

            "decals/risse", // 15
            "decals/risse-dunkler", // 16
            "decals/dreck-patina", // 17
            "decals/dreck-patina-2",
            "decals/dreck-patina-3",
            "decals/dreck-patina_b",
            "decals/risse-dunkler_b",
            "decals/dreck-ecken",
            "decals/dreck-verlaufen",
            "graffitis/extra-bilder-2_cropped",
            "graffitis/extra-bilder_cropped",
            "graffitis/strudel_cropped",  // 26
            "graffitis/boxart-decal",  // 27

            "hidden_paintings/pt_hourglass", // 28
            "hidden_paintings/pt_vortex", // 29
            "hidden_paintings/pt_building",
            "hidden_paintings/pt_burning",
            "hidden_paintings/pt_equilibrium",
            "hidden_paintings/pt_heart",
            "hidden_paintings/pt_intro",
            "hidden_paintings/pt_maze",
            "hidden_paintings/pt_pacifier",
            "hidden_paintings/pt_stairs",
            "hidden_paintings/pt_tower",
            "hidden_paintings/pt_trench",
        };

        // load these directly atm, you are stuck with these on the RenderTarget pulldown
        public static int[] hotGraffitiTextures = new []
        {
            15,16,17,18,19,20,21,22,23
        };
        #endregion

        /// <summary>
        /// One flag per texture slot, 40 entries like the path tables, and the constructor asserts
        /// the lengths match; true selects the decal stage, e.g. slot 18 is true and slot 24 is
        /// false.
        /// </summary>
        private static bool[] isDecalLikeLUT = new []
        {
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            false,
            true,
            false,
            false,
            true,
            true,
            true,
            true,
            true,
            true,
            false,
            false,
            false,
            false,
            true,
            true,
            true,
            true,
            true,
            true,
            true,
            true,
            true,
            true,
            true,
            true
        };

        /// <summary>
        /// Stays null until LoadTexture finds a non-null path; while null, OnBeginDraw returns null
        /// and DrawGeometry draws nothing.
        /// </summary>
        private Texture2D graffitiTexture = null;
        private readonly BoundingBox boundingBox;

        public readonly float ScaleX;
        public readonly float ScaleY;
        public readonly Direction Dir;
        public readonly Vector2 UVOffset;
        public readonly Vector2 UVScaling;
        public readonly float UVRotation;
        public int TextureIndex;
        /// <summary>
        /// Built by CreateMesh, either in InitializeEntity or lazily on the first draw; its
        /// VertexCount sizes the draw call.
        /// </summary>
        private VertexBuffer verts;
        private IndexBuffer indices;
        public readonly float Intensity;
        public readonly float OffsetAlongNormal;
        public readonly bool MirrorX;
        public readonly bool MirrorY;

        // This is all we need :)
        private bool isDecalLike = false;
        public readonly bool Additive = false;

        #region Fulfillment of the Entity contract
        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return false; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override Microsoft.Xna.Framework.BoundingBox BoundingBox { get { return boundingBox; } }
        public override Matrix Transform
        {
            get
            {
                // Scales local X by ScaleX and local Z by ScaleY and leaves Y at 1, so the plane
                // grows in width and depth but not along its normal; it is then rotated by
                // Orientation, and the position is written into the translation row. Example:
                // ScaleX 2, ScaleY 3 and an identity orientation give a 2 by 3 plane at Position.
                Matrix mat = Matrix.Identity;
                mat.M11 = ScaleX;
                mat.M33 = ScaleY;
                mat *= Orientation;

                mat.M41 = Position.X;
                mat.M42 = Position.Y;
                mat.M43 = Position.Z;

                return mat;
            }
        }
        #endregion

        public GraffitiEntity(Vector3 pos, FluidScene scene, float _ScaleX, float _ScaleY, Direction _Dir = Direction.UP, int _TextureIndex = 0, Vector2? _UVOffset = null, Vector2? _UVScaling = null, float _UVRotation = 0.0f, float _Intensity = 1.0f, float _OffsetAlongNormal = 0.0f, bool _MirrorX = false, bool _MirrorY = false, bool _Additive = false, string ID = null) : base(pos, scene, GameManager.EffectManager.Get("Graffiti"))
        {
            // Building any graffiti with TextureResolution 2 or more switches the shared table for
            // all instances, before the assert and the lookups below read it.
            if(GameManager.TextureResolution >= 2)
            {
                textureTable = textureTableHighRes;
            }

            Debug.Assert(isDecalLikeLUT.Length == textureTable.Length);

            if(ID != null)
            {
                scene.RegisterEntityWithId(ID, this);
            }

            // Stuff it in temporarily
            MirrorX = _MirrorX;
            MirrorY = _MirrorY;
            OffsetAlongNormal = _OffsetAlongNormal;
            Additive = _Additive;

            // Get our final BBox right.
            var extents = new Vector3(_ScaleX, 1, _ScaleY);
            // Orientation must be set first, because the extents and the offset along the normal
            // below both depend on it.
            Orientation = GeoUtils.DirectionMatrix(_Dir);
            // TransformNormal rotates the extents without translating them, so components can turn
            // negative; that is why the box is rebuilt from per-axis min and max. Example: with
            // _pos (0,0,0) and rotated extents (2,-1,3), the box runs from (0,-1,0) to (2,0,3).
            extents = Vector3.TransformNormal(extents, Orientation);
            // The offset is applied before a and b are taken, so the box encloses the shifted
            // quad.
            _pos = _pos + (Orientation.Up * OffsetAlongNormal); // Move it along the normal
            Vector3 a = _pos;
            Vector3 b = _pos + extents;
            boundingBox = new BoundingBox(new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)),
                                          new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)));

            // These need to be loaded upon object creation directly.
            DrawOrder = DRAWORDER;
            TextureIndex = _TextureIndex;
            // Taken from the lookup table for this slot; stage 2048 is chosen for decal-like slots
            // unless Additive is set, otherwise stage 4 is used.
            isDecalLike = isDecalLikeLUT[TextureIndex % textureTable.Length];

            ActiveRenderStages = (isDecalLike && !_Additive) ? Renderer.RS_DECAL : Renderer.RS_ALPHA_BLEND;
            // Runs before the UV fields and scales are assigned; LoadTexture reads only
            // TextureIndex and the static tables, so that order does not affect it.
            LoadTexture();

            UVOffset = _UVOffset ?? Vector2.Zero;
            UVScaling = _UVScaling ?? Vector2.One;
            UVRotation = _UVRotation;
            Dir = _Dir;

            ScaleX = _ScaleX;
            ScaleY = _ScaleY;
            Intensity = _Intensity;
        }

        /// <summary>
        /// Clears the old texture before reloading, so moving to a slot with a null path leaves the
        /// entity drawing nothing. The mesh, the render stage and the decal flag keep the values
        /// set at construction.
        /// </summary>
        public void SetTextureIndex(int id)
        {
            TextureIndex = id;
            graffitiTexture = null;

            LoadTexture();
        }

        private void LoadTexture()
        {
            // Wraps the index into the table, e.g. 41 with 40 slots reads slot 1.
            var index = TextureIndex % textureTable.Length;
            var textureStr = textureTable[index];

            if(textureStr == null)
            {
                return;
            }

            // The nine slots in hotGraffitiTextures load with a null content manager; every other
            // path goes through GameManager.SceneContentManager.
            if(hotGraffitiTextures.Contains(index))
            {
                graffitiTexture = GameManager.TextureManager.LoadNoAsync<Texture2D>(textureStr, null);
            }
            else
            {
                graffitiTexture = GameManager.TextureManager.LoadNoAsync<Texture2D>(textureStr, GameManager.SceneContentManager);
            }
        }

        // Needed to inject bindings on the effect
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            if(graffitiTexture == null)
            {
                return;
            }

            var device = GameManager.GraphicsDevice;

            // Covers an entity whose InitializeEntity ran while the texture was null and that
            // later got one through SetTextureIndex.
            if(verts == null)
            {
                CreateMesh();
            }

            device.SetVertexBuffer(verts);
            device.Indices = indices;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, verts.VertexCount, 0, indices.IndexCount / 3); // 2 tris

            GameManager.Renderer.PushDrawCall();
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // The mesh must not exist yet; calling this twice, or after DrawGeometry has already
            // built the mesh lazily, trips the assert.
            Debug.Assert(verts == null);

            if(graffitiTexture == null)
            {
                return;
            }

            CreateMesh();
        }

        public override void DisposeEntity()
        {
            base.DisposeEntity();

            graffitiTexture = null;
            // Also unbinds the texture from the effect, so the effect no longer refers to it after
            // disposal.
            effect.Parameters["GRAFFITI_TEX"].SetValue(null as Texture);
        }

        // Injects parameters
        protected override Effect OnBeginDraw(int stage)
        {
            if(graffitiTexture == null)
            {
                return null;
            }

            var eff = effect;
            eff.Parameters["GRAFFITI_INTENSITY"].SetValue(Intensity);
            eff.Parameters["GRAFFITI_TEX"].SetValue(graffitiTexture);
            EffectParameters.SetupStandardEffectParameters(effect, Transform);

            string altTechnique;
            // The technique follows the stage chosen in the constructor: the decal stage is only
            // active for non-additive decal-like slots, hence the assert. Additive graffiti in the
            // alpha-blend stage also samples the LightAccum target through LIGHTING_TEX, and every
            // other case uses Technique_BWGraffiti.
            if(stage == Renderer.RS_DECAL)
            {
                Debug.Assert(!Additive);
                altTechnique = "Technique_Decal";
            }
            else if (Additive)
            {
                altTechnique = "Technique_AdditiveDecal";
                effect.Parameters["LIGHTING_TEX"].SetValue(GameManager.Renderer.SemanticTargetCache["LightAccum"]);
            }
            else
            {
                altTechnique = "Technique_BWGraffiti";
            }

            eff.CurrentTechnique = eff.Techniques[altTechnique];

            return eff;
        }

        protected void CreateMesh()
        {
            // UVs come from the offset, scaling, rotation and mirror flags, all of which the
            // constructor sets.
            GeoUtils.CreatePlane(out verts, out indices, UVOffset, UVScaling, UVRotation, MirrorX, MirrorY, true);
        }

        public static void SetQuality()
        {
            // Switches to the high-res table only at PcQualityLevel 4 or more; a lower level keeps
            // whichever table is current.
            if(GameManager.PcQualityLevel >= 4)
            {
                textureTable = textureTableHighRes;
            }
        }
    }
}
