/*
 * Level titled "Separate but deadly", created by its static factory; NextLevelIndex hands back 96
 * as the level to follow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
	public class Level84_TILT5 : LevelLogicBase
	{
		public static Level84_TILT5 Create() { return new Level84_TILT5(); }
		public override string Name { get { return "Separate but deadly"; } }
		public override int NextLevelIndex()
		{
			return 96;
		}
	}
}
