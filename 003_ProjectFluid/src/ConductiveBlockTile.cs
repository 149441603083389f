/*
 * Describes a placeable conductive block that records whether it is drawn, whether it is insulated
 * and a list of neighbouring pipe IDs. It writes these after the base block data and reads them
 * back according to the stream version. When the scene is built it becomes one
 * ConductiveBlockEntity. The pipe IDs come from SetNieghbourCurrentPipes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class ConductiveBlockTile : BlockTile
    {
        /// <summary>
        /// Starts empty, so a tile with no linked pipes saves, and builds its entity, with a
        /// zero-length ID array.
        /// </summary>
        private int[] neighbourCurrentPipes = new int[] { };
        [System.ComponentModel.Description("Specifies whether the block will be invisible")]
        [System.ComponentModel.Category("ConductiveBlockTile")]
        public bool NoDraw
        {
            get;
            set;
        }

        [System.ComponentModel.Description("Specifies whether the pipe will is insulated or if current connections to acids or other conductives are possible")]
        [System.ComponentModel.Category("ConductiveBlockTile")]
        public bool IsInsulated
        {
            get;
            set;
        }

        public override bool IsStaticSolid
        {
            get { return false; }
        }

        public override bool IsIntransparent
        {
            get { return false; }
        }

        public override TileType Type
        {
            get { return TileType.ConductiveBlock; }
        }

        public ConductiveBlockTile(uint x, uint y, uint z, bool isInsulated = true)
            : base(x, y, z)
        {
            NoDraw = false;
            IsInsulated = isInsulated;
        }

        /// <summary>
        /// Fields are read in the order Save writes them, each behind the stream version that
        /// introduced it. A stream older than 37 keeps the empty pipe array, and one older than 66
        /// leaves NoDraw false.
        /// </summary>
        public ConductiveBlockTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            if (streamVersion >= 37)
                neighbourCurrentPipes = stream.ReadInt32Array();

            if (streamVersion >= 66)
            {
                NoDraw = stream.ReadBoolean();
            }

            // Streams before version 99 load as insulated, matching the constructor default.
            if (streamVersion >= 99)
                IsInsulated = stream.ReadBoolean();
            else IsInsulated = true;
        }

        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(neighbourCurrentPipes);
            stream.Write(NoDraw);
            stream.Write(IsInsulated);
        }

        public void SetNieghbourCurrentPipes(int[] neighPipes)
        {
            // Keeps the passed array itself, so later changes to it show up in Save and
            // CreateEntity.
            neighbourCurrentPipes = neighPipes;
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            short[] shortedIDarray = new short[neighbourCurrentPipes.Length];
            for (int i = 0; i < neighbourCurrentPipes.Length; i++)
            {
                // The entity takes 16-bit IDs; for example, 40000 exceeds 32767 and aborts entity
                // creation with an exception.
                if (neighbourCurrentPipes[i] > short.MaxValue)
                    throw new Exception("TargetID must be " + short.MaxValue + " or less");
                shortedIDarray[i] = (short)neighbourCurrentPipes[i];
            }

            return new List<Entity>(new Entity[] { new ConductiveBlockEntity(Position, scene, IsInsulated, blockID, shortedIDarray, null, -1, NoDraw) });
        }
    }
}
