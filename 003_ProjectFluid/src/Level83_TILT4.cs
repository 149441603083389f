/*
 * Level logic for "Multi-Tilt". Create builds the instance, and NextLevelIndex names level 92 as
 * the one that follows.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace ProjectFluid
{
    public class Level83_TILT4 : LevelLogicBase
    {
		public static Level83_TILT4 Create() {
			return new Level83_TILT4();
		}
        
        public override string Name { get { return "Multi-Tilt"; } }

        public override int NextLevelIndex()
        {
            return 92;
        }
    }
}
