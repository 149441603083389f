/*
 * Defines a solid block tile that bounces objects which hit it, storing a scalar bounciness and a
 * per-axis factor for the velocity after the bounce. The factor lives in a Vector3 field that is
 * saved and passed to the entity, and an editable wrapper pushes changes back through an update
 * event. Reading is gated by stream version so older levels get defaults, and Save always writes
 * the newest layout after the base data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QUARAREN;
using ProjectFluid.Util;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace ProjectFluid
{
    public class BouncyBlockTile : SolidBlockTile
    {
        /// <summary>
        /// Backing value for BounceVelocityFactor; Save and CreateEntity use this field.
        /// </summary>
        protected Vector3 bounceVelocityFactor;

        public override TileType Type => TileType.BouncyBlock;
        public override bool MustBeExported => true;

        [System.ComponentModel.Category("BouncyBlockTile")]
        [System.ComponentModel.Description("Factor how bouncy this block is")]
        public float Bounciness { get; set; }
        [System.ComponentModel.Category("BouncyBlockTile")]
        [System.ComponentModel.Description("Faktor für die Geschwindigkeit eines zurückgefederten Objekts. Kann verwendet werden um ein Objekt dauerhaft an einer Stelle zu bouncen")]
        public Vector3Wrapper BounceVelocityFactor { get; private set; }
        private void BounceVelocityFactorUpdated()
        {
            bounceVelocityFactor = BounceVelocityFactor.ToVector3();
        }

        public override bool IsIntransparent => true;
        public override bool IsStaticSolid => false;

        /// <summary>
        /// The base is built with texture index 0 and false for its flag argument.
        /// </summary>
        public BouncyBlockTile(uint x, uint y, uint z) : base(x, y, z, 0, false)
        {
            Bounciness = 1f;
            // Sets all three components to 1, so by default the velocity after a bounce is not
            // scaled.
            bounceVelocityFactor = new Vector3(1f);
            InitVectorWrappers();
        }

        public BouncyBlockTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
            // Bounciness exists from version 91 onward and the factor from version 93, so a stream
            // between them gets only the default factor.
            if (streamVersion >= 91) Bounciness = stream.ReadSingle();
            else Bounciness = 1f;
            if(streamVersion>=93)
            {
                // C# evaluates arguments left to right, so the three reads fill X, Y and Z in the
                // order Save writes them.
                bounceVelocityFactor = new Vector3(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
            }
            else { bounceVelocityFactor = new Vector3(1f); }
            InitVectorWrappers();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(Bounciness);
            stream.Write(bounceVelocityFactor.X);
            stream.Write(bounceVelocityFactor.Y);
            stream.Write(bounceVelocityFactor.Z);
        }

        private void InitVectorWrappers()
        {
            BounceVelocityFactor = new Vector3Wrapper(bounceVelocityFactor);
            BounceVelocityFactor.OnUpdated += BounceVelocityFactorUpdated;
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // Builds a single bouncy entity from the current bounciness and the backing factor
            // field.
            return new List<Entity>(new Entity[] { new BouncyBlockEntity(Position, scene, blockID, Bounciness, bounceVelocityFactor) });            
        }

    }
}
