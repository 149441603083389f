/*
 * Draws a spark effect that follows a parent entity. A sphere emitter built from one shared static
 * description spawns particles around the parent, and the spot fades its drawing in over a set
 * life length. Update moves emission along with the parent and stops it while fading out, and Draw
 * advances the life timer and draws tinted with color.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    public class ParticleThrowPrepare : ParticleSpot
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance's emitter.
        /// </summary>
        static readonly ParticleSphereDescription defaultDescription;

        ParticleSphere emitter;
        readonly Entity parent;
        readonly Vector3 color;
        readonly float lifeLength;
        float lifeTime;

        public override ParticleDrawOrder DrawOrder
        {
            get { return ParticleSpot.ParticleDrawOrder.Additive; }
        }

        /// <summary>
        /// Recomputed on each get, so the box follows the parent: a cube reaching 1.4 blocks in
        /// each direction from its Center.
        /// </summary>
        public override BoundingBox BoundingBox
        {
            get
            {
                return new BoundingBox
                (
                    parent.Center - new Vector3(GameConstants.BlockSize * 1.4f),
                    parent.Center + new Vector3(GameConstants.BlockSize * 1.4f)
                );
            }
        }

        static ParticleThrowPrepare()
        {
            defaultDescription = new ParticleSphereDescription("particles\\spark01");
            defaultDescription.ParticleMinLifeTime = .4f;
            defaultDescription.ParticleMaxLifeTime = .55f;
            defaultDescription.UseAlpha = false;
            defaultDescription.ProgressionPower = 1;
            defaultDescription.ParticleMinStartSize = .1f;
            defaultDescription.ParticleMaxStartSize = .14f;
            defaultDescription.ParticleMinEndSize = .2f;
            defaultDescription.ParticleMaxEndSize = .27f;
            defaultDescription.ParticleMinStartColor = new Vector4(new Vector3(.4f, .4f, .4f), .8f);
            defaultDescription.ParticleMaxStartColor = new Vector4(new Vector3(.6f, .6f, .6f), 1f);
            defaultDescription.ParticleMinEndColor = new Vector4(new Vector3(.6f, .6f, .6f), 0f);
            defaultDescription.ParticleMaxEndColor = new Vector4(new Vector3(.8f, .8f, .8f), 0f);
            defaultDescription.ParticlesPerSecond = 2500;
            defaultDescription.ParticleFixation = 1f;
        }

        public ParticleThrowPrepare(Vector3 color, Entity parent, uint zones, float lifeLength)
            : base(parent.Center, 1, zones)
        {
            this.color = color;
            this.lifeLength = lifeLength;
            this.lifeTime = 0;
            this.parent = parent;

            emitter = new ParticleSphere(defaultDescription, GameConstants.HalfBlockSize, 0, "Particle");
        }

        public override void DisposeEmitters()
        {
            emitter.Dispose();
        }

        /// <summary>
        /// The fade-out flag switches the emission argument between 1 and 0, and the translation
        /// comes from the parent's Position.
        /// </summary>
        public override void Update(float deltaSecs)
        {
            emitter.Update(deltaSecs, 1, 1, Position, FadingOut ? 0f : 1f, Matrix.CreateTranslation(parent.Position));
        }

        /// <summary>
        /// lifeTime advances here rather than in Update, so the fade-in tracks drawn frames. Alpha
        /// rises from 0.5 to 1 at lifeLength: with lifeLength 2 and lifeTime 1 it is 0.75, and it
        /// stays 1 afterwards. The assert guards the division.
        /// </summary>
        public override void Draw(float deltaSecs, ref Matrix view, ref Matrix projection)
        {
            Debug.Assert(lifeLength != 0f);
            lifeTime += deltaSecs;

            float alpha = Math.Min(1, .5f + .5f * (lifeTime / lifeLength));

            emitter.Draw(Matrix.CreateTranslation(parent.Center), Vector3.Zero, ref view, ref projection,
                                 Vector3.Zero, Vector3.Zero, color, alpha, Vector3.Zero, Vector3.Zero, 1, alpha);
        }
    }
}
