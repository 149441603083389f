/*
 * Grows a refracting sphere linearly from scale 0 to its full scale and keeps it at the player's
 * weapon anchor point on every visual update. While not disabled, it lights the area with an
 * intensity proportional to its current size. IsHidden both removes its render stages and stops
 * Draw early. The mesh is loaded on the first draw and only its first mesh part is drawn.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// The charged shot bubble sitting at the gun's muzzle while the gravity gun is ready. It grows
    /// to its full scale within RemainingScaleTime seconds. The player entity updates and draws it
    /// itself; it is no entity of the scene.
    /// </summary>
    public class ShotStubEntity : OrientedEntity
    {
        public const float LIGHT_RANGE = 1.5f;
        public const float LIGHT_INTENSITY = 1.0f;

        private readonly PlayerEntity player;
        /// <summary>
        /// Final scale; it also gives the half-size of the bounding box.
        /// </summary>
        private readonly float fullScale;
        private readonly float scaleTime;
        private Model mesh;

        /// <summary> Seconds until the stub reaches its full scale </summary>
        public float RemainingScaleTime { get; set; }
        /// <summary> A disabled stub casts no light </summary>
        public bool Disabled { get; set; }
        /// <summary> A hidden stub is not drawn </summary>
        public bool IsHidden { get; set; }

        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        /// <summary>
        /// Built from the full scale rather than the current one, so the box covers the stub at
        /// every stage of its growth.
        /// </summary>
        public override BoundingBox BoundingBox { get { return new BoundingBox(Position - new Vector3(fullScale), Position + new Vector3(fullScale)); } }

        public ShotStubEntity(PlayerEntity player, FluidScene scene, float scale, float scaleTime)
            : base(player.currentWeaponAnchorPoint, scene, GameManager.EffectManager.Get("Shot"), 0f)
        {
            this.player = player;
            this.fullScale = scale;
            this.scaleTime = scaleTime;
            RemainingScaleTime = scaleTime;
            // Nothing is rendered until the first UpdateVisualization sets the render stages.
            ActiveRenderStages = 0;
        }

        public override void UpdateVisualization(float deltaSec)
        {
            // Clamped at 0, so the stub stays at full scale once grown; Abs keeps a negative delta
            // counting down.
            RemainingScaleTime = Math.Max(0f, RemainingScaleTime - Math.Abs(deltaSec));
            // With scaleTime 2 and 0.5 s remaining, the scale is fullScale × 0.75. A scaleTime of
            // 0 gives full scale at once and avoids dividing by zero.
            Scale = scaleTime > 0f ? fullScale * (1f - RemainingScaleTime / scaleTime) : fullScale;
            // Follows the weapon anchor point before the base update, which therefore sees the
            // current position.
            Position = player.currentWeaponAnchorPoint;
            ActiveRenderStages = IsHidden ? 0 : StandardRenderPipelineStages.ShadowRelevant8bit;
            base.UpdateVisualization(deltaSec);
        }

        public override void Draw(float deltaSec, int stage, List<Entity> ents, int whoami)
        {
            if (IsHidden) return;
            if (!Disabled)
            {
                // The light grows with the stub: at half size it shines at half of
                // LIGHT_INTENSITY. It reuses the shot fluid's attenuation and colour.
                GameManager.Renderer.Lighting.EffectLights.Set(this, LIGHT_RANGE, ShotFluidEntity.LIGHT_ATTENUATION, ShotFluidEntity.LIGHT_COLOR, LIGHT_INTENSITY * Scale / fullScale, true);
            }
            base.Draw(deltaSec, stage, ents, whoami);
        }

        protected override Effect OnBeginDraw(int stage)
        {
            if (mesh == null)
                mesh = GameManager.GameContentManager.Load<Model>("sphere2");
            effect.CurrentTechnique = effect.Techniques["TechniqueColorRefract"];
            // The refraction technique samples the scene from the renderer's "RefractionSource"
            // target.
            effect.Parameters["SCENETEX"].SetValue(GameManager.Renderer.SemanticTargetCache["RefractionSource"]);
            EffectParameters.SetupStandardEffectParameters(effect, Transform);
            return effect;
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            // Only the first part of the first mesh is drawn.
            ModelMeshPart part = mesh.Meshes[0].MeshParts[0];
            GraphicsDevice device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(part.VertexBuffer);
            device.Indices = part.IndexBuffer;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
            GameManager.Renderer.PushDrawCall();
        }
    }
}
