/*
 * Describes a lava fluid tile: it reports fixed tile flags, clamps the size, count and heat
 * settings exposed through property-grid attributes, and saves its heat range after the base
 * fields. The heat range is exposed again through minValue and maxValue. CreateFluidEntity turns
 * the tile into a LavaFluidEntity and passes the tile's ID only when it is non-empty.
 */
using System;
using System.Linq;
using QUARAREN;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace ProjectFluid
{
    public class LavaFluidTile : FluidTile
    {
        private float _minHeat;
        private float _maxHeat;

        #region === Basic Props ===

        public override bool IsStaticSolid { get { return false; } }

        public override bool IsIntransparent { get { return false; } }

        public override TileType Type
        {
            get { return TileType.Lava; }
        }

        #endregion

        #region === Properties ===

        [Category("LavaFluidTile"), Description("Minimum Size of the generated Lava-Fluids. Must be at least 0.20 and at most MaxSize")]
        public float MinSize
        {
            get { return _minSize; }
            set
            {
                // With more than one fluid, any request above 0.245 is first cut to 0.245. The
                // bounds 0.20 and MaxSize are then applied, the lower one first. Example: Count 3,
                // MaxSize 0.22 and value 0.3 give 0.245, then 0.22.
                if (_count > 1 && value > 0.245f) value = 0.245f;
                if (value < 0.20f) _minSize = 0.20f;
                else if (value > _maxSize) _minSize = _maxSize;
                else
                    _minSize = value;
            }
        }

        [Category("LavaFluidTile"), Description("Maximum Size of the generated Lava-Fluids. Must be at least MinSize and at most 0.49")]
        public float MaxSize
        {
            get { return _maxSize; }
            set
            {
                // The same 0.245 cut applies for several fluids, then the 0.49 cap and the MinSize
                // floor. Example: Count 1, MinSize 0.3 and value 0.25 store 0.3.
                if (_count > 1 && value > 0.245f) value = 0.245f;
                if (value > 0.49f) _maxSize = 0.49f;
                else if (value < _minSize) _maxSize = _minSize;
                else
                    _maxSize = value;
            }
        }

        [Category("LavaFluidTile-Heat"), Description("Minimum heat of the generated Lava-Fluids")]
        public float MinHeat
        {
            get
            {
                return _minHeat;
            }
            set
            {
                // Clamped to [0, current MaxHeat]. When raising the whole range, set MaxHeat
                // before MinHeat; otherwise the new minimum is cut to the old maximum.
                _minHeat = Math.Max(0.0f, Math.Min(value, _maxHeat));
            }
        }

        [Category("LavaFluidTile-Heat"), Description("Maximum heat of the generated Lava-Fluids")]
        public float MaxHeat
        {
            get
            {
                return _maxHeat;
            }
            set
            {
                // Clamped to [MinHeat, 1]. Example: with MinHeat 0.3, a value of 0.1 stores 0.3
                // and a value of 1.5 stores 1.0.
                _maxHeat = Math.Max(_minHeat, Math.Min(value, 1.0f));
            }
        }

        [Category("LavaFluidTile"), Description("Number of Lava-Fluids to spawn in [1-8]")]
        public int Count
        {
            get { return _count; }
            set
            {
                if (value < 1) value = 1;
                if (value > 8) value = 8;
                // Several fluids force both existing sizes down to at most 0.245, matching the cut
                // that the MinSize and MaxSize setters apply.
                if (value > 1 && _minSize > 0.245f) _minSize = 0.245f;
                if (value > 1 && _maxSize > 0.245f) _maxSize = 0.245f;
                _count = value;
            }
        }

        #endregion

        public LavaFluidTile(uint x, uint y, uint z, float minHeat, float maxHeat)
            : base(x, y, z)
        {
            // Heat bounds are stored as given here, without the clamping that the MinHeat and
            // MaxHeat setters apply.
            _minHeat = minHeat;
            _maxHeat = maxHeat;
        }


        public LavaFluidTile(StreamOperator stream, int streamVersion)
            :
            base(stream, streamVersion)
        {
            // Read right after the base fields, in the order Save writes them; no stream version
            // check guards these two values.
            _minHeat = stream.ReadSingle();
            _maxHeat = stream.ReadSingle();
        }

        #region === Serialization ===

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(_minHeat);
            stream.Write(_maxHeat);
        }

        #endregion



        public override float maxValue
        {
            get { return MaxHeat; }
        }

        public override float minValue
        {
            get { return MinHeat; }
        }

        public override Entity CreateFluidEntity(Microsoft.Xna.Framework.Vector3 pos, float scale, FluidScene scene, float lava, bool DoNotBatchEffectLight)
        {
            return new LavaFluidEntity(pos, scene, scale,
            StartFrozen, lava, DoNotBatchEffectLight, false, false, 
            string.IsNullOrEmpty(ID) ? null : ID);
        }
    }
}
