using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;


namespace ProjectFluid
{
    // factory that creates a logic object. this includes
    // QUARAREN level logic objects and main menu object
    public class Level37_TITLE : LevelLogicBase
    { 
        public static Level37_TITLE Create()
        {
            return new Level37_TITLE();
        }

        public Level37_TITLE()
        {
        }

        public override void OnStartLevel()
        {
        }
    }
}
