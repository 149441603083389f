using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// The level exit. When the player's center comes within Range of its center while the level
    /// is being played, it hands the next level to the injected LevelStateManager and ends the
    /// level. It never renders.
    /// </summary>
    public class LevelUpEntity : OrientedEntity
    {
        public const string LEVELUP_ENTITY_ID = "$$LevelUpMagic$$";
        /// <summary> Level index of the credits, which LevelStateManager starts instead of a level </summary>
        public const uint CREDITS_LEVEL_INDEX = 0x10000;

        public readonly float Range;
        public readonly LevelUpTile.NextLevelMode Mode;
        public readonly int CustomNextLevelIndex;

        private readonly BoundingBox boundingBox;
        private readonly Vector3 center;
        private LevelStateManager levelStateManager;

        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }
        public override Vector3 Center { get { return center; } }

        public LevelUpEntity(Vector3 pos, FluidScene scene, float range, LevelUpTile.NextLevelMode mode, int customNextLevelIndex)
            : base(pos, scene, null, 1.0f, null, -1, -1, LEVELUP_ENTITY_ID)
        {
            Range = range;
            Mode = mode;
            CustomNextLevelIndex = customNextLevelIndex;
            center = pos + new Vector3(GameConstants.HalfBlockSize);
            boundingBox = new BoundingBox(center - new Vector3(range), center + new Vector3(range));
            ActiveRenderStages = RenderStage.NONE;
        }

        /// <summary>
        /// Called by the LevelStateManager on every level (re)start; without it the exit does nothing.
        /// </summary>
        public void InjectLevelStateManager(LevelStateManager manager)
        {
            levelStateManager = manager;
        }

        /// <summary>
        /// LevelpackNext takes the level after this one in the pack (the credits after the last),
        /// End the credits and Custom the custom index, where NEXT_LEVELPACK_LEVEL again means the
        /// next pack level.
        /// </summary>
        public uint GetNextLevelIndex()
        {
            if (Mode == LevelUpTile.NextLevelMode.End)
            {
                return CREDITS_LEVEL_INDEX;
            }
            if (Mode == LevelUpTile.NextLevelMode.Custom && CustomNextLevelIndex != LevelUpTile.NEXT_LEVELPACK_LEVEL)
            {
                return (uint)CustomNextLevelIndex;
            }
            var indices = GameManager.LevelPackMgr.LevelIndices;
            int i = indices.IndexOf(scene.Index);
            return (i >= 0 && i + 1 < indices.Count) ? indices[i + 1] : CREDITS_LEVEL_INDEX;
        }

        public override void UpdateState(float deltaSec)
        {
            base.UpdateState(deltaSec);

            var player = scene.CurrentPlayer;
            if (levelStateManager == null || player == null || levelStateManager.State != IngameState.LEVEL)
                return;

            if (Vector3.DistanceSquared(player.Center, center) <= Range * Range)
            {
                GameManager.Logger.LogInformation("levelup: player reached the exit of level " + scene.Index);
                levelStateManager.SetNextLevelIndex(GetNextLevelIndex());
                levelStateManager.NextState(IngameState.LEVEL_END);
            }
        }
    }
}
