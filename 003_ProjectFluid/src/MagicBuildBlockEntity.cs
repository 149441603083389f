using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Collision.Shapes;
using ProjectFluid.Particles;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Build block that construction magic picks up, carries and builds with. StaticSingle is a
    /// solid block lying in the level, DynamicFragmentedBonded follows the magic that carries it,
    /// DynamicFragmentedFree is a block the magic let go of, and Dead is not in play (built, killed
    /// or not yet spawned). A block picked up by magic counts as collected for the level statistics.
    /// </summary>
    public class MagicBuildBlockEntity : OrientedEntity
    {
        /// <summary> Just above the solid-block batching range, so the block instancing never takes it for a SolidBlockEntity </summary>
        public const int DRAWORDER = SolidBlockEntity.MAX_DRAWORDER + 1;
        public static Vector3 PARTICLE_COLOR = new Vector3(0.6f, 0.8f, 1.0f);

        public enum MagicBuildBlockState
        {
            StaticSingle,
            Dead,
            DynamicFragmentedFree,
            DynamicFragmentedBonded
        }

        public readonly int TextureIndex;
        public readonly int BuildBlockIndex;
        public readonly int LevelStatisticsID;
        public readonly bool LevelStatisticsIgnore;

        public MagicBuildBlockState CurrentState { get; private set; }
        public bool WasPickedUpByMagic { get; private set; }
        /// <summary> True once a killer destroyed the block; such a block is never used again </summary>
        public bool DeadlyTouched { get; private set; }

        private BoundingBox boundingBox;
        private readonly SolidCubeComp cubeComp;
        private readonly StaticBodyComp bodyComp;
        private WorkerMagicEntity carrier;
        private ParticleBuildBlockBonded bondedParticles;

        protected override EntityType _type { get { return EntityType.MagicBuildBlock; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return true; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public override Vector3 Position
        {
            get { return _pos; }
            protected set
            {
                _pos = value;
                boundingBox = new BoundingBox(_pos, _pos + new Vector3(GameConstants.BlockSize));
            }
        }

        public MagicBuildBlockEntity(Vector3 pos, FluidScene scene, string id, int textureIndex, int buildBlockIndex,
            MagicBuildBlockState state, int levelStatisticsID, bool levelStatisticsIgnore)
            : base(pos, scene, null, 1.0f, null, -1, -1, string.IsNullOrEmpty(id) ? null : id)
        {
            Position = pos;
            DrawOrder = DRAWORDER;
            TextureIndex = textureIndex;
            BuildBlockIndex = buildBlockIndex;
            LevelStatisticsID = levelStatisticsID;
            LevelStatisticsIgnore = levelStatisticsIgnore;
            cubeComp = new SolidCubeComp(this, textureIndex);
            bodyComp = new StaticBodyComp(this, Vector3.Zero,
                new BoxShape(JitterConvert.Convert(new Vector3(GameConstants.BlockSize))), GameConstants.MATERIAL_BLOCK_SURFACE);
            CurrentState = state;
            UpdateStateLook();
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            cubeComp.Initialize();
            bodyComp.Initialize();
        }

        public override void DisposeEntity()
        {
            RemoveBondedParticles();
            base.DisposeEntity();
        }

        /// <summary> Only a block lying in the level is solid; render stages follow the state </summary>
        private void UpdateStateLook()
        {
            bodyComp.RequestEnabledStatusChange(CurrentState == MagicBuildBlockState.StaticSingle);
            ActiveRenderStages = CurrentState == MagicBuildBlockState.Dead ? 0 : (RenderStages.FrameGBufferFill | RenderStages.ZPrePass);
        }

        /// <summary>
        /// Marks the block as taken by a magic and counts it as collected (undone by a rewind).
        /// </summary>
        public void OnPickedUpByMagic()
        {
            WasPickedUpByMagic = true;
            var stats = scene.LevelStatsMgr;
            if (stats != null && !LevelStatisticsIgnore)
            {
                stats.OnBuildBlockCollected(LevelStatisticsID);
                scene.Undo.Record(() => stats.OnBuildBlockCollectedReversed(LevelStatisticsID));
            }
        }

        /// <summary>
        /// State change made by a magic; a bonded block follows that magic from now on.
        /// </summary>
        public void SetStateByMagic(MagicBuildBlockState state, WorkerMagicEntity magic)
        {
            MagicBuildBlockState old = CurrentState;
            carrier = state == MagicBuildBlockState.DynamicFragmentedBonded ? magic : null;
            CurrentState = state;

            if (state == MagicBuildBlockState.DynamicFragmentedBonded && bondedParticles == null)
            {
                bondedParticles = GameManager.ParticleManager.CreateBuildBlockBonded(this, ZoneBits);
                GameManager.ParticleManager.AddSpot(bondedParticles, true);
            }
            else if (state != MagicBuildBlockState.DynamicFragmentedBonded)
            {
                RemoveBondedParticles();
            }

            if (old == MagicBuildBlockState.StaticSingle && state != MagicBuildBlockState.StaticSingle)
            {
                GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateBuildBlockEruption(PARTICLE_COLOR, this, ZoneBits), 0.5f, false, 0.3f);
            }
            else if (state == MagicBuildBlockState.Dead && old != MagicBuildBlockState.Dead)
            {
                GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateBuildBlockImplosion(PARTICLE_COLOR, this, ZoneBits), 0.5f, false, 0.3f);
            }
            UpdateStateLook();
        }

        /// <summary>
        /// Moves the block (by its center) to center and puts it into state, re-adding it to the
        /// octree; used to reuse a dead block of a spawning hangout.
        /// </summary>
        public void SetBodyCenterCheckReAdd(Vector3 center, MagicBuildBlockState state)
        {
            DeadlyTouched = false;
            WasPickedUpByMagic = false;
            Position = center - new Vector3(GameConstants.HalfBlockSize);
            CurrentState = state;
            bodyComp.RequestResetBody();
            UpdateStateLook();
            if (IsInContaintingOctree)
                UpdateEntityOctreeEntries();
            else if (scene.ContainsEntityFast(this))
                scene.ReAddToOctree(this);
        }

        /// <summary> Destroys the block with an explosion; it is not used again </summary>
        public void Kill()
        {
            if (CurrentState == MagicBuildBlockState.Dead) return;
            DeadlyTouched = true;
            carrier = null;
            RemoveBondedParticles();
            GameManager.ParticleManager.QuickPlayParticles(GameManager.ParticleManager.CreateBuildBlockExplosion(PARTICLE_COLOR, this, ZoneBits), 0.6f, false, 0.4f);
            CurrentState = MagicBuildBlockState.Dead;
            UpdateStateLook();
        }

        private void RemoveBondedParticles()
        {
            if (bondedParticles != null)
            {
                GameManager.ParticleManager.RemoveSpot(bondedParticles, 0.3f);
                bondedParticles = null;
            }
        }

        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);
            if (CurrentState == MagicBuildBlockState.DynamicFragmentedBonded && carrier != null)
            {
                Position = carrier.CarryPosition - new Vector3(GameConstants.HalfBlockSize);
                UpdateEntityOctreeEntries();
                if (bondedParticles != null)
                {
                    bondedParticles.Position = Center;
                    bondedParticles.Zones = ZoneBits;
                }
            }
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            bodyComp.Update(deltaSec);
            cubeComp.Update(deltaSec);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return cubeComp.OnBeginDraw(stage);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            cubeComp.DrawGeometry(stage, pass);
        }

        #region Logical State

        protected override short GetBoolLogicStateCount() { return 2; }
        protected override short GetShortLogicStateCount() { return 1; }
        protected override short GetFloatLogicStateCount() { return 3; }

        /// <summary> Bools: picked up, deadly touched. Short: state. Floats: position. </summary>
        protected override void SaveLogicStates(bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffset, int shortOffset, int floatOffset)
        {
            boolStates[boolOffset] = WasPickedUpByMagic;
            boolStates[boolOffset + 1] = DeadlyTouched;
            shortStates[shortOffset] = (short)CurrentState;
            floatStates[floatOffset] = Position.X;
            floatStates[floatOffset + 1] = Position.Y;
            floatStates[floatOffset + 2] = Position.Z;
            base.SaveLogicStates(boolStates, shortStates, floatStates, boolOffset, shortOffset, floatOffset);
        }

        protected override void SetLogicStates(float frame2Weight, bool[] boolStates, short[] shortStates, float[] floatStates, int boolOffsetF1, int boolOffsetF2, int shortOffsetF1, int shortOffsetF2, int floatOffsetF1, int floatOffsetF2)
        {
            WasPickedUpByMagic = boolStates[boolOffsetF1];
            DeadlyTouched = boolStates[boolOffsetF1 + 1];
            var state = (MagicBuildBlockState)shortStates[shortOffsetF1];
            if (state != CurrentState)
            {
                if (state != MagicBuildBlockState.DynamicFragmentedBonded) RemoveBondedParticles();
                CurrentState = state;
                UpdateStateLook();
            }
            Position = Interpolate(new Vector3(floatStates[floatOffsetF1], floatStates[floatOffsetF1 + 1], floatStates[floatOffsetF1 + 2]),
                new Vector3(floatStates[floatOffsetF2], floatStates[floatOffsetF2 + 1], floatStates[floatOffsetF2 + 2]), frame2Weight);
            base.SetLogicStates(frame2Weight, boolStates, shortStates, floatStates, boolOffsetF1, boolOffsetF2, shortOffsetF1, shortOffsetF2, floatOffsetF1, floatOffsetF2);
        }

        #endregion
    }
}
