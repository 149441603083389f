/*
 * Tracks an entity's health: ApplyDamage subtracts damage and sets Destroyed once health reaches
 * zero or below; no member here raises health except negative damage, or clears the flag.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class DestructibleComponent : IEntityComponent
    {
        private Entity _Owner;
        public Entity Owner
        {
            get { return _Owner; }
            private set { _Owner = value; }
        }
        private float _Health;
        public float Health
        {
            get { return _Health; }
            private set { _Health = value; }
        }
        private bool _Destroyed;
        public bool Destroyed
        {
            get { return _Destroyed; }
            private set { _Destroyed = value; }
        }

        public DestructibleComponent(Entity _Owner, float _Health = 1.0f)
        {
            this.Owner = _Owner;
            this.Health = _Health;
            this.Destroyed = false;
        }

        public void Initialize()
        {

        }
        public void Update(float deltaSecs)
        {

        }
        /// <summary>
        /// Destroyed is only ever set true here, so health 1 hit by 1.5 ends at -0.5 and stays
        /// destroyed even if later negative damage lifts it above zero.
        /// </summary>
        public void ApplyDamage(float damage)
        {
            Health -= damage;
            if (Health <= 0)
            {
                Destroyed = true;
            }
        }
    }
}
