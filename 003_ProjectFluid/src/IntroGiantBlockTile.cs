/*
 * Level tile for the intro's giant block. It carries per-axis cut amounts and an extra draw
 * offset, reads and writes them after the base tile data, and turns them into a single
 * IntroGiantBlockEntity. The draw offset is exposed for editing through a Vector3Wrapper; its
 * OnUpdated event copies each edited value into the private Vector3 that saving and entity
 * creation use.
 */
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectFluid.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProjectFluid
{
    public class IntroGiantBlockTile : OrientedTile
    {
        #region Cut parameters
        /// <summary>
        /// How much to cut away of the x-direction of the Giant Block
        /// </summary>
        public float CubeCut_X { get; set; }
        /// <summary>
        /// How much to cut away of the y-direction of the Giant Block
        /// </summary>
        public float CubeCut_Y { get; set; }
        /// <summary>
        /// How much to cut away of the z-direction of the Giant Block
        /// </summary>
        public float CubeCut_Z { get; set; }
        #endregion

        #region Additional Fields
        private Vector3 _drawTranslation;

        /// <summary>
        /// The Description and Category attributes label and group the property in a property grid.
        /// </summary>
        [DescriptionAttribute("Additional Translation when drawing model"), CategoryAttribute("GiantBlockTile")]
        public Vector3Wrapper DrawTranslation { get; private set; }

        /// <summary>
        /// Keeps _drawTranslation in step with wrapper edits. Both constructors subscribe this
        /// handler; without it, edits would not reach Save or CreateEntity.
        /// </summary>
        private void DrawTranslationUpdated()
        {
            this._drawTranslation = this.DrawTranslation.ToVector3();
        }
        #endregion

        #region Constructors
        public IntroGiantBlockTile(UInt32 x, UInt32 y, UInt32 z)
            :
            base(x, y, z)
        {
            this.CubeCut_X = 0.01f;
            this.CubeCut_Y = 0.01f;
            this.CubeCut_Z = 0.01f;
            this._drawTranslation = Vector3.Zero;
            this.DrawTranslation = new Vector3Wrapper(this._drawTranslation);
            this.DrawTranslation.OnUpdated += this.DrawTranslationUpdated;
        }

        public IntroGiantBlockTile(StreamOperator stream, int streamVersion)
            :
            base(stream, streamVersion)
        {
            // Streams older than version 114 carry no cut values, so the defaults are used.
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
                // From version 116 a float slot precedes the translation; it is read and discarded
                // so the stream position stays correct.
                float unused = stream.ReadSingle();
                this._drawTranslation = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            }
            else
            {
                this._drawTranslation = Vector3.Zero;
            }

            this.DrawTranslation = new Vector3Wrapper(this._drawTranslation);
            this.DrawTranslation.OnUpdated += this.DrawTranslationUpdated;
        }
        #endregion

        public override bool IsStaticSolid
        {
            get
            {
                return false;
            }
        }
        public override bool IsIntransparent
        {
            get
            {
                return true;
            }
        }
        public override TileType Type
        {
            get
            {
                return TileType.IntroGiantBlock;
            }
        }

        /// <summary>
        /// Always writes the newest layout, in the order the stream constructor reads it. The
        /// second CubeCut_Z fills the slot that the reader discards.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(this.CubeCut_X);
            stream.Write(this.CubeCut_Y);
            stream.Write(this.CubeCut_Z);
            stream.Write(this.CubeCut_Z);
            stream.Write(this._drawTranslation.X);
            stream.Write(this._drawTranslation.Y);
            stream.Write(this._drawTranslation.Z);
        }

        public override bool MustBeExported
        {
            get
            {
                return true;
            }
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Y is passed as 1 minus its cut and Z is negated, so the default cuts of 0.01 give
            // (0.01, 0.99, -0.01).
            return new List<Entity>() {
                new IntroGiantBlockEntity(this.Position, scene, new Vector3(this.CubeCut_X, 1 - this.CubeCut_Y, -this.CubeCut_Z), this._drawTranslation)
            };
        }
    }
}
