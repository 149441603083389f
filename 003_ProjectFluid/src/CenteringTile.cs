/*
 * Holds the editable settings of a centering tile: per-axis flags, velocity and rotation velocity
 * factors, area size and a fluids-only flag. It persists them through a StreamOperator and spawns
 * one CenteringEntity that is given the tile itself. The three vector settings live twice: as
 * private Vector3 fields, which Save writes, and as Vector3Wrapper properties carrying Category
 * and Description attributes for property display. Each wrapper's OnUpdated event copies edits
 * back into its field. Both constructors set the fields first and then call InitVectorWrappers,
 * which builds the wrappers from those values.
 */
using System;
using System.Collections.Generic;
using QUARAREN;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using ProjectFluid.Util;

namespace ProjectFluid
{
    public class CenteringTile : OrientedTile
    {
        /// <summary>
        /// Working copies of the vector settings; Save reads these and not the wrappers, so they
        /// stay current only through the OnUpdated handlers.
        /// </summary>
        protected Vector3 areaSize;
        protected Vector3 velocityFactor, rotationVelocityFactor;

        [Description("RECOMMEND: Also set VelocityFactor.X to zero. Enables centering on the X-axis")]
        [Category("CenteringTile")]
        public bool CenterX { get; set; }

        [Category("CenteringTile")]
        [Description("RECOMMEND: Also set VelocityFactor.Y to zero. Enables centering on the Y-axis")]
        public bool CenterY { get; set; }

        [Category("CenteringTile")]
        [Description("RECOMMEND: Also set VelocityFactor.Z to zero. Enables centering on the Z-axis")]
        public bool CenterZ { get; set; }

        [Category("CenteringTile")]
        [Description("Size (X,Y,Z) of centering area")]
        public Vector3Wrapper AreaSize { get; private set; }
        /// <summary>
        /// Handler for AreaSize.OnUpdated: copies the wrapper's current value into areaSize, so a
        /// later Save writes the edited size.
        /// </summary>
        private void AreaSizeUpdated()
        {
            areaSize = AreaSize.ToVector3();
        }

        [Category("CenteringTile")]
        [Description("Factor for linear velocity of centered objects")]
        public Vector3Wrapper VelocityFactor { get; private set; }
        /// <summary>
        /// Same pattern as AreaSizeUpdated, refreshing velocityFactor from its wrapper.
        /// </summary>
        private void VelocityFactorUpdated()
        {
            velocityFactor = VelocityFactor.ToVector3();
        }

        [Category("CenteringTile")]
        [Description("Factor for rotation velocity of centered objects")]
        public Vector3Wrapper RotationVelocityFactor { get; private set; }
        /// <summary>
        /// Same pattern, refreshing rotationVelocityFactor from its wrapper.
        /// </summary>
        private void RotationVelocityFactorUpdated()
        {
            rotationVelocityFactor = RotationVelocityFactor.ToVector3();
        }

        [Category("CenteringTile")]
        [Description("If false all non-static entities will be centered (including player)")]
        public bool CenterOnlyFluids { get; set; }

        public override TileType Type { get { return TileType.Centering; } }
        public override bool MustBeExported { get { return true; } }
        public override bool IsIntransparent { get { return false; } }
        public override bool IsStaticSolid { get { return false; } }

        /// <summary>
        /// New tiles start with centering off on every axis and the fluids-only flag on, with both
        /// factors and the area size at (1,1,1).
        /// </summary>
        public CenteringTile(uint x, uint y, uint z) : base(x, y, z)
        {
            CenterX = CenterY = CenterZ = false;
            CenterOnlyFluids = true;

            velocityFactor = new Vector3(1, 1, 1);
            rotationVelocityFactor = new Vector3(1, 1, 1);
            areaSize = new Vector3(1, 1, 1);

            // Must run after the fields are set, because the wrappers are built from their values.
            InitVectorWrappers();
        }

        /// <summary>
        /// Reads in the order Save writes: three axis flags, then the velocity factor, then from
        /// version 98 the rotation velocity factor and fluids-only flag, then from version 121 the
        /// area size. For example, data of version 100 has no area size, so areaSize falls back to
        /// (1,1,1).
        /// </summary>
        public CenteringTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            CenterX = stream.ReadBoolean();
            CenterY = stream.ReadBoolean();
            CenterZ = stream.ReadBoolean();
            velocityFactor = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            if (streamVersion >= 98)
            {
                rotationVelocityFactor = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
                CenterOnlyFluids = stream.ReadBoolean();
            }
            else
            {
                rotationVelocityFactor = Vector3.One;
                CenterOnlyFluids = true;
            }
            if (streamVersion >= 121)
            {
                areaSize = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            }
            else
            {
                areaSize = new Vector3(1,1,1);
            }

            InitVectorWrappers();
        }

        /// <summary>
        /// Always writes the newest layout, the one versions 121 and later read, after the base
        /// tile data. Any change in order or count here must be mirrored in the stream constructor
        /// behind a new version check.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(CenterX);
            stream.Write(CenterY);
            stream.Write(CenterZ);
            stream.Write(velocityFactor.X);
            stream.Write(velocityFactor.Y);
            stream.Write(velocityFactor.Z);
            stream.Write(rotationVelocityFactor.X);
            stream.Write(rotationVelocityFactor.Y);
            stream.Write(rotationVelocityFactor.Z);
            stream.Write(CenterOnlyFluids);
            stream.Write(areaSize.X);
            stream.Write(areaSize.Y);
            stream.Write(areaSize.Z);
        }

        /// <summary>
        /// Replaces the three wrapper properties with new ones holding the current field values and
        /// subscribes each handler, so an edit to a wrapper flows back into its field.
        /// </summary>
        private void InitVectorWrappers()
        {
            VelocityFactor = new Vector3Wrapper(velocityFactor);
            VelocityFactor.OnUpdated += VelocityFactorUpdated;
            RotationVelocityFactor = new Vector3Wrapper(rotationVelocityFactor);
            RotationVelocityFactor.OnUpdated += RotationVelocityFactorUpdated;
            AreaSize = new Vector3Wrapper(areaSize);
            AreaSize.OnUpdated += AreaSizeUpdated;
        }

        /// <summary>
        /// Returns a single CenteringEntity placed at the tile's Position and handed this tile.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>() { new CenteringEntity(Position, scene, this) };
        }
    }
}
