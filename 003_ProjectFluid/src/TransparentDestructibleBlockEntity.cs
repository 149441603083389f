/*
 * A transparent block that also carries a DestructibleComponent with the given initial health,
 * initialized along with the entity. It clears the Refract bit from the inherited render stages
 * and sets Instancer to null, so every block draws itself through the base Draw path.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// Transparent blocks that can be destroyed.
    /// </summary>
    public class TransparentDestructibleBlockEntity : TransparentBlockEntity
    {
        /// <summary>
        /// The optional effect is passed as the transparent effect and defaults to
        /// "TransparentDestructibleBlock". The solid effect keeps the parent's default.
        /// </summary>
        public TransparentDestructibleBlockEntity(
            Vector3 pos,
            FluidScene scene,
            short blockID,
            float initialHealth = 1f,
            Effect e = null)
            : base(pos, scene, blockID, e ?? GameManager.EffectManager.Get("TransparentDestructibleBlock"))
        {
            Destructible = new DestructibleComponent(this, initialHealth);
            DrawOrder = DRAWORDER;
            // Only the Refract bit is cleared, so Reflection stays active.
            ActiveRenderStages &= ~(int)Renderer.dbug_RenderStages.Refract;

            if (DefaultInstancer == null)
            {
                DefaultInstancer = new BlockInstancer(GameManager.Renderer, GameManager.Logger, DEFAULT_CACHE_SIZE);
            }
            // With Instancer null, Draw neither queues nor dispatches, and it always calls
            // base.Draw.
            Instancer = null; //Disable instancing of us for now.
        }

        private DestructibleComponent Destructible;

        public new const int DRAWORDER = 1090;
        //Instancing - again, override of Block.Entity
        public const int DEFAULT_CACHE_SIZE = 16;
        /// <summary>
        /// This field hides the parent's static field of the same name, so the instancer created
        /// above is separate from the one TransparentBlockEntity shares.
        /// </summary>
        public static BlockInstancer DefaultInstancer;


        #region Entity Overrides
        protected override EntityType _type
        {
            get { return EntityType.None; }
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The component is initialized after the base initialization has run.
            Destructible.Initialize();
        }

        #endregion
    }
}
