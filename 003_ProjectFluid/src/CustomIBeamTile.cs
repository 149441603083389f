using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// I-beam whose direction is set in the editor instead of by the palette entry; it is saved
    /// under its own code and is never joined into a batch.
    /// </summary>
    public class CustomIBeamTile : IBeamTile
    {
        public override TileType Type => TileType.CustomIBeam;

        public CustomIBeamTile(uint x, uint y, uint z) : base(x, y, z)
        {
        }

        public CustomIBeamTile(StreamOperator stream, int streamVersion) : base(stream, streamVersion)
        {
        }
    }
}
