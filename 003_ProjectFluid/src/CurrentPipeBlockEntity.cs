/*
 * Runs a conducting pipe block: it takes charge from neighbouring pipes or conductive blocks, hums
 * while charged, and draws a solid border, a glass shell and, when charged, a current line with a
 * moving bubble. The constructor stores neighbour IDs, and InitializeEntity resolves them into
 * entities, so those entities must already be in the scene. InitializeEntity also decides whether
 * this pipe owns a sound and finds the bubble clamp sides. UpdateState follows the charging source
 * each frame, and UpdateVisualization snapshots Charged into DrawCharged and resets the instancing
 * flag used by Draw. All pipes share one static MeshInstancer, which is flushed after the last
 * pipe in each run of the draw list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    public class CurrentPipeBlockEntity : BlockEntity
    {
        /// <summary>
        /// Unit axis chosen in the constructor from the unfolded direction; UP maps to Vector3.Down
        /// and DOWN to Vector3.Up.
        /// </summary>
        private Vector3 forward;
        public static Vector3 PIPE_BUBBLE_COLOR = new Vector3(1.2f, 1.2f, 2.5f);
        /// <summary>
        /// Draw compares the next entity's DrawOrder against this value to find the end of a run of
        /// pipes, where the shared instancer is flushed.
        /// </summary>
        public const int DRAWORDER = 1089;
        public const float PIPE_CURRENT_THICKNESS = 0.06f;
        public const float PIPE_BUBBLE_THICKNESS = 0.08f;
        /// <summary>
        /// Seconds for one full bubble cycle: UpdateVisualization subtracts deltaSecs / 0.3 from
        /// bubblePos.
        /// </summary>
        public const float PIPE_BUBBLE_MOVE_TIME = 0.3f;

        /// <summary>
        /// Created lazily by the first pipe constructed, with 32 initial cache slots, and then used
        /// by every pipe.
        /// </summary>
        public static MeshInstancer DefaultInstancer = null;
        public const int INSTANCER_INITIAL_CACHE_SIZE = 32;
        private MeshInstancer instancer = null;
        /// <summary>
        /// Set once this pipe is queued in the instancer and cleared in UpdateVisualization, so
        /// each pipe is queued at most once per frame across all instanced stages.
        /// </summary>
        private bool inInstancer = false;

        /// <summary>
        /// Indexed by the block quality level stored in bits 16 and up of the technique hash.
        /// </summary>
        protected static string[] BlockTechniques = { "Technique_Low", "Technique_Medium", "Technique_High" };
        /// <summary>
        /// The stage whose instanced dispatch also clears the instancer; it is NONE when NoDraw is
        /// set.
        /// </summary>
        private int lastInstancedStage;
        /// <summary>
        /// Memoises names built by GetCachedTechnique, so the strings are not rebuilt on every
        /// draw.
        /// </summary>
        private static Dictionary<int, string> cachedTechniques = new Dictionary<int, string>(16);

        #region Properties
        protected override EntityType _type { get { return EntityType.CurrentPipe; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        public override Vector3 Forward { get { return forward; } }
        /// <summary>
        /// Keeps the direction as passed, before the constructor folds opposite directions
        /// together.
        /// </summary>
        public Direction Dir;
        protected override bool _causesCollisions { get { return true; } }
        public bool Charged { get; private set; }
        public bool DrawCharged { get; private set; }
        /// <summary>
        /// When set, UpdateState forces Charged on and drops both charging sources.
        /// </summary>
        public bool ChargedByTrigger = false;
        /// <summary>
        /// UpdateState sets at most one of ChargingPipe and ChargingBlock at a time, and Charged
        /// follows from whether either is set.
        /// </summary>
        public CurrentPipeBlockEntity ChargingPipe { get; set; }
        public IConductiveBlock ChargingBlock { get; set; }
        public override BoundingBox BoundingBox { get { return boundingBox; } }
        public override Matrix Orientation { get { return orient; } protected set { orient = value; } }
        /// <summary>
        /// Scales only the 3x3 rotation part of orient by the uniform Scale and writes Position
        /// into the translation row. With Scale 2, every basis vector doubles, but M41..M43 equal
        /// Position unscaled.
        /// </summary>
        public override void UpdateTransform()
        {
            transform = orient;
            var scale = Scale;
            transform.M11 *= scale;
            transform.M12 *= scale;
            transform.M13 *= scale;
            transform.M21 *= scale;
            transform.M22 *= scale;
            transform.M23 *= scale;
            transform.M31 *= scale;
            transform.M32 *= scale;
            transform.M33 *= scale;
            var _pos = Position;
            transform.M41 = _pos.X;
            transform.M42 = _pos.Y;
            transform.M43 = _pos.Z;
        }

        #endregion
        #region Pipe Effects

        /// <summary>
        /// Bubble phase. It is decreased and then wrapped with %, which keeps the dividend's sign,
        /// so it stays in (-1, 0]. For example, 0.1 s after 0 it is -0.333.
        /// </summary>
        private float bubblePos = 0.0f;
        private bool negDet = false;
        
        /// <summary>
        /// Set by FindBubbleClampPositions when a neighbouring pipe lies ahead (bubbleL) or behind
        /// (bubbleR) along Forward; each changes where the bubble segment ends.
        /// </summary>
        private bool bubbleL = false;
        private bool bubbleR = false;

        protected EffectMeshComp effectMesh;
        protected EffectMeshComp effectMeshGlass;
        protected Effect glassEffect;

        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;

        #region Sound

        public bool HasPipeSound { get; private set; }
        private Sounds.SoundEmitter soundEmitter;
        /// <summary>
        /// When true, the constructor turns off every render stage for this pipe.
        /// </summary>
        public readonly bool NoDraw;

        #endregion

        #endregion

        /// <summary>
        /// Static IDs passed to the constructor; InitializeEntity turns them into the entity arrays
        /// below.
        /// </summary>
        private short[] neighbourCurrentPipe_Indices = null;
        private CurrentPipeBlockEntity[] neighbourCurrentPipes = null;
        private short[] neighbourConductiveBlock_Indices = null;
        public IConductiveBlock[] neighbourConductiveBlocks = null;

        /// <summary>
        /// eSolid falls back to the "SolidBumpEffect" effect. A non-empty ID also registers the
        /// pipe with the scene under that name.
        /// </summary>
        public CurrentPipeBlockEntity(
            Vector3 pos,
            FluidScene scene,
            short blockID,
            short[] neighPipes,
            short[] neighBlocks,
            float _Scale = 1.0f,
            Direction _Dir = Direction.FORWARD,
            bool SteelCage = false,
            Effect eSolid = null,
            string ID = null,
            bool _NoDraw = false)
            : base(pos, scene, blockID, eSolid ?? GameManager.EffectManager.Get("SolidBumpEffect"), -1, 1.0f)
        {
            NoDraw = _NoDraw;
            DrawOrder = DRAWORDER;
            Dir = _Dir;
            if (ID != null && ID != "")
            {
                scene.RegisterEntityWithId(ID, this);
            }
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize) * _Scale);
            var oriOffset = new Vector3(0.5f, 0.5f, 0.5f);
            switch (_Dir)
            {
                case Direction.FORWARD:
                    forward = Vector3.Forward;
                    break;
                case Direction.BACKWARD:
                    forward = Vector3.Backward;
                    break;
                case Direction.LEFT:
                    forward = Vector3.Left;
                    break;
                case Direction.RIGHT:
                    forward = Vector3.Right;
                    break;
                case Direction.UP:
                    forward = Vector3.Down;
                    break;
                case Direction.DOWN:
                    forward = Vector3.Up;
                    break;
            }

            // Opposite directions are folded together, so only FORWARD, RIGHT and UP choose the
            // orientation. forward above keeps the unfolded sign.
            if (_Dir == Direction.BACKWARD)
            {
                _Dir = Direction.FORWARD;
            }
            else if (_Dir == Direction.LEFT)
            {
                _Dir = Direction.RIGHT;
            }
            else if (_Dir == Direction.DOWN)
            {
                _Dir = Direction.UP;
            }
            // Rotates about the block centre by moving the centre to the origin, applying the two
            // direction matrices and moving it back, so the unit block stays in its cell.
            if (_Dir != Direction.FORWARD)
            {
                Orientation = Matrix.CreateTranslation(-oriOffset) * GeoUtils.DirectionMatrix(Direction.RIGHT) *
                    GeoUtils.DirectionMatrix(_Dir) * Matrix.CreateTranslation(oriOffset);
            }
            borderColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_b", null);
            borderNormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("glassblock_border_rusty_nm", null);

            effectMesh = new EffectMeshComp(this, "current_pipe_solid");
            effectMeshGlass = new EffectMeshComp(this, "current_pipe_glass");
            glassEffect = GameManager.EffectManager.Get("CurrentPipe");

            // Otherwise the glass pass is the last instanced stage, so the shared instancer is
            // cleared after transparency.
            if (NoDraw)
                ActiveRenderStages = lastInstancedStage = RenderStage.NONE;
            else
            {
                ActiveRenderStages = RenderStage.RENDERSTATE_ZPREPARE | RenderStage.SHADOWMAP_GEOMETRY | RenderStage.SHADOWMAP_REFRACTION | RenderStage.TRANSPARENCY;
                lastInstancedStage = RenderStage.TRANSPARENCY;
            }

            negDet = Orientation.Determinant() < 0;
            // A steel cage is a separate child entity with its own new block ID at the same
            // position.
            if (SteelCage)
            {
                var border = new BorderSteelBlockEntity(pos, scene, GameManager.NewBlockID(), 1.0f, null);
                childEntities = new Entity[] { border };
            }
            else
                childEntities = new Entity[0];
            neighbourCurrentPipe_Indices = neighPipes;
            neighbourConductiveBlock_Indices = neighBlocks;
            HasPipeSound = false;
            if (DefaultInstancer == null)
                DefaultInstancer = new MeshInstancer(GameManager.Renderer, GameManager.Logger, INSTANCER_INITIAL_CACHE_SIZE);
            instancer = DefaultInstancer;
        }

        private Entity[] childEntities = null;

        public override Entity[] GetChildrenEntities()
        {
            return childEntities;
        }

        /// <summary>
        /// The direct casts throw if an ID resolves to an entity of another type.
        /// </summary>
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMesh.Initialize();
            effectMeshGlass.Initialize();
            int numPipes = 0;
            neighbourCurrentPipes = new CurrentPipeBlockEntity[neighbourCurrentPipe_Indices.Length];
            for (int i = 0; i < neighbourCurrentPipes.Length; i++)
            {
                var o = (CurrentPipeBlockEntity)GameManager.Scene.GetEntityByStaticID(neighbourCurrentPipe_Indices[i]);
                neighbourCurrentPipes[i] = o;
                // Counts neighbours that already own a sound. For pipes A, B and C in a line
                // initialized in that order, A gets a sound, B sees A and gets none, and C sees
                // only B, so it gets one again.
                if (o.HasPipeSound)
                    numPipes++;
            }
            neighbourConductiveBlocks = new IConductiveBlock[neighbourConductiveBlock_Indices.Length];
            for (int i = 0; i < neighbourConductiveBlocks.Length; i++)
            {
                neighbourConductiveBlocks[i] = (IConductiveBlock)GameManager.Scene.GetEntityByStaticID(neighbourConductiveBlock_Indices[i]);
            }

            if (numPipes < 1)
            {
                soundEmitter = GameManager.SoundManager.CreateGeneralSound(
                    Sounds.SoundManager.GeneralSound.ElectPipe, Position,
                    Forward, Up, false);
                // Each emitter gets a random pitch between -0.5 and 0.5.
                soundEmitter.Pitch = QUARAREN.Helper.GetRandomSingle(-0.5f, 0.5f);
                GameManager.SoundManager.AddSound(soundEmitter);
                HasPipeSound = true;
            }
            else
            {
                soundEmitter = null;
                HasPipeSound = false;
            }
            // Clears all charge state, so every initialization starts uncharged until UpdateState
            // finds a source.
            ChargedByTrigger = false;
            Charged = false;
            ChargingBlock = null;
            ChargingPipe = null;
            FindBubbleClampPositions();
        }

        public override void DisposeEntity()
        {
            if(soundEmitter != null)
            {
                soundEmitter.Dispose();
            }
            base.DisposeEntity();
        }

        /// <summary>
        /// A neighbour whose offset projects more than 0.9 onto Forward counts as ahead, and one
        /// below -0.9 counts as behind. For example, a neighbour one unit along Forward gives a dot
        /// of 1 and sets bubbleL, while a side neighbour gives 0 and sets neither.
        /// </summary>
        private void FindBubbleClampPositions()
        {
            for (int i = 0; i < neighbourCurrentPipes.Length; i++)
            {
                Vector3 diff = neighbourCurrentPipes[i].Position - Position;
                float fwd_dot = Vector3.Dot(diff, Forward);
                if (fwd_dot > 0.9f)
                {
                    bubbleL = true;
                }
                else if (fwd_dot < -0.9f)
                {
                    bubbleR = true;
                }
            }
        }

        /// <summary>
        /// Keeps the current source while it stays charged. When the source loses charge it is
        /// dropped, and the search waits until the next call, so Charged reads false for one frame.
        /// Trigger charging overrides all of this.
        /// </summary>
        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            if (!ChargedByTrigger)
            {
                if (ChargingPipe != null || ChargingBlock != null)
                {
                    if (ChargingPipe != null)
                    {
                        if (!ChargingPipe.Charged)
                        {
                            ChargingPipe = null;
                        }
                    }
                    else if (ChargingBlock != null)
                    {
                        if (!ChargingBlock.IsCharged)
                        {
                            ChargingBlock = null;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < neighbourCurrentPipes.Length; i++)
                    {
                        var p = neighbourCurrentPipes[i];
                        if (p.Charged)
                        {
                            // Skips a neighbour that is charged by this pipe, so two adjacent
                            // pipes cannot hold each other's charge once the real source is gone.
                            if (p.ChargingPipe != this)
                            {
                                ChargingPipe = p;
                                break;
                            }
                        }
                    }

                    // Neighbouring pipes are checked first; conductive blocks are only searched
                    // when no pipe qualifies.
                    if (ChargingPipe == null)
                    {
                        for (int i = 0; i < neighbourConductiveBlocks.Length; i++)
                        {
                            var p = neighbourConductiveBlocks[i];
                            if (p.IsCharged)
                            {
                                if (p.ChargingPipe != this)
                                {
                                    ChargingBlock = p;
                                    break;
                                }
                            }
                        }
                    }
                }
                Charged = ChargingBlock != null || ChargingPipe != null;
            }
            else
            {
                ChargingBlock = null;
                ChargingPipe = null;
                Charged = true;
            }
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            effectMesh.Update(deltaSecs);
            effectMeshGlass.Update(deltaSecs);
            // The subtraction runs before the wrap, so a large deltaSecs still leaves bubblePos
            // inside (-1, 0].
            bubblePos -= (deltaSecs / PIPE_BUBBLE_MOVE_TIME);
            bubblePos %= 1.0f;
            if (soundEmitter != null)
            {
                if (Charged && !soundEmitter.IsStarted)
                {
                    soundEmitter.Start();
                }
                else if (!Charged && soundEmitter.IsStarted)
                {
                    soundEmitter.Stop(false);
                }
            }
            // Snapshots the charge for drawing, so the refraction pass sees the value from this
            // update.
            DrawCharged = Charged;
            // Lets Draw queue this pipe again in the new frame.
            inInstancer = false;
            base.UpdateVisualization(deltaSecs);
        }

        private void CheckCharged()
        {

        }

        #region Draw

        /// <summary>
        /// Draws the solid and glass meshes with the caller's first pass, so both shapes cast
        /// shadows.
        /// </summary>
        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            defaultEffect.Parameters["W"].SetValue(Transform);
            var pass = defaultEffect.CurrentTechnique.Passes[0];
            pass.Apply();
            DrawGeometry(RenderStage.SHADOWMAP_GEOMETRY, pass);
            DrawGeometry(RenderStage.TRANSPARENCY, pass);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        /// <summary>
        /// The refraction stage always goes through base.Draw, because OnBeginDraw draws the
        /// current there and returns null. In other stages the pipe is queued once per frame, with
        /// a direct draw if Add fails, and the batch is dispatched when this is the last entity or
        /// the next has another DrawOrder. For example, in [pipeA, pipeB, other], pipeB triggers
        /// the dispatch.
        /// </summary>
        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (stage == RenderStage.SHADOWMAP_REFRACTION || instancer == null)
                base.Draw(deltaSec, stage, ents, whoami);
            else
            {
                if (!inInstancer)
                {
                    if (!instancer.Add(this))
                        base.Draw(deltaSec, stage, ents, whoami);
                    else
                        inInstancer = true;
                }
                if (whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DRAWORDER)
                {
                    DrawInstancedGeometry(stage, stage == lastInstancedStage);
                }
            }
        }

        /// <summary>
        /// The hash packs the quality level into bits 16 and up, instancing into bit 0 and tangents
        /// into bit 1. "_2" is added when instanced and bit 2 is clear. For example, 0x10003 builds
        /// "Technique_Medium_Instanced_TanIn_2".
        /// </summary>
        public static string GetCachedTechnique(int stringhash)
        {
            string tech;
            if (cachedTechniques.TryGetValue(stringhash, out tech))
                return tech;
            else
            {
                tech = BlockTechniques[stringhash >> 16];
                if ((stringhash & 1) != 0)
                    tech += "_Instanced";
                if ((stringhash & 2) != 0)
                    tech += "_TanIn";
                if ((stringhash & 1) != 0 && (stringhash & 4) == 0)
                    tech += "_2";
                cachedTechniques[stringhash] = tech;
                return tech;
            }
        }

        /// <summary>
        /// Returns null for stages that draw no mesh with an effect (the colour stage, and
        /// refraction, which queues current lines); callers skip drawing on null.
        /// </summary>
        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            var eff = effect;
            if (stage == RenderStage.RENDERSTATE_COLOR)
                return null;
            else if (stage == RenderStage.SHADOWMAP_GEOMETRY)
            {
                // Only the shadow geometry stage picks its technique through the cached hash; the
                // other stages use fixed names.
                int hash = GameManager.GameGraphics.BlockQualityLevel << 16;
                if (instanced)
                    hash |= 1;
                if (GameManager.SystemSettings.IncludeTangentsInVB)
                    hash |= 2;
                eff.CurrentTechnique = eff.Techniques[GetCachedTechnique(hash)];
                eff.Parameters["COLORTEX"].SetValue(borderColorMap);
                eff.Parameters["NORMALSTEX"].SetValue(borderNormalMap);
            }
            else if (stage == RenderStage.RENDERSTATE_ZPREPARE)
                eff.CurrentTechnique = eff.Techniques["Technique_ZPre"];
            else if (stage == RenderStage.SHADOWMAP_REFRACTION)
            {
                if (DrawCharged)
                {
                    // Draw current
                    var o = Orientation;
                    var c1 = Vector3.TransformNormal(new Vector3(0.5f, 0.5f, 0.0f), o);
                    var c2 = Vector3.TransformNormal(new Vector3(0.5f, 0.5f, 1.0f), o);
                    // Each end of the bubble segment stays at the pipe end unless a neighbour lies
                    // on that side, in which case it follows bubblePos offset by 0.25.
                    var bubbleL_c0 = Vector3.TransformNormal(new Vector3(0.5f, 0.5f, bubbleR ? bubblePos + 0.25f : 0.0f), o);
                    var bubbleL_c1 = Vector3.TransformNormal(new Vector3(0.5f, 0.5f, bubbleL ? bubblePos - 0.25f : 1.0f), o);
                    GameManager.CurrentDrawManager.DrawSingle(Position + c1, Position + c2, 1.0f, thickness: PIPE_CURRENT_THICKNESS);
                    GameManager.CurrentDrawManager.DrawSingle(
                        Position + bubbleL_c1, Position + bubbleL_c0, 1.0f, thickness: PIPE_BUBBLE_THICKNESS,
                        color: PIPE_BUBBLE_COLOR, bubble: true);
                }
                return null;
            }
            else if (stage == RenderStage.TRANSPARENCY)
            {
                eff = glassEffect;
                var rend = GameManager.Renderer;
                // The glass pass sets counter-clockwise culling itself, before choosing the
                // technique by instancing and fog.
                rend.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                string tech = null;
                if (instanced)
                {
                    if (rend.EnableFog)
                        tech = "Technique_Instanced_Fog";
                    else
                        tech = "Technique_Instanced";
                }
                else
                {
                    if (rend.EnableFog)
                        tech = "Technique_Fog";
                    else
                        tech = "Technique_Normal";
                }
                eff.CurrentTechnique = eff.Techniques[tech];
                if (rend.EnableFog)
                    rend.SetFogParameters(eff, false);
                // The glass samples the "RefractionSource" target as SCENETEX.
                var rTarget = GameManager.Renderer.SemanticTargetCache["RefractionSource"];
                eff.Parameters["SCENETEX"].SetValue(rTarget);
            }
            // Stages that reach this line get the standard parameters from Transform, including
            // instanced draws.
            EffectParameters.SetupStandardEffectParameters(eff, Transform);
            return eff;
        }

        /// <summary>
        /// Applies only the first pass, then hands the queued pipes to the instancer. clear is true
        /// only for lastInstancedStage, so earlier stages reuse the same queue.
        /// </summary>
        protected void DrawInstancedGeometry(int stage, bool clear)
        {
            var effect = OnBeginDraw(stage, true);
            if (effect == null)
                return;
            effect.CurrentTechnique.Passes[0].Apply();
            if (stage == RenderStage.TRANSPARENCY)
                effectMeshGlass.DispatchToInstancer(instancer, stage, clear);
            else if (stage == RenderStage.SHADOWMAP_GEOMETRY || stage == RenderStage.RENDERSTATE_ZPREPARE)
            {
                // Culling is turned off for the solid mesh in both the shadow and Z-prepare
                // stages.
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                effectMesh.DispatchToInstancer(instancer, stage, clear);
            }
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            if (stage == RenderStage.TRANSPARENCY)
                effectMeshGlass.DrawGeometry(stage, pass);
            else if (stage == RenderStage.SHADOWMAP_GEOMETRY || stage == RenderStage.RENDERSTATE_ZPREPARE)
            {
                GameManager.Renderer.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                effectMesh.DrawGeometry(stage, pass);
            }
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }

        #endregion

        #region Save and Restore
        /// <summary>
        /// One short (the charging block's UniqueID) and one bool (Charged) are saved per pipe.
        /// </summary>
        protected override short GetShortLogicStateCount()
        {
            return 1;
        }

        protected override short GetBoolLogicStateCount()
        {
            return 1;
        }

        /// <summary>
        /// ChargingPipe is not saved; a missing block is stored as -1.
        /// </summary>
        protected override void SaveLogicStates(bool[] boolStates,
            short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            boolStates[boolOffset] = Charged;
            shortStates[shortOffset] = ChargingBlock != null ? (ChargingBlock as Entity).UniqueID : (short)(-1);
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        /// <summary>
        /// Charged is true if either frame has it. The block ID comes from frame 1 unless that is
        /// -1: for example, F1 = -1 and F2 = 7 gives 7. The entity is looked up again only when the
        /// ID differs from the current block.
        /// </summary>
        protected override void SetLogicStates(float frame2Weight, bool[] boolStates,
            short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2,
            int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            Charged = boolStates[boolOffsetF1] | boolStates[boolOffsetF2];
            var shortToSet = shortStates[shortOffsetF1] != -1 ? shortStates[shortOffsetF1] : shortStates[shortOffsetF2];
            if (shortToSet != -1 && (ChargingBlock == null || (ChargingBlock as Entity).UniqueID != shortToSet))
            {
                ChargingBlock = scene.GetEntityByUniqueID(shortToSet) as IConductiveBlock;
            }
            else if (shortToSet == -1 && ChargingBlock != null)
            {
                ChargingBlock = null;
            }
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates,
                boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
        #endregion
    }
}
