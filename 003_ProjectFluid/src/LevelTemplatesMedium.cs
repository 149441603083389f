/*
 * Defines three level types that each override LevelLogicBase with a fixed display name and a
 * fixed integer from NextLevelIndex, and each offers a static Create factory. None holds fields,
 * so their members can be called in any order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Jitter.LinearMath;

namespace ProjectFluid
{
    public class Level92_MEDIUM4 : LevelLogicBase
    {
        /// <summary>
        /// Each call builds a fresh instance, so callers never share one object.
        /// </summary>
        public static Level92_MEDIUM4 Create()
        {
            return new Level92_MEDIUM4();
        }

        public override string Name
        {
            get
            {
                return "Up and Down";
            }
        }

        /// <summary>
        /// The value is a constant, so every call returns 84 whatever else has happened.
        /// </summary>
        public override int NextLevelIndex()
        {
            return 84;
        }
    }
    public class Level39_TUTORIAL3 : LevelLogicBase
    {
        public static Level39_TUTORIAL3 Create()
        {
            return new Level39_TUTORIAL3();
        }

        public override string Name
        {
            get
            {
                return "The Passage";
            }
        }

        public override int NextLevelIndex()
        {
            return 75;
        }
    }
    public class Level133_MEDIUM2 : LevelLogicBase
    {
        public static Level133_MEDIUM2 Create()
        {
            return new Level133_MEDIUM2();
        }

        public override string Name
        {
            get
            {
                return "So Close";
            }
        }

        public override int NextLevelIndex()
        {
            return 93;
        }
    }

}
