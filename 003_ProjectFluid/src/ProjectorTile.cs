/*
 * Defines a solid but non-opaque projector block with editable rotation, on/off behaviour, running
 * time, image, light cull range, shadow flag and shaft intensity. The fields are saved after the
 * block-tile data and read back by a stream constructor that supplies defaults for fields newer
 * than the file's version. CreateEntity hands all of them, plus the tile ID and blockID, to one
 * ProjectorEntity.
 */
#region using
using Microsoft.Xna.Framework;
using Jitter;
using System.ComponentModel;
using System.Collections.Generic;
using System;
#endregion

namespace ProjectFluid
{
    public class ProjectorTile : BlockTile
    {
        public override bool IsStaticSolid { get { return true; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.Projector; } }

        [Category("ProjectorTile")]
        [Description("RotationY")]
        public float RotationY { get; set; }
        [Category("ProjectorTile")]
        [Description("InitiallyOn")]
        public bool InitiallyOn { get; set; }
        [Category("ProjectorTile")]
        [Description("StayOn")]
        public bool StayOn { get; set; }
        [Category("ProjectorTile")]
        [Description("RunningTime")]
        public float RunningTime { get; set; }
        [Category("ProjectorTile")]
        [Description("ImageID")]
        public int ImageID { get; set; }
        [Category("ProjectorTile")]
        [Description("Enforce cull range for light")]
        public float FixedRangeCutOff {get;set;}

        [Category("ProjectorTile")]
        [Description("Enable shadows for projector light volume")]
        public bool EnableShadow {get; set;}
        [Category("ProjectorTile")]
        [Description("Adjust intensity of the projector light shaft relative to some default value")]
        public float ShaftIntensityScale {get;set;}

        public ProjectorTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            RotationY = 0f;
            // ImageID is left at 0 here. FixedRangeCutOff starts at -1 and ShaftIntensityScale at
            // 1, the same values the stream constructor uses for files that predate those fields.
            this.FixedRangeCutOff = -1.0f;
            this.ShaftIntensityScale = 1.0f;
            InitiallyOn = true;
            StayOn = true;
            RunningTime = 8f;
            this.EnableShadow = false;
        }

        public ProjectorTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            RotationY = stream.ReadSingle();
            // The four fields added in version 26 are read as one group. For older files the else
            // branch does not assign ImageID, so it stays 0.
            if (streamVersion >= 26)
            {
                InitiallyOn = stream.ReadBoolean();
                StayOn = stream.ReadBoolean();
                RunningTime = stream.ReadSingle();
                ImageID = stream.ReadInt32();
            }
            else
            {
                InitiallyOn = true;
                StayOn = true;
                RunningTime = 8f;
            }
            // Each later field has its own version check (52 cull range, 53 shadow, 60 shaft
            // scale), so a version 52 file reads the cut-off but gets the default shadow and
            // scale.
            if (streamVersion >= 52) 
            { 
                this.FixedRangeCutOff = stream.ReadSingle(); 
            }
            else
            {
                this.FixedRangeCutOff = -1f;
            }
            if (streamVersion >= 53) 
            { 
                this.EnableShadow = stream.ReadBoolean(); 
            }
            else
            {
                this.EnableShadow = false;
            }
            if (streamVersion >= 60) 
            { 
                this.ShaftIntensityScale = stream.ReadSingle(); 
            }
            else
            {
                this.ShaftIntensityScale = 1f;
            }
        }

        /// <summary>
        /// Writes the eight projector fields in the exact order the stream constructor reads them,
        /// regardless of version, so any reordering must be mirrored there.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            //------------------------------
            base.Save(stream);
            //------------------------------
            stream.Write(RotationY);
            stream.Write(InitiallyOn);
            stream.Write(StayOn);
            stream.Write(RunningTime);
            stream.Write(ImageID);
            stream.Write(FixedRangeCutOff);
            stream.Write(this.EnableShadow);
            stream.Write(this.ShaftIntensityScale);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(
                new Entity[] {
                    new ProjectorEntity(Position, scene, ID, RotationY, InitiallyOn, StayOn, RunningTime, ImageID, blockID, FixedRangeCutOff, EnableShadow, ShaftIntensityScale)
                }
            );
        }
    }
}
