/*
 * Trigger entity that, when fired, reports achievement and hidden-painting ids to the stats
 * managers and then runs the base trigger's actions. Both constructors split a semicolon-separated
 * id string into a list once. DoTriggerActions then routes each entry by its prefix. It also takes
 * part in detailed observation: it writes a single triggered flag, and ReadInvTriggerObserveStats
 * reads that flag back into an AchTriggerStats record.
 */
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectFluid
{
    public class AchievementTriggerEntity : InvisibleTriggerEntity
    {
        /// <summary>
        /// Ids parsed at construction. The list is empty when the source string is null or empty,
        /// and a trigger then only runs the base actions.
        /// </summary>
        private readonly List<string> achievementTriggerIds;
        /// <summary>
        /// Set once an "ach_" entry has been reported. On every later trigger the whole id loop is
        /// skipped, painting entries included.
        /// </summary>
        private bool achievementTriggered = false;

        protected override EntityType _type
        {
            get { return EntityType.AchievementTrigger; }
        }

        public AchievementTriggerEntity(Vector3 Position, FluidScene scene, short[] _TargetIDs, string _TargetIDStr,
            Vector3 _TriggerDistance, bool _Permanent, EntityType _Flags, float _TriggerTransitionTime, int _CustomLogicID, InvisibleTriggerTile _entityTile)
            : base(Position, scene, _TargetIDs, _TargetIDStr, _TriggerDistance, _Permanent, _Flags, _TriggerTransitionTime, _CustomLogicID, _entityTile)
        {
            this.achievementTriggerIds = GetAchIds(_entityTile.AchievementTriggerID);

        }

        protected AchievementTriggerEntity(Vector3 Position, string achievementTriggerId, FluidScene scene, short[] _TargetIDs, float _TriggerTransitionTime, Effect effect, short blockID)
            : base(Position, scene, _TargetIDs, _TriggerTransitionTime, effect, blockID)
        {
            this.achievementTriggerIds = GetAchIds(achievementTriggerId);
        }

        /// <summary>
        /// Splits on ';' without trimming. For example, "ach_a;pt1" yields "ach_a" and "pt1", and a
        /// trailing ';' adds an empty entry that matches neither prefix.
        /// </summary>
        List<string> GetAchIds(string idString)
        {
            List<string> returnValue = new List<string>();

            if(!string.IsNullOrEmpty(idString))
            {
                returnValue.AddRange(idString.Split(';'));
            }

            return returnValue;
        }

        protected override void DoTriggerActions()
        {
            if(!achievementTriggered)
            {
                foreach(string str in achievementTriggerIds)
                {
                    if(str.StartsWith("pt"))
                    {
                        // A painting is reported only if the level lists it as findable and it is
                        // not yet recorded, so it is never counted twice.
                        if (scene.LevelStatsMgr.BestPossibleStatistics.HiddenPaintingsToFind.Contains(str) && !scene.LevelStatsMgr.RecordingStatistics.HiddenPaintingsFound.Contains(str))
                        {
                            scene.LevelStatsMgr.OnHiddenPaintingFound(str);
                        }
                    }
                    else if (str.StartsWith("ach_") && !achievementTriggered)
                    {
                        // Only the first "ach_" entry in the list is reported, because the inner
                        // check skips any later ones in the same pass.
                        achievementTriggered = true;
                        if (GameManager.GameStatsMgr != null)
                        {
                            // Substring(4) drops the four-character "ach_" prefix, so "ach_x" is
                            // sent as "x". Without a game stats manager nothing is sent, but the
                            // flag is still set.
                            GameManager.GameStatsMgr.OnGenericAchievement(str.Substring(4));
                        }
                    }
                }
            }
            

            base.DoTriggerActions();
        }

        public override bool DetailedStatsObserve
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Writes exactly one boolean, which ReadInvTriggerObserveStats must read back to keep the
        /// stream aligned.
        /// </summary>
        public override void WriteObservStats(StreamOperator stream)
        {
            stream.Write(this.IsTriggered);
        }

        public static AchTriggerStats ReadInvTriggerObserveStats(StreamOperator stream)
        {
            return new AchTriggerStats(stream.ReadBoolean());
        }

        public class AchTriggerStats : Entity.EntityDetailedStats
        {
            public readonly bool Triggered;

            public override EntityType EntType
            {
                get
                {
                    return EntityType.AchievementTrigger;
                }
            }

            public AchTriggerStats(bool triggered)
            {
                this.Triggered = triggered;
            }
        }
    }
}
