/*
 * Declares an empty internal class with only a parameterless constructor.
 */
namespace ProjectFluid
{
    using Microsoft.Xna.Framework;
    using Jitter.Collision.Shapes;
    using Microsoft.Xna.Framework.Graphics;

    internal class GravityChangeEntity
    {
        public GravityChangeEntity()
        {
        }
    }
}
