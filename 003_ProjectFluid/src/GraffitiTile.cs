namespace ProjectFluid
{
    using QUARAREN;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Stores a decal placement on the tile grid and turns it into a graffiti entity when the scene
    /// is built. Size, facing, texture window, rotation, intensity, mirroring and blend mode are
    /// editable properties. The stream constructor reads them back in the same order that Save
    /// writes them, and it fills defaults for fields that older stream versions lack. SelectCorner
    /// is a shortcut that rewrites the UV offset and scale to pick one quarter of the image.
    /// </summary>
    public class GraffitiTile : OrientedTile
    {
        /// <summary>
        /// Not written by Save, so a tile read from a stream always starts at None.
        /// </summary>
        private Corner lastCorner = Corner.None;

        public GraffitiTile(uint x, uint y, uint z) : base(x, y, z)
        {
            this.SizeX = 1f;
            this.SizeY = 1f;
            this.Direction = Direction.UP;
            this.ImageID = 0;
            this.UVOffsetX = 0f;
            this.UVOffsetY = 0f;
            this.UVScaleX = 1f;
            this.UVScaleY = 1f;
            this.Intensity = 1f;
            this.MirrorX = this.MirrorY = false;
            this.OffsetAlongDirection = 0f;
            this.Additive = false;
        }

        /// <summary>
        /// Every read must stay in step with the field order in Save, because each later field is
        /// read from wherever the previous read stopped.
        /// </summary>
        public GraffitiTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            this.SizeX = stream.ReadSingle();
            this.SizeY = stream.ReadSingle();
            this.Direction = (Direction) stream.ReadInt32();
            this.UVOffsetX = stream.ReadSingle();
            this.UVOffsetY = stream.ReadSingle();
            // Versions below 0x43 have no stored image id and fall back to image 0.
            if (streamVersion >= 0x43)
            {
                this.ImageID = stream.ReadInt32();
            }
            else
            {
                this.ImageID = 0;
            }
            // UV scale, rotation and intensity are stored together from version 0x45 onward, and
            // older data gets unit scale, no rotation and full intensity.
            if (streamVersion >= 0x45)
            {
                this.UVScaleX = stream.ReadSingle();
                this.UVScaleY = stream.ReadSingle();
                this.UVRotation = stream.ReadSingle();
                this.Intensity = stream.ReadSingle();
            }
            else
            {
                this.UVScaleX = 1f;
                this.UVScaleY = 1f;
                this.UVRotation = 0f;
                this.Intensity = 1f;
            }
            // Mirroring and the offset along the direction start at version 0x4b, and the additive
            // flag at version 0x4c.
            if (streamVersion >= 0x4b)
            {
                this.MirrorX = stream.ReadBoolean();
                this.MirrorY = stream.ReadBoolean();
                this.OffsetAlongDirection = stream.ReadSingle();
            }
            else
            {
                this.MirrorX = this.MirrorY = false;
                this.OffsetAlongDirection = 0f;
            }
            if (streamVersion >= 0x4c)
            {
                this.Additive = stream.ReadBoolean();
            }
            else
            {
                this.Additive = false;
            }
        }

        /// <summary>
        /// UVRotation is stored in degrees and converted to radians here, so 90 becomes about
        /// 1.5708; the tile ID is passed on to the entity.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene) => 
            new List<Entity> { new GraffitiEntity(base.Position, scene, this.SizeX, this.SizeY, this.Direction, this.ImageID, new Vector2?(new Vector2(this.UVOffsetX, this.UVOffsetY)), new Vector2?(new Vector2(this.UVScaleX, this.UVScaleY)), (float) ((this.UVRotation * 3.1415926535897931) / 180.0), this.Intensity, this.OffsetAlongDirection, this.MirrorX, this.MirrorY, this.Additive, base.ID) };

        /// <summary>
        /// Always writes the newest layout with every field, whatever version the tile was loaded
        /// from.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(this.SizeX);
            stream.Write(this.SizeY);
            // The direction is stored as its integer value and cast back when read.
            stream.Write((int) this.Direction);
            stream.Write(this.UVOffsetX);
            stream.Write(this.UVOffsetY);
            stream.Write(this.ImageID);
            stream.Write(this.UVScaleX);
            stream.Write(this.UVScaleY);
            stream.Write(this.UVRotation);
            stream.Write(this.Intensity);
            stream.Write(this.MirrorX);
            stream.Write(this.MirrorY);
            stream.Write(this.OffsetAlongDirection);
            stream.Write(this.Additive);
        }

        [Description("Shortcut to limit the texture to a particular quad")]
        [Category("GraffitiTile")]
        public Corner SelectCorner
        {
            get => 
                this.lastCorner;
            set
            {
                this.lastCorner = value;
                // Choosing None changes nothing else, so it leaves the current scale and offsets
                // in place.
                if (this.lastCorner != Corner.None)
                {
                    this.UVScaleX = 0.5f;
                    this.UVScaleY = 0.5f;
                }
                // Each corner picks one half-size quadrant, for example Third gives offset (0.5,
                // 0.5) with scale 0.5, which is the lower-right quarter in UV space.
                switch (this.lastCorner)
                {
                    case Corner.First:
                        this.UVOffsetX = 0f;
                        this.UVOffsetY = 0f;
                        return;

                    case Corner.Second:
                        this.UVOffsetX = 0.5f;
                        this.UVOffsetY = 0f;
                        return;

                    case Corner.Third:
                        this.UVOffsetX = 0.5f;
                        this.UVOffsetY = 0.5f;
                        return;

                    case Corner.Fourth:
                        this.UVOffsetX = 0f;
                        this.UVOffsetY = 0.5f;
                        return;
                }
            }
        }

        [Description("SizeX")]
        [Category("GraffitiTile")]
        public float SizeX { get; set; }

        [Description("SizeY")]
        [Category("GraffitiTile")]
        public float SizeY { get; set; }

        [Description("Direction")]
        [Category("GraffitiTile")]
        public Direction Direction { get; set; }

        [Description("Image Offset X axis")]
        [Category("GraffitiTile")]
        public float UVOffsetX { get; set; }

        [Description("Image Offset Y axis")]
        [Category("GraffitiTile")]
        public float UVOffsetY { get; set; }

        [Description("Graffiti ID")]
        [Category("GraffitiTile")]
        public int ImageID { get; set; }

        [Description("UV Rotation, in degrees")]
        [Category("GraffitiTile")]
        public float UVRotation { get; set; }

        [Description("Image Scaling X axis")]
        [Category("GraffitiTile")]
        public float UVScaleX { get; set; }

        [Description("Image Scaling Y axis")]
        [Category("GraffitiTile")]
        public float UVScaleY { get; set; }

        [Description("Graffiti intensity")]
        [Category("GraffitiTile")]
        public float Intensity { get; set; }

        [Description("Offset along direction vector")]
        [Category("GraffitiTile")]
        public float OffsetAlongDirection { get; set; }

        [Description("Mirror along image x axis")]
        [Category("GraffitiTile")]
        public bool MirrorX { get; set; }

        [Description("Mirror along image y axis")]
        [Category("GraffitiTile")]
        public bool MirrorY { get; set; }

        [Description("Additive decal draw mode")]
        [Category("GraffitiTile")]
        public bool Additive { get; set; }

        public override bool IsStaticSolid =>
            false;

        public override bool IsIntransparent =>
            false;

        public override TileType Type =>
            TileType.Graffiti;

        public enum Corner
        {
            None,
            First,
            Second,
            Third,
            Fourth
        }
    }
}
