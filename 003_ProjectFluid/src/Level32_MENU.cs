/*
 * Level logic for this level whose start hook does nothing; Create just returns a new instance.
 */
using Microsoft.Xna.Framework;
using Jitter.LinearMath;


namespace ProjectFluid
{
    public class Level32_MENU : LevelLogicBase
    {
        public static Level32_MENU Create()
        {
            return new Level32_MENU();
            
        }

        public override void OnStartLevel()
        {
           
        }
    }
}
