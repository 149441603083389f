/*
 * Level logic that supplies just a display name and hands progression on to level index 80.
 */
using Microsoft.Xna.Framework;



namespace ProjectFluid
{
    public class Level93_MEDIUM3 : LevelLogicBase
    {
		public static Level93_MEDIUM3 Create()
		{
			return new Level93_MEDIUM3();
		}

		public override string Name
		{
			get
			{
				return "The Maze";
			}
		}

		public override int NextLevelIndex()
		{
			return 80;
		}

	}
}
