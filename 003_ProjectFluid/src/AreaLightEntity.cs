using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// Area light: a point light whose light field is emitted to the side of Direction.
    /// </summary>
    public class AreaLightEntity : PointLightEntity
    {
        /// <summary>
        /// Direction the lit side faces (normalized)
        /// </summary>
        public readonly Vector3 Direction;

        public override Vector3 Forward
        {
            get { return Direction; }
        }

        public AreaLightEntity(Vector3 _Position, FluidScene scene, string ID,
            Vector3 _Color,
            float _Intensity,
            ShadingMode _ShadingMode,
            float _SpecularIntensity,
            Vector3 _LocalPos,
            Vector3 _Attenuation,
            float _Range,
            Vector3 _Direction,
            int _ShadowLevel,
            bool _DrawLightShafts,
            float _ShaftIntensity)
            : base(_Position, scene, ID, _Color, _Intensity, _ShadingMode, _SpecularIntensity, _LocalPos, _Attenuation, _Range,
            _ShadowLevel, _DrawLightShafts, _ShaftIntensity)
        {
            Direction = _Direction;
            Direction.Normalize();
        }
    }
}
