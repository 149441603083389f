/*
 * Level logic giving only a display name and index 82 as the level that follows this one.
 */
using Microsoft.Xna.Framework;



namespace ProjectFluid
{
    public class Level81_TILT2 : LevelLogicBase
    {
		public static Level81_TILT2 Create()
		{
			return new Level81_TILT2();
		}

		public override string Name
		{
			get
			{
				return "Game of Tilts";
			}
		}

		public override int NextLevelIndex()
		{
			return 82;
		}

	}
}
