/*
 * Abstract base for switch-like entities that power nearby current pipes. The constructor rotates
 * the model in quarter turns about the block centre, registers the entity under its ID, clamps the
 * trigger level and derives the threshold from it. InitializeEntity can bind a pipe named by
 * TargetPipeID; otherwise the first UpdateVisualization searches for pipes within three blocks.
 * Every visual update then sets ChargedByTrigger on each output pipe according to whether
 * DisplayState exceeds the threshold. Drawing picks effect techniques per render stage and loads
 * border textures lazily through the texture manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Dynamics;
using Jitter;

namespace ProjectFluid
{
    public abstract class TriggerEntity : OrientedEntity
    {
        /// <summary>
        /// Counted in quarter turns about the Y axis, because the constructor multiplies it by
        /// 0.5π.
        /// </summary>
        public readonly int Rotation;

        protected BoundingBox boundingBox;

        protected const float TRIGGER_UPDATE_INTERVAL = 0.025f;

        /// <summary>
        /// Referenziert die CurrentPipeBlockEntity in dieser Szene.
        /// Wird in InitializeEntity() gesetzt und verweist auf das erste Entity welches den
        /// in den Level-Eigenschaften festgelegten Wert besitzt
        /// </summary>
        public List<Entity> OutputPipes
        {
            get;
            private set;
        }

        /// <summary>
        /// Stört im Entity selbst nicht..
        /// Wird von außen je nach Betätigungsart gesetzt
        /// 1 = an; 0 = aus
        /// 
        /// Seitdem kein Schieberegler mehr: an; aus
        /// </summary>
        public float State
        {
            get;
            protected set;
        }

        /// <summary>
        /// Per tick kalkulierter Wert welches den State wiederspiegelt
        /// </summary>
        public float DisplayState
        {
            get;
            protected set;
        }

        /// <summary>
        /// Equals TriggerLevel × 0.3; for example, a clamped level of 2 gives 0.6.
        /// </summary>
        public readonly float TriggerTreshold;

        public override BoundingBox BoundingBox
        {
            get
            {
                return this.boundingBox;
            }
        }

        /// <summary>
        /// Midpoint of the bounding box, so it follows whatever box a subclass assigns.
        /// </summary>
        public override Vector3 Center
        {
            get {
                var bb = BoundingBox;
                return bb.Min + (bb.Max - bb.Min) * 0.5f;
            }
        }

        public readonly string TargetPipeID;

        public readonly int TriggerLevel;

        protected StaticBodyComp bodyComp;

        protected override bool _needUpdate
        {
            get
            {
                return true;
            }
        }

        protected override bool _isStatic
        {
            get
            {
                return false;
            }
        }

        protected override bool _isCollidableBodyParent
        {
            get
            {
                return false;
            }
        }

        protected override bool _causesCollisions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Wegen dem Schieberegler
        /// </summary>
        protected Effect glassEffect;

        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;
        protected string borderColorMapName;
        protected string borderNormalMapName;

        public TriggerEntity(Vector3 pos,
            FluidScene scene,
            string ID,
            float _Scale = 1f,
            int _Rotation = 0,
            string _TargetPipeID = "",
            int _TriggerLevel = (int)TRIGGERLEVEL.HIGH,
            Effect _effect = null)
            : base(pos, scene, _effect ?? (Effect)GameManager.EffectManager.Get("SolidBumpEffect"), 1F, null, -1, -1, null)
        {
            this.Rotation = _Rotation;

            // Clamped into the range from LOW to HIGH before the threshold is derived from it.
            this.TriggerLevel = Math.Min(Math.Max((int)TRIGGERLEVEL.LOW, _TriggerLevel), (int)TRIGGERLEVEL.HIGH); // Helfer

            #region orientation

            // Translating by −0.5, rotating, then translating back turns the model about the block
            // centre instead of its corner. For example, rotation 1 gives 90°.
            Vector3 offset = new Vector3(0.5f, 0.5f, 0.5f);

            this.Orientation =
                      Matrix.CreateTranslation(-offset) *
                      Matrix.CreateRotationY((float)(_Rotation * 0.5f * Math.PI)) *
                      Matrix.CreateTranslation(offset);

            #endregion orientation

            #region registration

            scene.RegisterEntityWithId(ID, this);

            #endregion registration

            // Starts at −0.4, which is below any threshold of zero or more, so pipes begin
            // uncharged until the value is raised.
            this.DisplayState = -0.4f;

            this.SetState(0);

            this.TriggerTreshold = (float)this.TriggerLevel * (0.9f / 3f);

            this.TargetPipeID = _TargetPipeID;

            this.ActiveRenderStages = 0 |
                                      GameStageEnum.DefaultDepth |
                                      GameStageEnum.DefaultGBuffer;
        }

        /// <summary>
        /// GetSetTexture loads only while the field is still null, so repeated calls reuse the
        /// cached texture. The names come from the subclass.
        /// </summary>
        protected void PrefetchTextures()
        {
            GameManager.TextureManager.GetSetTexture<Texture2D>(ref this.borderColorMap, borderColorMapName);
            GameManager.TextureManager.GetSetTexture<Texture2D>(ref this.borderNormalMap, borderNormalMapName);
        }


        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            // bodyComp is not assigned in this class, so a subclass must create it before
            // PrePhysics or UpdateVisualization run.
            bodyComp.PrePhysics(deltaSec);
        }

        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // Uses the caller's shadow effect with only W set to this transform, and draws the
            // GBuffer geometry with its first pass.
            defaultEffect.Parameters["W"].SetValue(this.Transform);
            EffectPass currentPass = defaultEffect.CurrentTechnique.Passes[0];
            currentPass.Apply();
            this.DrawGeometry(GameStageEnum.DefaultGBuffer, currentPass);
        }

        public void SetState(float _State)
        {
            // Only the upper bound is clamped: 1.5 becomes 1, while negative values are kept.
            this.State = Math.Min(1, _State);
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();

            // outputpipes ermitteln 
            if (this.TargetPipeID != null && this.TargetPipeID != "")
            {
                Entity target;
                if (this.scene.TryGetFirstEntityWithId(this.TargetPipeID, out target))
                {
                    // Only a CurrentPipeBlockEntity is accepted. If the ID is empty, unknown or
                    // names another type, OutputPipes stays null and the radius search in
                    // UpdateVisualization takes over.
                    if (target as CurrentPipeBlockEntity != null)
                    {
                        this.OutputPipes = new List<Entity>(1);
                        this.OutputPipes.Add(target);
                    }
                }
            }
        }

        public double GetCursorDisplayState()
        {
            // Maps DisplayState/0.9×3 to whole steps plus a fraction, squares the fraction to ease
            // within each step, and scales the result back by 1/3. For example, 0.45 gives 1.5, so
            // floor 1 and rest 0.5, which yields (1 + 0.25)/3 ≈ 0.417, capped at 1.
            int floor = (int)((this.DisplayState / 0.9f) * 3);
            double floorRest = (this.DisplayState / 0.9f) * 3 - (int)((this.DisplayState / 0.9f) * 3);

            return Math.Min(1, ((floor + Math.Pow(floorRest, 2)) / 3.0));
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            base.UpdateVisualization(deltaSecs);

            bodyComp.Update(deltaSecs);

            int i;

            // falls noch nicht gesucht wurde
            if (OutputPipes == null)
            {
                // Suche alle Pipes in 3 blöcken entfernung
                OutputPipes = GameManager.Scene.GetDynamicEntitiesInRadius(this.Position, 3 * GameConstants.BlockSize, EntityType.CurrentPipe);
                // verkleinere auf pipes, welche eine leitung haben
                CurrentPipeBlockEntity pipe;
                // Drops pipes with more than one conductive neighbour. Stepping i back after each
                // RemoveAt keeps the following item from being skipped.
                for (i = 0; i < OutputPipes.Count; i++)
                {
                    pipe = OutputPipes[i] as CurrentPipeBlockEntity;
                    if (pipe.neighbourConductiveBlocks.Length > 1)
                    {
                        OutputPipes.RemoveAt(i);
                        i--;
                    }
                }

                // An empty list is logged but kept, and because it is no longer null, the search
                // is not repeated on later frames.
                if (OutputPipes.Count == 0)
                {
                    GameManager.Logger.LogError("triggerentity", "update", "found no pipes in range", 0);
                }
            }

            // entsprechende Ströme starten
            if (this.DisplayState > TriggerTreshold)
            {
                for (i = 0; i < OutputPipes.Count; i++)
                {
                    (OutputPipes[i] as CurrentPipeBlockEntity).ChargedByTrigger = true;
                }
            }
            else
            {
                for (i = 0; i < OutputPipes.Count; i++)
                {
                    (OutputPipes[i] as CurrentPipeBlockEntity).ChargedByTrigger = false;
                }
            }
        }

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }

        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect currentEffect = this.effect;

            if (stage == GameStageEnum.LightBuffer)
            {
                // No geometry is drawn here for the light buffer stage, and none for the
                // translucent stage when no glassEffect is set.
                return null;
            }
            else if (stage == GameStageEnum.DefaultGBuffer)
            {
                // BlockQualityLevel indexes BlockTechniques, so it must be 0, 1 or 2. The name
                // then gains optional suffixes, for example Technique_Medium_Instanced_TanIn.
                string blockFix = BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];

                currentEffect.CurrentTechnique = currentEffect.Techniques[blockFix +
                                                                            (instanced ? "_Instanced" : "") +
                                                                            (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")
                                                                                                                      ];

                currentEffect.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture<Texture2D>(ref this.borderColorMap, borderColorMapName));
                currentEffect.Parameters["NORMALSTEX"].SetValue(GameManager.TextureManager.GetSetTexture<Texture2D>(ref this.borderNormalMap, borderNormalMapName));

            }
            else if (stage == GameStageEnum.DefaultDepth)
            {
                currentEffect.CurrentTechnique = currentEffect.Techniques[instanced ? "Technique_ZPre_Instanced" : "Technique_ZPre"];
            }
            else if (stage == GameStageEnum.TranslucentForwardLit)
            {
                currentEffect = glassEffect;
                if (currentEffect == null)
                {
                    return null;
                }
            }

            // Any stage not matched above keeps this.effect with its current technique.
            EffectParameters.SetupStandardEffectParameters(currentEffect, this.Transform);

            return currentEffect;
        }

        /// <summary>
        /// Quality levels 1 and 2 both map to the medium technique.
        /// </summary>
        protected static readonly string[] BlockTechniques = new[] {
                                                                "Technique_Low",
                                                                "Technique_Medium",
                                                                "Technique_Medium",
                                                                };
    }
}
