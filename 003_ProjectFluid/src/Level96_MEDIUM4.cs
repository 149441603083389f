/*
 * Level titled "Trouble", made by its static Create factory; NextLevelIndex always names 77 as the
 * next level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
	public class Level96_MEDIUM4 : LevelLogicBase
	{
		public static Level96_MEDIUM4 Create() { return new Level96_MEDIUM4(); }
		public override string Name { get { return "Trouble"; } }
		public override int NextLevelIndex()
		{
			return 77;
		}
	}
}
