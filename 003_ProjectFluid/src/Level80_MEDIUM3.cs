/*
 * Level titled "The Decision", built through the static Create factory; NextLevelIndex always
 * returns 177 as the following level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
	public class Level80_MEDIUM3 : LevelLogicBase
	{
		public static Level80_MEDIUM3 Create() { return new Level80_MEDIUM3(); }
		public override string Name { get { return "The Decision"; } }
		public override int NextLevelIndex()
		{
			return 177;
		}
	}
}
