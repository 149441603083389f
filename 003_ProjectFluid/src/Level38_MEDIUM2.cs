/*
 * Level "Double Tap", built by Create, with no custom logic; its next level index is 26.
 */
using System;

namespace ProjectFluid
{
    public class Level38_MEDIUM2 : LevelLogicBase
    {
        public static Level38_MEDIUM2 Create() {
            return new Level38_MEDIUM2();
        }

        public override string Name => "Double Tap";

        public override int NextLevelIndex() => 26;       
    }
}
