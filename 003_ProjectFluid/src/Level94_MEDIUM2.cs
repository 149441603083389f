/*
 * Level "Changing Places", built by Create, with no custom logic; its next level index is 133.
 */
namespace ProjectFluid
{
    public class Level94_MEDIUM2 : LevelLogicBase
    {
        public static Level94_MEDIUM2 Create() {
            return new Level94_MEDIUM2();
        }

        public override string Name => "Changing Places";

        public override int NextLevelIndex() => 133;
    }
}
