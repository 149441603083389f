/*
 * Defines an invisible, static box volume that kills the current player with FallDown damage while
 * the player's centre is inside it. The check runs in every visualization update, and the entity
 * has no render stages, so it never draws.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class EndOfLevelEntity : OrientedEntity
    {
        private readonly BoundingBox boundingBox;

        protected override EntityType _type { get { return EntityType.EndOfLevel; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        protected override bool _causesCollisions { get { return true; } }

        public EndOfLevelEntity(Vector3 pos, FluidScene scene, Vector3 Size)
            : base(pos, scene, null, 1.0f)
        {
            // The box spans from pos to pos + Size, so Size is expected to be non-negative on each
            // axis.
            boundingBox = new BoundingBox(pos, pos + Size);
            ActiveRenderStages = RenderStage.NONE;
        }

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            var pl = scene.CurrentPlayer;
            if (pl != null)
            {
                var pos = pl.Center;
                // For a point, the result is either Contains or Disjoint; only a centre inside the
                // box counts, not other parts of the player.
                if (boundingBox.Contains(pos) == ContainmentType.Contains)
                {
                    GameManager.Logger.LogInformation("kill player in end of level zone");
                    pl.HealthController.Die(DamageKind.FallDown);
                }
            }
        }
    }
}
