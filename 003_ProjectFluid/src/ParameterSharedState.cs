/*
 * Holds a copy of the camera's view and projection matrices, which Reset refreshes from the game
 * manager's camera.
 */
using Microsoft.Xna.Framework;
using QUARAREN;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class ParameterSharedState
    {
        public Matrix V;
        public Matrix P;

        public ParameterSharedState()
        {
        }

        public void Reset()
        {
            V = GameManager.Camera.View;
            P = GameManager.Camera.Projection;
        }
    }
}
