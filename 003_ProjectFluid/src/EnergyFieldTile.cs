/*
 * Describes an energy field of SizeX by SizeY in a given Direction at this tile's position, and
 * turns it into one EnergyFieldEntity. Its three values are saved after the OrientedTile fields,
 * and the loading constructor reads them back in the same order. New tiles start as a 1 by 1 field
 * facing FORWARD.
 */
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Collections.Generic;
using QUARAREN;

namespace ProjectFluid
{
    public class EnergyFieldTile : OrientedTile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.EnergyField; } }

        [Description("SizeX")]
        [Category("EnergyFieldTile")]
        public float SizeX
        {
            get { return sizeX; }
            set { sizeX = value; }
        }
        private float sizeX;

        [Description("SizeY")]
        [Category("EnergyFieldTile")]
        public float SizeY
        {
            get { return sizeY; }
            set { sizeY = value; }
        }
        private float sizeY;

        [Category("EnergyFieldTile")]
        [Description("Direction")]
        public Direction Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        private Direction direction;

        public EnergyFieldTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            SizeX = 1.0f;
            SizeY = 1.0f;
            Direction = Direction.FORWARD;
        }
        /// <summary>
        /// Reads SizeX, SizeY and Direction with no version check, in the order Save writes them,
        /// so every stream loaded through here must hold all three values after the base fields.
        /// </summary>
        public EnergyFieldTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            SizeX = stream.ReadSingle();
            SizeY = stream.ReadSingle();
            Direction = (Direction)stream.ReadInt32();
        }
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(SizeX);
            stream.Write(SizeY);
            // Direction is stored as its int value and cast back to the enum on load.
            stream.Write((int)Direction);
        }

        /// <summary>
        /// Always returns a list with exactly one entity, built from the position and the three
        /// stored values.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new System.Collections.Generic.List<Entity>(new Entity[]
            {
                new EnergyFieldEntity(this.Position, scene, SizeX, SizeY, Direction),
            });
        }
    }
}
