using System;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace ProjectFluid.Particles
{
    /// <summary>
    /// Base of the particle emitters: it spawns the particles of one description at the rate
    /// ParticlesPerSecond * force, keeps the living ones as quads (four ParticleVertex corners) in
    /// a ring and draws them with the "Particle" effect; the shader moves them over their life.
    /// Subclasses only choose where particles start (CreateNewParticles).
    /// </summary>
    public abstract class ParticleEmitter : IDisposable
    {
        protected readonly ParticleEmitterDescription description;
        private readonly string techName;
        private readonly Effect effect;
        private Texture2D texture;

        private readonly ParticleVertex[] vertices;
        private readonly ParticleVertex[] drawVertices;
        private readonly float[] deathTimes;
        private readonly int maxParticles;
        private int firstActive;
        private int activeCount;

        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        private float currentTime;
        private float emitRemainder;

        protected ParticleEmitter(ParticleEmitterDescription description, string techName)
        {
            this.description = description;
            this.techName = techName;
            this.effect = GameManager.EffectManager.Get("Particle");
            // Room for everything one second of emission can keep alive at twice the rate.
            this.maxParticles = Math.Max(1, (int)Math.Ceiling(description.ParticlesPerSecond * Math.Max(description.ParticleMaxLifeTime, description.ParticleMinLifeTime) * 2f) + 1);
            this.vertices = new ParticleVertex[maxParticles * 4];
            this.drawVertices = new ParticleVertex[maxParticles * 4];
            this.deathTimes = new float[maxParticles];
        }

        /// <summary> Number of living particles </summary>
        public int ActiveParticleCount { get { return activeCount; } }

        /// <summary>
        /// Retires the particles whose life is over and spawns ParticlesPerSecond * force * deltaSecs
        /// new ones (fractions carry over to the next update).
        /// </summary>
        public void Update(float deltaSecs, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, float force, Matrix startWorld)
        {
            currentTime += Math.Abs(deltaSecs);
            RetireParticles();

            float toEmit = description.ParticlesPerSecond * Math.Max(0f, force) * Math.Abs(deltaSecs) + emitRemainder;
            int count = (int)toEmit;
            emitRemainder = toEmit - count;
            if (count > 0)
            {
                CreateNewParticles(count, eAreaSize, lifeLengthFactor, startTranslation, ref startWorld);
            }
        }

        protected abstract void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld);

        /// <summary>
        /// Adds one particle at position (emitter space, moved by the description's world matrix
        /// and startWorld, then by startTranslation). A zero direction takes a random one between
        /// ParticleMinMoveDir and ParticleMaxMoveDir. A full ring drops the particle.
        /// </summary>
        protected void CreateNewParticle(Vector3 position, float lifeLengthFactor, Vector3 startTranslation, Vector3 direction, ref Matrix startWorld)
        {
            if (activeCount >= maxParticles) return;

            Matrix world = description.WorldMatrix * startWorld;
            Vector3 start = Vector3.Transform(position, world) + startTranslation;
            if (direction == Vector3.Zero)
                direction = GetRandomVector3(description.ParticleMinMoveDir, description.ParticleMaxMoveDir);
            Vector3 moveDir = Vector3.TransformNormal(direction, world);

            float life = GetRandomFloat(description.ParticleMinLifeTime, description.ParticleMaxLifeTime) * lifeLengthFactor;
            float rotation = GetRandomFloat(description.ParticleMinStartRotation, description.ParticleMaxStartRotation);
            Vector4 random = new Vector4(GetRandomFloat(0f, 1f), GetRandomFloat(0f, 1f), GetRandomFloat(0f, 1f), GetRandomFloat(0f, 1f));

            int slot = (firstActive + activeCount) % maxParticles;
            vertices[slot * 4 + 0] = new ParticleVertex(new Short2(-1, -1), start, rotation, moveDir, currentTime, life, random);
            vertices[slot * 4 + 1] = new ParticleVertex(new Short2(1, -1), start, rotation, moveDir, currentTime, life, random);
            vertices[slot * 4 + 2] = new ParticleVertex(new Short2(1, 1), start, rotation, moveDir, currentTime, life, random);
            vertices[slot * 4 + 3] = new ParticleVertex(new Short2(-1, 1), start, rotation, moveDir, currentTime, life, random);
            deathTimes[slot] = currentTime + life;
            activeCount++;
        }

        /// <summary>
        /// Particles leave in the order they were made; one that lives longer than the next keeps
        /// the ones behind it alive a bit longer, which only costs drawing.
        /// </summary>
        private void RetireParticles()
        {
            while (activeCount > 0 && deathTimes[firstActive] <= currentTime)
            {
                firstActive = (firstActive + 1) % maxParticles;
                activeCount--;
            }
        }

        public void Draw(Matrix world, Vector3 position, ref Matrix view, ref Matrix projection,
            Vector3 lightDirection, Vector3 lightColor, Vector3 colorFactor, float intensity,
            Vector3 ambientColor, Vector3 windDirection, float sizeFactor, float alphaFactor)
        {
            if (activeCount == 0) return;

            GraphicsDevice device = GameManager.GraphicsDevice;
            if (vertexBuffer == null)
            {
                vertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
                indexBuffer = CreateQuadIndices(device, maxParticles);
            }
            if (texture == null)
            {
                texture = GameManager.TextureManager.LoadNoAsync<Texture2D>(description.TextureName);
            }

            // The ring is copied in up to two runs, so the living particles lie in one block.
            int firstRun = Math.Min(activeCount, maxParticles - firstActive);
            Array.Copy(vertices, firstActive * 4, drawVertices, 0, firstRun * 4);
            Array.Copy(vertices, 0, drawVertices, firstRun * 4, (activeCount - firstRun) * 4);
            vertexBuffer.SetData(drawVertices, 0, activeCount * 4, SetDataOptions.Discard);

            effect.CurrentTechnique = effect.Techniques[techName];
            effect.Parameters["W"].SetValue(world * Matrix.CreateTranslation(position));
            effect.Parameters["V"].SetValue(view);
            effect.Parameters["P"].SetValue(projection);
            effect.Parameters["COLORTEX"].SetValue(texture);
            effect.Parameters["CURRENT_TIME"].SetValue(currentTime);
            effect.Parameters["PROGRESSION_POWER"].SetValue(description.ProgressionPower);
            effect.Parameters["START_SIZE"].SetValue(new Vector2(description.ParticleMinStartSize, description.ParticleMaxStartSize) * sizeFactor);
            effect.Parameters["END_SIZE"].SetValue(new Vector2(description.ParticleMinEndSize, description.ParticleMaxEndSize) * sizeFactor);
            effect.Parameters["VELOCITY"].SetValue(new Vector4(description.ParticleMinStartVelocity, description.ParticleMaxStartVelocity, description.ParticleMinEndVelocity, description.ParticleMaxEndVelocity));
            effect.Parameters["GRAVITY"].SetValue(description.ParticleAccelerationGlobal + windDirection);
            effect.Parameters["COLOR_FACTOR"].SetValue(new Vector4(colorFactor * intensity, alphaFactor));
            effect.Parameters["LIGHT_DIRECTION"].SetValue(lightDirection);
            effect.Parameters["LIGHT_COLOR"].SetValue(lightColor * description.OwnLightForce + ambientColor);
            effect.CurrentTechnique.Passes[0].Apply();

            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, activeCount * 4, 0, activeCount * 2);
            GameManager.Renderer.PushDrawCall();
        }

        /// <summary> Two triangles per quad of four corners </summary>
        internal static IndexBuffer CreateQuadIndices(GraphicsDevice device, int quads)
        {
            int[] indices = new int[quads * 6];
            for (int i = 0; i < quads; i++)
            {
                indices[i * 6 + 0] = i * 4 + 0;
                indices[i * 6 + 1] = i * 4 + 1;
                indices[i * 6 + 2] = i * 4 + 2;
                indices[i * 6 + 3] = i * 4 + 2;
                indices[i * 6 + 4] = i * 4 + 3;
                indices[i * 6 + 5] = i * 4 + 0;
            }
            IndexBuffer buffer = new IndexBuffer(device, IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.WriteOnly);
            buffer.SetData(indices);
            return buffer;
        }

        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)Helper.Random.NextDouble() * (max - min);
        }

        public static Vector3 GetRandomVector3(Vector3 min, Vector3 max)
        {
            return new Vector3(GetRandomFloat(min.X, max.X), GetRandomFloat(min.Y, max.Y), GetRandomFloat(min.Z, max.Z));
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
            activeCount = 0;
        }
    }
}
