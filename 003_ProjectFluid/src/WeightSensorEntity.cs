/*
 * Implements a pressure plate. Each visualization update it sums the weight of fluid entities and
 * players on it and turns that into a load capped at one. The load sets the target sink depth
 * Offset, and DisplayOffset eases toward it. DisplayOffset lowers the drawn model and resets the
 * static body whenever it changes. Fluid entities near the plate are shifted down visually by the
 * same amount. Those inside the plate's box are tracked so their shift can be cleared later. The
 * load also drives a WeightTriggerEntity found by TargetID, and large load changes play sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jitter.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Jitter.Collision.Shapes;
using ProjectFluid.Sounds;

using ProjectFluid.Util;
// ReSharper disable CheckNamespace

namespace ProjectFluid
{
    public class WeightSensorEntity : OrientedEntity
    {
        public const int DRAWORDER = 1099;
        public const float WEIGHT_SENSOR_RANGE = 1;
        private const float LAVA_STANDARD_VOLUME = 0.268F;
        /// <summary>
        /// The load at which the plate is fully pressed: 0.268 × LAVA_BASE_WEIGHT × 3.
        /// </summary>
        public static readonly float WEIGHT_SENSOR_ACTIVATION_WEIGHT = LAVA_STANDARD_VOLUME * GameConstants.LAVA_BASE_WEIGHT * 3F; //tradeoff between achievability of a level and difficulty
        /// <summary>
        /// Used as the base of 0.95 raised to the frame rate. At 60 fps about 4.6% of the remaining
        /// gap to Offset is closed per update.
        /// </summary>
        public const float WEIGHT_SENSOR_CONVERGE_SPEED = 0.95F;
        /// <summary>
        /// Offset at full load, so the plate sinks at most 0.1.
        /// </summary>
        public const float WEIGHT_SENSOR_OFFSET_SCALE = 0.1f;
        public const float WEIGHT_SENSOR_FAKE_DEPTH = 0.45f;
        /// <summary>
        /// Scaled by the entity scale when the gravy spot is registered.
        /// </summary>
        public const float FLUIDPOOL_SNAPIN_RANGE = 0.6f;

        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return true; } }
        protected override bool _causesCollisions { get { return true; } }

        /// <summary>
        /// Set once in the constructor. It does not follow DisplayOffset.
        /// </summary>
        protected BoundingBox boundingBox;
        public override BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        /// <summary>
        /// Adds half the box height to its center, which lands on the top face at _pos.Y. With
        /// scale 1 the box spans from 0.2 blocks below _pos up to _pos.
        /// </summary>
        public Vector3 CenterTop
        {
            get
            {
                return Center + new Vector3(0, ((boundingBox.Max.Y - boundingBox.Min.Y) * 0.5f), 0);
            }
        }
        public override Vector3 Center
        {
            get
            {
                BoundingBox temp = BoundingBox;
                return temp.Min + ((temp.Max - temp.Min) * 0.5f);
            }
        }

        /// <summary>
        /// Hides the base EntType with WeightSensor. This value is passed to the radius query and
        /// to the gravy spot, while _type reports None.
        /// </summary>
        new public readonly EntityType EntType = EntityType.WeightSensor;

        public readonly string TargetID;

        public override Matrix Transform
        {
            get
            {
                // Builds a scale matrix and adds the translation into row four, following XNA's
                // row-vector layout. The position is lowered by DisplayOffset so the model sinks.
                Matrix theReturn = Matrix.CreateScale(scale);
                Vector3 temp = Position + new Vector3(0, -DisplayOffset, 0);
                theReturn.M41 += temp.X;
                theReturn.M42 += temp.Y;
                theReturn.M43 += temp.Z;
                return theReturn;
            }
        }

        /// <summary>
        /// Center of the plate's top footprint: _pos plus (0.5, 0, 0.5) × Scale.
        /// </summary>
        public Vector3 TargetPos
        {
            get;
            private set;
        }

        /// <summary>
        /// Set true after the first lookup whether or not it succeeded. The lookup and any error
        /// log happen only once, and a failed lookup leaves Target null.
        /// </summary>
        public bool TargetResolved
        {
            get;
            private set;
        }
        public WeightTriggerEntity Target
        {
            get;
            private set;
        }

        /// <summary>
        /// The sink depth the current load asks for. DisplayOffset is the eased value actually
        /// drawn.
        /// </summary>
        public float Offset
        {
            get;
            private set;
        }

        public float DisplayOffset
        {
            get;
            private set;
        }

        /// <summary>
        /// Cleared and refilled every update. fakeDepthList, by contrast, persists across updates.
        /// </summary>
        private List<Entity> neighbours;
        protected List<FluidEntity> fakeDepthList;

        protected StaticBodyComp bodyComp;
        protected EffectMeshComp effectMesh;
        protected Texture2D borderColorMap;
        protected Texture2D borderNormalMap;
        protected string borderColorMapName;
        protected string borderNormalMapName;

        /// <summary>
        /// The previous update's summed load, used only to pick the up or down sound.
        /// </summary>
        private float lastTotal = 0f;

        /// <summary>
        /// The base constructor receives pos raised by one unit. The default effect is
        /// SolidBumpEffectReloaded when eSolid is null.
        /// </summary>
        public WeightSensorEntity(Vector3 pos, FluidScene scene, float _Scale = 1, string _TargetID = "", float DampingFactor = 0.0f, Effect eSolid = null)
            : base(pos + new Vector3(0, 1, 0), scene, eSolid ?? GameManager.EffectManager.Get("SolidBumpEffectReloaded"), 1f, null, -1, -1, null)
        {
            this.DrawOrder = DRAWORDER;

            borderColorMapName = "weightpad";
            borderNormalMapName = "weightpad_NM";

            PrefetchTextures();

            this.TargetID = _TargetID;

            this.effectMesh = new EffectMeshComp(this,
                "weightpad_sensor",
                 SMFlags.None,
                 EMFlags.None);

            this.ActiveRenderStages = SEModelEntity.STAGE_REGULAR | SEModelEntity.STAGE_ZPRE;

            this.Scale = _Scale;

            // Spans one block in X and Z from _pos and 0.2 blocks below it, all multiplied by
            // Scale.
            this.boundingBox = new BoundingBox(this._pos - new Vector3(0f, 0.2f, 0f) * (float)GameConstants.BlockSize * this.Scale,
                                               this._pos + new Vector3(1f, 0f, 1f) * (float)GameConstants.BlockSize * this.Scale);

            // Collision box of Scale × 0.175·Scale × Scale with zero offset. It is rebuilt on
            // RequestResetBody when the display offset moves.
            this.bodyComp = new StaticBodyComp(this, Vector3.Zero, new BoxShape(JitterConvert.Convert(new Vector3(this.Scale, 0.175f * this.Scale, this.Scale))), GameConstants.MATERIAL_BLOCK_SURFACE);

            // Registers a spot at the plate center with radius 0.6 × Scale. It carries the
            // DampingFactor given to the constructor.
            this.scene.GravySpotMgr.AddSpot(new GravySpot(this.Center, FLUIDPOOL_SNAPIN_RANGE * this.Scale, 0.0f, this.EntType, null, DampingFactor));

            this.TargetPos = this._pos + new Vector3(0.5f, 0f, 0.5f) * Scale;

            this.neighbours = new List<Entity>(16);
            this.fakeDepthList = new List<FluidEntity>(8);
        }

        #region EntityStates

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            effectMesh.Initialize();
        }

        protected void PrefetchTextures()
        {
            GameManager.TextureManager.GetSetTexture(ref this.borderColorMap, this.borderColorMapName);
            GameManager.TextureManager.GetSetTexture(ref this.borderNormalMap, this.borderNormalMapName);
        }

        public override void InitializePhysics()
        {
            base.InitializePhysics();
            bodyComp.PrePhysics(0);
        }

        #endregion

        #region Update

        public override void PrePhysics(float deltaSec)
        {
            base.PrePhysics(deltaSec);
            bodyComp.PrePhysics(deltaSec);
        }

        public override void UpdateVisualization(float deltaSecs)
        {
            effectMesh.Update(deltaSecs);

            bodyComp.Update(deltaSecs);
            base.UpdateVisualization(deltaSecs);

            this.neighbours.Clear();
            // Query radius of one Scale plus half a block around the top center.
            GameManager.Scene.GetDynamicEntitiesInRadius(this.neighbours, this.CenterTop, 1 * Scale + GameConstants.HalfBlockSize, this.EntType);

            // Lowered by DisplayOffset so the box test follows the sunken plate.
            Vector3 targetPos = this.TargetPos + new Vector3(0f, -DisplayOffset, 0f);

            int frameIndex = GameManager.FrameIndex;
            float total = 0;
            for (int i = 0; i < this.neighbours.Count; i++)
            {
                Entity e = this.neighbours[i];
                // Drops entities whose center lies outside the sphere. The i-- keeps the loop on
                // the element that shifted into slot i.
                if (Vector3.Distance(this.CenterTop, e.Center) > 1 * Scale + GameConstants.HalfBlockSize) //outside my weightsensor-sphere
                {
                    this.neighbours.RemoveAt(i);
                    i--;
                    continue;
                }

                // Dividing by Scale makes the test a cube of side Scale centered on the lowered
                // TargetPos.
                Vector3 offset = (e.Center - targetPos);
                Vector3 offsetByTarget = offset / this.Scale;
                if (Math.Abs(offsetByTarget.X) <= (0.5f) &&
                    Math.Abs(offsetByTarget.Y) <= (0.5f) &&
                    Math.Abs(offsetByTarget.Z) <= (0.5f))
                {

                    FluidEntity fE = e as FluidEntity;
                    if (fE != null)
                    {
                        // Fluid mass counts only when the fluid is close vertically. For a fluid
                        // of scale 0.2 the limit is 0.46. The fluid is still tracked below even
                        // when its mass is not counted.
                        if (Math.Abs(offset.Y) < (fE.Scale * 1.05f) + 0.25f)
                            total += fE.Mass;
                        
                        int len = this.fakeDepthList.Count;
                        // Linear search so each fluid appears at most once in fakeDepthList.
                        for (int k = 0; k < len; k++)
                        {
                            if (fakeDepthList[k] == fE)
                            {
                                fE = null;
                                break;
                            }
                        }
                        if (fE != null)
                            fakeDepthList.Add(fE);
                    }
                    else if (e as PlayerEntity != null)
                    {
                        // A player inside the box within 0.4 vertically adds a fixed 160 whatever
                        // its actual mass.
                        if (Math.Abs(offset.Y) < 0.4f)
                            total += 160f;
                    }
                }
            }

            
            float oldDisplayOffset = DisplayOffset;

            // Per-update factor 0.95^(1/dt). At dt = 1/60 it is about 0.046, and at 1/30 about
            // 0.215. A zero dt gives an infinite exponent, a factor of 0, and no movement.
            DisplayOffset += (Offset - DisplayOffset) * (float)Math.Pow(WEIGHT_SENSOR_CONVERGE_SPEED, Math.Abs(1.0 / deltaSecs));
            
            // Exact float comparison. The body is reset only on updates where the eased offset
            // actually changed.
            if (oldDisplayOffset!= DisplayOffset)
                bodyComp.RequestResetBody();

            // Changes over 500 play the first cue and over 100 the second; smaller changes are
            // silent. A drop from 700 to 150, for example, plays WeightSensorUp1.
            if (total < this.lastTotal)
            {
                if ((lastTotal - total) > 500f)
                {
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.WeightSensorUp1, this.Position, this.Forward, this.Up);
                }
                else if ((lastTotal - total) > 100f)
                {
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.WeightSensorUp2, this.Position, this.Forward, this.Up);
                }
            }
            else if (total > this.lastTotal)
            {
                if ((total - lastTotal) > 500f)
                {
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.WeightSensorDown1, this.Position, this.Forward, this.Up);
                }
                else if ((total - lastTotal) > 100f)
                {
                    GameManager.SoundManager.QuickStartGeneral3DCue(SoundManager.GeneralSound.WeightSensorDown2, this.Position, this.Forward, this.Up);
                }
            }

            this.lastTotal = total;

            // Normalized load capped at 1. For example, half the activation weight gives t = 0.5
            // and Offset 0.05.
            float t = Math.Min(total / WEIGHT_SENSOR_ACTIVATION_WEIGHT, 1f);
            this.Offset = t * WEIGHT_SENSOR_OFFSET_SCALE;

            // Shifts every fluid still in the sphere, including ones outside the box test that
            // were never added to fakeDepthList.
            for (int i = 0; i < neighbours.Count; i++)
            {
                FluidEntity fE = neighbours[i] as FluidEntity;
                if (fE != null)
                    fE.SetFakeYShift(-DisplayOffset);
            }
            int len2 = this.fakeDepthList.Count;
            for (int i = 0; i < len2; i++)
            {
                FluidEntity fE = fakeDepthList[i];
                // Resets and removes entries whose FakeYShiftAge is older than frameIndex - 1. At
                // frame 100, an age of 98 is cleared while 99 is kept.
                if (fE.FakeYShiftAge < frameIndex - 1)
                {
                    fE.SetFakeYShift(0f);
                    this.fakeDepthList.RemoveAt(i);
                    len2--;
                    i--;
                }
            }

            // Runs on the first update because the target may not exist yet at construction.
            if (!this.TargetResolved)
            {
                Entity e;
                if (scene.TryGetFirstEntityWithId(this.TargetID, out e))
                    this.Target = e as WeightTriggerEntity;
                else
                    GameManager.Logger.LogError("weightsensorentity", "update", "failed to resolve target ID: " + this.TargetID, 0);
                this.TargetResolved = true;
            }

            // The target gets the load every update, including 0 when the plate is empty.
            if (this.Target != null)
                this.Target.SetState(t);
        }

        #endregion

        #region Draw

        protected override Effect OnBeginDraw(int stage)
        {
            return OnBeginDraw(stage, false);
        }
        /// <summary>
        /// Returns null for the clipped stage. The regular stage builds the technique name from the
        /// quality level plus optional _Instanced and _TanIn suffixes, then binds both border
        /// textures.
        /// </summary>
        protected virtual Effect OnBeginDraw(int stage, bool instanced)
        {
            Effect eff = this.effect;

            if (stage == RenderStages.STAGE_CLIPPED)
            {
                return null;
            }
            else if (stage == RenderStages.STAGE_REGULAR)
            {
                string technique = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
                eff.CurrentTechnique = eff.Techniques[technique + (instanced ? "_Instanced" : "") + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];

                eff.Parameters["COLORTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref this.borderColorMap, this.borderColorMapName));
                eff.Parameters["NORMALSTEX"].SetValue(GameManager.TextureManager.GetSetTexture(ref this.borderNormalMap, this.borderNormalMapName));
            }
            else if (stage == RenderStages.STAGE_ZPRE)
            {
                eff.CurrentTechnique = eff.Techniques[instanced ? "Technique_ZPre_Instanced" : "Technique_ZPre"];
            }
            // Uses Transform, which already includes DisplayOffset, so every drawn stage shows the
            // sunken plate.
            EffectParameters.SetupStandardEffectParameters(eff, this.Transform);

            return eff;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            effectMesh.DrawGeometry(stage, pass);
        }

        protected override void OnEndDraw(int stage)
        {
            base.OnEndDraw(stage);
        }

        #endregion
    }
}
