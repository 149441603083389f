/*
 * Level logic that only supplies a display name and sends the level sequence on to index 81.
 */
using Microsoft.Xna.Framework;



namespace ProjectFluid
{
    public class Level177_MEDIUM3 : LevelLogicBase
    {
		public static Level177_MEDIUM3 Create()
		{
			return new Level177_MEDIUM3();
		}

		public override string Name
		{
			get
			{
				return "The Chain";
			}
		}

		public override int NextLevelIndex()
		{
			return 81;
		}

	}
}
