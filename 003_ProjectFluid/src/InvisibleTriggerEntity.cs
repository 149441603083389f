/*
 * Implements a fixed, block-sized trigger that watches for nearby entities of chosen types and
 * switches a set of target entities on or off. On every other frame it gathers candidates within a
 * radius, then tests each against a box around its position. The first entity that passes triggers
 * it; if none passes, the trigger is released. TriggerTargets turns that state into custom level
 * logic, one-off tile actions on a rising edge, and per-target state changes. Each target change
 * is recorded for undo and can be spread over a transition time, and the triggered flag is sent as
 * observation stats.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectFluid.Sounds;
using QUARAREN;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{

    public class InvisibleTriggerEntity : OrientedEntity
    {
        /// <summary>
        /// Counts triggers built with the public constructor. Its parity sets each trigger's
        /// starting step, so triggers created one after another scan on alternate frames.
        /// </summary>
        static int globalTriggerCount = 0;

        public class InvTriggerStats : EntityDetailedStats
        {
            public readonly bool Triggered;
            public override EntityType EntType { get { return EntityType.InvisibleTrigger; } }
            public InvTriggerStats(bool triggered)
            {
                Triggered = triggered;
            }
        }  
        private const string GrabberText = "GRABBER_UNIQUE_TEXT";
        private const string GravigunText = "GRAVIGUN_UNIQUE_TEXT";
        private const int TRIGGER_CHECK_RATE = 2; // entities are scanned every second frame for performance
        /// <summary>
        /// Flips between 0 and 1 on each update, and the radius scan runs only when it becomes 0.
        /// Trigger 0 starts at 0 and scans on its second update; trigger 1 starts at 1 and scans on
        /// its first.
        /// </summary>
        int step; // current trigger check step

        #region constants
        protected BoundingBox boundingBox;
        #endregion

        /// <summary> The tile this trigger was created from </summary>
        public readonly InvisibleTriggerTile entityTile;

        /// <summary> The distance, in which the target is triggered </summary>
        public readonly Vector3 TriggerDistance;
        /// <summary>
        /// Length of TriggerDistance, the radius of the sphere around the trigger box, so the
        /// radius query covers everything the box test can accept. For (1, 2, 2) it is 3.
        /// </summary>
        private readonly float entityScanRange;

        public readonly bool Permanent;

        /// <summary> The flags to trigger on </summary>
        public EntityType Flags;

        /// <summary> Target of the trigger (the block that is activated by the trigger) </summary>
        readonly short[] TargetIDs;
        readonly string TargetIDString;

        /// <summary> When TransitionTime >0, then the targets are "slowly" triggered, needing TransitionTime seconds for a complete trigger action </summary>
        public readonly float TriggerTransitionTime; // 0 = no transition;

        /// <summary> Time in seconds, for which the the trigger was in the "trigger" mode </summary>
        float triggeringTime;
        /// <summary> The last trigger state (used to reset the triggering time) </summary>
        bool lastTriggerState = false;

        /// <summary>
        /// Level logic ID passed to ActiveLevel.Trigger on every call with a true state; a negative
        /// value turns this off.
        /// </summary>
        public readonly int CustomLogicID;

        /// <summary> Stores the number of TargetIDs to be already activated with back wards direction when transitiontime is active </summary>
        int lastMovedBack;
        /// <summary> Stores the number of TargetIDs to be already activated with forward wards direction when transitiontime is active </summary>
        int lastMovedFront;

        private Entity[] targets;
        private bool isTriggered;

        /// <summary>
        /// Candidates from the last radius scan. The list is reused between scans, so on a frame
        /// without a scan the previous candidates are tested again at their current positions.
        /// </summary>
        List<Entity> matches = new List<Entity>(12);
        /// <summary>
        /// Set by a Permanent trigger on its first hit. While it is set, each update triggers the
        /// targets again and skips scanning until the undo entry clears it.
        /// </summary>
        bool permaTriggered = false;

        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override EntityType _type { get { return EntityType.InvisibleTrigger; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return true; } }
        protected override bool _causesCollisions { get { return false; } }

        public override Vector3 Position
        {
            get { return _pos; }
            protected set
            {
                // The trigger cannot be moved; setting Position always throws.
                throw new InvalidOperationException("InvisibleTriggerEntity: cannot move");
            }
        }

        public override BoundingBox BoundingBox
        { get { return boundingBox; } }

        public override Vector3 Forward
        {
            get { return Vector3.UnitZ; }
        }
        public override Vector3 Up
        {
            get { return Vector3.UnitY; }
        }

        public Entity[] Targets {
            get { return targets; }
            private set { targets = value; }
        }
        protected bool IsTriggered
        {
            get { return isTriggered; }
            private set { isTriggered = value; }
        }


        public InvisibleTriggerEntity(Vector3 Position, FluidScene scene, short[] _TargetIDs, string _TargetIDStr, Vector3 _TriggerDistance, bool _Permanent, EntityType _Flags, float _TriggerTransitionTime, int _CustomLogicID, InvisibleTriggerTile _entityTile)
            : base(Position, scene, null, 1, null, -1, -1, null)
        {
			step = globalTriggerCount % 2;
            globalTriggerCount++;
                // needed for assignment of activation on separate steps (each entitytriggertile has its own number)

            boundingBox = new BoundingBox(_pos, _pos + Vector3.One * GameConstants.BlockSize);
			TriggerTransitionTime = _TriggerTransitionTime;
	        Flags = _Flags;
	        Permanent = _Permanent;
		    TriggerDistance = _TriggerDistance;
		    entityScanRange = TriggerDistance.Length();
		    TargetIDs = _TargetIDs;
		    TargetIDString = _TargetIDStr;

		    entityTile = _entityTile;
		    CustomLogicID = _CustomLogicID;
		    
		    // Checked only in debug builds. A trigger with no flags never scans in
		    // UpdateVisualization.
		    System.Diagnostics.Debug.Assert(Flags != EntityType.None, "Trigger has no entity types selected to trigger on");
        }

		/// <summary>
		/// Constructor that creates a trigger which also updates an effect every frame
		/// </summary>
        protected InvisibleTriggerEntity(Vector3 Position, FluidScene scene, short[] _TargetIDs, float _TriggerTransitionTime, Effect effect, short blockID)
            : base(Position, scene, effect, 1, null, -1, blockID, null)
        {
            boundingBox = new BoundingBox(_pos, _pos + Vector3.One * GameConstants.BlockSize);
			TriggerTransitionTime = _TriggerTransitionTime;
	        // With Flags set to None the update never scans, so this trigger changes state only
	        // through calls to TriggerTargets. entityTile stays null, and the shared counter is
	        // not advanced, so step stays 0.
	        Flags = EntityType.None;
	        Permanent = false;
		    TriggerDistance = Vector3.Zero;
		    entityScanRange = 0;
		    TargetIDs = _TargetIDs;
		    CustomLogicID = -1;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

			// Turns each static target ID into an entity once, in the order of TargetIDs; that
			// order decides which targets a timed transition reaches first.
			targets = new Entity[TargetIDs.Length];
            for (int j = 0; j < TargetIDs.Length; j++)
            {
			    targets[j] = GameManager.Scene.GetEntityByStaticID(TargetIDs[j]);
            }

			if (TargetIDString != null && TargetIDString.Length > 2 && TargetIDString.Substring(0, 2) == "$$")
			{
				try
				{
				}
				catch (Exception e)
				{
					GameManager.Logger.LogException(ToString(), "InitializeEntity - resolve TargetID", e, 0);
				}

			}
		}

        protected override Effect OnBeginDraw(int stage)
        {
            return null;
        }
        
        /// <summary>
        /// Checks whether a trigger should be triggered due to a player which is nearby
        /// </summary>
        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            // Nothing is scanned or changed while time runs backwards.
            if (GameManager.Scene.TimeReverse) return ;
	        // The absolute value keeps the transition clock growing even if deltaSec is negative.
	        triggeringTime += Math.Abs(deltaSec);

            if (permaTriggered)
            {
                this.TriggerTargets(true);
                return;
            }

	        step = (step + 1) % 2;
	        if (Flags != EntityType.None)
	        {
				if (step == 0) {
					matches.Clear ();
					scene.GetDynamicEntitiesInRadius(matches, Position, entityScanRange, Flags);
				}
				
				// The player is added separately when ReactOnPlayerClose is set and it is within
				// range, even if its type is not in Flags. The Contains check prevents a second
				// copy when the scan already found it.
				if (entityTile.ReactOnPlayerClose && scene.CurrentPlayer != null && Vector3.Distance (Position, scene.CurrentPlayer.Position) <= entityScanRange
				    && !matches.Contains ((Entity)scene.CurrentPlayer)) {

					matches.Add ((Entity)scene.CurrentPlayer);
				}

		        if (matches.Count > 0)
		        {
			        
			        for (int i = 0; i < matches.Count; i++)
			        {
				        Entity entity = matches[i];
				        Vector3 distance = entity.Position - Position;

                        // Ordinary fluid passes only with ReactOnFluidClose, and mini fluid only
                        // with ReactOnMiniFluidClose. Entities that are not fluid skip this test.
                        if (entity is FluidEntity && !(!(entity as FluidEntity).IsMiniFluid &&entityTile.ReactOnFluidClose || (entity as FluidEntity).IsMiniFluid&&entityTile.ReactOnMiniFluidClose))
                        {
                            continue;
                        }
								
					
						// A non-empty ReactOnlyOnIDClose limits the trigger to the entity with
						// exactly that ID.
						if(entityTile.ReactOnlyOnIDClose!="") {
							if(entity.ID!=entityTile.ReactOnlyOnIDClose) {
								continue;

							}
						}

                        // Box test with strict bounds. An entity offset (0.5, 1, 0) from Position,
                        // with TriggerDistance (1, 1, 1), fails because Y is not below 1.
                        if (Math.Abs(distance.X) < TriggerDistance.X
                            && Math.Abs(distance.Y) < TriggerDistance.Y
                            && Math.Abs(distance.Z) < TriggerDistance.Z)
						{
							// The undo entry clears the latch, so rewinding past this moment makes
							// the trigger scan again.
							if (Permanent) {
								permaTriggered = true;
								GameManager.Scene.Undo.Record (()=>UndoPermaEvent());
							}
                            // One matching entity is enough; the rest are not checked.
                            TriggerTargets(true);
                            return;
				        }
			        }
		        }
		        TriggerTargets(false);
		    }
        }
		/// <summary>
		/// Resets the permanent trigger state.
		/// </summary>
        protected void UndoPermaEvent()
        {
	        permaTriggered = false;
        }

        protected void TriggerTargets(bool state)
        {
            // IsTriggered is stored before the time-reverse check, so the observed state still
            // updates when the rest is skipped.
            IsTriggered = state;
			if(GameManager.Scene.TimeReverse) return;
            if (state && CustomLogicID >= 0)
            {
                // Runs on every call with a true state, which means once per frame while the
                // trigger is held, not only on the rising edge.
                GameManager.GameLogic.ActiveLevel.Trigger(CustomLogicID);
            }

            // One-off tile actions fire only on a change from released to triggered.
            if (state != lastTriggerState && state)
                DoTriggerActions();

            // With no targets only the edge state is tracked, and triggeringTime is not reset.
            if (Targets.Length == 0)
            {
                lastTriggerState = state;
                return;
            }

	        // Restarts the transition clock on each change, so on the first frame after a change
	        // the timed path finds zero targets to move.
	        if (state != lastTriggerState)
		        triggeringTime = 0;
	        lastTriggerState = state;

            // A single target, or a transition time under 0.001 seconds, switches every target at
            // once.
            if (TriggerTransitionTime < 0.001f || Targets.Length == 1)
            {
                for (int i = 0; i < Targets.Length; i++)
                {
                    TriggerTargetNow(Targets[i], state);
                }
            }
            else
	        {
                //roughly estimate number of entities who are triggered now according to the time that this trigger is active
		        int entitiesToBeAffected = Math.Min(Targets.Length, (int)Math.Ceiling(Targets.Length * triggeringTime / TriggerTransitionTime));    

		        // Example with 4 targets and TriggerTransitionTime 2: after 0.5 seconds Ceiling(4
		        // * 0.5 / 2) gives 1 target, after 0.6 seconds Ceiling(1.2) gives 2, and from 2
		        // seconds on the count stays at 4.
		        if (state)
		        {
                    // more targets to be triggered
			        int teleportsToExecute = Math.Min(lastMovedBack + entitiesToBeAffected, Targets.Length);

                    // Targets below lastMovedBack were left on by the last release, so they are
                    // set again first. The next entitiesToBeAffected targets follow, capped at the
                    // array end. With lastMovedBack 1, 2 to affect and 4 targets, targets 0 to 2
                    // are on and lastMovedFront becomes 2.
                    for (int i = 0; i < lastMovedBack; i++ )
                        TriggerTargetNow(Targets[i], true);
                    for (int i = lastMovedBack; i < teleportsToExecute; i++)
					    TriggerTargetNow(Targets[i], true); 

                    lastMovedFront = teleportsToExecute - 1;
		        }
		        else
		        {
                    // turn off triggered targets when trigger becomes inactivated
			        int teletionBound = Math.Max(0, lastMovedFront - entitiesToBeAffected);

                    // Release works from the end. Every target above lastMovedFront goes off, then
                    // targets from lastMovedFront down to lastMovedFront minus
                    // entitiesToBeAffected, inclusive. With lastMovedFront 3 and 1 to affect,
                    // targets 3 and 2 go off and lastMovedBack becomes 2.
                    for (int i = Targets.Length - 1; i > lastMovedFront; i--)
                        TriggerTargetNow(Targets[i], false);
                    for (int i = lastMovedFront; i >= teletionBound; i--)
					    TriggerTargetNow(Targets[i], false); 
					
                    lastMovedBack = teletionBound;
		        }
	        }
        }

        /// <summary>
        /// Each TA flag on the tile is checked on its own, so several actions can run on one rising
        /// edge; subclasses can override the whole set.
        /// </summary>
        protected virtual void DoTriggerActions() {
            // Only a MovableBlockTriggerEntity may lack a tile, and without a tile there are no
            // actions to run.
            Debug.Assert(entityTile != null || this is MovableBlockTriggerEntity);
            if (entityTile == null) return;

            //extended actions here.
            if (entityTile.TAMagicStartConstraint)
            {
                // The magic constraint changes only when both a player and the player's magic
                // exist.
                if (scene.CurrentPlayer != null && scene.CurrentPlayerMagic != null)
                {
                    scene.CurrentPlayer.PlayerBody.SetMagicConstraintEnabled(true);
                }
            }
            if (entityTile.TAMagicStopConstraint)
            {
                if (scene.CurrentPlayer != null && scene.CurrentPlayerMagic != null)
                {
                    scene.CurrentPlayer.PlayerBody.SetMagicConstraintEnabled(false);
                }

            }
            if (entityTile.TAPlayMusic)
            {
                GameManager.MusicManager.PlayMusicFromInstruction(entityTile.TAPlayMusicArgs, true);
            }
            if (entityTile.TAStopMusic)
            {
                GameManager.MusicManager.StopMusic();
            }
            if (entityTile.TATextOverlay)
            {
                if (entityTile.TATextOverlayArgs != null && entityTile.TATextOverlayArgs.Length > 0)
                {

                    SpriteFont smallInfo = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayInfoText");
                    SpriteFont largeInfo = GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlayLarge");
                    String infoMessage = entityTile.TATextOverlayArgs;
                    // The two reserved argument values show fixed upgrade messages, keyed by their
                    // reserved names, at a vertical offset of -0.15 from the centre. Any other
                    // value is shown as its own text, keyed by itself, at +0.15.
                    switch(infoMessage) {
                        case GrabberText:
                            GameManager.OverlayManager.Set(InvisibleTriggerEntity.GrabberText,
                                new TextOverlay("Grabber found",
                                0.5f * Vector2.One + new Vector2(0.0f, -0.15f),
                                new Color(1f, 1f, 1f, 1),
                                true,
                                largeInfo,
                                true,
                                10.0f,
                                1.0f,
                                0.0f));
                            break;
                        case GravigunText:
                            GameManager.OverlayManager.Set(InvisibleTriggerEntity.GravigunText,
                                new TextOverlay("Grabber upgraded to Gravigun",
                                0.5f * Vector2.One + new Vector2(0.0f, -0.15f),
                                new Color(1f, 1f, 1f, 1),
                                true,
                                largeInfo,
                                true,
                                10.0f,
                                1.0f,
                                0.0f));
                            break;
                        default:
                            GameManager.OverlayManager.Set(infoMessage,
                                new TextOverlay(infoMessage,
                                    0.5f * Vector2.One + new Vector2(0.0f, 0.15f),
                                    new Color(1f, 1f, 1f, 1),
                                    true,
                                    largeInfo,
                                    true,
                                    10.0f,
                                    1.0f,
                                    0.0f));
                            break;
                    }
                }
            }
            if (entityTile.TASetMusicVolume)
            {
					GameManager.MusicManager.SetBaseVolume(entityTile.TASetMusicVolumeValue);
            }
            if (entityTile.TAPlaySoundCueOnPlayer)
            {
					string cueID = entityTile.TAPlaySoundCueOnPlayerValue;
                    try
                    {
                        // The cue name must match a GeneralSound member name. An unknown name
                        // makes Enum.Parse throw, and the catch logs the name and skips the sound.
                        SoundManager.GeneralSound sound = (SoundManager.GeneralSound)Enum.Parse(typeof(SoundManager.GeneralSound), cueID);
                        GameManager.SoundManager.QuickStartGeneral3DCue(sound, GameManager.Scene.CurrentPlayer.Position,
                            GameManager.Scene.CurrentPlayer.Forward, GameManager.Scene.CurrentPlayer.Up, 1.0f, 0.0f, false);
                    }
                    catch (Exception e)
                    {
						GameManager.Logger.LogError(ToString(), "DoTriggerActions:playSoundCue", cueID + " : " + e.ToString(), 0);
					}
			}
			if (entityTile.TAGetGravgun) {
                // Grants the gravigun and removes the entity with ID gravigun_initial_particle if
                // it is found.
                GameManager.Scene.CurrentPlayer.HasGravyGun = true;
                Entity ent = GameManager.Scene.GetFirstEntityWithId("gravigun_initial_particle");
                if (ent != null) {
                    GameManager.Scene.RemoveEntity(ent);
                }
			}
            if (entityTile.TACanShootWithGravGun)
            {
                GameManager.Scene.CurrentPlayer.CanShootWithGravigun = true;

                Entity ent = GameManager.Scene.GetFirstEntityWithId("gravigun_particle");
                if (ent != null) {
                    GameManager.Scene.RemoveEntity(ent);
                }
            }
            if (entityTile.TATimereverseEnable)
            {
                GameManager.TimepadEnabled = true;
            }
            if (entityTile.TATimereverseDisable)
            {
                GameManager.TimepadEnabled = false;
            }
        }
        /// <summary>
        /// Sets the trigger state of a single target
        /// </summary>
        protected void TriggerTargetNow(Entity target, bool state)
        {

			// Each kind of target is switched only when its current state differs from the
			// requested one. The undo entry that restores the opposite state is recorded before
			// the change.
			MovableBlockEntity block = target as MovableBlockEntity;
			if(block != null) {
				bool wasState = block.FlagState;

				if (wasState != state) {
                    GameManager.Scene.Undo.Record(() => block.SetTargetState(!state));
					block.SetTargetState(state);
				}
			
			} else if(target is ProjectorEntity) {
				ProjectorEntity proj = target as ProjectorEntity;
				if(proj != null) {
					bool wasState = proj.State != ProjectorEntity.ProjectorState.Off; //as in Projector.Run, because the "Projector.IsOn" is set before the parameter of Projector.Run is evaluated, hence IsOn state can not be evaluated
					
					if (wasState != state) {
                        GameManager.Scene.Undo.Record(() => proj.Run(!state, 1.7f));
						proj.Run(state, 1.7f);
					}
				}
			} else if(target is WorkerMagicEntity) {
				WorkerMagicEntity w = target as WorkerMagicEntity;
				// Worker magic has no on/off state here. Each call with true requests the next
				// move, and no undo entry is recorded.
				if(state) {
					w.RequestMoveToNext();
				}
            }
            else if (target is BlockDispenserEntity)
            {
                BlockDispenserEntity dispenser = target as BlockDispenserEntity;
                if (state != dispenser.IsDispensing)
                {
                    GameManager.Scene.Undo.Record(() => dispenser.SetDispenseEnabled(!state));
                    dispenser.SetDispenseEnabled(state);
                }
            }
            else if (target is MagicSpawnEntity)
            {
                MagicSpawnEntity spawn = target as MagicSpawnEntity;
                if (state != spawn.IsEnabled)
                {
                    GameManager.Scene.Undo.Record(() => spawn.IsEnabled = !state);
					spawn.IsEnabled = state;
                }
            }
        }

        // Netcode
        public override bool DetailedStatsObserve { get { return true; } }
        /// <summary>
        /// Writes only the triggered flag. ReadInvTriggerObserveStats reads back that same single
        /// boolean, so the write and the read must stay in step.
        /// </summary>
        public override void WriteObservStats(StreamOperator stream)
        {
            stream.Write(IsTriggered);
        }
        public static InvTriggerStats ReadInvTriggerObserveStats(StreamOperator stream)
        {
            return new InvTriggerStats(stream.ReadBoolean());
        }
    }
}
