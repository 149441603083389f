/*
 * Maps numeric level ids to factory delegates and uses them to create the active level's logic
 * object. The static constructor fills the shared table once, before the class is first used;
 * SetLevel then looks up the requested id and stores a freshly created instance in ActiveLevel,
 * falling back to a plain LevelLogicBase when no entry exists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class GameLogic
    {
        /// <summary>
        /// Factory signature for level logic; each registered entry returns a new logic object per
        /// call.
        /// </summary>
        public delegate LevelLogicBase OnCreateLevel();
        public delegate void OnTrigger();


        /// <summary>
        /// Shared by all GameLogic instances; keyed by level id, so ids must be unique.
        /// </summary>
        public static readonly Dictionary<uint, OnCreateLevel> LevelCreators = new Dictionary<uint, OnCreateLevel>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so registering the same id twice would make
        /// type initialization fail.
        /// </summary>
        static GameLogic()
        {
            LevelCreators.Add(78, Level78_TUTORIAL0.Create);
            LevelCreators.Add(115, Level115_Hail_to_the_King.Create);
            LevelCreators.Add(74, Level74_TUTORIAL3.Create);
            LevelCreators.Add(72, Level72_TUTORIAL1.Create);
            LevelCreators.Add(26, Level26_TILT1.Create);
            LevelCreators.Add(82, Level82_TILT3.Create);
            LevelCreators.Add(79, Level79_END.Create);
            LevelCreators.Add(37, Level37_TITLE.Create);
            LevelCreators.Add(32, Level32_MENU.Create);
            LevelCreators.Add(35, Level34_CREDITS.Create);
            LevelCreators.Add(24, Level24_MEDIUM1.Create);
            LevelCreators.Add(28, Level28_INTRO.Create);
            LevelCreators.Add(38, Level38_MEDIUM2.Create);
            LevelCreators.Add(39, Level39_TUTORIAL3.Create);
            LevelCreators.Add(73, Level73_TUTORIAL2.Create);
            LevelCreators.Add(75, Level75_TUTORIAL4.Create);
            LevelCreators.Add(76, Level76_MEDIUM2.Create);
            LevelCreators.Add(77, Level77_MEDIUM4.Create);
            LevelCreators.Add(80, Level80_MEDIUM3.Create);
            LevelCreators.Add(81, Level81_TILT2.Create);
            LevelCreators.Add(83, Level83_TILT4.Create);
            LevelCreators.Add(84, Level84_TILT5.Create);
            LevelCreators.Add(92, Level92_MEDIUM4.Create);
            LevelCreators.Add(93, Level93_MEDIUM3.Create);
            LevelCreators.Add(94, Level94_MEDIUM2.Create);
            LevelCreators.Add(95, Level95_MEDIUM3.Create);
            LevelCreators.Add(96, Level96_MEDIUM4.Create);
            LevelCreators.Add(133, Level133_MEDIUM2.Create);
            LevelCreators.Add(148, Level148_MEDIUM2.Create);
            LevelCreators.Add(177, Level177_MEDIUM3.Create);

        }

        public LevelLogicBase ActiveLevel { get; private set; }

        /// <summary>
        /// After any call ActiveLevel is non-null: unknown ids log a warning and get a bare
        /// LevelLogicBase, while known ids replace the previous level with a new instance from the
        /// creator.
        /// </summary>
        public void SetLevel(uint level)
        {
            OnCreateLevel creator;

            if(!LevelCreators.TryGetValue(level, out creator))
            {
                GameManager.Logger.LogWarning("gamelogic", "setlevel", "logic creator entry for level not found: " + level);
                ActiveLevel = new LevelLogicBase();
            }
            else
                ActiveLevel = creator.Invoke();
        }
    }
}
