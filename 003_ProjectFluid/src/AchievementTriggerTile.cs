/*
 * Defines an invisible trigger tile that also carries an achievement trigger ID. The ID is read
 * and written after the base trigger data. The tile builds its entity from the inherited trigger
 * settings.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;

namespace ProjectFluid
{
    public class AchievementTriggerTile : InvisibleTriggerTile
    {
        public readonly string AchTriggerId;
        public override TileType Type
        {
            get
            {
                return TileType.AchievementTrigger;
            }
        }

        public AchievementTriggerTile(uint x, uint y, uint z) : base(x, y, z)
        {
            
        }

        public AchievementTriggerTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            // The ID is read after the base constructor has consumed its fields, which matches the
            // order Save writes them.
            AchTriggerId = stream.ReadString();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(AchTriggerId);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The flags combine: with both reactions on, the entity watches players and any fluid;
            // with neither, it stays None.
            EntityType viewerType = EntityType.None;
            if(ReactOnPlayerClose)
            {
                viewerType |= EntityType.PlayerEntity;
            }
            if(ReactOnFluidClose)
            {
                viewerType |= EntityType.AnyFluid;
            }
            // An empty target list is passed, and the tile itself is handed over as the last
            // constructor argument.
            short[] targets = new short[0];
            return new List<Entity>(
                new Entity[]{
                    new InvisibleTriggerEntity(Position, scene, targets, TargetID, new Vector3(TriggerDistanceXAxis, TriggerDistanceYAxis, TriggerDistanceZAxis),
                    Permanent, viewerType, TriggerTransitionTime, CustomLogicID, this)
                });
        }
    }
}
