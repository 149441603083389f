/*
 * Level logic for "Pathway". Create builds the instance, and NextLevelIndex names level 83 as the
 * one that follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
    public class Level95_MEDIUM3 : LevelLogicBase
    {
		public static Level95_MEDIUM3 Create() {
			return new Level95_MEDIUM3();
		}
        
        public override string Name { get { return "Pathway"; } }

        public override int NextLevelIndex()
        {
            return 83;
        }
    }
}
