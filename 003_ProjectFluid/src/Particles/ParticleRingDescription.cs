/*
 * Adds ring radii and thickness to the emitter description, serialises them after the base fields,
 * and builds a ParticleRing from itself.
 */
using Microsoft.Xna.Framework;

using QUARAREN;

namespace ProjectFluid.Particles
{
    public class ParticleRingDescription : ParticleEmitterDescription
    {
        public float InnerRadius;  //in meter (gets multiplied by eAreaSize)
        public float OuterRadius; //in meter (gets multiplied by eAreaSize)
        public float Thickness;    //to randomize height

        public ParticleRingDescription(string textureName) : base(textureName)
        {
            // Equal radii of 10 and zero thickness give a flat circle of radius 10 times
            // eAreaSize.
            InnerRadius = 10;
            OuterRadius = 10;
            Thickness = 0;
        }

        public ParticleRingDescription(StreamOperator stream, int version) : base(stream, version)
        {
            // Read order must match WriteToStream: base fields first, then inner radius, outer
            // radius and thickness.
            InnerRadius = stream.ReadSingle();
            OuterRadius = stream.ReadSingle();
            Thickness = stream.ReadSingle();
        }

        public override void WriteToStream(StreamOperator stream)
        {
            base.WriteToStream(stream);
            stream.Write(InnerRadius);
            stream.Write(OuterRadius);
            stream.Write(Thickness);
        }

        public override ParticleEmitter CreateParticleEmitter()
        {
            return new ParticleRing(this, "Particle");
        }

        protected override short GetTypeCode()
        {
            return 2;
        }
    }
}
