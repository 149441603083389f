/*
 * Level logic for "Bubbles". Create builds the instance, and NextLevelIndex names level 74 as the
 * one that follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    public class Level73_TUTORIAL2 : LevelLogicBase
    {
		public static Level73_TUTORIAL2 Create() {
			return new Level73_TUTORIAL2();
		}
        
        public override string Name { get { return "Bubbles"; } }

        public override int NextLevelIndex()
        {
            return 74;
        }
    }
}
