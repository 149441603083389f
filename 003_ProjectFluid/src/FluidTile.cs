/*
 * Level tile that stores size, count and start-state settings for a fluid and turns them into one
 * or more fluid entities when the scene is built. The stream constructor reads several older
 * layouts chosen by version, while Save always writes the newest one, so both must list fields in
 * the same order. CreateEntity places the entities inside the block and passes each a strength
 * from the minValue to maxValue range. Subclasses choose the concrete entity type through
 * CreateFluidEntity.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
   public abstract class FluidTile : Tile
    {
       protected float _minSize;
       protected float _maxSize;
       protected int _count;
       
       public abstract float maxValue
       { get; }

       public abstract float minValue
       { get; }

       protected bool _startFrozen;

       /// <summary>
       /// Defaults for a newly placed tile: one entity of size 0.4, with effect light batching on.
       /// </summary>
       public FluidTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            this._minSize = 0.4f;
            this._maxSize = 0.4f;

            this._count = 1;

            this.DoNotBatchEffectLight = false;
        }

        public FluidTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Before version 9 no sizes or count were stored, so fixed values are used. The two
            // stored floats are read only to move past them in the stream.
            if (streamVersion < 9)//changelog2: mass and size have different random-ranges
            {
                this._count = 4;//std value

                this._minSize = 0.45f;
                this._maxSize = 0.45f;

                float _minMass = stream.ReadSingle();
                float _maxMass = stream.ReadSingle();
            }
            else
            {
                this._minSize = stream.ReadSingle();
                this._maxSize = stream.ReadSingle();
                this._count = stream.ReadInt32();

                // Version 10 files override the stored values with one entity of size 0.9, which
                // CreateEntity later clamps to 0.47.
                if(streamVersion == 10)
                {
                    this._minSize = this._maxSize = 0.9f;
                    this._count = 1;
                }
            }

            // For versions before 51, DoNotBatchEffectLight stays false; for versions before 55,
            // _startFrozen does too.
            if(streamVersion >= 51)
            {
                DoNotBatchEffectLight = stream.ReadBoolean();
            }

            if (streamVersion >= 55)
            {
                _startFrozen = stream.ReadBoolean();
            }
        }

        #region IPropertyEditor members
        [Category("FluidTile")]
        [Description("Disable effect light batching for this fluid. Default is on, but since it may cause unwanted behaviour it can be disabled manually")]
        public bool DoNotBatchEffectLight { get; set; }

        [Category("FluidTile")]
        [Description("Freeze fluid-body when starting")]
        public bool StartFrozen {
            get { return _startFrozen; }
            set { _startFrozen = value; }
        }
        #endregion

        /// <summary>
        /// Writes the fields read for version 55 and later, in the same order the stream
        /// constructor reads them.
        /// </summary>
        public override void Save(StreamOperator stream)
        {
            base.Save(stream);

            stream.Write(this._minSize);
            stream.Write(this._maxSize);
            stream.Write(this._count);
            stream.Write(DoNotBatchEffectLight);
            stream.Write(this._startFrozen);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            List<Entity> listed = new List<Entity>();

            float halfSize = GameConstants.BlockSize / 2f;
            // Offset by half a block on each axis to reach the block's center.
            Vector3 posi = this.Position + new Vector3(halfSize, halfSize, halfSize);//always full coord

            if (_count == 0)
            {
                return listed;
            }
            else if (_count == 1)
            {
                // Clamped to [0.1, 0.47] and placed so its center sits size above the block's
                // bottom face. For example, a stored 0.9 becomes 0.47. The single entity gets the
                // full maxValue strength.
                float size = MathHelper.Max(0.1f, MathHelper.Min(0.47f, this._maxSize));

                listed.Add(this.CreateFluidEntity(
                    new Vector3(posi.X, posi.Y - GameConstants.HalfBlockSize + size, posi.Z), size,
                    scene, maxValue,
                    DoNotBatchEffectLight));

                return listed;
            }
            else
            {
                // With several entities the upper clamp drops to 0.245, and the lower bound stays
                // 0.1.
                float ma_size = MathHelper.Max(0.1f, MathHelper.Min(0.245f, this._maxSize));
                float mi_size = MathHelper.Max(0.1f, MathHelper.Min(ma_size, this._maxSize));

                float size = ma_size;

                float sizePer = (ma_size - mi_size) / _count;

                float mass = minValue;
                // Strength rises from minValue in equal steps, so maxValue itself is never
                // reached. For example, count 4 with range 0 to 1 gives 0, 0.25, 0.5 and 0.75.
                float massPer = (maxValue - minValue) / _count;

                int iCount = 0;
                // Visits the eight corners of a cube around the center, each a quarter block out
                // per axis, with x changing fastest, then y, then z. Counts above 8 still yield 8
                // entities.
                for (int z = -1; z <= 1; z +=2)
                {
                    for (int y = -1; y <= 1; y+=2)
                    {
                        for (int x = -1; x <= 1; x+=2,iCount++)
                        {
                            // iCount equals the number of entities created so far, because the
                            // inner loop header increments it.
                            if(iCount == this._count)
                            {
                                return listed;
                            }

                            Vector3 off = posi + new Vector3(x,y,z) * GameConstants.BlockSize /4f;
                            
                            listed.Add(this.CreateFluidEntity(off, size, scene, mass, DoNotBatchEffectLight));
                            
                            size -= (sizePer);
                            mass += (massPer);
                        }
                    }
                }

                return listed;
            }
        }

        public abstract Entity CreateFluidEntity(Vector3 pos, float scale, FluidScene scene, float strength, bool DoNotBatchEffectLight);
    }
}
