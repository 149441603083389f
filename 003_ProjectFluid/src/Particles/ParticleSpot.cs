/*
 * Abstract base for particle spots that holds Position, Force, Zones and the fade fields read by
 * subclasses. Draw order, bounds, emitter disposal, Update and Draw are left to the subclasses.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid.Particles
{
    public abstract class ParticleSpot
    {
        public enum ParticleDrawOrder { AlphaBlend, Additive, Refractive }
        public enum ParticleTexture
        {
            bubble, fire01, fire02, smoke01, smoke02, spark01, spark02, water01
        }

        public Vector3 Position;
        public float Force;
        public uint Zones;
        public bool FadingOut = false;
        public float FadingOutTime = 0;
        public float FadingOutLength = 0;

        public abstract ParticleDrawOrder DrawOrder { get; }
        public abstract BoundingBox BoundingBox { get; }

        public ParticleSpot(Vector3 position, float force, uint zones)
        {
            Position = position; Force = force; Zones = zones;
        }

        /// <summary>
        /// Overwrites the same three values the constructor sets, so an existing spot can be moved
        /// and reused.
        /// </summary>
        public void Reset(Vector3 position, float force, uint zones)
        {
            Position = position; Force = force; Zones = zones;
        }

        public void OmitUpdate(float delta)
        {
            silentDelta += delta;
        }

        /// <summary>
        /// Runs Update with the given delta only, then clears the time collected by OmitUpdate.
        /// </summary>
        public void UpdateWithSilentDelta(float delta)
        {
            Update(delta);
            silentDelta = 0;
        }

        private float silentDelta = 0;
        public abstract void DisposeEmitters();
        public abstract void Update(float deltaSecs);
        public abstract void Draw(float deltaSecs, ref Matrix view, ref Matrix projection);
    }
}
