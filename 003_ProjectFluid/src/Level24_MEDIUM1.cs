/*
 * Level logic that only sets the level's display name and names index 76 as the next level.
 */
using Microsoft.Xna.Framework;



namespace ProjectFluid
{
    public class Level24_MEDIUM1 : LevelLogicBase
    {
		public static Level24_MEDIUM1 Create()
		{
			return new Level24_MEDIUM1();
		}

		public override string Name
		{
			get
			{
				return "The Gap";
			}
		}

		public override int NextLevelIndex()
		{
			return 76;
		}

	}
}
