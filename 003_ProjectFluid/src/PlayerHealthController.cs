using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Jitter.LinearMath;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Sounds;


namespace ProjectFluid
{
    /// <summary>
    /// Provides the implementation of health and the effect for damage and dying.
    /// </summary>
    public class PlayerHealthController
    {

        // ######## CONSTANTS ##################################################################################

        public const float DAMAGE_SHARPENING_TIME = 0.6f;

        public const float DAMAGE_SHARPENING_STRENGTH = 0.5f;

        public const float DAMAGE_BLUR_TIME = 0.6f;
        
        public const float DAMAGE_BLUR_STRENGTH = 0.05f;

        public const float DAMAGE_VIBRATION_TIME = 0.4f;

        public const float DAMAGE_VIBRATION_STRENGTH = 5;

        // Automatic respawning time (in seconds)
        public const float AUTO_RESPAWN_TIME = 10.0f;

        // How long it takes until respawing will be invoked after death screen started
        public const float DEATH_EFFECT_TRANSITION_TIME = 4.0f;

        // Time for the heat corner overlay to fade out.
        public const float HEAT_OVERLAY_DEATH_FADE_OUT_TIME = 1.2f;

        public const float FALL_DAMAGE_SEVERITY_TRESHOLD = 0.1f;

        /// <summary>
        /// True when the player has died and the dying effects are activated.
        /// </summary>
        private bool deathSignaled;

        // The player whose health is controlled
        public readonly PlayerEntity Player;



        // ######## IMPLEMENTATION DETAILS ######################################################################

        // Runtime issues
        private float _health;                      // Health value of the player ranging from [0, 1]

        public float Health
        {
            get { return _health; }
            set { 
                // Every write is clamped to [0, 1], so over-damage and over-regeneration both
                // saturate.
                _health = Math.Max(0.0f, Math.Min(1.0f, value));
            }
        }

        /// <summary>
        /// Current health of the player, taking virtual damage into account.
        /// </summary>
        private float GetVirtualHealth()
        {
            // Virtual damage only lowers what effects and sounds see; real health is untouched, so
            // mini fluids can never kill.
            return Math.Max(0.0f, _health - virtualDamage);
        }

        /// <summary>
        /// Read-only, true when the player has died and the dying effects are activated.
        /// </summary>
        public bool DeathSignaled
        {
            get { return deathSignaled; }
            private set { deathSignaled = value; }
        }

        // Countdown until the player respaws automatically
        public float RespawnCounter { get; private set; }

        // Countdown until the player regenerates
        public float RegenerationCounter { get; private set; }

        // Last velocity vector of the player
        private JVector player_lastVelocity = JVector.Zero;

        // Death cause
        private DamageKind deathKind;

        // Virtual damage from mini fluids, diminishes when regenerating.
        private float virtualDamage = 0;

        // Sounds
        ProjectFluid.Sounds.SoundEmitter soundElectro, soundCorrode, soundBurning, soundHeartBeat;

        // Factor when the player was getting damaged in his heat overlay was on:
        private float inflictedCurrentDamage, inflictedLavaDamage, inflictedAcidDamage;

        // The currently active temporary damages, will fade gradually
        private float tempCurrentDamage, tempLavaDamage, tempAcidDamage;

        // Death effects
        private Vector4 heatCornerFactorsUponDeath; // Heat corner overlay strength upon death

        private float heatOverlayTTL = -1;                  // Time for the heat corner overlay to fade out

        private float timeSinceLastMiniAcidTouch = 0.5f;    // Time after which the player is allowed to touch a AcidFluidEntity.MiniFluid again.

        private float timeSinceLastMiniLavaTouch = 0.5f;    // Time after which the player is allowed to touch a LavaFluidEntity.MiniFluid again.

        public float timeSinceLastAcidTouch = 0.5f;         // Time after which the player is allowed to touch a AcidFluidEntity again.

        private TimedPostEffectLayer deathBlur, deathSharpen;

        private float lastTimeDelta;

        /// <summary>
        /// Creates the player health controller for the player.
        /// </summary>
        public PlayerHealthController(PlayerEntity _Player)
        {
            Player = _Player;
            Health = 1.0f;

            soundElectro = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.PlayerElectrocute, Player.Position, Player.Forward, Player.Up, false);
            soundCorrode = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.PlayerCorrode, Player.Position, Player.Forward, Player.Up, false);
            soundBurning = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.PlayerBurning, Player.Position, Player.Forward, Player.Up, false);
            soundHeartBeat = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.PlayerHeartBeat, Player.Position, Player.Forward, Player.Up, false);
            
            GameManager.SoundManager.AddSound(soundElectro);
            GameManager.SoundManager.AddSound(soundCorrode);
            GameManager.SoundManager.AddSound(soundBurning);
            GameManager.SoundManager.AddSound(soundHeartBeat);

            // Sounds start silent; UpdateVisualization sets their volumes each frame.
            soundElectro.Volume  = 0.0f;
            soundCorrode.Volume  = 0.0f;
            soundBurning.Volume  = 0.0f;
            soundHeartBeat.Volume = 0.0f;

            soundElectro.ForceUpdate = true;
            soundCorrode.ForceUpdate = true;
            soundBurning.ForceUpdate = true;
            soundHeartBeat.ForceUpdate = true;

            // Heat overlay scrolls along +Y.
            heatDir = new Vector2(0.0f, 1.0f);
        }

        /// <summary>
        /// Inflicts damage by dying in lava. Has nothing to do with touch damage.
        /// </summary>
        public void InflictDamageLavaDeath()
        {
            InflictDamage(1.0f, 1.0f, DamageKind.Lava);
        }

        /// <summary>
        /// Inflicts damage dying from falling stone.
        /// </summary>
        /// <param name="damage">Amount of damage from 0.0f to 1.0f or higher, 1.0f is death</param>
        public void InflictDamageByFallingStone(float damage)
        {
            InflictDamage(damage, damage, DamageKind.Crushed);
        }


        /// <summary>
        /// Inflicts damage dying of outside the octree is strange movements of an entity.
        /// </summary>
        public void InflictDamagePlayerOutOfOctree()
        {
            InflictDamage(1.0f, 1.0f, DamageKind.Crushed);
        }

        /// <summary>
        /// Inflicts damage of exactly one push back of a gravi wave. Regenerate the
        /// health afterwards.
        /// </summary>
        public void InflictDamagePushBack(DamageKind kind)
        {
            InflictDamage(0.3f, 0.3f, kind);
        }

        public void InflictDamagePushBackGraviBubble(DamageKind kind)
        {
            InflictDamage(0.5f, 0.5f, kind);
        }

        /// <summary>
        /// Inflict damage to the player
        /// </summary>
        /// <param name="damage">Burst damage when player is hit</param>
        /// <param name="damagePerSecond">Amount of damage used when multiplied with timeDelta</param>
        /// <param name="kind">Death cause</param>
        private void InflictDamage(float damage, float damagePerSecond, DamageKind kind, bool feedback = true, bool sharpen = true, float minHealth = 0.0f)
        {
            // Damage is dropped during time reverse and in menu mode, and zero or negative damage
            // does nothing.
            if (damage > 0 && !GameManager.Scene.TimeReverse && !GameManager.GameSettingsTbl.MenuMode)
            {
                // The clamp keeps health above minHealth unless it was already below it. Example:
                // health 0.5, damage 0.4, minHealth 0.3 gives max(0.3, 0.1) = 0.3; with minHealth
                // 0 the result is health - damage.
                Health = Math.Max(Math.Min(minHealth, Health), Health - damage);
                // Any damage restarts the regeneration delay.
                RegenerationCounter = GameConstants.REGENERATION_DELAY_ON_DAMAGE;

                switch (kind) {
                    case DamageKind.Current:
                        inflictedCurrentDamage = damagePerSecond;
                        GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.ElectroHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                        tempCurrentDamage = Math.Min(tempCurrentDamage + damage, 1.0f);
                        break;
                    case DamageKind.Lava:
                        inflictedLavaDamage = damagePerSecond;
                        tempLavaDamage = Math.Min(tempLavaDamage + damage, 1.0f);
                        break;
                    case DamageKind.Acid:
                        inflictedAcidDamage = damagePerSecond;
                        tempAcidDamage = Math.Min(tempAcidDamage + damage, 1.0f);
                        break;
                }
                deathKind = kind;

                ShowDamageEffect(damage, feedback, sharpen);

                CheckHealthState();
            }
        }
        
        /// <summary>
        /// Inflict virtual damage if health has no immediate risk.
        /// Virtual damage diminishes when trying to regenerate.
        /// </summary>
        /// <param name="damage">Amount of burst damage</param>
        private void InflictVirtualDamage(float damage, DamageKind kind, bool feedback = true, bool sharpen = true)
        {
            if (!GameManager.Scene.TimeReverse && !GameManager.GameSettingsTbl.MenuMode)
            {
                // Virtual damage has no upper bound here; GetVirtualHealth clamps the result at
                // zero.
                virtualDamage += damage;

                ShowDamageEffect(damage, feedback, sharpen);
            }
        }

        /// <summary>
        /// Inflicts a burst damage and feedback effects based on the given damage severity.
        /// </summary>
        private void ShowDamageEffect(float damage, bool feedback = true, bool sharpen = true)
        {
            PostEffectLayerManager layout = GameManager.Renderer.PostEffectLayerManager;
            
            // Feedback
            float vHealth = GetVirtualHealth();
            // No sharpening once virtual health is essentially zero.
            if (sharpen && vHealth > 0.0001f && !GameManager.SystemSettings.GodMode)
            {
                layout.SetTimedLayer(EffectLayer.Sharpening, new TimedPostEffectLayer(damage * DAMAGE_SHARPENING_STRENGTH, DAMAGE_SHARPENING_TIME, false, true, false));
            }

            if (feedback && !GameManager.SystemSettings.GodMode)
            {
                layout.SetTimedLayer(EffectLayer.GamePadVibrationRight, new TimedPostEffectLayer(DAMAGE_VIBRATION_STRENGTH * damage, DAMAGE_VIBRATION_TIME, false, true, false));
            }
        }

        /// <summary>
        /// Cancels death effect layers and cleans overlay
        /// </summary>
        public void ClearEffects()
        {
            if (deathBlur != null)
            {
                deathBlur.Cancel();
                deathBlur = null;
            }

            if (deathSharpen != null)
            {
                deathSharpen.Cancel();
                deathSharpen = null;
            }

            GameManager.OverlayManager.Set("dead", null);
            GameManager.OverlayManager.Set("deadCause", null);
        }

        public void ClearSounds()
        {
        }

        /// <summary>
        /// Kills the player and activates the overlays and effects for dying.
        /// </summary>
        /// <param name="kind">Death cause, leave null when it has been set already.</param>
        public void Die(DamageKind? kind = null)
        {
            // Dying is ignored while already dead, before gameplay starts or in menu mode, so
            // repeated lethal hits in one frame trigger the effects once.
            if (DeathSignaled || !GameManager.Scene.SceneGameplayStarted || GameManager.GameSettingsTbl.MenuMode)
                return;

            if (GameManager.Scene.AchievmentBurstBubbleActive)
            {
                if (GameManager.GameStatsMgr != null)
                {
                    GameManager.GameStatsMgr.OnBurstBubbleAchievement();
                }
            }
            // A null kind keeps the cause stored by the last InflictDamage call.
            if (kind != null)
                deathKind = kind.Value;

            GameManager.Scene.LevelStatsMgr.OnDied(deathKind);

            // deathTime restarts here and drives the fade-in of the death overlays in Update.
            deathTime = 0;
            DeathSignaled = true;
            RespawnCounter = AUTO_RESPAWN_TIME;
            Health = 0.0f;

            GameManager.Logger.LogInformation("Player dies");

            // Activate effects
            deathBlur = new TimedPostEffectLayer(1f, DEATH_EFFECT_TRANSITION_TIME, true, false, true);
            DebugRenderer renderer = GameManager.Renderer;
            PostEffectLayerManager PostEffectLayerout = renderer.PostEffectLayerManager;
            PostEffectLayerout.SetTimedLayer(EffectLayer.Blur, deathBlur);

            // Smoothly blend out heat corner overlay
            if (renderer.EnableHeatOverlay)
            {
                heatOverlayTTL = HEAT_OVERLAY_DEATH_FADE_OUT_TIME;
                // The intensity at the moment of death is kept so UpdateVisualization can scale it
                // linearly to zero over the fade time.
                heatCornerFactorsUponDeath = renderer.HeatCornerIntensity;
            }
        }

        /// <summary>
        /// Call to ignore a velocity spike
        /// </summary>
        public void UsingTimePad()
        {
            // Storing the current velocity as the last one makes the next frame's velocity
            // difference small, so a teleport does not count as a fall.
            player_lastVelocity = Player.Body.LinearVelocity;
        }

        /// <summary>
        /// Revives the player.
        /// </summary>
        public void Revive()
        {
            Health = 1.0f;
            virtualDamage = 0;
            DeathSignaled = false;
            GameManager.Logger.LogInformation("Player revived");

            ClearEffects();
        }

        /// <summary>
        /// Updates all health values concerning visuals and changes them
        /// as necessary.
        /// </summary>
        /// <param name="timeDelta">Time past last frame</param>
        public void UpdateVisualization(float timeDelta)
        {
            DebugRenderer renderer = GameManager.Renderer;

            // Fade out heat overlay
            if (heatOverlayTTL > 0.0f)
            {
                // Example: with TTL 0.6 of 1.2 the overlay shows half its intensity at death.
                renderer.HeatCornerIntensity = heatCornerFactorsUponDeath * heatOverlayTTL / HEAT_OVERLAY_DEATH_FADE_OUT_TIME;
                
                heatOverlayTTL -= timeDelta;
                if (heatOverlayTTL <= 0.0f)
                    renderer.EnableHeatOverlay = false;
            }

            // Compute real health value
            float vHealth = GetVirtualHealth();

            // Compute sound
            if (!soundElectro.IsStarted) 
            { 
                soundElectro.Start(); 
                soundCorrode.Start();
                soundBurning.Start();
                soundHeartBeat.Start();
            }

            // tanh maps missing health softly into [0, 1); at half health the heartbeat volume is
            // tanh(1.5), about 0.91.
            soundHeartBeat.Volume = (float)Math.Tanh((1 - vHealth) * 3.0f);
            // Volume is capped by real missing health, so a temporary damage that outlives the
            // health loss stays silent.
            soundElectro.Volume =   (float)Math.Tanh(Math.Min(tempCurrentDamage, 1.0f - Health)*3.0f);
            soundCorrode.Volume =   (float)Math.Tanh(Math.Min(tempAcidDamage, 1.0f - Health)*3.0f);
            soundBurning.Volume =   (float)Math.Tanh(Math.Min(tempLavaDamage, 1.0f - Health)*3.0f);

            soundElectro.Pitch = 1.0f - vHealth;
            soundCorrode.Pitch = 1.0f - vHealth;
            soundBurning.Pitch = 1.0f - vHealth;
            soundHeartBeat.Pitch = 1.0f - vHealth;

            soundElectro.SetOrientation(timeDelta, Player.Position, Player.Forward, Player.Up);
            soundCorrode.SetOrientation(timeDelta, Player.Position, Player.Forward, Player.Up);
            soundBurning.SetOrientation(timeDelta, Player.Position, Player.Forward, Player.Up);
            soundHeartBeat.SetOrientation(timeDelta, Player.Position, Player.Forward, Player.Up);
            
            // PC-Part: Downturn Vibration based on health
            if (vHealth < 1.0f && !DeathSignaled && !GameManager.SystemSettings.GodMode)
                GameManager.Renderer.PostEffectLayerManager.SetTimedLayer(EffectLayer.GamePadVibrationLeft, new TimedPostEffectLayer((float)Math.Pow(1.0f - vHealth, 2.0), DAMAGE_VIBRATION_TIME, false, true, false));

            // PC-Part
            if (GameManager.Scene.TimeReverse)
            {
                // Time reverse clears the death state and its overlays right away.
                DeathSignaled = false;
                GameManager.OverlayManager.Set("dead", null);
                GameManager.OverlayManager.Set("deadCause", null);
            }
        }

        /// <summary>
        /// Gets the texture for the sign for the given death cause.
        /// </summary>
        private static Texture2D GetDeathTexture(DamageKind death)
        {
            switch (death)
            {
                case DamageKind.Acid: return GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/acid_a");
                case DamageKind.Lava: return GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/lava_a");
                case DamageKind.Crushed: return GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/quetsch_a");
                case DamageKind.Current: return GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/current_a");
                case DamageKind.FallDown: return GameManager.TextureManager.LoadNoAsync<Texture2D>("signs/falling_a");
                default:
                    System.Diagnostics.Debug.Assert(false);
                    return null;
            }
        }

        /// <summary>
        /// Adapts the player health and effects to the current situation
        /// </summary>
        /// <param name="timeDelta">Time past last frame</param>
        public void Update(float timeDelta)
        {
            // In menu mode nothing runs, so timers, regeneration and the audio factors freeze.
            if (GameManager.GameSettingsTbl.MenuMode) 
                return;
            
            absTime += timeDelta;
            lastTimeDelta = timeDelta;
            deathTime += timeDelta;

            // Damage affects other sounds together with health:
            GameManager.DamageAudioVolumeFactor = _health;
            
            GameManager.DamageAudioPitchFactor =  _health;

            GameManager.DamageMusicVolumeFactor = _health;

            // Handle death effect colouring and timing
            if (DeathSignaled)
            {
                PostEffectLayerManager layout = GameManager.Renderer.PostEffectLayerManager;

                // Once the timed blur has ended it is held at full strength for as long as the
                // player stays dead.
                if (deathBlur != null && !deathBlur.Alive())
                    layout.Apply(EffectLayer.Blur, 1.0f);

                layout.Apply(EffectLayer.Desaturation, 1f);

                OverlayManager ovm = GameManager.OverlayManager;

                // Display death text if overlay not yet added
                if (ovm.Get("dead") == null)
                {
                    ovm.Set("deadCause", new ImageOverlay(GetDeathTexture(deathKind), new Vector2(0.5f, 0.365f), new Color(1.0f, 1.0f, 1.0f, 0f), true, 0.35f, -1));
                    string str = "Press [Mouse-Right] to go back in time.";
                    ovm.Set("dead", new TextOverlay(str, new Vector2(0.5f, 0.72f), 
                        new Color(1.0f, 1.0f, 1.0f, 0f), true, GameManager.GameContentManager.Load<SpriteFont>("fonts/all/PlaySmall")));
                } else
                {
                    // Fade it in
                    TextOverlay tovl = (TextOverlay)ovm.Get("dead");
                    // The text reaches full opacity after about 3.3 s and the cause sign after
                    // about 1.7 s.
                    tovl.col = new Color(1f, 1f, 1f, Math.Min(1.0f, deathTime * 0.3f));

                    ImageOverlay xovl = (ImageOverlay)ovm.Get("deadCause");
                    xovl.col = new Color(1f, 1f, 1f, Math.Min(1.0f, deathTime * 0.6f));
                }

                // PC-Part: Remove death signal on time reverse
                if (GameManager.Scene.TimeReverse)
                    DeathSignaled = false;
            }
            else
            {
                // Regenerate
                if (RegenerationCounter > 0.0f)
                    RegenerationCounter -= timeDelta;

                // Regeneration starts once the delay set by the last damage has run out, and fades
                // health, virtual damage and all temporary damages at the same rate.
                if (RegenerationCounter < 0.0001f)
                {
                    Health += GameConstants.REGENERATION_STRENGTH * timeDelta;
                    virtualDamage = Math.Max(0.0f, virtualDamage - GameConstants.REGENERATION_STRENGTH * timeDelta);
                    tempCurrentDamage = Math.Max(0.0f, tempCurrentDamage - GameConstants.REGENERATION_STRENGTH * timeDelta);
                    tempAcidDamage = Math.Max(0.0f, tempAcidDamage - GameConstants.REGENERATION_STRENGTH * timeDelta);
                    tempLavaDamage = Math.Max(0.0f, tempLavaDamage - GameConstants.REGENERATION_STRENGTH * timeDelta);
                }

                // Check for death
                CheckHealthState();

                // Iterate over all entity collisions this frame
                for (int c = 0, cc = Player.CollisionCount; c < cc; c++)
                {
                    var col = Player.Collisions[c];

                    if (col.OtherBody == null || col.OtherBody.Parent == null)
                        continue;

                    // Damage by heat
                    if ((col.OtherBody.Parent.CollidableBodyTag & EditableBodyTag.Lava) != 0)
                    {
                        LavaFluidEntity lava = (LavaFluidEntity)col.OtherBody.Parent;
                        if (lava.Factor > 0.15f)
                        {
                            if (!lava.IsMiniFluid)
                            {
                                // Death by heat collision
                                if (lava.Factor >= GameConstants.INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT)
                                {
                                    InflictDamage(1.0f, 1.0f, DamageKind.Lava);
                                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.FireHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                                }
                            }
                            else
                            {
                                // Mini lava hurts at most once per contact: the timer resets on
                                // every touching frame, so a new hit needs 0.5 s without contact.
                                if (timeSinceLastMiniLavaTouch >= 0.5f)
                                {
                                    InflictVirtualDamage(0.6f * lava.Factor, DamageKind.Lava);
                                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.FireHit, Player.Position, Player.Forward, Player.Up, 0.95f, 0.0f, true);
                                }

                                timeSinceLastMiniLavaTouch = 0.0f;
                            }
                        }
                    }

                    // Damage by acid
                    if ((col.OtherBody.Parent.CollidableBodyTag & EditableBodyTag.Acid) != 0)
                    {
                        AcidFluidEntity acid = (AcidFluidEntity)col.OtherBody.Parent;

                        if (acid.Factor > 0 && !acid.IsSleepingFluid)
                        {
                            if (!acid.IsMiniFluid)
                            {
                                // The burst is given only on entering acid after 0.5 s away; the
                                // continuous burn applies every frame of contact.
                                if (timeSinceLastAcidTouch >= 0.5f)
                                {
                                    // Shock when jumping into
                                    float burstDmg = DAMAGE_VIBRATION_TIME * acid.Factor;
                                    InflictDamage(burstDmg, burstDmg, DamageKind.Acid);
                                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.AcidHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                                }
                                // Acid burns flesh
                                float damagePerSecond = GameConstants.INFLICT_DAMAGE_ACID_CONTINOUS * acid.Factor;
                                InflictDamage(damagePerSecond * timeDelta, damagePerSecond, DamageKind.Acid);

                                timeSinceLastAcidTouch = 0.0f;
                            }
                            else
                            {
                                if (timeSinceLastMiniAcidTouch >= 0.5f)
                                {
                                    InflictVirtualDamage(DAMAGE_VIBRATION_TIME * acid.Factor, DamageKind.Acid);
                                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.AcidHit, Player.Position, Player.Forward, Player.Up, 0.95f, 0.0f, true);
                                }
                                timeSinceLastMiniAcidTouch = 0;
                            }
                        }
                    }
                    
                    // Crushed by moving stones
                    if ((col.OtherBody.Parent.CollidableBodyTag & EditableBodyTag.Dangerous) != 0)
                    {
                        if (col.Penetration > 0.5f)
                        {
                            // Crushing scales from 0 at penetration 0.5 to full damage at 0.7 for
                            // dangerous bodies, or 0.9 for others; e.g. 0.6 gives 0.5 or 0.25.
                            float damageInflict = (col.Penetration - 0.5f) / (0.7f - 0.5f);
                            InflictDamage(damageInflict, damageInflict, DamageKind.Crushed);
                        }
                    } else {
                        if (col.Penetration > 0.5f)
                        {
                            float damageInflict = (col.Penetration - 0.5f) / (0.9f - 0.5f);
                            InflictDamage(damageInflict, damageInflict, DamageKind.Crushed);
                        }
                    }
                    // Damage by conductive walls and blocks
                    if ((col.OtherBody.Parent.CollidableBodyTag & EditableBodyTag.Conductive) != 0)
                    {
                        var conductive = col.OtherBody.Parent as ICurrentConnectionEnd;
                        if (conductive.IsCharged && !(conductive is ConductiveBlockEntity && (conductive as ConductiveBlockEntity).IsInsulated))
                        {
                            InflictDamage(GameConstants.INFLICTDAMAGE_LOADED_CONDUCTIVE * timeDelta, GameConstants.INFLICTDAMAGE_LOADED_CONDUCTIVE, DamageKind.Current);
                        }
                    }
                }

                // Dragging entities with hot/acid contact
                if (Player.HasDraggingEntity())
                {
                    Entity other = Player.GetDraggingEntity();
                    
                    // Take damage when inside an acid or conductive entity
                    if (((int)other.Type & (int)(EntityType.AcidFluidEntity)) != 0)
                    {
                        AcidFluidEntity acid = (AcidFluidEntity)other;

                        if (acid.Factor > 0 && !acid.IsSleepingFluid)
                        {
                            if (timeSinceLastAcidTouch >= 0.5f)
                            {
                                // Shock when jumping into
                                float burstDmg = DAMAGE_VIBRATION_TIME * acid.Factor;
                                InflictDamage(burstDmg, burstDmg, DamageKind.Acid);
                                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.AcidHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                            }

                            // Acid burns flesh
                            float damagePerSecond = GameConstants.INFLICT_DAMAGE_ACID_CONTINOUS * acid.Factor;
                            InflictDamage(damagePerSecond * timeDelta, damagePerSecond, DamageKind.Acid);
                            timeSinceLastAcidTouch = 0.0f;
                        }
                    }
                    if (((int)other.Type & (int)(EntityType.ConnectionEnd | EntityType.ConductiveBlock)) != 0)
                    {
                        var conductive = other as ICurrentConnectionEnd;
                        if (conductive.IsCharged)
                        {
                            InflictDamage(GameConstants.INFLICTDAMAGE_LOADED_CONDUCTIVE * timeDelta, GameConstants.INFLICTDAMAGE_LOADED_CONDUCTIVE, DamageKind.Current);
                        }
                    }
                    if (((int)other.Type & (int)(EntityType.LavaFluidEntity)) != 0)
                    {
                        LavaFluidEntity lava = (LavaFluidEntity)other;

                        if (lava.Factor > 0.15f && !lava.IsSleepingFluid)
                        {
                            if (lava.Factor >= GameConstants.INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT)
                            {
                                InflictDamage(1.0f, 1.0f, DamageKind.Lava);
                                GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.FireHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                            }
                            else
                                InflictDamage(GameConstants.INFLICT_DAMAGE_HEAT * lava.Factor * timeDelta, GameConstants.INFLICT_DAMAGE_HEAT * lava.Factor, DamageKind.Lava);
                        }
                    }
                }

                // Check for downward movement with slashing velocityspeed
                float velocityDelta = Math.Abs((player_lastVelocity.Y - Player.Body.LinearVelocity.Y));
                float velocityLast = Math.Abs(player_lastVelocity.Y);
                // Both the change and the previous speed must exceed the threshold, so a sudden
                // stop after a fast fall hurts but a gentle landing or speeding up does not.
                if (velocityDelta > GameConstants.INFLICTDAMAGE_FALL_DAMAGETHRESHOLD && velocityLast > GameConstants.INFLICTDAMAGE_FALL_DAMAGETHRESHOLD)
                {
                    // Speed is mapped linearly from the damage threshold to the death threshold,
                    // then raised to 1.3 so light impacts hurt less; a value of 0.5 becomes about
                    // 0.41.
                    float fallDamage = (velocityLast - GameConstants.INFLICTDAMAGE_FALL_DAMAGETHRESHOLD) / (GameConstants.INFLICTDAMAGE_FALL_DEATHTHRESHOLD - GameConstants.INFLICTDAMAGE_FALL_DAMAGETHRESHOLD);
                    fallDamage = (float)Math.Pow(fallDamage, 1.3f);
                    InflictDamage(fallDamage, fallDamage, DamageKind.FallDown);
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.StoneFall, Player.Position, Player.Forward, Player.Up, 0.9f, -0.2f, true);
                }

                // Handle heat damage overlay
                List<SceneOctree> octrees = Player.ContainingOctrees;
                List<Entity> entities = Player.scene.GetEntitiesInRadius(Player.Position, GameConstants.INFLICTDAMAGE_HEAT_DANGERDISTANCE * 2f, EntityType.LavaFluidEntity | EntityType.Grass | EntityType.FireEntity);
                DebugRenderer renderer = GameManager.Renderer;
                bool heatPerturbation = false;
                Vector4 cornerStrength = Vector4.Zero;

                Matrix V = GameManager.Camera.View;

                for (int c = 0; c < entities.Count; c++)
                {
                    var e = entities[c];
                    if (((int)e.Type & (int)(EntityType.LavaFluidEntity)) != 0)
                    {
                        LavaFluidEntity lava = (LavaFluidEntity)e;

                        if (!lava.IsSleepingFluid)
                        {
                            HandleHeatDamage(lava.Factor, lava.Center, lava.Scale, ref heatPerturbation, ref cornerStrength, ref V, lava.IsMiniFluid);
                        }
                    }
                    else if (e.Type == EntityType.Grass)
                    {
                        GrassEntity grass = (GrassEntity)e;
                        // Grass stops giving off heat once three quarters burnt.
                        if (grass.IsBurning && grass.BurnProgress < 0.75f)
                        {
                            HandleHeatDamage(1.0f, grass.Center, 1.0f, ref heatPerturbation, ref cornerStrength, ref V, false);
                        }
                    } else if (e.Type == EntityType.FireEntity){
                        HandleHeatDamage(1.0f, e.Center, 1.0f, ref heatPerturbation, ref cornerStrength, ref V, false);
                    }
                }
                renderer.EnableHeatOverlay = heatPerturbation;
                if (heatPerturbation)
                {
                    renderer.HeatCornerIntensity = cornerStrength;
                    // The overlay offset scrolls with total running time along heatDir.
                    renderer.HeatOffset = heatDir * absTime * 4.0f;
                }

                // Touch timers grow only while alive; the Reset to 0 happens during contact above,
                // so they measure time since the last touching frame.
                timeSinceLastMiniLavaTouch += timeDelta;
                timeSinceLastMiniAcidTouch += timeDelta;
                timeSinceLastAcidTouch += timeDelta;
                // Stored last so the next frame's fall check compares against this frame's
                // velocity.
                player_lastVelocity = Player.Body.LinearVelocity;
            }
        }

        /// <summary>
        /// Handles the inflicting of heat damage for a single heat source and updates the screen.
        /// </summary>
        /// <param name="heatFactor">Strength of the heat source</param>
        /// <param name="center">World center of the heat source</param>
        private void HandleHeatDamage(float heatFactor, Vector3 center, float scale, ref bool heatPerturbation, ref Vector4 outCornerStrength, ref Matrix V, bool isMiniFluid)
        {
            // Sources at or below 0.15 neither hurt nor colour the overlay, the same cut-off the
            // collision checks use for lava.
            if (heatFactor <= 0.15f)
                return;

            float heatTresh = heatFactor * heatFactor;

            // Compute factor from distance
            Vector3 diff = center - Player.Position;
            // Distance is measured from the source surface: 0.3 and the source scale are
            // subtracted, then divided by the heat factor so hotter sources reach further.
            // Example: length 2, scale 0.5, factor 0.5 gives (2 - 0.3 - 0.5) / 0.5 = 2.4.
            float dstFactor = diff.Length() - 0.3f - scale;
            dstFactor /= heatFactor;

            // Check for danger from heat
            if (dstFactor < GameConstants.INFLICTDAMAGE_HEAT_DANGERDISTANCE)
            {
                // Damage = Factor * Distance * Timedelta
                float damage = GameConstants.INFLICT_DAMAGE_HEAT * (1.0f - dstFactor / GameConstants.INFLICTDAMAGE_HEAT_DANGERDISTANCE) * lastTimeDelta;
                diff.Normalize();

                // Compute corner image factors
                Vector3.TransformNormal(ref diff, ref V, out diff);
                float upFactor = Math.Max(0.0f, diff.Y);
                float rightFactor = Math.Max(0.0f, diff.X);
                float downFactor = Math.Max(0.0f, -diff.Y);
                float leftFactor = Math.Max(0.0f, -diff.X);

                // Colour lower corners if air is coming from below:
                Vector4 corners = Vector4.Zero;
                // W is upper right, X upper left, Y lower right and Z lower left, matching the
                // sign of each factor added.
                corners.W += (upFactor + rightFactor);
                corners.X += (upFactor + leftFactor);
                corners.Y += (downFactor + rightFactor);
                corners.Z += (downFactor + leftFactor);

                // Colour all corners if air is coming from the front
                if (diff.Z < 0.0f)
                {
                    float frontFactor = -diff.Z;
                    float x = frontFactor * 0.1f;
                    corners.X += x;
                    corners.Y += x;
                    corners.Z += x;
                    corners.W += x;
                    frontFactor += 1.0f;
                    // A source straight ahead adds 0.1 to every corner and then doubles the sum;
                    // e.g. diff.Z = -1 with no sideways part gives each corner (0 + 0.1) * 2 =
                    // 0.2.
                    corners *= frontFactor;
                }
                else if (diff.Z > 0.9f)
                {
                    // A source almost straight behind adds a small uniform amount, at most 0.1
                    // when diff.Z is 1.
                    float x = diff.Z - 0.9f;
                    corners.X += x;
                    corners.Y += x;
                    corners.Z += x;
                    corners.W += x;
                }

                corners *= (1.0f - dstFactor / GameConstants.INFLICTDAMAGE_HEAT_DANGERDISTANCE);

                // Remove overlay on small values
                if (corners.X > DAMAGE_BLUR_STRENGTH)
                {
                    corners.X -= DAMAGE_BLUR_STRENGTH;
                    heatPerturbation = true;
                }
                else corners.X = 0.0f;

                if (corners.Y > DAMAGE_BLUR_STRENGTH)
                {
                    corners.Y -= DAMAGE_BLUR_STRENGTH;
                    heatPerturbation = true;
                }
                else corners.Y = 0.0f;

                if (corners.Z > DAMAGE_BLUR_STRENGTH)
                {
                    corners.Z -= DAMAGE_BLUR_STRENGTH;
                    heatPerturbation = true;
                }
                else corners.Z = 0.0f;

                if (corners.W > DAMAGE_BLUR_STRENGTH)
                {
                    corners.W -= DAMAGE_BLUR_STRENGTH;
                    heatPerturbation = true;
                }
                else corners.W = 0.0f;

                // Contributions from all sources are summed; the total is not clamped here.
                outCornerStrength += corners;

                // Mini heat fluids don't hurt.
                if(!isMiniFluid)
                {
                    // Instant death right next to a very hot source
                    if (heatFactor > GameConstants.INFLICTDAMAGE_HEAT_INSTANTDEATH_HEAT && dstFactor < FALL_DAMAGE_SEVERITY_TRESHOLD)
                    {
                        InflictDamage(1.0f, 1.0f, DamageKind.Lava);
                        GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.FireHit, Player.Position, Player.Forward, Player.Up, 1.0f, 0.0f, true);
                    }
                    else
                    {
                        // Heat from further away cannot kill
                        float minHealth = dstFactor < 0.65f ? 0.0f : (dstFactor - 0.65f) / (GameConstants.INFLICTDAMAGE_HEAT_DANGERDISTANCE - 0.65f);
                        // Per-second rate is recovered by dividing the per-frame damage by
                        // lastTimeDelta, so a zero time delta would divide by zero.
                        InflictDamage(damage, damage / lastTimeDelta, DamageKind.Lava, true, false, minHealth);
                    }
                }
            }
        }

        /// <summary>
        /// Inflict damage by a current
        /// </summary>
        public void HitByCurrent()
        {
            InflictDamage(1.0f, 1.0f, DamageKind.Current);
        }

        /// <summary>
        /// Updates post color effects with the player health
        /// </summary>
        public void UpdateHealthEffect()
        {
            float vhealth = GetVirtualHealth();
            if (!GameManager.SystemSettings.GodMode)
                GameManager.Renderer.PostEffectLayerManager.Apply(EffectLayer.Desaturation, (1f - vhealth) * 0.8f);
        }

        /// <summary>
        /// Checks wheter to die entity because of low health.
        /// </summary>
        private void CheckHealthState()
        {
            if (Health < 0.0001f && !GameManager.SystemSettings.GodMode)
                Die();
        }

        #region Controller variables

        // ##########################################################################

        private float absTime = 0;
        private Vector2 heatDir;
        private float deathTime = 0;

        #endregion
    }
}
