/*
 * Moves an orb along the hangouts of its Path in UpdateState. Without a hangout it attaches to the
 * first one of the path. While moving, it blends between the start and target positions over the
 * start hangout's MoveNextTime. On arrival, HandleVisitingHangout runs the hangout's special
 * action and then either picks up a build block or turns a marker into a solid block. A pause then
 * follows, counted down from Duration unless NoAutoMove waits for RequestMoveToNext. When no next
 * hangout exists, the orb fades out over DYING_TIME. DieNow then unregisters it from every hangout
 * it holds and raises OnDied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Sounds;

namespace ProjectFluid
{
    /// <summary>
    /// Construction magic: an orb that walks the hangouts of its path like PlayerMagicEntity and
    /// builds on the way. At a hangout with build blocks it picks one up and carries it, at a
    /// hangout with build markers it turns the next marker into a solid block with the carried
    /// block's texture; the hangout's special action drops, spawns or kills blocks. At the end of
    /// its path it dies.
    /// </summary>
    public class WorkerMagicEntity : OrientedEntity, IMagicEntity
    {
        /// <summary> Scene ID of the pink player magic (path 0) </summary>
        public const string MAGIC_ENTITY_ID = "$$MagicFluid_0";

        public const int DRAWORDER = PlayerMagicEntity.DRAWORDER;
        public const float WORKER_MAGIC_SCALE = 0.2f;
        /// <summary>
        /// A child magic's scale is 0.2 × 0.6 = 0.12.
        /// </summary>
        public const float CHILD_MAGIC_SCALE_FACTOR = 0.6f;
        public const float DYING_TIME = 0.5f;
        public const float LIGHT_INTENSITY = 1.2f;
        public const float LIGHT_RANGE = 6.0f;
        public static Vector3 LIGHT_COLOR = new Vector3(0.4f, 0.7f, 1.0f);
        /// <summary>
        /// Light falloff coefficients passed to EffectLights.Set together with LIGHT_RANGE.
        /// </summary>
        public static Vector3 LIGHT_ATTENUATION = new Vector3(0, 0.3f, 0.1f);
        /// <summary> Where a carried build block hangs relative to the magic's center </summary>
        public static Vector3 CARRY_OFFSET = new Vector3(0, -0.8f, 0);

        public enum MagicFluidType
        {
            ConstructionMagic,
            PlayerMagic,
            [Obsolete] Deprecated_Water,
            [Obsolete] Deprecated_Acid,
            [Obsolete] Deprecated_Stone,
            [Obsolete] Deprecated_Lava
        }

        /// <summary>
        /// Dead is both the state before spawning and the state after death; Dying is the timed
        /// fade between Free and Dead.
        /// </summary>
        public enum ConstructionMagicState : int
        {
            Dead = 0,
            Free = 1,
            Dying = 2,
        }

        /// <summary>
        /// Selects the hangouts this magic visits through MagicHangoutEntity.GetNextHangout.
        /// </summary>
        public readonly int Path;
        /// <summary>
        /// Only changes the scale, in the constructor.
        /// </summary>
        public readonly bool IsChildMagic;

        public ConstructionMagicState CurrentMagicState { get; private set; }
        public bool IsSpawned { get; private set; }
        /// <summary>
        /// Added to the pitch of every sound cue this magic starts.
        /// </summary>
        public float ExtraSoundPitch { get; set; }
        /// <summary>
        /// Raised at the end of DieNow, after the hangouts are released.
        /// </summary>
        public event MagicFluidEntityEvent OnDied;

        private BoundingBox boundingBox;
        /// <summary>
        /// Hangout the magic rests at; null before it attaches, during a move, and after death.
        /// </summary>
        private MagicHangoutEntity pausingHangout;
        /// <summary>
        /// Start and target are set only during a move; the magic stays registered with both until
        /// it arrives.
        /// </summary>
        private MagicHangoutEntity moveStartHangout;
        private MagicHangoutEntity moveTargetHangout;
        private Vector3 moveStartPos;
        private Vector3 moveTargetPos;
        private bool isMoving;
        private float moveTransitionTime;
        /// <summary>
        /// Seconds left in the move; the move is complete at 0 or below.
        /// </summary>
        private float moveTransitionTTL;
        /// <summary>
        /// Taken from the start hangout: 0 moves at constant speed, 1 follows a full cosine ease.
        /// </summary>
        private float moveSmoothness;
        /// <summary>
        /// A negative Duration becomes −1, which already counts as expired, so the magic moves on
        /// at the next update unless NoAutoMove holds it.
        /// </summary>
        private float pausingTTL;
        private float stateTTL;
        /// <summary>
        /// Opacity and light scale; it falls from 1 to 0 while Dying.
        /// </summary>
        private float alpha = 1f;
        /// <summary>
        /// At most one block is carried; HandleVisitingHangout, StartDie and Reset clear it.
        /// </summary>
        private MagicBuildBlockEntity carriedBlock;
        private Model mesh;

        protected override EntityType _type { get { return EntityType.MagicFluidEntity; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }
        /// <summary>
        /// Equal to Position, so CarryPosition follows the orb directly.
        /// </summary>
        public override Vector3 Center { get { return Position; } }

        /// <summary>
        /// The 0.5 offset on pos is applied again by Reset, so constructor and reset place the orb
        /// at the same point.
        /// </summary>
        public WorkerMagicEntity(Vector3 pos, FluidScene scene, int path, short blockID, ConstructionMagicState startState, bool kindergarten = false)
            : base(pos + new Vector3(0.5f), scene, GameManager.EffectManager.Get("Magic"), WORKER_MAGIC_SCALE, null, -1, blockID)
        {
            Path = path;
            IsChildMagic = kindergarten;
            if (kindergarten) Scale = WORKER_MAGIC_SCALE * CHILD_MAGIC_SCALE_FACTOR;
            DrawOrder = DRAWORDER;
            CurrentMagicState = startState;
            // A magic created free is placed by its tile and is part of the scene from the start.
            IsSpawned = startState != ConstructionMagicState.Dead;
            UpdateBB();
        }

        private void UpdateBB()
        {
            // A cube of side 2 × scale around the current position, refreshed after each update
            // that reaches the end of UpdateState.
            boundingBox = new BoundingBox(_pos - new Vector3(scale), _pos + new Vector3(scale));
        }

        /// <summary> Puts the magic back to startPos, free and without a hangout, for a new spawn </summary>
        public void Reset(Vector3 startPos)
        {
            CurrentMagicState = ConstructionMagicState.Free;
            Position = startPos + new Vector3(0.5f);
            // With no hangout, the next UpdateState attaches to the first hangout of the path
            // again. IsSpawned is left unchanged here.
            pausingHangout = moveStartHangout = moveTargetHangout = null;
            isMoving = false;
            carriedBlock = null;
            alpha = 1f;
            UpdateBB();
        }

        /// <summary> Called by the spawner once the magic was added to the scene </summary>
        public void OnSpawned()
        {
            IsSpawned = true;
            CurrentMagicState = ConstructionMagicState.Free;
        }

        /// <summary> Only the pink player magic throws thunderbolts at the player; a worker never does </summary>
        public void ThunderboltToPlayer(bool doit)
        {
        }

        public void QuickplaySparkSound(float strength = 1f, float pitch = 0f)
        {
            // Spark cue at the orb's position and orientation, with ExtraSoundPitch added to the
            // requested pitch.
            GameManager.SoundManager.QuickStartGeneral3DCue(
                SoundManager.GeneralSound.ElectSpark, this.Position, this.Forward,
                this.Up, strength, pitch + ExtraSoundPitch, true);
        }

        /// <summary> Moves on when free and pausing; a trigger uses this for NoAutoMove hangouts </summary>
        public void RequestMoveToNext()
        {
            // Applies only to a free magic at rest; it is ignored during a move or before
            // attaching.
            if (CurrentMagicState == ConstructionMagicState.Free && !isMoving && pausingHangout != null)
            {
                StartMoveToNext();
            }
        }

        public void StartMoveTo(MagicHangoutEntity nextHangout)
        {
            // Ignored during a move, while not Free, before attaching, or without a target; an
            // earlier move is never replaced.
            if (isMoving || CurrentMagicState != ConstructionMagicState.Free || pausingHangout == null || nextHangout == null)
                return;
            moveStartHangout = pausingHangout;
            moveStartPos = Position;
            moveTargetHangout = nextHangout;
            // Registers with the target immediately, while the start hangout is unregistered only
            // on arrival.
            moveTargetPos = nextHangout.GetMagicPositionRegisterMagic(this);
            // At least 0.001 s, so the division at the interpolation step never uses zero; a
            // MoveNextTime of 0 completes the move at the next update.
            moveTransitionTime = moveTransitionTTL = Math.Max(0.001f, moveStartHangout.MoveNextTime);
            moveSmoothness = moveStartHangout.MoveNextSmoothness;
            isMoving = true;
            GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.Magic_Disturbed,
                Position, Forward, Up, 1, -0.2f + ExtraSoundPitch, true);
        }

        private void StartMoveToNext()
        {
            // Searches from the index after the current hangout; when none is found the magic dies
            // instead of moving.
            MagicHangoutEntity next = MagicHangoutEntity.GetNextHangout(Path, pausingHangout.Index + 1, MagicHangoutEntity.HangoutFindMode.Next, scene);
            if (next != null)
            {
                StartMoveTo(next);
            }
            else
            {
                StartDie();
            }
        }

        private void StartDie()
        {
            // Dying stops all movement and building; UpdateState only counts stateTTL down from
            // here.
            CurrentMagicState = ConstructionMagicState.Dying;
            stateTTL = DYING_TIME;
            if (carriedBlock != null)
            {
                // A carried block is released as free fragments rather than carried into death.
                carriedBlock.SetStateByMagic(MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedFree, this);
                carriedBlock = null;
            }
        }

        private void DieNow()
        {
            // The magic may be registered with any of these hangouts depending on when it died, so
            // all three are released.
            if (pausingHangout != null) pausingHangout.UnregisterMagic(this);
            if (moveStartHangout != null) moveStartHangout.UnregisterMagic(this);
            if (moveTargetHangout != null) moveTargetHangout.UnregisterMagic(this);
            pausingHangout = moveStartHangout = moveTargetHangout = null;
            isMoving = false;
            CurrentMagicState = ConstructionMagicState.Dead;
            // Cleared so that a spawner can bring this magic back through Reset and OnSpawned.
            IsSpawned = false;
            GameManager.Logger.LogInformation("WorkerMagicEntity path " + Path + ": died", 6);
            if (OnDied != null)
                OnDied(this);
        }

        public override void UpdateState(float deltaSec)
        {
            // A dead magic skips even the base update.
            if (CurrentMagicState == ConstructionMagicState.Dead)
                return;
            base.UpdateState(deltaSec);

            if (CurrentMagicState == ConstructionMagicState.Dying)
            {
                stateTTL -= deltaSec;
                // With 0.25 s left of 0.5, alpha is 0.5; it is clamped at 0 for the final frame.
                alpha = Math.Max(0f, stateTTL / DYING_TIME);
                if (stateTTL <= 0f) DieNow();
                // Returning here skips movement and the bounding-box and octree refresh for the
                // dying magic.
                return;
            }

            if (isMoving)
            {
                moveTransitionTTL -= deltaSec;
                // With 2 s total and 0.5 s left, t = 0.75 and smooth = (1 − cos 0.75π)/2 ≈ 0.854.
                // With smoothness 0.5 the blend is 0.375 + 0.427 ≈ 0.80. Clamping the time at 0
                // makes the final t exactly 1.
                float t = 1f - Math.Max(0f, moveTransitionTTL) / moveTransitionTime;
                float smooth = (1f - (float)Math.Cos(Math.PI * t)) / 2f;
                t = t * (1f - moveSmoothness) + smooth * moveSmoothness;
                Position = Vector3.Lerp(moveStartPos, moveTargetPos, t);
                if (moveTransitionTTL <= 0f)
                {
                    // When a move starts and ends at the same hangout, the registration made at
                    // the start of the move is kept.
                    if (moveStartHangout != moveTargetHangout) moveStartHangout.UnregisterMagic(this);
                    pausingHangout = moveTargetHangout;
                    moveStartHangout = moveTargetHangout = null;
                    isMoving = false;
                    // Building and the next pause begin in the same update as arrival.
                    HandleVisitingHangout();
                }
            }
            else if (pausingHangout != null)
            {
                // A NoAutoMove hangout holds the magic until RequestMoveToNext.
                if (!pausingHangout.NoAutoMove)
                {
                    pausingTTL -= deltaSec;
                    if (pausingTTL <= 0f) StartMoveToNext();
                }
            }
            else
            {
                // Attaches to the first hangout of its path; a path without hangouts kills it.
                MagicHangoutEntity first = MagicHangoutEntity.GetNextHangout(Path, int.MinValue, MagicHangoutEntity.HangoutFindMode.Next, scene);
                if (first == null)
                {
                    DieNow();
                    return;
                }
                pausingHangout = first;
                // Jumps straight to the first hangout's slot instead of moving there.
                Position = first.GetMagicPositionRegisterMagic(this);
                HandleVisitingHangout();
            }
            UpdateBB();
            // Runs after the bounding box is refreshed, so the octree sees the new extent.
            UpdateEntityOctreeEntries();
        }

        /// <summary>
        /// Does the building work of the reached hangout and starts its pause.
        /// </summary>
        private void HandleVisitingHangout()
        {
            // The pause starts before any building, so the work done at a hangout does not change
            // its pause length.
            pausingTTL = pausingHangout.Duration >= 0 ? pausingHangout.Duration : -1f;

            // The special action runs first, and its result feeds the regular step below. A
            // spawned block can be placed on a marker during the same visit, and a dropped or
            // killed block leaves the hands free to pick up a new one.
            switch (pausingHangout.SpecialAction)
            {
                case MagicHangoutEntity.MagicSpecialAction.DropBuildBlocks:
                    if (carriedBlock != null)
                    {
                        carriedBlock.SetStateByMagic(MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedFree, this);
                        carriedBlock = null;
                    }
                    break;
                case MagicHangoutEntity.MagicSpecialAction.KillBuildBlocks:
                    if (carriedBlock != null)
                    {
                        carriedBlock.Kill();
                        carriedBlock = null;
                    }
                    break;
                case MagicHangoutEntity.MagicSpecialAction.SpawnBuildBlocks:
                    if (carriedBlock == null && pausingHangout.HasNextSpecialActionBuildBlock())
                    {
                        carriedBlock = pausingHangout.PollNextSpecialActionBuildBlock(this, MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedBonded);
                    }
                    break;
            }

            // Empty hands pick up a block, and full hands place one on a marker; a single visit
            // does at most one of these.
            if (carriedBlock == null)
            {
                if (pausingHangout.HasNextBuildBlock())
                {
                    carriedBlock = pausingHangout.PollNextBuildBlock(this, MagicBuildBlockEntity.MagicBuildBlockState.DynamicFragmentedBonded);
                    QuickplaySparkSound();
                }
            }
            else if (pausingHangout.HasNextBuildMarker())
            {
                MarkerEntity marker = pausingHangout.PollNextBuildMarker();
                // The marker becomes solid with the carried block's texture, and the carried block
                // is then removed.
                marker.MakeSolidBlock(carriedBlock.TextureIndex);
                carriedBlock.SetStateByMagic(MagicBuildBlockEntity.MagicBuildBlockState.Dead, this);
                carriedBlock = null;
                QuickplaySparkSound();
            }
        }

        /// <summary> Position a build block carried by this magic takes </summary>
        public Vector3 CarryPosition
        {
            // 0.8 below the orb's centre.
            get { return Center + CARRY_OFFSET; }
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            if (CurrentMagicState == ConstructionMagicState.Dead)
            {
                // Nothing is drawn while dead, including before the first spawn.
                ActiveRenderStages = 0;
                return;
            }
            // Contributes light in the deferred lighting stage and the sphere in the forward
            // geometry stage.
            ActiveRenderStages = EntityDrawStages.DrawDeferredLighting | EntityDrawStages.DrawDeferredForwardGeometry;
        }

        protected override Effect OnBeginDraw(int stage)
        {
            if (stage == EntityDrawStages.DrawDeferredLighting)
            {
                // The light dims with alpha while dying. This stage returns no effect, so only the
                // light is added.
                GameManager.Renderer.Lighting.EffectLights.Set(this, LIGHT_RANGE, LIGHT_ATTENUATION, LIGHT_COLOR, LIGHT_INTENSITY * alpha, true);
                return null;
            }
            if (mesh == null)
                mesh = GameManager.GameContentManager.Load<Model>("sphere_highres");
            effect.CurrentTechnique = effect.Techniques["TechniqueColorInner"];
            // Fades the sphere together with the light.
            effect.Parameters["ALPHA_FADE"].SetValue(alpha);
            effect.Parameters["DIFFUSE"].SetValue(LIGHT_COLOR);
            EffectParameters.SetupStandardEffectParameters(effect, Transform);
            return effect;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Only the first part of the first mesh is drawn.
            ModelMeshPart part = mesh.Meshes[0].MeshParts[0];
            GraphicsDevice device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(part.VertexBuffer);
            device.Indices = part.IndexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
            GameManager.Renderer.PushDrawCall();
        }
    }
}
