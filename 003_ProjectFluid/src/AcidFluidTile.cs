/*
 * Places a spawner for acid fluid in the level and holds the range of acidness its fluids get. The
 * range is saved after the base tile fields and reported to the base class through minValue and
 * maxValue. Each CreateFluidEntity call builds one acid fluid entity with the acidness it is
 * passed.
 */
using System;
using QUARAREN;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace ProjectFluid
{
    /// <summary>
    /// Acid fluid spawner tile, the acid counterpart of LavaFluidTile (water is acid with zero
    /// acidness).
    /// </summary>
    public class AcidFluidTile : FluidTile
    {
        private float _minAcidness;
        private float _maxAcidness;

        #region === Basic Props ===

        public override bool IsStaticSolid { get { return false; } }

        public override bool IsIntransparent { get { return false; } }

        public override TileType Type
        {
            get { return TileType.Acid; }
        }

        #endregion

        #region === Properties ===

        [Category("AcidFluidTile-Acidness"), Description("Minimum acidness of the generated Acid-Fluids")]
        public float MinAcidness
        {
            get { return _minAcidness; }
            // Clamped to 0 up to MaxAcidness, so a minimum above the maximum stops at the maximum:
            // with a maximum of 0.5, setting 0.8 stores 0.5.
            set { _minAcidness = Math.Max(0.0f, Math.Min(value, _maxAcidness)); }
        }

        [Category("AcidFluidTile-Acidness"), Description("Maximum acidness of the generated Acid-Fluids")]
        public float MaxAcidness
        {
            get { return _maxAcidness; }
            // Clamped to MinAcidness up to 1: with a minimum of 0.3, setting 0.1 stores 0.3 and
            // setting 2 stores 1.
            set { _maxAcidness = Math.Max(_minAcidness, Math.Min(value, 1.0f)); }
        }

        #endregion

        public AcidFluidTile(uint x, uint y, uint z, float minAcidness, float maxAcidness)
            : base(x, y, z)
        {
            // Both bounds are stored directly rather than through the setters, because each
            // setter's clamp depends on the other bound's current value.
            _minAcidness = minAcidness;
            _maxAcidness = maxAcidness;
        }

        public AcidFluidTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Read after the base fields, in the order Save writes them.
            _minAcidness = stream.ReadSingle();
            _maxAcidness = stream.ReadSingle();
        }

        #region === Serialization ===

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(_minAcidness);
            stream.Write(_maxAcidness);
        }

        #endregion

        public override float maxValue
        {
            get { return MaxAcidness; }
        }

        public override float minValue
        {
            get { return MinAcidness; }
        }

        public override Entity CreateFluidEntity(Vector3 pos, float scale, FluidScene scene, float acid, bool DoNotBatchEffectLight)
        {
            // An empty or null ID is passed as null. The acidness comes from the caller, not from
            // this tile's range.
            return new AcidFluidEntity(pos, scene, scale,
            StartFrozen, acid, DoNotBatchEffectLight, false, false,
            string.IsNullOrEmpty(ID) ? null : ID);
        }
    }
}
