/*
 * Implements a copper block that takes charge from neighbouring current pipes and draws as a
 * bevelled cube. The constructor stores the pipes' static IDs, and InitializeEntity resolves them
 * to entities, so it must run before UpdateState. Each update, the block connects, switches or
 * drops its pipe through the conductive component. Drawing batches blocks of the same insulation
 * through one static BlockInstancer, fills it in the deferred stage and flushes it at the end of
 * each run of equal draw order. The charged stage is drawn per block with a scrolling distortion
 * effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using System.Collections.Generic;
using System.Diagnostics;

namespace ProjectFluid
{
    /// <summary>
    /// Represents a conductive metal block
    /// </summary>
    /// 
    public class ConductiveBlockEntity : SolidBlockEntity, IConductiveBlock, ICurrentConnectionEnd
    {
        public const float CONDUCTIVE_RADIUS = 3.5f;
        /// <summary>
        /// Insulated blocks use 993 and bare blocks 994, so each kind sorts into its own contiguous
        /// run, which the batch flush in Draw depends on.
        /// </summary>
        public const int DRAWORDER = 993;
        public const int INSTANCER_INITIAL_CACHE_SIZE = 16;

        /// <summary>
        /// Always true, so UpdateState re-evaluates the pipe connection every frame.
        /// </summary>
        protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }

        protected override EntityType _type
        {
            get
            {
                return EntityType.SolidBlock | EntityType.ConductiveBlock;
            }
        }

        protected StaticBodyComp bodyComp;

        private Vector3 _center;

        public readonly bool IsInsulated;

        private ConductiveComponent conductiveComp;

        private Effect currentEffect;

        /// <summary>
        /// UV scroll speed for the charged effect, used in UpdateVisualization.
        /// </summary>
        private float moveSpeed;

        /// <summary>
        /// A random direction per block, so neighbouring blocks don't scroll in lockstep.
        /// </summary>
        private Vector2 distortionDirection;

        /// <summary>
        /// Accumulated visualization time; the UV offset is derived from it.
        /// </summary>
        private float absTime;

        private BevelCubeComp bevel;

        /// <summary>
        /// This block is needed to work, lightning of the model mesh, but nothing to draw here
        /// </summary>
        public readonly bool NoDraw;

        /// <summary>
        /// Created lazily by the first bare block constructed and then shared by every bare block.
        /// </summary>
        public static BlockInstancer DefaultInstancer;

        /// <summary>
        /// The insulated counterpart, likewise created by the first insulated block.
        /// </summary>
        public static BlockInstancer DefaultInstancerInsulated;

        private readonly BlockInstancer instancer;

        /// <summary>
        /// The stage at which the dispatch clears the instancer. Instances are added only in the
        /// deferred stage, so that list is reused in the conductive-block stage and emptied there.
        /// </summary>
        private readonly int lastInstancedStage;

        public override ConductiveComponent GetConductiveComp()
        {
            return conductiveComp;
        }

        public CurrentPipeBlockEntity ChargingPipe
        {
            get
            {
                return conductiveComp.ConnectedPipe;
            }
        }


        public Vector2 UVOffset { get; private set; }


        #region IConductiveEntity

        /// <summary>
        /// Center of the conductive block
        /// </summary>
        public override Vector3 Center
        {
            get
            {
                return _center;
            }
        }

        public override RigidBody Body
        {
            get
            {
                return bodyComp.Body;
            }
        }

        /// <summary>
        /// Used to visualize charging, not for physics!
        /// </summary>
        public Vector3 ChargeCenter
        {
            get
            {
                return JitterConvert.Convert(conductiveComp.WorldPosition);
            }
        }

        public bool IsCharged
        {
            get
            {
                return conductiveComp.IsCharged;
            }
        }

        #endregion

        /// <summary>
        /// Not kept as reference because won't change anytime
        /// </summary>
        private short[] neighbourCurrentPipe_Indices = null;
        /// <summary>
        /// These are filled in InitializeEntity; entries may be null, and the update loops skip
        /// them.
        /// </summary>
        private CurrentPipeBlockEntity[] neighbourCurrentPipes = null;
        /// <summary>
        /// Set in the deferred stage and reused in the conductive stage; false means the instancer
        /// did not take this block, so it draws alone.
        /// </summary>
        private bool isInInstancerThisFrame = false;

        public ConductiveBlockEntity(Vector3 pos,
            FluidScene scene, bool isInsulated, short blockID, short[] neighPipes, Effect e = null, int _OcclusionBodyRef = -1, bool _NoDraw = false)
            : base(pos, scene, blockID, e, _OcclusionBodyRef, isInsulated ? BlockTextureLibrary.GetBlockColorMap_CopperGray_Index() : BlockTextureLibrary.GetBlockColorMap_Copper_Index())
        {
            NoDraw = _NoDraw;
            IsInsulated = isInsulated;

            if (isInsulated)
                currentEffect = GameManager.EffectManager.Get("InsulatedConductiveBlock");
            else
                currentEffect = GameManager.EffectManager.Get("ConductiveBlock");

            moveSpeed = 0.03f;
            distortionDirection = GeoUtils.RandomVec2();
            // pos is the minimum corner: with a block size of 1 at (2,0,0), the center is
            // (2.5,0.5,0.5) and the box spans (2,0,0) to (3,1,1).
            _center = pos + new Vector3(GameConstants.HalfBlockSize);
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize));

            // The static box collider is block-sized and sits at zero offset from the entity.
            bodyComp = new StaticBodyComp(this, Vector3.Zero,
                new BoxShape(JitterConvert.Convert(new Vector3(GameConstants.BlockSize))), GameConstants.MATERIAL_BLOCK_SURFACE);

            // The charge point sits at zero local offset, with the standard conductive charge
            // distance.
            conductiveComp = new ConductiveComponent(this, Jitter.LinearMath.JVector.Zero, GameConstants.CONDUCTIVE_BLOCK_CHARGE_DIST);

            // The inherited Instancer is cleared; batching goes through the private instancer
            // field instead.
            Instancer = null;

            neighbourCurrentPipe_Indices = neighPipes;
            bevel = new BevelCubeComp(this, isInsulated ? BlockTextureLibrary.GetBlockColorMap_CopperGray_Index() : BlockTextureLibrary.GetBlockColorMap_Copper_Index());
            bevel.setUsesBlockInstancer();
            if (NoDraw)
            {
                // With no active stages the block is never drawn; UpdateVisualization returns
                // early, so this zero is kept.
                ActiveRenderStages = 0;
            }

            // Pick the shared instancer for this insulation kind, creating it on first use.
            if (isInsulated)
            {
                if (DefaultInstancerInsulated == null)
                    DefaultInstancerInsulated = new BlockInstancer(GameManager.Renderer, GameManager.Logger, INSTANCER_INITIAL_CACHE_SIZE);
                instancer = DefaultInstancerInsulated;
            }
            else
            {
                if (DefaultInstancer == null)
                    DefaultInstancer = new BlockInstancer(GameManager.Renderer, GameManager.Logger, INSTANCER_INITIAL_CACHE_SIZE);
                instancer = DefaultInstancer;
            }
            lastInstancedStage = Renderer.RENDER_STAGE_CONDUCTIVE_BLOCKS;


            DrawOrder = isInsulated ? DRAWORDER : DRAWORDER + 1;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            bevel.Initialize();
            // neighbourCurrentPipe_Indices must be non-null here; an empty array simply gives a
            // block with no neighbours.
            neighbourCurrentPipes = new CurrentPipeBlockEntity[neighbourCurrentPipe_Indices.Length];
            for (int i = 0; i < neighbourCurrentPipes.Length;i++)
            {
                neighbourCurrentPipes[i] = (CurrentPipeBlockEntity)GameManager.Scene.GetEntityByStaticID(neighbourCurrentPipe_Indices[i]);
            }
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
            // A zero-time pre-physics pass places the body before the first simulation step.
            bodyComp.PrePhysics(0);
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }

        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);

            // When already connected, the loop has no break, so the last qualifying neighbour
            // wins. For example, with charged pipes [A, B], the block switches to B even while A
            // still charges it; if none qualifies, it disconnects.
            if(conductiveComp.ConnectedPipe != null)
            {
                CurrentPipeBlockEntity newPipe = null;
                for(int i = 0; i < neighbourCurrentPipes.Length; i++)
                {
                    CurrentPipeBlockEntity pipe = neighbourCurrentPipes[i];
                    if (pipe != null && pipe.Charged)
                    {
                        // Skip a pipe that this block is charging itself, so the block and the
                        // pipe cannot keep each other charged.
                        if(pipe.ChargingBlock != this) //auto charging off!
                        {
                            newPipe = pipe;
                        }
                    }
                }
                if(newPipe != null)
                {//switch to this
                    conductiveComp.ConnectedToPipe(newPipe);
                }
                else//turn off!
                    conductiveComp.DisconnectedFromPipe();
            }
            else //Try to connect!
            {
                CurrentPipeBlockEntity newPipe = null;
                // When not connected, the first qualifying neighbour is taken and the search
                // stops.
                for (int i = 0; i < neighbourCurrentPipes.Length; i++)
                {
                    CurrentPipeBlockEntity pipe = neighbourCurrentPipes[i];
                    if (pipe != null && pipe.Charged)
                    {
                        if (pipe.ChargingBlock != this) //auto charging off!
                        {
                            newPipe = pipe;
                            break;
                        }
                    }
                }
                if(newPipe != null)
                {
                    conductiveComp.ConnectedToPipe(newPipe);
                }
            }
            // Runs after the connection change, so the component updates with this frame's pipe.
            conductiveComp.Update(deltaSec);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);
            bodyComp.Update(deltaSecs);
            bevel.Update(deltaSecs);

            absTime += deltaSecs;
            // The offset grows linearly: with direction (1,0), after 10 seconds it is 10 × 0.03 =
            // (0.3,0).
            UVOffset = absTime * distortionDirection * moveSpeed;


            // Stages are reset every frame, so the charged stage drops out as soon as the block
            // loses charge; a NoDraw block keeps the zero set in the constructor.
            if (NoDraw)
                return;
            // Stages are rebuilt from scratch each frame rather than accumulated.
            ActiveRenderStages = Renderer.RENDER_STAGE_CONDUCTIVE_BLOCKS | Renderer.RENDER_STAGE_DEFERRED;
            if (conductiveComp.IsCharged)
            {
                ActiveRenderStages |= Renderer.RENDER_STAGE_CHARGED_CONDUCTIVE_BLOCKS;
            }
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // The two instanced stages draw the bevel mesh; any other stage, such as the charged
            // one, uses the base geometry.
            if (stage == Renderer.RENDER_STAGE_CONDUCTIVE_BLOCKS || stage == Renderer.RENDER_STAGE_DEFERRED)
                bevel.DrawGeometry(stage, pass);
            else
                base.DrawGeometry(stage, pass);
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            // The charged stage is always drawn per block, because its effect uses this block's UV
            // offset and transform.
            if (stage == Renderer.RENDER_STAGE_CHARGED_CONDUCTIVE_BLOCKS || instancer == null)
            {
                base.Draw(deltaSec, stage, ents, whoami);
            }
            else
            {
                // Only the deferred stage adds to the instancer; its result also decides the
                // conductive stage.
                if (stage == Renderer.RENDER_STAGE_DEFERRED)
                    isInInstancerThisFrame = instancer.Add(this);
                if (!isInInstancerThisFrame)
                    base.Draw(deltaSec, stage, ents, whoami); //draw alone because not instanced

                // whoami is this entity's index in ents, which is sorted by DrawOrder. The last
                // block of a same-kind run flushes the batch for the whole run.
                if (whoami == ents.Count - 1 || ents[whoami + 1].DrawOrder != DrawOrder)
                {
                    DrawInstancedGeometry(stage, stage == lastInstancedStage);
                }

                // The charge visual is drawn once per block, in the conductive stage only.
                if (stage == Renderer.RENDER_STAGE_CONDUCTIVE_BLOCKS)
                    conductiveComp.Draw(deltaSec);
            }
        }

        protected void DrawInstancedGeometry(int stage, bool clear)
        {
            Debug.Assert(stage == Renderer.RENDER_STAGE_CONDUCTIVE_BLOCKS ||
                stage == Renderer.RENDER_STAGE_DEFERRED);
            Effect eff = OnBeginDraw(stage, true);
            if (eff == null)
                return;
            // The first pass is applied before dispatch, so the instanced draw uses this effect's
            // state.
            eff.CurrentTechnique.Passes[0].Apply();


            // Clears only when stage equals lastInstancedStage, i.e. in the conductive stage,
            // after both stages have drawn the batch.
            bevel.DispatchToInstancer(instancer, stage, clear);
        }

        protected override Effect OnBeginDraw(int stage, bool instanced)
        {
            if (stage == Renderer.RENDER_STAGE_CHARGED_CONDUCTIVE_BLOCKS)
            {
                Debug.Assert(!instanced);
                Effect eff = currentEffect;
                // The charged effect scrolls by UVOffset and takes this block's transform.
                eff.Parameters["UV_OFFSET"].SetValue(UVOffset);

                // The HDR intensity is scaled by 1.5 at quality level 1 or above, else by 0.4; for
                // example, a luminance scale of 2 at level 0 gives 0.8.
                eff.Parameters["HDR_INTENSITY_SCALE"].SetValue(GameManager.Renderer.HDRHighLuminanceScale *
                    (GameManager.Renderer.HDRQualityLevel >= 1 ? 1.5f : 0.4f));

                EffectParameters.SetupStandardEffectParameters(eff, Transform);
                return eff;
            }
            // Every other stage defers to the bevel component's effect, which may be null.
            Effect eff2 = bevel.OnBeginDraw(stage, instanced);
            if (eff2 == null)
                return null;
            return eff2;
        }

        protected override short GetShortLogicStateCount()
        {
            // The state slots reserved are those of ConductiveComponent.
            return ConductiveComponent.GetShortLogicStateCount();
        }

        protected override short GetFloatLogicStateCount()
        {
            return ConductiveComponent.GetFloatLogicStateCount();
        }

        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            // The component's charge state is written at the given offsets, and then the base
            // writes its own.
            conductiveComp.SaveStates(shortStates, floatStates, shortOffset, floatOffset);
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates,
            int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            // The component interpolates between two stored frames by frame2Weight before the base
            // applies its states.
            conductiveComp.SetStates(frame2Weight, shortStates, floatStates, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }
    }
}
