/*
 * Holds the settings of a particle emitter placed as a tile, saves and reloads them after the base
 * tile data, and creates one ParticleEntity from them when a scene is built. Scalar settings are
 * ordinary auto-properties. The two corners of the destination box, the movement direction and the
 * two colors are kept in protected vector fields, and Save and CreateEntity read those fields. The
 * editor changes them through wrapper properties, and each wrapper's OnUpdated handler copies its
 * value back into the matching field. Both constructors fill the fields first and then call
 * InitVectorWrappers to build and hook up the wrappers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;
using System.ComponentModel;
using ProjectFluid.Particles;

namespace ProjectFluid
{
    /// <summary>
    /// Teile, das eine Partikelquelle enthält
    /// </summary>
    public class ParticleTile : OrientedTile
    {
        protected Vector3 _destAreaMin;  // this member variable does not have
        protected Vector3 _destAreaMax;  // an option to acccess it because there
        // are two wrapper (the public property below) objects for same fields

        protected Vector3 _moveDir;
        /// <summary>
        /// Colors have four components; both start and end color default to (1, 1, 1, 1).
        /// </summary>
        protected Vector4 _startColor;
        protected Vector4 _endColor;



        public override bool IsStaticSolid { get { return false; } }

        public override bool IsIntransparent { get { return false; } }

        /// <summary>
        /// Der Typ des Objektes
        /// Für Details siehe TileFactory
        /// </summary>
        public override TileType Type { get { return TileType.Particle; } }
        #region public editor wrappers


        [Category("ParticleTile-Emission")]
        [Description("Count of particles emitted per second")]
        public int ParticlesPerSecond { get; set; }

        [Category("ParticleTile-Emission")]
        [Description("Draw-Mode of the particle effect")]
        public ParticleSpot.ParticleDrawOrder DrawOrder { get; set; }

        [Category("ParticleTile-Emission")]
        [Description("Particle texture")]
        public ParticleSpot.ParticleTexture Texture { get; set; }


        [Category("ParticleTile")]
        [Description("Particle life length")]
        public float ParticleLifeLength { get; set; }

        [Category("ParticleTile")]
        [Description("Dispersion of the different particle parameters")]
        public float Dispersion { get; set; }

        [Category("ParticleTile")]
        [Description("Particle start velocity")]
        public float StartVelocity { get; set; }

        [Category("ParticleTile")]
        [Description("Particle end velocity")]
        public float EndVelocity { get; set; }


        [Category("ParticleTile-Style")]
        [Description("Particle start size")]
        public float StartSize { get; set; }

        [Category("ParticleTile-Style")]
        [Description("Particle start size")]
        public float EndSize { get; set; }

        [Category("ParticleTile-Advanced")]
        [Description("Power-function for the lify-cycle")]
        public float ProgressionPower { get; set; }

        [Category("ParticleTile-Advanced")]
        [Description("Smooth intro and outro if true")]
        public bool SmoothFading { get; set; }

        [Category("ParticleTile-Emission")]
        [Description("Destination-Aray Box-Min")]
        public Vector3Wrapper DestAreaMin { get; private set; }
        /// <summary>
        /// Each Updated handler in this region is attached in InitVectorWrappers and is the only
        /// way an editor change reaches its backing field; Save and CreateEntity never read the
        /// wrappers.
        /// </summary>
        private void DestAreaMinUpdated()
        {
            this._destAreaMin = DestAreaMin.ToVector3();
        }

        [Category("ParticleTile-Emission")]
        [Description("Destination-Aray Box-Max")]
        public Vector3Wrapper DestAreaMax { get; private set; }
        private void DestAreaMaxUpdated()
        {
            this._destAreaMax = DestAreaMax.ToVector3();
        }

        [Category("ParticleTile")]
        [Description("Particle movement dir (normalized by ParticleSystem)")]
        public Vector3Wrapper MoveDir { get; private set; }
        private void MoveDirUpdated()
        {
            this._moveDir = MoveDir.ToVector3();
        }

        [Category("ParticleTile-Style")]
        [Description("Particle-start-color")]
        public Vector4Wrapper StartColor { get; private set; }
        private void StartColorUpdated()
        {
            this._startColor = StartColor.ToVector4();
        }

        [Category("ParticleTile-Style")]
        [Description("Particle-end-color")]
        public Vector4Wrapper EndColor { get; private set; }
        private void EndColorUpdated()
        {
            this._endColor = EndColor.ToVector4();
        }
        #endregion





        #region ConstructorsAndDestructors

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ParticleTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            // StartVelocity and EndVelocity are not assigned here and so start at zero.
            ParticlesPerSecond = 10;
            DrawOrder = ParticleSpot.ParticleDrawOrder.AlphaBlend;
            Texture = ParticleSpot.ParticleTexture.smoke02;

            ParticleLifeLength = 1.0f;
            Dispersion = 0.2f;
            StartSize = 0.5f;
            EndSize = 1.0f;
            ProgressionPower = 1.0f;
            SmoothFading = true;

            // Spans -0.5 to 0.5 on each axis, a box one unit wide centred on zero.
            this._destAreaMin = new Vector3(-0.5f, -0.5f, -0.5f);
            this._destAreaMax = new Vector3(0.5f, 0.5f, 0.5f);
            this._moveDir = new Vector3(0.0f, 0.5f, 0.0f);
            this._startColor = new Vector4(1, 1, 1, 1);
            this._endColor = new Vector4(1, 1, 1, 1);

            // Must run after the vector fields are set, because the wrappers are built from their
            // current values.
            InitVectorWrappers();
        }

        /// <summary>
        /// Konstruktor
        /// Stream Konstruktor
        /// </summary>
        public ParticleTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Reads in exactly the order Save writes; any change on one side must be mirrored on
            // the other.
            ParticlesPerSecond = (int)stream.ReadInt32();
            DrawOrder = (ParticleSpot.ParticleDrawOrder)stream.ReadInt32();
            // Enums are stored as their int values, so renumbering ParticleDrawOrder or
            // ParticleTexture members changes how saved levels load.
            Texture = (ParticleSpot.ParticleTexture)stream.ReadInt32();
            ParticleLifeLength = stream.ReadSingle();
            Dispersion = stream.ReadSingle();
            StartVelocity = stream.ReadSingle();
            EndVelocity = stream.ReadSingle();
            StartSize = stream.ReadSingle();
            EndSize = stream.ReadSingle();
            ProgressionPower = stream.ReadSingle();
            // The fading flag is stored as a float; any nonzero value, such as the 0.1 that Save
            // writes, reads as true.
            float smooth = stream.ReadSingle();
            // Two more float slots are read and discarded so the vector fields that follow line
            // up.
            stream.ReadSingle();
            stream.ReadSingle();
            SmoothFading = (smooth != 0.0f);

            // These ValueReader calls must consume what the ValueWriter.Write calls in Save
            // produce, for the same vector types and in the same order.
            this._destAreaMin = ValueReader.ReadVector3(stream);
            this._destAreaMax = ValueReader.ReadVector3(stream);
            this._moveDir = ValueReader.ReadVector3(stream);
            this._startColor = ValueReader.ReadVector4(stream);
            this._endColor = ValueReader.ReadVector4(stream);

            InitVectorWrappers();
        }

        private void InitVectorWrappers()
        {
            // Vector3 and Vector4 are structs, so each wrapper is built from a copy; later writes
            // to a field do not change its wrapper.
            this.DestAreaMin = new Vector3Wrapper(_destAreaMin);
            this.DestAreaMax = new Vector3Wrapper(_destAreaMax);
            this.MoveDir = new Vector3Wrapper(_moveDir);
            this.StartColor = new Vector4Wrapper(_startColor);
            this.EndColor = new Vector4Wrapper(_endColor);

            this.DestAreaMin.OnUpdated += new FloatXWrapperChanged(this.DestAreaMinUpdated);
            this.DestAreaMax.OnUpdated += new FloatXWrapperChanged(this.DestAreaMaxUpdated);
            this.MoveDir.OnUpdated += new FloatXWrapperChanged(this.MoveDirUpdated);
            this.StartColor.OnUpdated += new FloatXWrapperChanged(this.StartColorUpdated);
            this.EndColor.OnUpdated += new FloatXWrapperChanged(this.EndColorUpdated);
        }


        /// <summary>
        /// Speichert den Status
        /// </summary>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(ParticlesPerSecond);
            stream.Write((int)DrawOrder);
            stream.Write((int)Texture);
            stream.Write(ParticleLifeLength);
            stream.Write(Dispersion);
            stream.Write(StartVelocity);
            stream.Write(EndVelocity);
            stream.Write(StartSize);
            stream.Write(EndSize);
            stream.Write(ProgressionPower);
            stream.Write((SmoothFading) ? 0.1f : 0.0f);
            // Two zero floats fill the slots that the stream constructor reads and discards.
            stream.Write(0.0f);
            stream.Write(0.0f);
            

            // The vector fields are saved, not the wrappers, so an edit reaches the file only
            // after its OnUpdated handler has run.
            ValueWriter.Write(stream, _destAreaMin);
            ValueWriter.Write(stream, _destAreaMax);
            ValueWriter.Write(stream, _moveDir);
            ValueWriter.Write(stream, _startColor);
            ValueWriter.Write(stream, _endColor);
        }
        #endregion

        /// <summary>
        /// Erstellt die entsprechende statische Entität
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // All vector arguments come from the backing fields; ID, inherited from the base tile,
            // is passed last.
            return new List<Entity>()
            {
                { new ParticleEntity(Position, scene, DrawOrder, Texture, ParticlesPerSecond, ParticleLifeLength,
                this._destAreaMin, this._destAreaMax, Dispersion, this._moveDir, StartVelocity, EndVelocity, StartSize, EndSize, 
                    this._startColor, this._endColor, ProgressionPower, SmoothFading, ID) }
            };
        }
    }
}
