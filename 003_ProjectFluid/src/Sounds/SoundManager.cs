/*
 * Plays game audio in two ways: positional cues from one XACT engine, wave bank and sound bank,
 * and non-positional SoundEffect assets loaded through the game's content manager. If building the
 * XACT resources throws InvalidOperationException, the manager marks itself as having no device,
 * and from then on the sound-starting methods do nothing or return an empty sound. Update must run
 * each frame. It copies the camera into the listener used for 3D cues, advances a scene timer,
 * resets the per-frame start counter that the "Limited" methods check, disposes finished emitters
 * and pushes volume changes to the "Default" category. SceneReseted and Clear reset the timer or
 * the tracked sounds, and both reset the global pitch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid.Sounds
{
    /// <summary>
    /// One instance holds every tracked emitter and simple sound, so Update and Clear act on all
    /// sounds started through it.
    /// </summary>
    public class SoundManager
    {
        #region consts
        //how much time should we wait after a scene start until to start playing normal sounds (with 3d parameters)
        const float SoundOffsetTime = 3.0f; //seconds
        //how much the sound should be less then min distance to be played on scene start up
        const float SoundOffsetMinDist = 10.0f; //*10(sount min distance)=100 meters
        #endregion

        #region public props

        /// <summary>
        /// Stays null when the constructor hits the no-device path, because that path returns
        /// before this is assigned.
        /// </summary>
        Microsoft.Xna.Framework.Audio.AudioListener listener = null;

        public AudioListener Listener
        {
            get { return listener; }
        }

        /// <summary>
        /// Recomputed on every read from the settings volume and the global factor, e.g. 0.8 * 0.5
        /// = 0.4; Update compares it with lastVolume to detect changes.
        /// </summary>
        public float SoundVolume
        {
            get { return GameManager.GameSettingsTbl.SoundVolume * GameManager.GlobalVolumeAudioFactor; }
        }

        #endregion

        #region private members

        AudioEngine audionEngine;
        WaveBank generalWaveBank;
        SoundBank generalSoundBank;
        /// <summary>
        /// Volume last written to the "Default" category, so Update calls SetVolume only when
        /// SoundVolume has changed.
        /// </summary>
        float lastVolume = 0;
        /// <summary>
        /// Set only in the constructor's catch block and never cleared, so a manager without a
        /// device stays silent for its lifetime.
        /// </summary>
        bool noSoundDev;
        ProjFluidLogger Logger;

        /// <summary>
        /// Emitters that Update advances each frame; they leave this list only when CheckFinished
        /// reports true in Update, or in Clear.
        /// </summary>
        List<SoundEmitter> playingSounds = new List<SoundEmitter>();
        /// <summary>
        /// Simple sounds only get UpdateVolume each frame; nothing removes them except Clear.
        /// </summary>
        List<SimpleSoundEffect> playingSimpleSounds = new List<SimpleSoundEffect>();

        /// <summary>
        /// Counts starts since the last Update; the Limited variants refuse once it reaches 10, and
        /// the unlimited variants still increment it, so they use up the same budget.
        /// </summary>
        int soundsStartedThisFrame = 0;
        /// <summary>
        /// Seconds since the last SceneReseted, advanced in Update and compared with
        /// SoundOffsetTime to decide whether far-away 3D cues may play.
        /// </summary>
        float sceneSoundRunningTime = 0;

        #endregion

        /// <summary>
        /// Engine, wave bank and sound bank are created in that order because both banks take the
        /// engine. Only InvalidOperationException is caught, so any other failure propagates to the
        /// caller. GameManager.Camera must already exist, since the listener copies from it.
        /// </summary>
        public SoundManager(String language, ProjFluidLogger _Logger)
        {
            Logger = _Logger;
            try
            {
                //create the engine etc
                audionEngine = new AudioEngine(GameManager.ContentPath + "\\sounds\\FluidSounds.xgs");
                generalWaveBank = new WaveBank(audionEngine, GameManager.ContentPath + "\\sounds\\General.xwb");
                generalSoundBank = new SoundBank(audionEngine, GameManager.ContentPath + "\\sounds\\General.xsb");
            }
            catch (InvalidOperationException)
            {
                Logger.LogWarning("soundmanager", "ctor", "failed to create audio resources, is no audio device enabled? Disabling sounds altogether.", 0);
                noSoundDev = true;
                // Leaving here keeps listener null and lastVolume 0; IsSoundWorking now returns
                // false.
                return;
            }

            //setup the listener (our camera)
            listener = new AudioListener();
            // There is no previous position yet, so velocity starts at zero; Update derives it
            // from movement afterwards.
            listener.Velocity = Vector3.Zero;
            listener.Position = GameManager.Camera.Position;
            listener.Forward = GameManager.Camera.LookDirection;
            listener.Up = GameManager.Camera.Up;

            //we want to know when we need to update the sound
            lastVolume = SoundVolume;

            // Applies the configured volume immediately so sounds played before the first Update
            // are already at the right level.
            audionEngine.GetCategory("Default").SetVolume(SoundVolume);                
        }

        /// <summary>
        /// Restarting the timer suppresses distant 3D cues for the next SoundOffsetTime seconds.
        /// Pitch goes through the property setter, so the engine's global variable is rewritten as
        /// well.
        /// </summary>
        public void SceneReseted()
        {
            sceneSoundRunningTime = 0;
            GlobalPitch = 0.0f;
        }

        public bool IsSoundWorking()
        {
            return !noSoundDev;
        }

        #region internal general sound

        /// <summary>
        /// Maps each enum value to a cue name in the general sound bank. A value without a case
        /// throws. CreateGeneralSound turns that into an empty sound, and
        /// Internal_QuickStartGeneral3DCue logs it.
        /// </summary>
        private string GetSoundString(GeneralSound sound)
        {
            switch (sound)
            {
                case GeneralSound.AcidHit: return "acid_hit";
                case GeneralSound.FireHit: return "fire_hit";
                case GeneralSound.ElectroHit: return "electro_hit";
                case GeneralSound.PlayerElectrocute: return "player_electrocute";
                case GeneralSound.PlayerCorrode: return "player_corroding";
                case GeneralSound.PlayerBurning: return "player_burning";
                case GeneralSound.PlayerHeartBeat: return "player_heartBeat";

                case GeneralSound.PlayerWalk: return "player_walk";
                case GeneralSound.PlayerJump: return "player_jump";
                case GeneralSound.PlayerDown: return "player_down";
                case GeneralSound.VerySlowEntropySong: return "verySlowEntropySong";
                case GeneralSound.Score_1: return "score_1";
                case GeneralSound.Score_2: return "score_2";
                case GeneralSound.Score_3: return "score_3";
                case GeneralSound.Score_Failure: return "score_failure";
                    case GeneralSound.Achievement: return "achievement";

                case GeneralSound.JumpingOnLiquid: return "jumping_on_liquid";

                case GeneralSound.Water: return "water01";
                case GeneralSound.WaterEvaporateLoop: return "water_evaporate rep";
                case GeneralSound.WaterEvaporateOnce: return "water_evaporate one";
                case GeneralSound.WaterFall: return "water_fall";
                case GeneralSound.StoneRolling: return "stone_rolling";
                case GeneralSound.StoneFall: return "stone_fall";
                case GeneralSound.Block_Break: return "block_break";
                case GeneralSound.Block_Break_Mini: return "block_break_mini";
                case GeneralSound.Lava: return "lava_boiling";
                case GeneralSound.Lava_Fluid_Disappear: return "lava_fluid_disappear";
                case GeneralSound.Magic_Boom: return "magic_boom";
                case GeneralSound.Magic_Explode: return "magic_explode";
                case GeneralSound.Magic_Disturbed: return "magic_disturbed";
                case GeneralSound.Magic_Dropping_Block: return "magic_dropping_block";
                case GeneralSound.Block_Pickup: return "block_pickup";
                case GeneralSound.BlockAppear: return "block_appear";
                case GeneralSound.BlockDisappear: return "block_disappear";
                case GeneralSound.BlockTrigger: return "blocktrigger";
                case GeneralSound.HiddenPainting: return "hiddenPainting";
                    case GeneralSound.MagicThrowerNervous: return "magic_thrower_nervous";
                case GeneralSound.ComputerSound: return "computerSound";
                case GeneralSound.ComputerStarting: return "computerStarting";
                case GeneralSound.ComputerClick: return "computerClick";
                case GeneralSound.ComputerOff: return "computerOff";
                case GeneralSound.BeamWeapon: return "beamWeapon";
                case GeneralSound.BeamWeaponGrabbing: return "beamWeaponGrab";
                case GeneralSound.GravigunRecharge: return "gravigun_recharge";
                    case GeneralSound.weapon_equip: return "weapon_equip";
                case GeneralSound.Projector: return "projector";
                case GeneralSound.MagicElect: return "magic_electricity";
                case GeneralSound.MagicNervous: return "magic_nervous";
                case GeneralSound.MagicSpark: return "magic_spark";
                // Dragging and GravyAnchored are separate cues: "gravibubble_anchored" and
                // "gravibubble_anchored_new".
                case GeneralSound.Dragging: return "gravibubble_anchored";
                case GeneralSound.GravyAnchored: return "gravibubble_anchored_new";
                case GeneralSound.GravyBurst: return "gravibubble_burst";
                case GeneralSound.GravyFly: return "gravibubble_fly_new";
                case GeneralSound.GravyShooting: return "gravigun_shooting";
                case GeneralSound.GravigunCannotDrag: return "gravigun_cannot_shoot";
                case GeneralSound.GravigunCanDrag: return "grabber_shoot";
                case GeneralSound.GravigunStopDrag: return "grabber_shoot_stop";

                case GeneralSound.ElectPipe: return "electricity_pipe";
                case GeneralSound.ElectAir: return "electricity_air";
                case GeneralSound.ElectSpark: return "electricity_spark";
                case GeneralSound.ElectTransformer: return "electricity_transformer";

                // Down2 and Up1 map to the 03 and 02 cues respectively, so the cue suffix does not
                // follow the enum suffix.
                case GeneralSound.WeightSensorDown1: return "heavy_metal_door01";
                case GeneralSound.WeightSensorDown2: return "heavy_metal_door03";
                case GeneralSound.WeightSensorUp1: return "heavy_metal_door02";
                case GeneralSound.WeightSensorUp2: return "heavy_metal_door04";

                case GeneralSound.Acid: return "acid";
                case GeneralSound.Fire: return "fire";

                //build block(slaves)
                case GeneralSound.BuildBlockDetonation: return "slave_detonation";
                case GeneralSound.Piggul: return "piggul";
                case GeneralSound.BuildBlockFragmenting: return "slave_fragmenting";

                case GeneralSound.Bouncer: return "bouncer";
                case GeneralSound.GrassSwish: return "grass";
                case GeneralSound.Tilter: return "tilter";
                case GeneralSound.TilterEnter: return "tilter_enter";
                // Reached by any enum value added without a matching case above.
                default: throw new Exception("Invalid sound type");
            }
        }

        /// <summary>
        /// Builds an emitter but does not register it or touch the per-frame counter. It is updated
        /// and disposed only after AddSound or AddSoundLimited. With no device, or if construction
        /// throws, it returns SoundEmitter.GetEmptySound().
        /// </summary>
        public SoundEmitter CreateGeneralSound(GeneralSound sound, Vector3 soundPos, Vector3 soundForward, Vector3 soundUp, bool disposeWhenFinished = false)
        {
            if (IsSoundWorking())
            {
                try
                {
                    SoundEmitter emitter = new SoundEmitter(GetSoundString(sound), this, generalSoundBank, soundPos, soundForward, soundUp, disposeWhenFinished);
                    //the caller will add it himself after settings its parameters
                    return emitter;
                }
                catch (Exception exc)
                {
                    Logger.LogException(ToString(), "CreateGeneralSound", exc, 0);
                    return SoundEmitter.GetEmptySound();
                }
            }
            else
                return SoundEmitter.GetEmptySound();
        }

        /// <summary>
        /// Always counts against this frame's budget and always registers the emitter when a device
        /// exists, even past the limit.
        /// </summary>
        public void AddSound(SoundEmitter sound)
        {
            soundsStartedThisFrame++;
            Internal_AddSound( sound);
        }

        /// <summary>
        /// Once 10 sounds have started this frame, the 11th emitter is dropped without being
        /// registered. The manager will then neither update nor dispose it.
        /// </summary>
        public void AddSoundLimited(SoundEmitter sound)
        {
            if (soundsStartedThisFrame >= 10)
                return;

            soundsStartedThisFrame++;
            Internal_AddSound(sound);
        }

        private void Internal_AddSound(SoundEmitter sound, bool enforceAdd = true /*sound keep alive*/)
        {
            // Without a device the emitter is not tracked, matching the empty sound
            // CreateGeneralSound returns in that case.
            if( IsSoundWorking())
                playingSounds.Add(sound);
        }

        #endregion

        /// <summary>
        /// The asset path is "sounds\\" plus the name. The sound is kept in playingSimpleSounds so
        /// its volume is refreshed each Update. It does not count against the per-frame limit.
        /// </summary>
        public SimpleSoundEffect AddNewSimpleSound(String soundName, float volume = 1.0f, float pitch = 0, bool isLooped = false)
        {
            if (IsSoundWorking())
            {
                try
                {
                    SimpleSoundEffect simpleSound = new SimpleSoundEffect("sounds\\" + soundName, this, volume, pitch, isLooped);
                    playingSimpleSounds.Add(simpleSound);
                    return simpleSound;
                }
                catch (Exception exc)
                {
                    Logger.LogException(ToString(), "AddNewSimpleSound", exc, 0);
                    return SimpleSoundEffect.GetEmptySound();
                }
            }
            else
                return SimpleSoundEffect.GetEmptySound();
        }

        #region "fire&forget" sounds
        /// <summary>
        /// plays a sound of general category and returns - supports 3D sounds (general category sounds)
        /// </summary>
        public void QuickStartGeneral3DCue(GeneralSound sound, Vector3 soundPos, Vector3 soundForward, Vector3 soundUp, float volume = 1.0f, float pitch = 0.0f, bool forcePlayAtStart = false)
        {
            // The counter rises before the internal gate runs, so a cue that the scene-start rule
            // suppresses still uses up budget.
            soundsStartedThisFrame++;
            Internal_QuickStartGeneral3DCue(sound, soundPos, soundForward, soundUp, volume, pitch, forcePlayAtStart);
        }

        public void QuickStartGeneral3DCueLimited(GeneralSound sound, Vector3 soundPos, Vector3 soundForward, Vector3 soundUp, float volume = 1.0f, float pitch = 0.0f, bool forcePlayAtStart = false)
        {
            if (soundsStartedThisFrame >= 10)
                return;

            soundsStartedThisFrame++;
            Internal_QuickStartGeneral3DCue(sound, soundPos, soundForward, soundUp, volume, pitch, forcePlayAtStart);
        }

        /// <summary>
        /// Callers can reach this directly, which skips the counter. Errors such as an unmapped
        /// enum value or a failing cue lookup are logged rather than thrown.
        /// </summary>
        public void Internal_QuickStartGeneral3DCue(GeneralSound sound, Vector3 soundPos, Vector3 soundForward, Vector3 soundUp, float volume = 1.0f, float pitch = 0.0f, bool forcePlayAtStart = false)
        {
            // A cue plays only with a device, and then only if more than SoundOffsetTime seconds
            // have passed, or it is forced, or it lies within SoundOffsetMinDist of the player.
            // Squared distances are compared against 10 * 10 = 100. Example: at 1 second into the
            // scene, a cue 12 units away gives 144 ≥ 100 and is skipped, while one 9 units away
            // gives 81 and plays.
            try
            {
                //if the sound should not get cancelled
                if( IsSoundWorking() &&
                    (sceneSoundRunningTime > SoundOffsetTime || forcePlayAtStart ||
                    Vector3.DistanceSquared(soundPos, GameManager.Scene.CurrentPlayer.Position) < SoundOffsetMinDist * SoundOffsetMinDist))
                {
                    //calc the emitter and listener
                    Microsoft.Xna.Framework.Audio.Cue soundCue = generalSoundBank.GetCue(this.GetSoundString(sound));
                    // A fresh emitter per cue with zero velocity, so the source is treated as
                    // stationary and only the listener's motion affects it.
                    Microsoft.Xna.Framework.Audio.AudioEmitter emitter = new AudioEmitter();
                    emitter.Velocity = Vector3.Zero;
                    emitter.Position = soundPos;
                    emitter.Forward = soundForward;
                    emitter.Up = soundUp;
                    // XNA requires Apply3D before Play for a positional cue; the cue is not kept,
                    // so its position is never updated afterwards.
                    soundCue.Apply3D(Listener, emitter);

                    // Volume and pitch are set through cue variables named "Volume" and "Pitch";
                    // if either call throws, Play is never reached and the exception is logged
                    // below.
                    soundCue.SetVariable("Volume", volume);

                    soundCue.SetVariable("Pitch", pitch);

                    //start playing
                    soundCue.Play();
                }
            }
            catch (Exception exc)
            {
                // Nothing references the cue after this method, so a failure leaves nothing to
                // clean up.
                Logger.LogException(ToString(), "QuickStartGeneral3DCue", exc, 0);
            }
        }

        /// <summary>
        /// plays a general category sound in non-positional - aka "simple"
        /// </summary>
        /// <param name="soundName">name of sound cue to play</param>
        public void QuickStartSound(String soundName, float volume = 1.0f, float pitch = 0.0f)
        {
            // Counts against this frame's budget even when the start later fails.
            soundsStartedThisFrame++;
            Internal_QuickStartSound(soundName, volume, pitch);
        }

        public void QuickStartSoundLimited(String soundName, float volume = 1.0f, float pitch = 0.0f)
        {
            if (soundsStartedThisFrame >= 10)
                return;

            soundsStartedThisFrame++;
            Internal_QuickStartSound(soundName, volume, pitch);
        }
        
        /// <summary>
        /// Loads the asset through the content manager on every call, creates a fresh instance and
        /// plays it. Volume is scaled by the settings volume only, without GlobalVolumeAudioFactor.
        /// The instance is not tracked, so later volume changes and Clear do not reach it.
        /// </summary>
        private void Internal_QuickStartSound(String soundName, float volume = 1.0f, float pitch = 0.0f)
        {
            try
            {
                if (IsSoundWorking())
                {
                    SoundEffectInstance sound = GameManager.GameContentManager.Load<SoundEffect>("sounds\\" + soundName).CreateInstance();
                    sound.Volume = volume * GameManager.GameSettingsTbl.SoundVolume;
                    sound.Pitch = pitch;
                    sound.Play();
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(ToString(), "QuickStartSound", exc, 0);
            }
        }
        #endregion

        /// <summary>
        /// Without a device this returns at once, leaving the counter and timer untouched.
        /// </summary>
        public void Update(float deltaSecs)
        {
            if (!IsSoundWorking())
                return;

            // Resets the budget, so the 10-start limit covers the calls made between two Updates.
            soundsStartedThisFrame = 0;

            sceneSoundRunningTime += deltaSecs;

            //update the listener
            listener.Velocity = (GameManager.Camera.Position - listener.Position) / deltaSecs;
            // Velocity, set just above, uses the old listener.Position before this line overwrites
            // it. Example: a 2-unit move over 0.5 s gives speed 4. deltaSecs must be nonzero for
            // that division.
            listener.Position = GameManager.Camera.Position;
            listener.Forward = GameManager.Camera.LookDirection;
            listener.Up = GameManager.Camera.Up;

            //update all the sounds
            List<SoundEmitter> finishedSounds = new List<SoundEmitter>();

            // Finished emitters are only collected here and removed afterwards, so playingSounds
            // is not altered while it is being indexed. A finished emitter gets no UpdateSound
            // this frame.
            for (int i = 0; i < playingSounds.Count; ++i)
            {
                SoundEmitter curSound = playingSounds[i];
                if (curSound.CheckFinished())
                {
                    finishedSounds.Add(curSound);
                }
                else
                    curSound.UpdateSound(deltaSecs);
            }

            //remove all disposed sounds, dispose them if needed.
            int j;
            for (j = 0; j < finishedSounds.Count; ++j)
            {
                SoundEmitter curSound = finishedSounds[j];
                // Disposal happens before removal, so the emitter releases its resources before
                // the manager drops its only tracked reference.
                curSound.Dispose();
                playingSounds.Remove(curSound);
            }

            // Simple sounds only have their volume refreshed here; none are removed, however long
            // they have been tracked.
            for( j = 0; j < playingSimpleSounds.Count;j++ )
                playingSimpleSounds[j].UpdateVolume();

            //update the engine
            if (SoundVolume != lastVolume)
            {
                // Exact float comparison is enough because SoundVolume changes only when the
                // settings volume or the global factor changes.
                lastVolume = SoundVolume;
                audionEngine.GetCategory("Default").SetVolume(SoundVolume);
            }

            // The XACT engine needs this regular update to apply 3D settings and variable changes
            // and to advance playback.
            audionEngine.Update();
        }

        /// <summary>
        /// Disposes every tracked emitter but only drops the simple-sound references without
        /// disposing them. The scene timer and the per-frame counter are left unchanged.
        /// </summary>
        public void Clear()
        {
            if (!IsSoundWorking())
                return;

            for (int i = 0; i < playingSounds.Count; ++i)
            {
                SoundEmitter curSound = playingSounds[i];
                curSound.Dispose();
            }
            playingSounds.Clear();
            playingSimpleSounds.Clear();
            GlobalPitch = 0.0f;
        }

        #region globalPitch

        /// <summary>
        /// The engine receives the value minus (1 - DamageAudioPitchFactor). Example: setting 0
        /// with a factor of 0.8 gives an offset of 0.2, so the engine gets -0.2. The field is
        /// updated only after the engine accepts the value, so without a device, or on an
        /// exception, the getter keeps returning the previous value.
        /// </summary>
        public float GlobalPitch
        {
            get { return globalPitch; }
            set
            {
                if (IsSoundWorking())
                {
                    try
                    {
                        float addedPitch = 1.0f - GameManager.DamageAudioPitchFactor;
                        audionEngine.SetGlobalVariable("GlobalPitch", value - addedPitch);
                        globalPitch = value;
                    }
                    catch (Exception exc)
                    {
                        GameManager.Logger.LogException("SoundManager", "GlobalPitch", exc, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the pitch as the caller set it, without the damage offset that was sent to the
        /// engine.
        /// </summary>
        float globalPitch = 0;

        #endregion

        /// <summary>
        /// Every value needs a case in GetSoundString and a cue of that name in the general sound
        /// bank; the declaration order here is independent of the switch order.
        /// </summary>
        public enum GeneralSound
        {
            PlayerWalk,
            PlayerJump,
            PlayerDown,

            Water,
            WaterFall,
            WaterEvaporateLoop,
            WaterEvaporateOnce,
            StoneRolling,
            StoneFall,
            Lava_Fluid_Disappear,
            Block_Break,
            Block_Break_Mini,
            Lava,
            BlockAppear,
            BlockDisappear,
            BlockTrigger,
            Magic_Boom,
            Magic_Explode,
            Magic_Disturbed,
            Magic_Dropping_Block,
            Block_Pickup,
            Projector,
            MagicNervous, MagicElect, MagicSpark,

            GravyAnchored,
            GravyBurst,
            GravyFly,
            GravyShooting,

            ElectTransformer,
            ElectSpark,
            ElectPipe,
            ElectAir,

            WeightSensorDown1,
            WeightSensorDown2,
            WeightSensorUp1,
            WeightSensorUp2,

            Fire,
            Acid,

            Piggul,
            BuildBlockDetonation,
            BuildBlockFragmenting,

            Tilter,
            TilterEnter,

            Bouncer,
            GrassSwish,
            Dragging,

            ComputerSound,
            ComputerStarting,
            ComputerClick,
            ComputerOff,

            BeamWeapon, BeamWeaponGrabbing,

            HiddenPainting,

            PlayerElectrocute, PlayerCorrode, PlayerBurning, PlayerHeartBeat,
            AcidHit, FireHit, ElectroHit,

            MagicThrowerNervous,
            GravigunRecharge,
            VerySlowEntropySong,
            weapon_equip,

            Score_1,
            Score_2,
            Score_Failure,
            Score_3,
            Achievement,

            JumpingOnLiquid,
            
            GravigunCannotDrag,
            GravigunCanDrag,
            GravigunStopDrag
        }
    }
}
