/*
 * A level tile that places an invisible, non-blocking, see-through trigger and turns into a single
 * trigger entity when the scene is built. Its public properties carry Category and Description
 * attributes, which group them under headings when a property grid edits them. Three constructors
 * build it: with defaults at grid coordinates, by copying an AchievementTriggerTile, or by reading
 * a versioned stream. Save writes every field in the order the newest stream version reads them
 * back. The integer target list is not a public property, so it only comes from the stream or from
 * SetTargetIDs, and it has to be in place before CreateEntity runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jitter;
using Jitter.Collision;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
    public class InvisibleTriggerTile : Tile
    {
        #region Fields

        /// <summary>
        /// Integer target IDs passed to the created entity as shorts. It stays null when neither a
        /// stream of version 38 or later nor SetTargetIDs supplies it, and Save and CreateEntity
        /// both treat null as an empty list.
        /// </summary>
        private int[] TargetIDs;
        #endregion

        #region Properties
        /// <summary>
        /// False, so the tile blocks nothing as static level geometry.
        /// </summary>
        public override bool IsStaticSolid
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// False, so the tile does not count as blocking sight or light.
        /// </summary>
        public override bool IsIntransparent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reports the kind of tile, which callers can branch on without a type check.
        /// </summary>
        public override TileType Type
        {
            get
            {
                return TileType.InvisibleTrigger;
            }
        }

        /// <summary>
        /// String target handed to the entity next to the numeric TargetIDs list. The constructors
        /// default it to an empty string.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("TargetID. Enter target ID or \"$$\" for special target.")]
        public String TargetID { get; set; }

        /// <summary>
        /// The three distances are packed into one Vector3 (X, Y, Z) in CreateEntity. Each defaults
        /// to 1.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("TriggerDistanceXAxis - maximum x axis distance to fluid/player")]
        public float TriggerDistanceXAxis { get; set; }

        [Category("InvisibleTriggerTile")]
        [Description("TriggerDistanceYAxis - maximum y axis distance to fluid/player")]
        public float TriggerDistanceYAxis { get; set; }

        [Category("InvisibleTriggerTile")]
        [Description("TriggerDistanceZAxis - maximum x axis distance to fluid/player")]
        public float TriggerDistanceZAxis { get; set; }

        /// <summary>
        /// Passed straight to the entity. The first constructor sets it to true, and streams older
        /// than version 27 also load it as true.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("Permanent - once triggered, stay in this state")]
        public bool Permanent { get; set; }

        [Category("InvisibleTriggerTile")]
        [Description("ReactOnPlayerClose - trigger TargetID when player comes close")]
        public bool ReactOnPlayerClose { get; set; }

        /// <summary>
        /// In CreateEntity this flag and ReactOnMiniFluidClose each add both the mini and non-mini
        /// fluid types to the collision mask.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("ReactOnFluidClose - trigger TargetID when an arbitrary non-mini fluid comes close")]
        public bool ReactOnFluidClose { get; set; }

        [Category("InvisibleTriggerTile")]
        [Description("ReactOnFluidClose - trigger TargetID when an arbitrary mini fluid comes close")]
        public bool ReactOnMiniFluidClose { get; set; }

        /// <summary>
        /// Read and written with the stream, but CreateEntity does not pass it to the entity.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("ReactOnFluidClose - trigger TargetID only when a triggering entity has specificed ID. Is an additional condition to ReactOnX. Use ReactOnFluidClose, ReactOnPlayerClose etc. to specify entity typeSet to \"\" to disable.")]
        public String ReactOnlyOnIDClose { get; set; }

        /// <summary>
        /// Passed to the entity unchanged. It defaults to 0, both in the first constructor and for
        /// streams older than version 34.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("Time to smoothly do all transitions in a row. 0.0 for immediate transition.")]
        public float TriggerTransitionTime { get; set; }

        /// <summary>
        /// Passed to the entity. It is -1 by default and for streams older than version 43.
        /// </summary>
        [Category("InvisibleTriggerTile")]
        [Description("Custom hardwired gameplay logic to trigger (do not use for regular level design)")]
        public int CustomLogicID { get; set; }

        /// <summary>
        /// The TA properties are saved, loaded and copied, but CreateEntity does not read them
        /// here. Only the tile reference handed to the entity gives access to them.
        /// </summary>
        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Starts Music when triggered")]
        public bool TAPlayMusic { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Arguments to start Music when triggered")]
        public String TAPlayMusicArgs { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Stopps Music when triggered")]
        public bool TAStopMusic { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Sets the music volume when triggered")]
        public bool TASetMusicVolume { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Sets the music volume when triggered")]
        public float TASetMusicVolumeValue { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Plays a sound when triggered")]
        public bool TAPlaySoundCueOnPlayer { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Sets the music volume when triggered")]
        public String TAPlaySoundCueOnPlayerValue { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Gives the gravgun - dragging only.")]
        public bool TAGetGravgun { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Gives the gravgun the ability to shoot gravibubbles")]
        public bool TACanShootWithGravGun { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Starts a constraint connection between player and ping-player-magic")]
        public bool TAMagicStartConstraint { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Stops a constraint connection between player and ping-player-magic")]
        public bool TAMagicStopConstraint { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Shows text overlay when triggered")]
        public bool TATextOverlay { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("Arguments to show text overlay when triggered")]
        public String TATextOverlayArgs { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("BE CAREFUL WITH THIS! Starts a constraint connection between player and ping-player-magic")]
        public bool TATimereverseEnable { get; set; }

        [Category("InvisibleTriggerTile-TriggerActions")]
        [Description("BE CAREFUL WITH THIS! Stops a constraint connection between player and ping-player-magic")]
        public bool TATimereverseDisable { get; set; }

        /// <summary>
        /// It has a private setter, so it only comes from a constructor. When it is non-empty,
        /// CreateEntity builds an AchievementTriggerEntity in place of the plain trigger.
        /// </summary>
        [Category("InvisibleTriggerTile-Achievement")]
        [Description("Developer-only feature")]
        public String AchievementTriggerID { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Makes a new trigger at grid coordinates that reacts only to the player within one unit
        /// on each axis, is permanent and has no actions enabled. TargetIDs stays null until
        /// SetTargetIDs is called.
        /// </summary>
        public InvisibleTriggerTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            this.TargetID = "";
            this.TriggerDistanceXAxis = 1f;
            this.TriggerDistanceYAxis = 1f;
            this.TriggerDistanceZAxis = 1f;
            this.Permanent = true;
            this.ReactOnFluidClose = false;
            this.ReactOnPlayerClose = true;
            this.ReactOnMiniFluidClose = false;
            this.ReactOnlyOnIDClose = "";
            this.TriggerTransitionTime = 0f;
            this.CustomLogicID = -1;

            this.TAPlayMusic = false;
            this.TAPlayMusicArgs = "";
            this.TAGetGravgun = false;
            this.TACanShootWithGravGun = false;
            this.TAMagicStartConstraint = false;
            this.TAMagicStopConstraint = false;
            this.TATextOverlay = false;
            this.TATextOverlayArgs = "";
            this.TATimereverseEnable = false;
            this.TATimereverseDisable = false;
            this.TATimereverseDisable = false;

            this.TASetMusicVolume = false;
            // The volume value defaults to 1 even though TASetMusicVolume is off, which matches
            // the default used when an older stream is loaded.
            this.TASetMusicVolumeValue = 1f;
            this.TAPlaySoundCueOnPlayer = false;
            this.TAPlaySoundCueOnPlayerValue = "";

            this.AchievementTriggerID = "";
        }


        /// <summary>
        /// Copies every setting from an AchievementTriggerTile at the same X, Y, Z. The integer
        /// TargetIDs list is not copied, so it stays null unless SetTargetIDs is called.
        /// </summary>
        public InvisibleTriggerTile(AchievementTriggerTile toClone)
            : base(toClone.X, toClone.Y, toClone.Z)
        {
            this.TargetID = toClone.TargetID;
            this.TriggerDistanceXAxis = toClone.TriggerDistanceXAxis;
            this.TriggerDistanceYAxis = toClone.TriggerDistanceYAxis;
            this.TriggerDistanceZAxis = toClone.TriggerDistanceZAxis;
            this.Permanent = toClone.Permanent;
            this.ReactOnFluidClose = toClone.ReactOnFluidClose;
            this.ReactOnPlayerClose = toClone.ReactOnPlayerClose;
            this.ReactOnMiniFluidClose = toClone.ReactOnMiniFluidClose;
            this.ReactOnlyOnIDClose = toClone.ReactOnlyOnIDClose;
            this.TriggerTransitionTime = toClone.TriggerTransitionTime;
            this.CustomLogicID = toClone.CustomLogicID;

            this.TAPlayMusic = toClone.TAPlayMusic;
            this.TAPlayMusicArgs = toClone.TAPlayMusicArgs;
            this.TAStopMusic = toClone.TAStopMusic;
            this.TAGetGravgun = toClone.TAGetGravgun;
            this.TACanShootWithGravGun = toClone.TACanShootWithGravGun;
            this.TAMagicStartConstraint = toClone.TAMagicStartConstraint;
            this.TAMagicStopConstraint = toClone.TAMagicStopConstraint;
            this.TATextOverlay = toClone.TATextOverlay;
            this.TATextOverlayArgs = toClone.TATextOverlayArgs;
            this.TATimereverseEnable = toClone.TATimereverseEnable;
            this.TATimereverseDisable = toClone.TATimereverseDisable;
            this.TATimereverseDisable = toClone.TATimereverseDisable;

            this.TASetMusicVolume = toClone.TASetMusicVolume;
            this.TASetMusicVolumeValue = toClone.TASetMusicVolumeValue;
            this.TAPlaySoundCueOnPlayer = toClone.TAPlaySoundCueOnPlayer;
            this.TAPlaySoundCueOnPlayerValue = toClone.TAPlaySoundCueOnPlayerValue;

            // The source names this AchTriggerId. Copying it keeps the clone an achievement
            // trigger whenever the value is non-empty.
            this.AchievementTriggerID = toClone.AchTriggerId;
        }


        /// <summary>
        /// Reads an invisible trigger tile from the input stream.
        /// </summary>
        /// <param name="stream">Input stream.</param>
        public InvisibleTriggerTile(QUARAREN.StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Reads fields in the same order Save writes them. Each block guarded by a version
            // check falls back to the first constructor's defaults when the stream is older. For
            // example, version 105 reads everything up to TAStopMusic, while the volume, sound
            // cue, gravgun-shooting and achievement fields get their defaults.
            this.TargetID = stream.ReadString();
            this.TriggerDistanceXAxis = stream.ReadSingle();
            this.TriggerDistanceYAxis = stream.ReadSingle();
            this.TriggerDistanceZAxis = stream.ReadSingle();

            // Permanent was added at version 27. Older streams never held it, so reading it anyway
            // would shift every later field.
            if (streamVersion >= 27)
                this.Permanent = stream.ReadBoolean();
            else
                this.Permanent = true;

            this.ReactOnPlayerClose = stream.ReadBoolean();
            this.ReactOnFluidClose = stream.ReadBoolean();

            // Both fields were added together at version 118, so they are read as a pair or
            // defaulted as a pair.
            if (streamVersion >= 118)
            {
                this.ReactOnMiniFluidClose = stream.ReadBoolean();
                this.ReactOnlyOnIDClose = stream.ReadString();
            }
            else
            {
                this.ReactOnMiniFluidClose = false;
                this.ReactOnlyOnIDClose = "";
            }

            if (streamVersion >= 34)
            {
                this.TriggerTransitionTime = stream.ReadSingle();
            }
            else
            {
                TriggerTransitionTime = 0f;
            }

            // There is no else branch, so a stream older than version 38 leaves TargetIDs null.
            if (streamVersion >= 38)
            {
                this.TargetIDs = stream.ReadInt32Array();
            }

            if (streamVersion >= 43)
            {
                CustomLogicID = stream.ReadInt32();
            }
            else
            {
                CustomLogicID = -1;
            }


            // The nine action fields from version 103 are read in exactly this order. TAStopMusic
            // comes later because it was added in its own version.
            if (streamVersion >= 103)
            {
                TAPlayMusic = stream.ReadBoolean();
                TAPlayMusicArgs = stream.ReadString();
                TAGetGravgun = stream.ReadBoolean();
                TAMagicStartConstraint = stream.ReadBoolean();
                TAMagicStopConstraint = stream.ReadBoolean();
                TATextOverlay = stream.ReadBoolean();
                TATextOverlayArgs = stream.ReadString();
                TATimereverseEnable = stream.ReadBoolean();
                TATimereverseDisable = stream.ReadBoolean();
            }
            else
            {
                TAPlayMusic = false;
                TAPlayMusicArgs = "";
                TAGetGravgun = false;
                TAMagicStartConstraint = false;
                TAMagicStopConstraint = false;
                TATextOverlay = false;
                TATextOverlayArgs = "";
                TATimereverseEnable = false;
                TATimereverseDisable = false;
            }

            // Each later check adds the fields introduced in that version: 104 stop music, 106
            // volume, 113 sound cue, 122 gravgun shooting, 124 achievement ID.
            if (streamVersion >= 104)
            {
                TAStopMusic = stream.ReadBoolean();
            }
            else
            {
                TAStopMusic = false;
            }

            if (streamVersion >= 106)
            {
                TASetMusicVolume = stream.ReadBoolean();
                TASetMusicVolumeValue = stream.ReadSingle();
            }
            else
            {
                TASetMusicVolume = false;
                TASetMusicVolumeValue = 1f;
            }

            if (streamVersion >= 113)
            {
                TAPlaySoundCueOnPlayer = stream.ReadBoolean();
                TAPlaySoundCueOnPlayerValue = stream.ReadString();
            }
            else
            {
                TAPlaySoundCueOnPlayer = false;
                TAPlaySoundCueOnPlayerValue = "";
            }

            if (streamVersion >= 122)
            {
                TACanShootWithGravGun = stream.ReadBoolean();
            }
            else
            {
                TACanShootWithGravGun = false;
            }

            // An achievement ID read here changes which entity CreateEntity builds.
            if (streamVersion >= 124)
            {
                AchievementTriggerID = stream.ReadString();
            }
            else
            {
                AchievementTriggerID = "";
            }
        }

        /// <summary>
        /// Saves a tile to the specified stream.
        /// </summary>
        /// <param name="stream">Output stream.</param>
        public override void Save(QUARAREN.StreamOperator stream)
        {
            // The base tile fields go first, because the stream constructor calls the base reader
            // before reading these fields. Save always writes the newest layout, with no version
            // checks.
            base.Save(stream);
            stream.Write(this.TargetID);
            stream.Write(this.TriggerDistanceXAxis);
            stream.Write(this.TriggerDistanceYAxis);
            stream.Write(this.TriggerDistanceZAxis);
            stream.Write(this.Permanent);
            stream.Write(this.ReactOnPlayerClose);
            stream.Write(this.ReactOnFluidClose);
            stream.Write(this.ReactOnMiniFluidClose);
            stream.Write(this.ReactOnlyOnIDClose);
            stream.Write(this.TriggerTransitionTime);
            // Writes an empty array when TargetIDs is null, so the reader at version 38 or later
            // always finds an array in this spot.
            stream.Write(this.TargetIDs ?? new int[] { });
            stream.Write(this.CustomLogicID);
            stream.Write(TAPlayMusic);
            stream.Write(TAPlayMusicArgs);
            stream.Write(TAGetGravgun);
            stream.Write(TAMagicStartConstraint);
            stream.Write(TAMagicStopConstraint);
            stream.Write(TATextOverlay);
            stream.Write(TATextOverlayArgs);
            stream.Write(TATimereverseEnable);
            stream.Write(TATimereverseDisable);
            stream.Write(TAStopMusic);
            stream.Write(TASetMusicVolume);
            stream.Write(TASetMusicVolumeValue);
            stream.Write(TAPlaySoundCueOnPlayer);
            stream.Write(TAPlaySoundCueOnPlayerValue);
            stream.Write(TACanShootWithGravGun);
            stream.Write(AchievementTriggerID);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds one entity from the settings: a collision mask from the React flags, the target
        /// IDs narrowed to short, and the three distances as a Vector3. The tile passes itself as
        /// the last argument so the entity can reach its other settings.
        /// </summary>
        public override List<Entity> CreateEntity(FluidScene scene)
        {
            // The mask starts empty, so with every React flag off the entity collides with no
            // entity types.
            EntityType collidesWith = EntityType.None;
            if (ReactOnPlayerClose) collidesWith |= EntityType.PlayerEntity;
            // Example: ReactOnPlayerClose with ReactOnMiniFluidClose gives PlayerEntity |
            // FluidEntityMini | FluidEntityNonMini.
            if (ReactOnFluidClose || ReactOnMiniFluidClose) collidesWith |= EntityType.FluidEntityMini | EntityType.FluidEntityNonMini;

            // A null TargetIDs gives a zero-length array, so the loop is skipped and the entity
            // gets no numeric targets.
            short[] convertedTargetIDs = new short[TargetIDs == null ? 0 : TargetIDs.Length];
            for(int i=0;i<convertedTargetIDs.Length;i++)
            {
                // Only the upper bound is checked. For example, [5, 40000] converts 5 and then
                // throws on 40000, so no entity is created.
                if (TargetIDs[i] > 32767) throw new Exception("TargetID must be "+((short)32767)+" or less");
                convertedTargetIDs[i] = (short)TargetIDs[i];
            }
            // null and "" both pick the plain InvisibleTriggerEntity. Any other value picks
            // AchievementTriggerEntity, which takes the same arguments.
            if (string.IsNullOrEmpty(AchievementTriggerID))
            {
                return new List<Entity>(new Entity[] { new InvisibleTriggerEntity(Position, scene, convertedTargetIDs, TargetID, new Vector3(TriggerDistanceXAxis, TriggerDistanceYAxis, TriggerDistanceZAxis), Permanent, collidesWith, TriggerTransitionTime, CustomLogicID, this) });
            }
            else
            {
                return new List<Entity>(new Entity[] { new AchievementTriggerEntity(Position, scene, convertedTargetIDs, TargetID, new Vector3(TriggerDistanceXAxis, TriggerDistanceYAxis, TriggerDistanceZAxis), Permanent, collidesWith, TriggerTransitionTime, CustomLogicID, this) });
            }
        }

        /// <summary>
        /// Stores the caller's array itself rather than a copy, so later changes to that array show
        /// up in Save and CreateEntity. Passing null clears the list.
        /// </summary>
        public void SetTargetIDs(int[] IDs)
        {
            TargetIDs = IDs;
        }

        #endregion
    }
}
