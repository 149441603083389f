/*
 * Keeps a fixed ring of particles that each move in a straight line from a start point to an end
 * point over their life. Update advances the clock, drops expired particles from the front of the
 * ring and asks the subclass's CreateNewParticles for new ones. CreateNewParticles calls
 * CreateNewParticle, which writes four identical corners into the next free slot. Draw copies the
 * living slots into one contiguous block, uploads them and sets the effect parameters. The shader
 * places each quad from its start, move vector, birth time and life.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Base of the emitters whose particles travel from a point in a source volume to a point in a
    /// target volume over their life (ParticleVertexLinear, "ParticleLinear" effect). Spawning,
    /// the particle ring and drawing work as in ParticleEmitter.
    /// </summary>
    public abstract class ParticleEmitterLinear : IDisposable
    {
        protected readonly ParticleEmitterLinearDescription description;
        private readonly Effect effect;
        private Texture2D texture;

        private readonly ParticleVertexLinear[] vertices;
        private readonly ParticleVertexLinear[] drawVertices;
        private readonly float[] deathTimes;
        private readonly int maxParticles;
        private int firstActive;
        private int activeCount;

        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        private float currentTime;
        private float emitRemainder;

        protected ParticleEmitterLinear(ParticleEmitterLinearDescription description)
        {
            this.description = description;
            this.effect = GameManager.EffectManager.Get("ParticleLinear");
            // A ring slot is reserved for twice the particles one full lifetime can keep alive,
            // plus one. With 1000 per second and a life of 0.4 s, that is ceil(800) + 1 = 801
            // slots and 3204 vertices. Taking the larger life bound covers a description with min
            // and max swapped.
            this.maxParticles = Math.Max(1, (int)Math.Ceiling(description.ParticlesPerSecond * Math.Max(description.ParticleMaxLifeTime, description.ParticleMinLifeTime) * 2f) + 1);
            this.vertices = new ParticleVertexLinear[maxParticles * 4];
            this.drawVertices = new ParticleVertexLinear[maxParticles * 4];
            this.deathTimes = new float[maxParticles];
        }

        public void Update(float deltaSecs, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, float force)
        {
            // Taking the absolute value means a negative delta still moves time forward, so death
            // times stay ordered. Expired particles leave from the front until the oldest one is
            // still alive.
            currentTime += Math.Abs(deltaSecs);
            while (activeCount > 0 && deathTimes[firstActive] <= currentTime)
            {
                firstActive = (firstActive + 1) % maxParticles;
                activeCount--;
            }

            // Fractions carry over between updates. At 20 per second and 0.016 s per frame, the
            // totals go 0.32, 0.64, 0.96, 1.28, so one particle appears on the fourth frame and
            // 0.28 is kept. A negative force counts as zero.
            float toEmit = description.ParticlesPerSecond * Math.Max(0f, force) * Math.Abs(deltaSecs) + emitRemainder;
            int count = (int)toEmit;
            emitRemainder = toEmit - count;
            if (count > 0)
            {
                CreateNewParticles(count, eAreaSize, lifeLengthFactor, startTranslation);
            }
        }

        protected abstract void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation);

        /// <summary>
        /// Adds one particle that starts at source and arrives at target when its life ends; both
        /// are moved by the description's world matrix and startTranslation.
        /// </summary>
        protected void CreateNewParticle(Vector3 source, Vector3 target, float lifeLengthFactor, Vector3 startTranslation)
        {
            // When the ring is full the new particle is dropped, and the living ones are left as
            // they are.
            if (activeCount >= maxParticles) return;

            Vector3 start = Vector3.Transform(source, description.WorldMatrix) + startTranslation;
            // Both ends include startTranslation, so it cancels out of the move vector. Only the
            // world matrix and the two volumes shape the path.
            Vector3 move = Vector3.Transform(target, description.WorldMatrix) + startTranslation - start;
            float life = ParticleEmitter.GetRandomFloat(description.ParticleMinLifeTime, description.ParticleMaxLifeTime) * lifeLengthFactor;
            float rotation = ParticleEmitter.GetRandomFloat(description.ParticleMinStartRotation, description.ParticleMaxStartRotation);
            Vector4 random = new Vector4(ParticleEmitter.GetRandomFloat(0f, 1f), ParticleEmitter.GetRandomFloat(0f, 1f), ParticleEmitter.GetRandomFloat(0f, 1f), ParticleEmitter.GetRandomFloat(0f, 1f));

            // New particles go right after the last living one, wrapping around. With 801 slots,
            // firstActive 800 and 3 active, the slot is 2.
            int slot = (firstActive + activeCount) % maxParticles;
            vertices[slot * 4 + 0] = new ParticleVertexLinear(new Short2(-1, -1), start, move, rotation, currentTime, life, random);
            vertices[slot * 4 + 1] = new ParticleVertexLinear(new Short2(1, -1), start, move, rotation, currentTime, life, random);
            vertices[slot * 4 + 2] = new ParticleVertexLinear(new Short2(1, 1), start, move, rotation, currentTime, life, random);
            vertices[slot * 4 + 3] = new ParticleVertexLinear(new Short2(-1, 1), start, move, rotation, currentTime, life, random);
            deathTimes[slot] = currentTime + life;
            activeCount++;
        }

        protected static Vector3 GetRandomVector3(Vector3 min, Vector3 max)
        {
            return ParticleEmitter.GetRandomVector3(min, max);
        }

        public void Draw(Matrix world, Vector3 position, ref Matrix view, ref Matrix projection,
            Vector3 lightDirection, Vector3 lightColor, Vector3 colorFactor, float intensity,
            Vector3 ambientColor, Vector3 windDirection, float sizeFactor, float alphaFactor)
        {
            // Buffers and texture are created on the first draw that has particles, with room for
            // a full ring of maxParticles quads.
            if (activeCount == 0) return;

            GraphicsDevice device = GameManager.GraphicsDevice;
            if (vertexBuffer == null)
            {
                vertexBuffer = new DynamicVertexBuffer(device, ParticleVertexLinear.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
                indexBuffer = ParticleEmitter.CreateQuadIndices(device, maxParticles);
            }
            if (texture == null)
            {
                texture = GameManager.TextureManager.LoadNoAsync<Texture2D>(description.TextureName);
            }

            // If the living run wraps past the end of the ring, it is copied in two parts. With
            // 801 slots, firstActive 799 and 5 active, slots 799 and 800 go first, then slots 0 to
            // 2. Without a wrap, the second copy has length 0.
            int firstRun = Math.Min(activeCount, maxParticles - firstActive);
            Array.Copy(vertices, firstActive * 4, drawVertices, 0, firstRun * 4);
            Array.Copy(vertices, 0, drawVertices, firstRun * 4, (activeCount - firstRun) * 4);
            // Discard replaces the buffer's contents each frame, and only the living vertices are
            // uploaded.
            vertexBuffer.SetData(drawVertices, 0, activeCount * 4, SetDataOptions.Discard);

            effect.Parameters["W"].SetValue(world * Matrix.CreateTranslation(position));
            effect.Parameters["V"].SetValue(view);
            effect.Parameters["P"].SetValue(projection);
            effect.Parameters["COLORTEX"].SetValue(texture);
            effect.Parameters["CURRENT_TIME"].SetValue(currentTime);
            effect.Parameters["PROGRESSION_POWER"].SetValue(description.ProgressionPower);
            effect.Parameters["START_SIZE"].SetValue(new Vector2(description.ParticleMinStartSize, description.ParticleMaxStartSize) * sizeFactor);
            effect.Parameters["END_SIZE"].SetValue(new Vector2(description.ParticleMinEndSize, description.ParticleMaxEndSize) * sizeFactor);
            effect.Parameters["COLOR_FACTOR"].SetValue(new Vector4(colorFactor * intensity, alphaFactor));
            effect.Parameters["LIGHT_DIRECTION"].SetValue(lightDirection);
            effect.Parameters["LIGHT_COLOR"].SetValue(lightColor * description.OwnLightForce + ambientColor);
            effect.CurrentTechnique.Passes[0].Apply();

            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            // Each living particle is four vertices and two triangles, read through the shared
            // quad index buffer.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, activeCount * 4, 0, activeCount * 2);
            GameManager.Renderer.PushDrawCall();
        }

        public void Dispose()
        {
            if (vertexBuffer != null)
            {
                vertexBuffer.Dispose();
                indexBuffer.Dispose();
                vertexBuffer = null;
                indexBuffer = null;
            }
            // Zeroing the count makes Draw return early. A later particle would recreate the
            // buffers on the next draw.
            activeCount = 0;
        }
    }

    /// <summary>
    /// Description of the linear emitters. They are built with their source and target volumes
    /// and are not stored in particle streams.
    /// </summary>
    public abstract class ParticleEmitterLinearDescription : ParticleEmitterDescription
    {
        protected ParticleEmitterLinearDescription(string textureName)
            : base(textureName)
        {
        }

        /// <summary>
        /// A description alone gives no source and target volume, so no emitter is made from it.
        /// </summary>
        public override ParticleEmitter CreateParticleEmitter()
        {
            return null;
        }
    }
}
