/*
 * Describes a tile that is neither solid nor opaque and keeps the four settings of an entropy
 * spot, shown in the editor's property grid under one category. A new tile starts from fixed
 * defaults, a loaded one reads the settings right after the base fields, and Save writes them in
 * that same order. When the scene is built, CreateEntity turns the tile into exactly one
 * EntropySpotEntity carrying these values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARAREN;

namespace ProjectFluid
{
    /// <summary>
    /// Tile of a spot that randomly pushes entities around it.
    /// </summary>
    public class EntropySpotTile : Tile
    {
        public override bool IsStaticSolid { get { return false; } }
        public override bool IsIntransparent { get { return false; } }
        public override TileType Type { get { return TileType.EntropySpot; } }

        [Category("EntropySpotTile")]
        [Description("Probability per second of a push")]
        public float Probability { get; set; }

        [Category("EntropySpotTile")]
        [Description("Radius of the spot")]
        public float Radius { get; set; }

        [Category("EntropySpotTile")]
        [Description("Force of a push")]
        public float Force { get; set; }

        [Category("EntropySpotTile")]
        [Description("Push only within the XZ plane")]
        public bool PlaneOnly { get; set; }

        public EntropySpotTile(uint x, uint y, uint z)
            : base(x, y, z)
        {
            // Defaults: half a push per second within four units, force 1, pushes in every
            // direction.
            Probability = 0.5f;
            Radius = 4f;
            Force = 1f;
            PlaneOnly = false;
        }

        public EntropySpotTile(StreamOperator stream, int streamVersion)
            : base(stream, streamVersion)
        {
            // Reads three floats then one bool, the exact order Save writes them; changing one
            // order without the other puts values into the wrong properties.
            Probability = stream.ReadSingle();
            Radius = stream.ReadSingle();
            Force = stream.ReadSingle();
            PlaneOnly = stream.ReadBoolean();
        }

        public override void Save(StreamOperator stream)
        {
            base.Save(stream);
            stream.Write(Probability);
            stream.Write(Radius);
            stream.Write(Force);
            stream.Write(PlaneOnly);
        }

        public override List<Entity> CreateEntity(FluidScene scene)
        {
            return new List<Entity>(new Entity[] { new EntropySpotEntity(Position, scene, Probability, Radius, Force, PlaneOnly) });
        }
    }
}
