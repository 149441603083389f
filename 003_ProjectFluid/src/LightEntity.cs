/*
 * Holds the settings every scene light shares: color, intensity, specular strength, shading mode,
 * shadow level and light-shaft options. The constructor sets them all and adjusts a few, and the
 * readonly ones cannot change after that. The entity takes part in the scene as static and
 * non-colliding, and it starts out drawn only in the deferred lighting stage. Whether it casts
 * shadows is worked out on each query against the current global shadow quality, so changing that
 * setting takes effect without rebuilding the light.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Base abstract class for LightEntities. Apparently there's not much commonality between even LightEntity implementations but the light type while not giving all kinds of LightEntities a Position property.
    /// </summary>
    public abstract class LightEntity : Entity
    {
        /// <summary>
        /// Base-2 logarithm of the shadow map edge size, clamped to 0..13 by the constructor.
        /// </summary>
        public readonly int ShadowMapResLog2;
        public const int LIGHT_DEFAULT_SHADOWMAP_RES = 9;

        /// <summary>
        /// Common properties
        /// </summary>
        protected Vector3 pos;
        public bool UnaffectedByLightScale;
        public Vector3 Color;
        public float Intensity;
        public float SpecularIntensity;
        public readonly ShadingMode ShadingMode;
        public readonly int ShadowLevel;
        public readonly bool NoDynamicShadows;
        public readonly bool DrawLightShafts;
        public float ShaftIntensity;

        #region Overrides

        protected override bool _isStatic
        {
            get { return true; }
        }

        protected override bool _causesCollisions
        {
            get { return false; }
        }

        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }

        public override Vector3 Position
        {
            get { return pos; }
            protected set { pos = value; }
        }

        #endregion

        public bool IsShadowCaster
        {
            // A higher ShadowLevel lets the light cast at lower quality settings. For example, at
            // quality 3 a ShadowLevel of 3 gives 3 > 2, which casts, while a ShadowLevel of 2
            // gives 3 > 3, which does not.
            get { return GameManager.GameGraphics.ShadowQualityLevel > (5 - ShadowLevel); }
        }


        public bool IsDynamicShadowCaster
        {
            get { return IsShadowCaster && !NoDynamicShadows; }
        }


        public LightEntity(Vector3 _Position, FluidScene scene, string ID,
            Vector3 _Color,
            float _Intensity,
            ShadingMode _ShadingMode,
            float _SpecularIntensity,
            int _ShadowLevel,
            bool _DrawLightShafts,
            float _ShaftIntensity,
            int ShadowMapResBias,
            bool _NoDynamicShadows)
            : base(scene, _Position, -1, null)
        {
            // Subclasses OR further stages into this mask after the base constructor runs.
            ActiveRenderStages = DrawStage.LightingDeferred;

            NoDynamicShadows = _NoDynamicShadows;
            // For example, a bias of 2 gives 9 + 2 = 11, so the map is 2048 texels wide. A bias of
            // -12 clamps to 0.
            ShadowMapResLog2 = Math.Max(Math.Min(LightEntity.LIGHT_DEFAULT_SHADOWMAP_RES + ShadowMapResBias, 13), 0); // between 0 and 8192

            // A null or empty ID leaves the light unregistered for lookup by ID.
            if (ID != null && ID != "")
            {
                scene.RegisterEntityWithId(ID, this);
            }

            //Creating the properties

            Position = _Position;

            Color = _Color;
            Intensity = _Intensity;

            ShadingMode = _ShadingMode;
            SpecularIntensity = _SpecularIntensity;

            ShadowLevel = _ShadowLevel;

            DrawLightShafts = _DrawLightShafts;
            ShaftIntensity = _ShaftIntensity;
            // This scaling happens only at construction, so a later change of quality level does
            // not rescale the shaft intensity.
            if(GameManager.PcQualityLevel == 1)
            {
                ShaftIntensity *= 0.35f; // Compensate for no HDR
            }

            // A zero specular term with Phong is turned into Gouraud. ShadingMode is readonly, so
            // this is its final value.
            if (SpecularIntensity == 0 && ShadingMode == ProjectFluid.ShadingMode.Phong)
            {
                ShadingMode = ProjectFluid.ShadingMode.Gouraud;
            }
        }
    }
}
