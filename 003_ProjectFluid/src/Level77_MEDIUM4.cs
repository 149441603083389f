/*
 * Level "The Companion", built by Create, with no custom logic; its next level index is 79.
 */
namespace ProjectFluid
{
    public class Level77_MEDIUM4 : LevelLogicBase
    {
        public static Level77_MEDIUM4 Create()
        {
            return new Level77_MEDIUM4();
        }

        public override string Name => "The Companion";

        public override int NextLevelIndex() => 79;
    }
}
