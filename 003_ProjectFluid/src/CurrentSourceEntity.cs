/*
 * Builds a fixed, always-charged current source block that renders with a bump-mapped mesh, has a
 * static physics body and exposes a conductive point other current parts can connect to. The
 * constructor creates the mesh, textures, body and conductive components, but their Initialize
 * calls wait until InitializeEntity. After that, UpdateVisualization, PrePhysics and Draw forward
 * each frame to the same components. An optional looping transformer sound is started in the
 * constructor and released in DisposeEntity, both guarded by hasSound.
 */
namespace ProjectFluid
{
    using Jitter.Collision.Shapes;
    using Jitter.Dynamics;
    using Jitter.LinearMath;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ProjectFluid.Sounds;
    using ProjectFluid.Util;
    using System;
    using System.Collections.Generic;

    public class CurrentSourceEntity : OrientedEntity, ICurrentConnectionEnd
    {
        public const int DRAWORDER = 0x3e9;
        /// <summary>
        /// Fixed at construction from the already shifted position, so it does not follow later
        /// moves of the entity.
        /// </summary>
        private readonly BoundingBox boundingBox;
        private EffectMeshComp effectMesh;
        private Texture2D ColorMap;
        private Texture2D NormalMap;
        private StaticBodyComp bodyComp;
        private ConductiveComponent conductiveComp;
        private readonly bool hasSound;
        /// <summary>
        /// Null when hasSound is false, so every use must stay behind the hasSound check.
        /// </summary>
        private readonly SoundEmitter sound_Transformer;

        /// <summary>
        /// The base position is lowered by 0.2 times the scale, for example 0.4 units at scale 2,
        /// before any component is created.
        /// </summary>
        public CurrentSourceEntity(Vector3 pos, FluidScene scene, float _Scale, bool _hasSound) : base(pos + new Vector3(0f, -0.2f, 0f) * _Scale, scene, GameManager.EffectManager.Get("SolidBumpEffectReloaded"), 1f, null, -1, -1, null)
        {
            base.Scale = _Scale;
            this.hasSound = _hasSound;
            // The box is a cube of side Scale that starts at the entity's corner position, not at
            // its centre.
            this.boundingBox = new BoundingBox(this._pos, this._pos + (new Vector3(1f, 1f, 1f) * base.Scale));
            base.ActiveRenderStages = Renderer.RS_NORMAL;
            this.effectMesh = new EffectMeshComp(this, "current_source", 0, 0);
            this.ColorMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("current_source_tex", null);
            this.NormalMap = GameManager.TextureManager.LoadNoAsync<Texture2D>("current_source_tex_NM", null);
            // The box shape gets the full Scale on each axis.
            this.bodyComp = new StaticBodyComp(this, Vector3.Zero, new BoxShape(JitterConvert.Convert(new Vector3(base.Scale, base.Scale, base.Scale))), GameConstants.MATERIAL_BLOCK_SURFACE);
            // The charge point sits 0.9 × Scale above the entity position, for example 1.8 units
            // at scale 2.
            this.conductiveComp = new ConductiveComponent(this, new JVector(0f, 0.9f, 0f) * base.Scale, GameConstants.CONDUCTIVE_SOURCE_CHARGE_DIST, true);
            if (this.hasSound)
            {
                this.sound_Transformer = GameManager.SoundManager.CreateGeneralSound(SoundManager.GeneralSound.ElectTransformer, base.Position, base.Forward, base.Up, false);
                GameManager.SoundManager.AddSound(this.sound_Transformer);
                this.sound_Transformer.Start();
            }
        }

        public override void DisposeEntity()
        {
            // The same flag as in the constructor guards this call, because without sound the
            // emitter was never created.
            if (this.hasSound)
            {
                this.sound_Transformer.Dispose();
            }
            // The sound is released before the base teardown.
            base.DisposeEntity();
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            base.Draw(deltaSec, stage, ents, whoami);
            // The conductive component draws after the base entity pass.
            this.conductiveComp.Draw(deltaSec);
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            this.effectMesh.DrawGeometry(stage, pass);
        }

        public override ConductiveComponent GetConductiveComp() => 
            this.conductiveComp;

        public override void InitializeEntity()
        {
            // Base setup runs before the components initialise, and the components then follow in
            // the same order as in UpdateVisualization.
            base.InitializeEntity();
            this.effectMesh.Initialize();
            this.conductiveComp.Initialize();
            this.bodyComp.Initialize();
        }

        protected override Effect OnBeginDraw(int stage)
        {
            Effect effect = base.effect;
            // Returning null keeps this entity out of the depth pre-pass.
            if (stage == Renderer.RS_ZPRE)
            {
                return null;
            }
            if (stage == Renderer.RS_NORMAL)
            {
                string str = BlockTextureLibrary.BlockTechniques[GameManager.GameGraphics.BlockQualityLevel];
                // The technique name comes from the block quality level, with "_TanIn" added when
                // vertex buffers carry tangents, so the effect must define both forms for every
                // level.
                effect.CurrentTechnique = effect.Techniques[str + (GameManager.SystemSettings.IncludeTangentsInVB ? "_TanIn" : "")];
                effect.Parameters["COLORTEX"].SetValue(this.ColorMap);
                effect.Parameters["NORMALSTEX"].SetValue(this.NormalMap);
                EffectParameters.SetupStandardEffectParameters(effect, this.Transform);
                return effect;
            }
            // Any other active stage uses the effect unchanged, with only the standard world
            // parameters set.
            EffectParameters.SetupStandardEffectParameters(effect, this.Transform);
            return effect;
        }

        public override void PrePhysics(float deltaSec)
        {
            this.bodyComp.PrePhysics(deltaSec);
        }

        public override void UpdateVisualization(float deltaSec)
        {
            base.UpdateVisualization(deltaSec);
            this.effectMesh.Update(deltaSec);
            this.conductiveComp.Update(deltaSec);
            this.bodyComp.Update(deltaSec);
        }

        protected override EntityType _type =>
            ((EntityType)81920UL);

        protected override bool _needUpdate =>
            true;

        protected override bool _isStatic =>
            false;

        protected override bool _causesCollisions =>
            false;

        protected override bool _isCollidableBodyParent =>
            false;

        /// <summary>
        /// Always true, so connected parts always see this end as charged.
        /// </summary>
        public bool IsCharged =>
            true;

        public override RigidBody Body =>
            this.bodyComp.Body;

        public override BoundingBox BoundingBox =>
            this.boundingBox;

        /// <summary>
        /// Half the Scale along each axis from Position, which matches the middle of the
        /// cube-shaped bounding box.
        /// </summary>
        public override Vector3 Center =>
            (this.Position + (new Vector3(0.5f, 0.5f, 0.5f) * base.Scale));

        /// <summary>
        /// Converts the conductive component's physics-space position to an XNA vector each time it
        /// is read.
        /// </summary>
        public Vector3 ChargeCenter =>
            JitterConvert.Convert(this.conductiveComp.WorldPosition);
    }
}
