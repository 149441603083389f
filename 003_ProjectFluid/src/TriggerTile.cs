/*
 * Abstract base for trigger tiles that holds a scale, a rotation, the ID of the pipe to charge and
 * how many charged fluids are needed to fire. The loading constructor reads these after the
 * BlockTile fields and fills in defaults for values that older save versions lack. Save always
 * writes all four in the newest layout. Subclasses such as WeightTriggerTile supply Type and
 * CreateEntity and pass these values into their entity.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Base class for tiles containing <code>TriggerBlocks</code>
    /// </summary>
    public abstract class TriggerTile : BlockTile
    {
        /// <summary>
        /// Scaling
        /// </summary>
        [Category("TriggerTile")]
        [Description("Scaling")]
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        private float scale;

        [Category("TriggerTile")]
        [Description("Rotation")]
        public int Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        private int rotation;

        [Category("TriggerTile")]
        [Description("ID of the pipe to be charged when the triggers fires (empty string just takes the closest suitable pipe)")]
        public string TargetPipeID
        {
            get { return targetPipeID; }
            set { targetPipeID = value; }
        }
        private string targetPipeID;

        /// <summary>
        /// Both constructors default this to 3 when no value is given or stored.
        /// </summary>
        [Category("TriggerTile")]
        [Description("Number of fully charged fluids of the expected class (i.e. for temp triggers this would be full-size lava fluids) needed to trigger")]
        public int TargetFluidCount
        {
            get { return targetFluidCount; }
            set { targetFluidCount = value; }
        }
        private int targetFluidCount;
        /// <summary>
        /// Trigger Entities are not static
        /// </summary>
        public override bool IsStaticSolid { get { return false; } }
        /// <summary>
        /// Triggers are not intransparent
        /// </summary>
        public override bool IsIntransparent { get { return false; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        /// <param name="_Scale">Scaling</param>
        /// <param name="_Rotation">Rotation</param>
		public TriggerTile(uint x, uint y, uint z, float _Scale = 1, int _Rotation = 0)
			: base(x, y, z)
		{
            this.Scale = _Scale;
            this.Rotation = _Rotation;
            // Starts empty rather than null, so a new trigger targets the closest suitable pipe.
            this.targetPipeID = "";
            this.targetFluidCount = 3;
        }
        /// <summary>
        /// Loading constructor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="streamVersion">version of the save file</param>
        public TriggerTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
			// Scale is read unconditionally, straight after the base fields, in every save
			// version.
			Scale = stream.ReadSingle();
            // Version 21 and later stores the rotation. Version 20 holds an int in this slot that
            // is read and discarded so the following reads stay aligned, and Rotation becomes 0.
            // Below 20 nothing is stored here. Example: in a version 20 file the int is consumed
            // and Rotation ends up 0.
            if (streamVersion >= 21)
            {
                Rotation = stream.ReadInt32();
            }
            else if (streamVersion >= 20)
            {
                stream.ReadInt32();
                Rotation = 0;
            }
            else
            {
                Rotation = 0;
            }
            // Files before version 47 have no target ID, and the empty string gives the
            // closest-pipe behaviour.
            if (streamVersion >= 47)
            {
                this.targetPipeID = stream.ReadString();
            }
            else
            {
                this.targetPipeID = "";
            }

            // Files before version 49 fall back to 3, the same default as a newly placed trigger.
            if (streamVersion >= 49)
            {
                this.targetFluidCount = stream.ReadInt32();
            }
            else
            {
                this.targetFluidCount = 3;
            }
        }
        /// <summary>
        /// Saves the Tile to a binary file
        /// </summary>
        /// <param name="stream">stream</param>
        public override void Save (StreamOperator stream)
		{
			// Field order must match the newest branches of the loader. Tile.Clone reloads with
			// LevelSaveVersion 125, which is at least 49, so every field written here is read
			// back.
			base.Save (stream);
            stream.Write(Scale);
            stream.Write(Rotation);
            stream.Write(TargetPipeID);
            stream.Write(TargetFluidCount);
        }
    }
}
