/*
 * A transparent block entity that can be destroyed: it uses the DestructibleSolidBlock effect
 * unless another is given, drops its instancer, and attaches a DestructibleComponent holding the
 * initial health.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class DestructibleSolidBlockEntity : TransparentBlockEntity
    {
        DestructibleComponent Destructible;

        /// <param name="initialHealth">1.0 is full health by default (1 hit kill),
        /// towards 0 = more durable</param>
        public DestructibleSolidBlockEntity(Vector3 pos, FluidScene scene, short blockID, float initialHealth = 1.0f, Effect e = null)
            : base(pos, scene, blockID, e ?? GameManager.EffectManager.Get("DestructibleSolidBlock"), null)
        {
            this.Instancer = null;
            Destructible = new DestructibleComponent(this, initialHealth);
        }

        protected override EntityType _type
        {
            get { return EntityType.None; }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The component is initialized after the base entity has finished initializing.
            Destructible.Initialize();
        }
    }
}
