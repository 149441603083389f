/*
 * An axis-aligned block, BlockSize times a per-axis Scale, drawn with the SolidBlock effect either
 * alone or batched through a BlockInstancer kept per texture index or shared by all. In the
 * z-prepass each block adds itself to its instancer, and all added blocks are dispatched at once.
 * The normal and accept-shot stages then dispatch sub-ranges whose offsets come from static
 * counters; these offsets assume blocks are visited in the same order as in the z-prepass and
 * grouped by DrawOrder. UpdateVisualization refreshes a camera-distance estimate and BlockLod
 * every eighth frame, and OnBeginDraw maps stage, LOD and quality to a technique.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// @brief A Entity We NEED  :)
    /// </summary>
    public class SolidBlockEntity : BlockEntity
    {
        /// <summary>
        /// DrawOrder is DRAWORDER_BASE plus the texture index, so indices 0 to 30 give 920 to 950;
        /// MAX_DRAWORDER marks the end of that range when Draw looks for the last block.
        /// </summary>
        public const int DRAWORDER_BASE = 920;
        /// <summary>
        /// DEFAULT_CACHE_SIZE sizes each per-texture instancer when separate instancers are on;
        /// DEFAULT_CACHE_SIZE_SEPARATE sizes the single shared one otherwise.
        /// </summary>
        public const int DEFAULT_CACHE_SIZE = 200;
        public const int DEFAULT_CACHE_SIZE_SEPARATE = 20;
        public const int MAX_DRAWORDER = 950;
        /// <summary>
        /// Compared against squared distance, so blocks within about 9.5 units (the square root of
        /// 90) get BlockLod 1.
        /// </summary>
        public const float BLOCK_LOD_THRESHOLD_DISTANCE_SQ = 90;
        private const float LowerThreshold = 0.1f;

        /// <summary>
        /// 31 slots, one per texture index; with shared instancing every used slot points to the
        /// same object as slot 0.
        /// </summary>
        public static BlockInstancer[] DefaultInstancer = null; // One for every surface

        private int texIndex = 0;
        
        public int BlockLod = 0;

        public int TextureIndex
        {
            get
            {
                return texIndex;
            }

            set
            {
                // Must stay below 31 to fit DefaultInstancer and the draw-order range; e.g. index
                // 5 gives DrawOrder 925, so a sort by DrawOrder groups blocks by texture.
                Debug.Assert(value < 31);
                texIndex = value;
                DrawOrder = DRAWORDER_BASE + texIndex;
            }
        }

        public readonly bool AcceptShot;

        public readonly Vector3 Scale;
        public readonly float UVScale;

        public Texture2D ColorMap
        {
            get { return BlockTextureLibrary.GetBlockColorMap(texIndex); }
        }

        public Texture2D NormalMap
        {
            get { return BlockTextureLibrary.GetBlockNormalMap(texIndex); }
        }

        public readonly MaterialSettings Material;
        /// <summary>
        /// Eight corners plus the center; the array is static, so every block reuses it in
        /// UpdateVisualization.
        /// </summary>
        private static Vector3[] tempBBCornerStorage = new Vector3[9];

        public override Matrix Transform
        {
            get
            {
                if (dirtyTransform)
                {
                    UpdateTransform();
                }

                return transform;
            }
        }

        public void UpdateTransform()
        {
            var scale = Scale;
            // Applies scale only and then writes the translation row directly, so a block is never
            // rotated.
            Matrix.CreateScale(ref scale, out transform);
            var pos = Position;
            transform.M41 = pos.X;
            transform.M42 = pos.Y;
            transform.M43 = pos.Z;
            dirtyTransform = false;
        }

        protected override EntityType _type { get { return EntityType.SolidBlockEntity; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _causesCollisions { get { return true; } }

        // Distance sqaured from camera
        internal float minSquareCameraDistanceEstimate = 0;
        /// <summary>
        /// May be the instancer shared by all texture indices, depending on
        /// UseSeparateInstancersForBlocks.
        /// </summary>
        protected BlockInstancer Instancer = null;
        /// <summary>
        /// Set in the z-prepass from Instancer.Add and reused by the later stages of the same frame
        /// to choose between batching and drawing alone.
        /// </summary>
        private bool isInInstancerThisFrame = false;

        private readonly Vector3 DefaultAcceptBaseColor = new Vector3(0.2f, 0.2f, 0.75f);

        public SolidBlockEntity(Vector3 pos, FluidScene scene, short blockID, Effect e = null, int _OcclusionBodyRef = -1, int _TextureIndex = 0, bool _AcceptShot = false, Vector3? _Scale = null)
            : base(pos, scene, blockID, e ?? GameManager.EffectManager.Get("SolidBlock"), _OcclusionBodyRef)
        {
            AcceptShot = _AcceptShot;
            Scale = _Scale ?? Vector3.One;
            boundingBox = new BoundingBox(pos, pos + (new Vector3(GameConstants.BlockSize) * Scale));
            // Only AcceptShot blocks join the alpha-add stage, which draws the highlight.
            ActiveRenderStages = Renderer.RS_ZPRE_NEWAGE | Renderer.RS_NORMAL | (AcceptShot ? Renderer.RS_ALPHA_ADD : 0);

            // The static table is allocated once, by the first block constructed.
            if (DefaultInstancer == null)
                DefaultInstancer = new BlockInstancer[31];
            if (GameManager.SystemSettings.UseSeparateInstancersForBlocks)
            {
                if (DefaultInstancer[_TextureIndex] == null)
                    DefaultInstancer[_TextureIndex] = new BlockInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
            }
            else
            {
                if (DefaultInstancer[0] == null)
                    DefaultInstancer[0] = new BlockInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE_SEPARATE);
                // Aliasing slot 0 makes every texture index share one instancer of capacity 20.
                DefaultInstancer[_TextureIndex] = DefaultInstancer[0]; // all become the same object
            }
            Instancer = DefaultInstancer[_TextureIndex];

            TextureIndex = _TextureIndex;
            Material = BlockTextureLibrary.GetBlockMaterialSettings(TextureIndex);

            IsPotentialOccluder = true;

            // UV tiling depends on how even the scale is. Example: Scale (1,1,1) has max 1 and
            // mean 1 > 0.5, so uvScale is 4 and UVScale = max(0.25, 1) = 1. Scale (10,10,1) has
            // mean 7 > 5, so UVScale = max(0.25, 0.1) = 0.25. Scale (8,1,1) has mean 3.33, not
            // above 4 but above 2.4, so UVScale = max(0.333, 0.125) = 0.333.
            float maxScale = Math.Max(Scale.X, Math.Max(Scale.Y, Scale.Z));
            float uvScale = 2;
            float aScale = (Scale.X + Scale.Y + Scale.Z) / 3.0f;
            if (aScale > maxScale * 0.5f)
            {
                uvScale = 4;
            }
            else if (aScale > maxScale * 0.3f)
            {
                uvScale = 3;
            }
            UVScale = Math.Max(1.0f / uvScale, 1.0f / maxScale);
        }


        public override void UpdateVisualization(float deltaSec)
        {
            // Adding DrawOrder staggers the refresh, so blocks with different textures can update
            // on different frames; each block still refreshes once every 8 frames.
            if ((GameManager.FrameIndex + DrawOrder) % 8 == 0)
            {
                var cameraPos = GameManager.Camera.Position;
                float minDist = 1e10f;
                // Only corners and center are sampled, so the minimum is an estimate that can
                // exceed the true distance to the nearest point of a face.
                BoundingBox.GetCorners(tempBBCornerStorage);
                tempBBCornerStorage[8] = Center;
                foreach (var corner in tempBBCornerStorage)
                {
                    float dist = (corner - cameraPos).LengthSquared();

                    if (dist < minDist)
                        minDist = dist;
                }
                minSquareCameraDistanceEstimate = minDist;
                // Near blocks get LOD 1 and far ones 0; e.g. a squared distance of 50 gives 1 and
                // 120 gives 0.
                BlockLod = minDist > BLOCK_LOD_THRESHOLD_DISTANCE_SQ ? 0 : 1;
            }

            // Every block's update zeroes the shared batch counters.
            solidBlockInstanceCount = 0;
            totalSolidBlockInstanceCount = 0;
        }

        /// <summary>
        /// Shared by all blocks. solidBlockInstanceCount counts blocks in the current batch, and
        /// totalSolidBlockInstanceCount is the instancer offset where that batch starts.
        /// acceptShotInstanceOffset is the start offset for the alpha-add stage, and
        /// lastDispatchEntity is the block whose effect setup is applied to the whole batch.
        /// </summary>
        static int totalSolidBlockInstanceCount = 0;
        static int solidBlockInstanceCount = 0;
        static int acceptShotInstanceOffset = 0;
        static SolidBlockEntity lastDispatchEntity = null;
        /// <summary>
        /// Only the z-prepass, normal and alpha-add stages batch, and only when the block has an
        /// instancer; any other stage, or no instancer, draws the block on its own.
        /// </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            // NEW: Instancing applies here
            if (!(stage == Renderer.RS_NORMAL || stage == Renderer.RS_ALPHA_ADD || stage == Renderer.RS_ZPRE_NEWAGE) || Instancer == null)
            {
                base.Draw(deltaSec, stage, ents, whoami); // Do nothing special on this frame
                return;
            }

            if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                // The first block of a z-prepass, seen while the counter is zero, clears the
                // instancer and the accept-shot offset.
                if (solidBlockInstanceCount == 0)
                {
                    // Only reinitialize on the first block of 0
                    acceptShotInstanceOffset = -1;
                    Instancer.Clear();
                }
                // Add reports whether the block got a slot; a block that did not fit is drawn on
                // its own in every batched stage this frame.
                isInInstancerThisFrame  = Instancer.Add(this);
            }

            if (!isInInstancerThisFrame)
            {                
                base.Draw(deltaSec, stage, ents, whoami); // Do nothing special on this frame
            }
            else
            {
                ++solidBlockInstanceCount;
                lastDispatchEntity = this;
            }

            // A batch ends at the end of the list. In the normal and alpha-add stages it also ends
            // when the next entity's DrawOrder differs, and in the normal stage when its BlockLod
            // differs, which casts that entity to SolidBlockEntity. In the z-prepass it ends only
            // when the next entity leaves the block draw-order range.
            bool isLastEntity = whoami == ents.Count - 1;
            bool isLast = isLastEntity;
            Entity nextEntity = null;
            if (!isLast)
            {
                nextEntity = ents[whoami + 1];
                if (stage != Renderer.RS_ZPRE_NEWAGE)
                {
                    isLast = nextEntity.DrawOrder != DrawOrder;
                    if (!isLast && stage == Renderer.RS_NORMAL)
                        isLast = ((SolidBlockEntity)nextEntity).BlockLod != BlockLod;
                }
                else
                {
                    isLast = nextEntity.DrawOrder > MAX_DRAWORDER;
                }
            }

            if (isLast)
            {
                if (stage == Renderer.RS_ZPRE_NEWAGE)
                {
                    // The z-prepass sends all added instances in one call with offset 0 and count
                    // -1, then resets both counters for the later stages.
                    Effect effect = lastDispatchEntity.OnBeginDraw(stage, true);
                    effect.CurrentTechnique.Passes[0].Apply();
                    Instancer.Dispatch(cube_verts, cube_indices, false, true, -1, -1, -1, -1, -1, 0, -1);
                    totalSolidBlockInstanceCount = 0;
                    solidBlockInstanceCount = 0;
                }
                else
                {
                    if (solidBlockInstanceCount > 0)
                    {
                        Effect effect = lastDispatchEntity.OnBeginDraw(stage, true);
                        effect.CurrentTechnique.Passes[0].Apply();

                        // Example: in the normal stage, three texture-0 blocks and then two
                        // texture-1 blocks dispatch offset 0 with count 3, then offset 3 with
                        // count 2, matching the order they were added in the z-prepass. The
                        // alpha-add stage starts at the recorded accept-shot offset instead.
                        if ((totalSolidBlockInstanceCount + solidBlockInstanceCount <= Instancer.GetCount()))
                        {
                            // Should only extract the cutout instances for 128 (saves on calls. 0 is the primary bound index)
                            Instancer.Dispatch(cube_verts, cube_indices, false, true, -1, -1, -1, -1, -1, stage == Renderer.RS_ALPHA_ADD ? acceptShotInstanceOffset : totalSolidBlockInstanceCount, solidBlockInstanceCount);
                        }
                        else
                        {
                            // We're out of our indices potential range - break the batch and continue
                            Debug.Assert(false, "Instancing vertexOffset OOB - logic error.");
                        }

                        // Get the first offset
                        if (stage == Renderer.RS_NORMAL && lastDispatchEntity.AcceptShot && acceptShotInstanceOffset == -1)
                        {
                            // Set once per frame, from the first normal-stage batch whose last
                            // block accepts shots; the z-prepass resets it to -1.
                            acceptShotInstanceOffset = totalSolidBlockInstanceCount;
                        }

                        totalSolidBlockInstanceCount += solidBlockInstanceCount;
                        solidBlockInstanceCount = 0;
                    }

                    // Leaving the block range or the list resets the running offset, so the next
                    // stage starts again at 0.
                    if (isLastEntity || nextEntity.DrawOrder > MAX_DRAWORDER)
                        totalSolidBlockInstanceCount = 0;
                }
            }
        }

        protected override Effect OnBeginDraw(int stage)
        {
            // The non-instanced path, used when a block is drawn on its own.
            return OnBeginDraw(stage, false);
        }

        public static string GetCachedTechnique(int stringhash)
        {
            string str;
            if (cachedTechniques.TryGetValue(stringhash, out str))
                return str;
            // Key layout: the quality level sits in bits 16 and up and must be 0, 1 or 2 to index
            // BlockTechniques; bit 0 adds _Instanced and bit 1 adds _TanIn. Example: (2 << 16) | 3
            // builds Technique_High_Instanced_TanIn. The dictionary keeps each string, so
            // concatenation happens once per key.
            str = BlockTechniques[stringhash >> 16];
            if ((stringhash & 1) != 0)
                str += "_Instanced";
            if ((stringhash & 2) != 0)
                str += "_TanIn";
            cachedTechniques[stringhash] = str;
            return str;
        }

        // To allow our dumb usage above - kinda hacky, we need to unify the Effect usage gah.
        public static string GetCachedTechnique(bool instancing)
        {
            // Builds the same key the normal stage uses for BlockLod above 0, always with the
            // global block quality.
            int stringhash = GameManager.GameGraphics.BlockQualityLevel << 16;
            if (instancing)
                stringhash |= 1;
            if (GameManager.SystemSettings.IncludeTangentsInVB)
                stringhash |= 2;
            return GetCachedTechnique(stringhash);
        }

        protected static string[] BlockTechniques = new string[] { "Technique_Low", "Technique_Medium", "Technique_High" };

        private static Dictionary<int, string> cachedTechniques = new Dictionary<int, string>(16);
        private float CalculateHighlightPhase(float t)
        {
            // Sin(2t) + 1 times 0.25 spans 0 to 0.5; that is scaled by the scene's
            // AcceptShotEdgeScale S and clamped to between 0.1 times S and 1. Example with S 1:
            // sin -1 gives 0, raised to 0.1, and sin 0 gives 0.25.
            float r = ((float)Math.Sin(t * 2f) + 1f) * 0.25f * GameManager.Scene.AcceptShotEdgeScale;
            if (r > 1.0f)
                return 1;
            if (r < LowerThreshold * GameManager.Scene.AcceptShotEdgeScale)
                return LowerThreshold * GameManager.Scene.AcceptShotEdgeScale;
            return r;
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            if (stage == Renderer.RS_ALPHA_ADD) // AcceptGraviShot
            {
                // Below PCQualityLevel 3 the _Low variant of the highlight technique is used.
                effect.CurrentTechnique = effect.Techniques[(instanced ? "Technique_Instanced_HighlightGraviShotAcceptorBlock" : "Technique_HighlightGraviShotAcceptorBlock") +
                    (GameManager.PCQualityLevel < 3 ? "_Low" : "")];
                float a = CalculateHighlightPhase(GameManager.AbsTime);
                effect.Parameters["HIGHLIGHT_PHASE"].SetValue(a);
                effect.Parameters["HIGHLIGHT_COLOR"].SetValue(DefaultAcceptBaseColor * GameManager.Scene.AcceptShotBaseColorScale);
                // Instanced draws set no world matrix or UV_SCALE here; non-instanced draws bind
                // UVScale and refresh a dirty transform before passing it on.
                if (instanced)
                {
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                }
                else
                {
                    effect.Parameters["UV_SCALE"].SetValue(new Vector2(UVScale, UVScale));
                    if (dirtyTransform)
                    {
                        UpdateTransform();
                    }
                    EffectParameters.SetupStandardEffectParameters(effect, ref transform);
                }
                return effect;
            }
            else if (stage == Renderer.RS_NORMAL)
            {
                // Far blocks (BlockLod 0) always use quality 0, which is Technique_Low; only near
                // blocks use the configured BlockQualityLevel and get the normal map and parallax
                // settings.
                int stringhash = (BlockLod > 0 ? GameManager.GameGraphics.BlockQualityLevel : 0) << 16;
                if (instanced)
                    stringhash |= 1;
                if (GameManager.SystemSettings.IncludeTangentsInVB)
                    stringhash |= 2;
                effect.CurrentTechnique = effect.Techniques[GetCachedTechnique(stringhash)];
                
                effect.Parameters["COLORTEX"].SetValue(ColorMap);
                
                if (BlockLod > 0)
                {
                    effect.Parameters["NORMALSTEX"].SetValue(NormalMap);
                    effect.Parameters["PARALLAX_SCALE_BIAS"].SetValue(new Vector2(Material.ParallaxHeightScale, Material.ParallaxHeightOffset));
                }
                
                // Glossiness is divided by 255 and packed next to bump and specular strength.
                effect.Parameters["MATERIAL_SETTINGS"].SetValue(new Vector3(Material.BumpStrength, Material.SpecularStrength, Material.Glossiness / 255.0f));
                
                if (instanced)
                {
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                }
                else
                {
                    effect.Parameters["UV_SCALE"].SetValue(new Vector2(UVScale, UVScale));
                    if (dirtyTransform)
                    {
                        UpdateTransform();
                    }
                    EffectParameters.SetupStandardEffectParameters(effect, ref transform);
                }

                return effect;
            }
            else if (stage == Renderer.RS_ZPRE_NEWAGE)
            {
                // The z-prepass sets only the technique and transforms, with no textures, so the
                // last block's setup serves the whole instanced batch.
                effect.CurrentTechnique = effect.Techniques[instanced ? "Technique_ZPre_Instanced" : "Technique_ZPre"];
                
                if (instanced)
                {
                    EffectParameters.SetupStandardEffectParameters_NoWorld(effect);
                }
                else
                {
                    effect.Parameters["UV_SCALE"].SetValue(new Vector2(UVScale, UVScale));
                    if (dirtyTransform)
                    {
                        UpdateTransform();
                    }
                    EffectParameters.SetupStandardEffectParameters(effect, ref transform);
                }

                return effect;
            }

            // Other stages fall back to the base entity's setup.
            return base.OnBeginDraw(stage);
        }
    }
}
