/*
 * Describes a line-shaped emitter with no fields of its own: it saves and loads only the base data
 * under type code 4 and creates a ParticleLine from itself.
 */
using QUARAREN;
using ProjectFluid.Util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// パーティクルの作成に必要なデータを保持し、パーティクルの作成を行うクラス
    /// </summary>
    public class ParticleLineDescription : ParticleEmitterDescription
    {
        public ParticleLineDescription(string textureName)
            : base(textureName)
        {
        }

        public ParticleLineDescription(StreamOperator stream, int version)
            : base(stream, version)
        {
        }

        public override void WriteToStream(StreamOperator stream)
        {
            base.WriteToStream(stream);
        }

        public override ParticleEmitter CreateParticleEmitter()
        {
            // Passes this description with two zero vectors and the fixed name "Particle".
            return new ParticleLine(this, Vector3.Zero, Vector3.Zero, "Particle");
        }

        protected override short GetTypeCode()
        {
            return 0x0004;
        }
    }
}
