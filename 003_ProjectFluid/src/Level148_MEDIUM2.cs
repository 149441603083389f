/*
 * Level logic for "The Tower". Create builds the instance, and NextLevelIndex names level 94 as
 * the one that follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    public class Level148_MEDIUM2 : LevelLogicBase
    {
		public static Level148_MEDIUM2 Create() {
			return new Level148_MEDIUM2();
		}
        
        public override string Name { get { return "The Tower"; } }

        public override int NextLevelIndex()
        {
            return 94;
        }
    }
}
