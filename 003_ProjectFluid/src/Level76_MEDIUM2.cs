/*
 * Level "Pipes", built by Create, with no custom logic; its next level index is 38.
 */
namespace ProjectFluid
{
    public class Level76_MEDIUM2 : LevelLogicBase
    {
        public static Level76_MEDIUM2 Create() {
            return new Level76_MEDIUM2();
        }

        public override string Name => "Pipes";

        public override int NextLevelIndex() => 38;
    }
}
