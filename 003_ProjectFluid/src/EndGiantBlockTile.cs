/*
 * Describes a giant-block tile with three cube-cut fractions and an extra draw offset. It saves
 * these values after the base tile data, reads them back from a stream, and turns them into one
 * IntroGiantBlockEntity. Edits to the public DrawTranslation wrapper are copied into the private
 * vector through its OnUpdated event. Save and CreateEntity read only that private vector. Streams
 * older than the versions that added these fields get default values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Drawing.Design;
using ProjectFluid.Statistics;

using ProjectFluid.Util;

#pragma warning disable 1591

namespace ProjectFluid
{
    public class EndGiantBlockTile : OrientedTile
    {
        /// <summary>
        /// Private copy of DrawTranslation that Save and CreateEntity read. It changes only through
        /// DrawTranslationUpdated, so an edit to the wrapper made without that subscription would
        /// never reach saved data or created entities.
        /// </summary>
        private Vector3 _drawTranslation;

        private float _cubeCut_X;
        public float CubeCut_X { get { return _cubeCut_X; } set { _cubeCut_X = value; } }

        private float _cubeCut_Y;
        public float CubeCut_Y { get { return _cubeCut_Y; } set { _cubeCut_Y = value; } }

        private float _cubeCut_Z;
        public float CubeCut_Z { get { return _cubeCut_Z; } set { _cubeCut_Z = value; } }

        [Description("Additional Translation when drawing model"), Category("GiantBlockTile")]
        public Vector3Wrapper DrawTranslation { get; private set; }
        private void DrawTranslationUpdated() { _drawTranslation = DrawTranslation.ToVector3(); }

        #region Tile Type Properties

        public override bool IsStaticSolid
        {
            get { return false; }
        }

        public override bool IsIntransparent
        {
            get { return true; }
        }

        public override TileType Type
        {
            get
            {
                return TileType.EndGiantBlock;
            }
        }

        public override bool MustBeExported
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Constructor/Save/Write

        public EndGiantBlockTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            // These are the same 0.01 defaults the stream constructor uses for versions below 114.
            this.CubeCut_X = 0.01f;
            this.CubeCut_Y = 0.01f;
            this.CubeCut_Z = 0.01f;
            
            this._drawTranslation = Vector3.Zero;
            DrawTranslation = new Vector3Wrapper(_drawTranslation);
            DrawTranslation.OnUpdated += DrawTranslationUpdated;
        }

        public EndGiantBlockTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // The read order must match Save: base data first, then the three cut floats, then the
            // three translation floats. Cuts are present from version 114 and the translation from
            // version 116.
            if (streamVersion >= 114)
            {
                this.CubeCut_X = stream.ReadSingle();
                this.CubeCut_Y = stream.ReadSingle();
                this.CubeCut_Z = stream.ReadSingle();
            }
            else
            {
                this.CubeCut_X = 0.01f;
                this.CubeCut_Y = 0.01f;
                this.CubeCut_Z = 0.01f;
            }

            if (streamVersion >= 116)
            {
                this._drawTranslation = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            }
            else
            {
                this._drawTranslation = Vector3.Zero;
            }

            // The wrapper is built after _drawTranslation is set, so it starts with the loaded
            // value. The handler is attached so later wrapper edits flow back into the field.
            DrawTranslation = new Vector3Wrapper(_drawTranslation);
            DrawTranslation.OnUpdated += DrawTranslationUpdated;
        }

        /// <summary>
        /// Always writes all six floats, so a tile loaded from an older stream is saved in the
        /// layout that versions 116 and later read.
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(this.CubeCut_X);
            stream.Write(this.CubeCut_Y);
            stream.Write(this.CubeCut_Z);
            stream.Write(this._drawTranslation.X);
            stream.Write(this._drawTranslation.Y);
            stream.Write(this._drawTranslation.Z);
        }

        #endregion

        #region Model needed stuff

        public override System.Collections.Generic.List<Entity> CreateEntity(FluidScene scene)
        {
            // X and Z become one minus the cut, with Z negated, and Y is the cut itself. With the
            // default cuts of 0.01 the vector is (0.99, 0.01, -0.99).
            return new List<Entity>() { new IntroGiantBlockEntity(this.Position, scene, new Vector3(1f - this.CubeCut_X, this.CubeCut_Y, -(1f - this.CubeCut_Z)), _drawTranslation)};
        }

        #endregion
    }
}
