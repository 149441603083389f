/*
 * Level "Corrosion", built by Create, with no custom logic; its next level index is 24.
 */
namespace ProjectFluid
{
    public class Level75_TUTORIAL4 : LevelLogicBase
    {
        public static Level75_TUTORIAL4 Create() {
            return new Level75_TUTORIAL4();
        }

        public override string Name => "Corrosion";

        public override int NextLevelIndex() => 24;
    }
}
