/*
 * A fixed, spinning spawn point. Each visualization update it turns about the Y axis and looks for
 * a player within 1.5 units of its Position. When a player arrives and the entity with the magic
 * ID exists, it starts a thunderbolt to the player and sets a countdown. The player gets the gun
 * halfway through the countdown. When the countdown ends, the thunderbolt stops, the tutorial
 * level is told, and the entity removes itself from the scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace ProjectFluid
{
    /// <summary>
    /// Special weapon spawn entitiy
    /// </summary>
    public class WeaponSpawnEntity : OrientedEntity
    {
        public const int DRAWORDER = 919;
        public const float REMOVE_TTL = 3f;


        private readonly BoundingBox boundingBox;
        bool done, dead;

        float ttl;
        float _rotationSpeed;
		
        protected override EntityType _type { get { return EntityType.None; } }

        protected override bool _needUpdate { get { return true; } }

        protected override bool _isStatic { get { return false; } }

        protected override bool _causesCollisions { get { return false; } }

        protected override bool _isCollidableBodyParent { get { return false; } }

        public override BoundingBox BoundingBox
        {
            get { return this.boundingBox; }
        }
        //- position not setable -
        public override Vector3 Position
        {
            get
            {
                return _pos;
            }
            // Throws on any write, so the spawn point stays where the constructor put it; the base
            // constructor sets _pos directly and does not go through this setter.
            protected set
            {
                throw new Exception("WeaponSpawner is immovable");
            }
        }

        /// <summary> Rotation speed around the y axis (in rad per second) </summary>
        public float RotationSpeed { get => _rotationSpeed; private set => _rotationSpeed = value; }
        /// <summary>
        /// Shifting pos by one block on every axis puts Position at the box's center. For block
        /// size b and pos (0,0,0), the box spans (0,0,0) to (2b,2b,2b) and Position is (b,b,b).
        /// </summary>
        public WeaponSpawnEntity(Vector3 pos, FluidScene scene) : base(pos + new Vector3(GameConstants.BlockSize), scene, null, orientation: null)
        {
            this.boundingBox = new BoundingBox(pos, pos + new Vector3(2 * GameConstants.BlockSize));
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Microsoft.Xna.Framework.Graphics.Effect defaultEffect)
        {
        }



        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);
            // The base call runs first, so movement tracking continues after removal; only the
            // spin and the player logic stop.
            if (dead)
                return;

            this.Orientation *= Matrix.CreateRotationY(deltaSecs * RotationSpeed);

            if (done)
            {
                // remove and reset player after delay
                ttl -= deltaSecs;

                // With ttl starting at REMOVE_TTL of 3, this grants the gun after about 1.5
                // seconds and keeps setting it every later frame.
                if (ttl < 1.5f)
                {
                    scene.CurrentPlayer.HasGravyGun = true;
                }

                if (ttl < 0)
                {
                    IMagicEntity magic = this.scene.GetFirstEntityWithId(WorkerMagicEntity.MAGIC_ENTITY_ID) as IMagicEntity;
                    // Returning here leaves dead false, so removal is retried on every later
                    // update until the magic entity is found.
                    if (magic == null)
                        return;
                    magic.ThunderboltToPlayer(false);
                    magic.ExtraSoundPitch = 0;

                    Level74_TUTORIAL3 lev = GameManager.GameLogic.ActiveLevel as Level74_TUTORIAL3;
                    if (lev != null)
                        lev.OnGravigunSplash();


                    dead = true;
                    scene.RemoveEntity(this);
                }
            }
            else
            {
                // unfinished, check for player colliding
                List<Entity> plrs = scene.GetEntitiesInRadius(Position, 1.5f, EntityType.PlayerEntity);

                // The ID check keeps the player trigger from firing, and done from being set, when
                // no magic entity is registered.
                if (plrs.Count > 0 && scene.ContainsEntityId(WorkerMagicEntity.MAGIC_ENTITY_ID))
                {
                    IMagicEntity magic = this.scene.GetFirstEntityWithId(WorkerMagicEntity.MAGIC_ENTITY_ID) as IMagicEntity;
                    if (magic == null)
                        return;
                    magic.ThunderboltToPlayer(true);
                    magic.ExtraSoundPitch = 0.8f;

                    done = true;
                    ttl = REMOVE_TTL;
                }
            }
        }
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
        }
    }
}
