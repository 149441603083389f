/*
 * Maps tile type codes to display names and to new Tile objects, which are either read from a
 * level stream or built with default arguments at a grid position. CreateFromStream reads an int32
 * type code first and lets the chosen tile constructor read the rest of the record, so the stream
 * must sit at the start of a tile record. Some codes are converted on load: achievement triggers
 * become invisible triggers, magic tiles with deprecated fluid kinds become fluid throw tiles, and
 * half broken blocks in file version 76 are read as attraction tiles. Create builds default tiles,
 * with several directional or variant codes collapsing onto one tile class with different
 * arguments.
 */
using System;
using System.Linq;
using QUARAREN;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    /// <summary>
    /// A library/factory that allows easy finding/creating of Tile prefabs
    /// </summary>
    public static class TileLibrary
    {
        /// <summary>
        /// Returns a readable, human name for a given TileType
        /// </summary>
        /// <param name="type">The TileType to create a readable name for</param>
        /// <returns>A readble name</returns>
        public static string GetReadableTileName(TileType type)
        {
            // Several display names differ from the enum names, for example MovableBlock is shown
            // as a teleport block and EndOfLevel as a player death zone, so labels cannot be
            // derived from type names.
            switch (type)
            {
                case TileType.SolidBlock: { return "Solid Block"; }
                case TileType.AcceptShot: { return "Shot Accepting Block"; }
                case TileType.TransparentBlock: { return "Glass Block"; }
                case TileType.BouncyBlock: { return "Bouncy Block"; }
                case TileType.Acid: { return "Acid Sphere"; }
                case TileType.Lava: { return "Lava Sphere"; }
                case TileType.Stone: { return "Stone Sphere"; }
                // Water and Stone get their own labels here even though Create builds them with
                // the acid and lava tile classes.
                case TileType.Water: { return "Water Sphere"; }
                case TileType.IBeam_LeftRight: { return "I-Beam X Direction"; }
                case TileType.IBeam_UpDown: { return "I-Beam Y Direction"; }
                case TileType.IBeam_Forward: { return "I-Beam Z Direction"; }
                case TileType.CustomIBeam: { return "Customizable I-Beam"; }
                case TileType.ConductiveBlock: { return "Conductive Block"; }
                case TileType.InsulatedConductiveBlock: { return "Insulated Conductive Block"; }
                case TileType.CurrentSource: { return "Current Source"; }
                case TileType.CurrentPipe_LeftRight: { return "Power Line X Direction"; }
                case TileType.CurrentPipe_UpDown: { return "Power Line Y Direction"; }
                case TileType.CurrentPipe_Forward: { return "Power Line Z Direction"; }
                case TileType.AciditySensor: { return "Acidity Sensor"; }
                case TileType.AcidityTrigger: { return "Acidity Trigger+Display"; }
                case TileType.TemperatureSensor: { return "Temperature Sensor"; }
                case TileType.TemperatureTrigger: { return "Temperature Trigger+Display"; }
                case TileType.WeightSensor: { return "Weight Sensor"; }
                case TileType.WeightTrigger: { return "Weight Trigger+Display"; }
                // MovableBlock, Marker and MovableBlockTrigger are presented together as the
                // teleport block set.
                case TileType.MovableBlock: { return "Teleport Block"; }
                case TileType.Marker: { return "Teleport Block Target"; }
                case TileType.MovableBlockTrigger: { return "Teleport Block Controller"; }
                case TileType.FreeBlock: { return "Decorative Block (1 part)"; }
                case TileType.HalfBrokenBlock: { return "Decor. Block (4 parts)"; }
                case TileType.BrokenBlock: { return "Decor. Block (8 parts)"; }
                case TileType.BlockDispenser: { return "Decor. Block Spawner"; }
                case TileType.Player: { return "Player Spawn"; }
                case TileType.InfoBlock: { return "Info Block"; }
                case TileType.LevelUp: { return "Next Level"; }
                // EndOfLevel is labelled as a death zone, while LevelUp is the tile labelled as
                // the way to the next level.
                case TileType.EndOfLevel: { return "Player Death Zone"; }
                case TileType.InvisibleTrigger: { return "Invisible Trigger"; }
                case TileType.GraviTilt: { return "Gravity Tilter"; }
                case TileType.PlayerMagic: { return "Pink Orb"; }
                case TileType.Magic: { return "Construction Orb"; }
                case TileType.MagicSpawn: { return "Construction Orb Spawner"; }
                case TileType.MagicHangout: { return "Orb Waypoint"; }
                case TileType.MagicBuildBlock: { return "Construction Block Pickup"; }
                case TileType.MagicMarker: { return "Construction Block Target"; }
                case TileType.BuildblockKiller: { return "Construction Block Kill"; }
                case TileType.FluidThrowWater: { return "Water Throw Orb"; }
                case TileType.FluidThrowAcid: { return "Acid Throw Orb"; }
                case TileType.FluidThrowStone: { return "Stone Throw Orb"; }
                case TileType.FluidThrowLava: { return "Lava Throw Orb"; }
                case TileType.PointLight: { return "Point Light"; }
                case TileType.SpotLight: { return "Spot Light"; }
                case TileType.LightAnchor: { return "Spot Light Anchor"; }
                case TileType.BorderSteelBlock: { return "Steel Border Block"; }
                case TileType.Grass: { return "Grass"; }
                case TileType.GrassBurnable: { return "Burnable Grass"; }
                case TileType.Skybox: { return "Skybox"; }
                case TileType.Particle: { return "Particle Emitter"; }
                case TileType.IntroGiantBlock: { return "Giant Block Intro"; }
                case TileType.EndGiantBlock: { return "Giant Block End"; }
                case TileType.Graffiti: { return "Decal"; }
                case TileType.FogVolume: { return "Fog Volume"; }
                case TileType.Gate: { return "Gate Decoration"; }
                case TileType.FluidPool: { return "Sphere Pool"; }
                case TileType.Projector: { return "Projector"; }
                case TileType.EnergyField: { return "Energy Field"; }
                case TileType.FixedGraviSpot: { return "Fixed Gravity Bubble"; }
                case TileType.EntropySpot: { return "Sphere Chaos Spot"; }
                case TileType.Centering: { return "Sphere Centering Spot"; }
                // Any type without a case, such as Empty or End, falls back to the enum member's
                // own name, so a type missing here still gets a non-empty label.
                default: { return type.ToString(); }
            }
        }
        /// <summary>
        /// Creates a Tile from a stream.
        /// Used by the level-loading system.
        /// </summary>
        /// <param name="stream">The stream to load from</param>
        /// <param name="fileVersion">The file-version</param>
        /// <param name="changeStatisticsId">True to change the statistics id of a tile</param>
        /// <returns></returns>
        public static Tile CreateFromStream(StreamOperator stream, int fileVersion, bool changeStatisticsId)
        {
            // The type code is the first field of every tile record. The constructor picked below
            // reads the remaining fields and is handed fileVersion along with the stream.
            int id = stream.ReadInt32();
            // This converted value is used only in the exception message of the default case.
            TileType type = (TileType)id;
            switch ((TileType)id)
            {
                case TileType.Acid: { return new AcidFluidTile(stream, fileVersion); }
                case TileType.Empty: { return new EmptyTile(stream, fileVersion); }
                case TileType.End: { return new EndTile(stream, fileVersion); }
                case TileType.Lava: { return new LavaFluidTile(stream, fileVersion); }
                case TileType.Player: { return new PlayerTile(stream, fileVersion); }
                case TileType.SolidBlock: { return new SolidBlockTile(stream, fileVersion); }
                case TileType.TransparentBlock: { return new TransparentBlockTile(stream, fileVersion); }
                case TileType.PointLight: { return new PointLightTile(stream, fileVersion); }
                case TileType.SpotLight: { return new SpotLightTile(stream, fileVersion); }
                case TileType.WeaponSpawn: { return new WeaponSpawnTile(stream, fileVersion); }
                case TileType.LevelUp: { return new LevelUpTile(stream, fileVersion); }
                case TileType.TransparentDestructibleBlock: { return new TransparentDestructibleBlockTile(stream, fileVersion); }
                case TileType.AreaLight: { return new AreaLightTile(stream, fileVersion); }
                case TileType.Grass: { return new GrassTile(stream, fileVersion); }
                case TileType.ReflectionPlane: { return new ReflectionPlaneTile(stream, fileVersion); }
                case TileType.BorderSteelBlock: { return new BorderSteelBlockTile(stream, fileVersion); }
                case TileType.Skybox: { return new SkyboxTile(stream, fileVersion); }
                case TileType.EndOfLevel: { return new EndOfLevelTile(stream, fileVersion); }
                case TileType.EnergyField: { return new EnergyFieldTile(stream, fileVersion); }
                case TileType.Gate: { return new GateTile(stream, fileVersion); }
                case TileType.CurrentSource: { return new CurrentSourceTile(stream, fileVersion); }
                case TileType.ConductiveBlock: { return new ConductiveBlockTile(stream, fileVersion); }
                // Both conductive codes load through the same ConductiveBlockTile stream
                // constructor, whereas Create tells them apart with a boolean argument.
                case TileType.InsulatedConductiveBlock: { return new ConductiveBlockTile(stream, fileVersion); }
                case TileType.Marker: { return new MarkerTile(stream, fileVersion); }
                case TileType.MovableBlock: { return new MovableBlockTile(stream, fileVersion); }
                case TileType.MovableBlockTrigger: { return new MovableBlockTriggerTile(stream, fileVersion); }
                // Only the generic CurrentPipe code has a case here. The directional pipe codes
                // reach the default exception, while Create maps them onto this same class.
                case TileType.CurrentPipe: { return new CurrentPipeBlockTile(stream, fileVersion); }
                case TileType.AcidityTrigger: { return new AcidityTriggerTile(stream, fileVersion); }
                case TileType.AciditySensor: { return new AciditySensorTile(stream, fileVersion); }
                case TileType.EntropySpot: { return new EntropySpotTile(stream, fileVersion); }
                case TileType.TemperatureSensor: { return new TemperatureSensorTile(stream, fileVersion); }
                case TileType.TemperatureTrigger: { return new TemperatureTriggerTile(stream, fileVersion); }
                case TileType.WeightTrigger: { return new WeightTriggerTile(stream, fileVersion); }
                case TileType.WeightSensor: { return new WeightSensorTile(stream, fileVersion); }
                case TileType.LightAnchor: { return new LightAnchorTile(stream, fileVersion); }
                case TileType.Projector: { return new ProjectorTile(stream, fileVersion); }
                case TileType.InvisibleTrigger: { return new InvisibleTriggerTile(stream, fileVersion); }
                // The record is still read with AchievementTriggerTile so that the stream advances
                // past its full layout. The tile is then rebuilt as an InvisibleTriggerTile from
                // it, so callers never receive an AchievementTriggerTile from this method.
                case TileType.AchievementTrigger:
                    {
                        AchievementTriggerTile t = new AchievementTriggerTile(stream, fileVersion);
                        return new InvisibleTriggerTile(t);
                    }
                case TileType.BuildblockKiller: { return new BuildblockKillerTile(stream, fileVersion); }
                case TileType.FluidPool: { return new FluidPoolTile(stream, fileVersion); }
                case TileType.FixedGraviSpot: { return new FixedGraviSpotTile(stream, fileVersion); }
                case TileType.FogVolume: { return new FogVolumeTile(stream, fileVersion); }
                // As with pipes, only the generic IBeam code is loaded here, and the directional
                // I-beam codes have no case.
                case TileType.IBeam: { return new IBeamTile(stream, fileVersion); }
                case TileType.CustomIBeam: { return new CustomIBeamTile(stream, fileVersion); }
                case TileType.Magic:
                    {
                        // The full magic record is read first so the stream stays aligned, and
                        // only then is its fluid kind checked.
                        MagicTile tile = new MagicTile(stream, fileVersion);
                        switch (tile.MagicType)
                        {
#pragma warning disable 0612, 0618
                            // Each deprecated fluid kind becomes a FluidThrowTile at the same X, Y
                            // and Z with the matching throw type. Only position and fluid kind are
                            // carried over into the new tile.
                            case WorkerMagicEntity.MagicFluidType.Deprecated_Water: { return new FluidThrowTile(tile.X, tile.Y, tile.Z, FluidThrowEntity.FluidThrowType.Water); }
                            case WorkerMagicEntity.MagicFluidType.Deprecated_Acid: { return new FluidThrowTile(tile.X, tile.Y, tile.Z, FluidThrowEntity.FluidThrowType.Acid); }
                            case WorkerMagicEntity.MagicFluidType.Deprecated_Stone: { return new FluidThrowTile(tile.X, tile.Y, tile.Z, FluidThrowEntity.FluidThrowType.Stone); }
                            case WorkerMagicEntity.MagicFluidType.Deprecated_Lava: { return new FluidThrowTile(tile.X, tile.Y, tile.Z, FluidThrowEntity.FluidThrowType.Lava); }
                            // Magic tiles of any other kind, such as construction or player magic,
                            // are returned exactly as read.
                            default: { return tile; }
#pragma warning restore
                        }
                    }
                case TileType.MagicHangout: { return new MagicHangoutTile(stream, fileVersion); }
                case TileType.BrokenBlock: { return new BrokenBlockTile(stream, fileVersion); }
                case TileType.BlockDispenser: { return new BlockDispenserTile(stream, fileVersion); }
                case TileType.Particle: { return new ParticleTile(stream, fileVersion); }
                case TileType.GraviTilt: { return new GravityTiltTile(stream, fileVersion); }
                case TileType.MagicBuildBlock:
                    {
                        MagicBuildBlockTile tile = new MagicBuildBlockTile(stream, fileVersion);
                        // When changeStatisticsId is set, the tile gets a fresh id from the shared
                        // counter. With MaxLevelStatisticsID at 7, the tile receives 8 and the
                        // counter stays at 8. Otherwise the id is left as the constructor set it.
                        if (changeStatisticsId)
                        {
                            // Interlocked.Increment both bumps the shared counter and returns the
                            // new value in one atomic step, so two tiles loaded at the same moment
                            // cannot receive the same id.
                            tile.LevelStatisticsID = System.Threading.Interlocked.Increment(ref MagicBuildBlockTile.MaxLevelStatisticsID);
                        }
                        return tile;
                    }
                case TileType.Graffiti: { return new GraffitiTile(stream, fileVersion); }
                case TileType.BouncyBlock: { return new BouncyBlockTile(stream, fileVersion); }
                case TileType.HalfBrokenBlock:
                    {
                        // Only in file version 76 is this code read as an AttractionTile. Every
                        // other version, older or newer, reads a HalfBrokenBlockTile.
                        if (fileVersion == 76)
                        {
                            return new AttractionTile(stream, fileVersion);
                        }
                        else return new HalfBrokenBlockTile(stream, fileVersion);
                    }
                case TileType.FreeBlock: { return new FreeBlockTile(stream, fileVersion); }
                // Attraction records are also loaded under their own code in every version,
                // alongside the version 76 case above.
                case TileType.Attraction: { return new AttractionTile(stream, fileVersion); }
                case TileType.IntroGiantBlock: { return new IntroGiantBlockTile(stream, fileVersion); }
                case TileType.MagicSpawn: { return new MagicSpawnTile(stream, fileVersion); }
                case TileType.EndGiantBlock: { return new EndGiantBlockTile(stream, fileVersion); }
                case TileType.InfoBlock: { return new InfoBlockTile(stream, fileVersion); }
                case TileType.Centering: { return new CenteringTile(stream, fileVersion); }
                case TileType.FluidThrow:
                    {
                        FluidThrowTile tile = new FluidThrowTile(stream, fileVersion);
                        if (changeStatisticsId)
                        {
                            // Same fresh-id rule as for construction block pickups, but it uses
                            // FluidThrowTile's own counter, so the two kinds of tile are numbered
                            // independently.
                            tile.LevelStatisticsID = System.Threading.Interlocked.Increment(ref FluidThrowTile.MaxLevelStatisticsID);
                        }
                        return tile;
                    }
                // Any code without a case throws here, including Water, Stone, GrassBurnable and
                // the directional and per-fluid variants that only Create handles. A number
                // outside the enum prints as the plain number.
                default: { throw new Exception("Invalid tile-code: " + type.ToString()); }
            }
        }
        /// <summary>
        /// Creates a Tile with the provide type information
        /// </summary>
        /// <param name="type">The tile type</param>
        /// <param name="x">The x coordinate</param>
        /// <param name="y">The y coordinate</param>
        /// <param name="z">The z coordinate</param>
        /// <param name="textureIndex">The texture index (or surface type), for textured tiles</param>
        /// <returns>A new instance of the tile</returns>
        public static Tile Create(TileType type, uint x, uint y, uint z, int textureIndex = 0)
        {
            // Each case builds a tile with fixed defaults. The textureIndex argument is used only
            // by SolidBlock and AcceptShot; every other type ignores it.
            switch (type)
            {
                // Acid and Water share AcidFluidTile and differ only in the two float arguments, 1
                // and 1 against 0 and 0.
                case TileType.Acid: { return new AcidFluidTile(x, y, z, 1, 1); }
                case TileType.Water: { return new AcidFluidTile(x, y, z, 0.0f, 0.0f); }
                case TileType.Empty: { return new EmptyTile(x, y, z); }
                case TileType.End: { return new EndTile(x, y, z); }
                // Lava and Stone follow the same pattern with LavaFluidTile, 1 and 1 against 0 and
                // 0.
                case TileType.Lava: { return new LavaFluidTile(x, y, z, 1.0f, 1.0f); }
                case TileType.Stone: { return new LavaFluidTile(x, y, z, 0.0f, 0.0f); }
                // A new player spawn always faces PlayerEntity.StartDir.Forward.
                case TileType.Player: { return new PlayerTile(x,y,z, PlayerEntity.StartDir.Forward); }
                case TileType.SolidBlock: { return new SolidBlockTile(x, y, z, textureIndex, false); }
                case TileType.TransparentBlock: { return new TransparentBlockTile(x, y, z); }
                case TileType.SpotLight: { return new SpotLightTile(x, y, z); }
                case TileType.PointLight: { return new PointLightTile(x, y, z); }
                case TileType.WeaponSpawn: { return new WeaponSpawnTile(x, y, z); }
                case TileType.LevelUp: { return new LevelUpTile(x, y, z); }
                case TileType.TransparentDestructibleBlock: { return new TransparentDestructibleBlockTile(x, y, z, 1.0f); }
                case TileType.AreaLight: { return new AreaLightTile(x, y, z); }
                // The three grass codes share GrassTile and differ by two flags. GrassBurnable
                // sets only the first, GrassBurned sets only the second, and plain Grass sets
                // neither.
                case TileType.Grass: { return new GrassTile(x, y, z, false, false); }
                case TileType.GrassBurnable: { return new GrassTile(x, y, z, true, false); }
                case TileType.GrassBurned: { return new GrassTile(x, y, z, false, true); }
                case TileType.ReflectionPlane: { return new ReflectionPlaneTile(x, y, z); }
                case TileType.BorderSteelBlock: { return new BorderSteelBlockTile(x, y, z,1.0f); }
                case TileType.Skybox: { return new SkyboxTile(x, y, z, 0, 1.0f); }
                case TileType.EndOfLevel: { return new EndOfLevelTile(x,y,z); }
                case TileType.EnergyField: { return new EnergyFieldTile(x, y, z); }
                case TileType.Gate: { return new GateTile(x, y, z); }
                // CurrentSource, unlike the other electrical tiles here, is built with an integer
                // argument and a true flag; the meaning of these values lives in its constructor.
                case TileType.CurrentSource: { return new CurrentSourceTile(x, y, z, 1, true); }
                // The insulated variant differs from the plain conductive block only by this final
                // boolean.
                case TileType.ConductiveBlock: { return new ConductiveBlockTile(x, y, z, false); }
                case TileType.InsulatedConductiveBlock: { return new ConductiveBlockTile(x, y, z, true); }
                // The generic CurrentPipe code falls through to the forward case, so both codes
                // build identical forward pipes.
                case TileType.CurrentPipe:
                case TileType.CurrentPipe_Forward: { return new CurrentPipeBlockTile(x, y, z, 1.0f, Direction.FORWARD, false); }
                // The left-right and up-down pipes differ from the forward pipe only in the
                // Direction argument.
                case TileType.CurrentPipe_LeftRight: { return new CurrentPipeBlockTile(x, y, z, 1.0f, Direction.LEFT, false); }
                case TileType.CurrentPipe_UpDown: { return new CurrentPipeBlockTile(x, y, z, 1.0f, Direction.UP, false); }
                case TileType.Marker: { return new MarkerTile(x, y, z, false); }
                case TileType.MovableBlock: { return new MovableBlockTile(x, y, z); }
                case TileType.MovableBlockTrigger: { return new MovableBlockTriggerTile(x, y, z); }
                case TileType.AcidityTrigger: { return new AcidityTriggerTile(x, y, z, 1.0f, 0); }
                case TileType.AciditySensor: { return new AciditySensorTile(x, y, z); }
                case TileType.EntropySpot: { return new EntropySpotTile(x, y, z); }
                case TileType.TemperatureSensor: { return new TemperatureSensorTile(x, y, z); }
                case TileType.TemperatureTrigger: { return new TemperatureTriggerTile(x, y, z, 1.0f, 0); }
                case TileType.WeightTrigger: { return new WeightTriggerTile(x, y, z, 1.0f, 0); }
                case TileType.WeightSensor: { return new WeightSensorTile(x, y, z); }
                case TileType.LightAnchor: { return new LightAnchorTile(x, y, z,0.1f,0.2f,1.0f); }
                case TileType.Projector: { return new ProjectorTile(x, y, z); }
                case TileType.InvisibleTrigger: { return new InvisibleTriggerTile(x, y, z); }
                case TileType.BuildblockKiller: { return new BuildblockKillerTile(x, y, z); }
                case TileType.AchievementTrigger: { return new AchievementTriggerTile(x, y, z); }
                case TileType.FluidPool: { return new FluidPoolTile(x, y, z, 4.0f); }
                case TileType.FixedGraviSpot: { return new FixedGraviSpotTile(x, y, z, 4.0f); }
                case TileType.FogVolume: { return new FogVolumeTile(x, y, z); }
                // The generic IBeam code also falls through to the forward case, matching the
                // pattern used for pipes.
                case TileType.IBeam:
                case TileType.IBeam_Forward: { return new IBeamTile(x, y, z, Direction.FORWARD); }
                case TileType.IBeam_LeftRight: { return new IBeamTile(x, y, z, Direction.LEFT); }
                case TileType.IBeam_UpDown: { return new IBeamTile(x, y, z, Direction.UP); }
                case TileType.CustomIBeam: { return new CustomIBeamTile(x, y, z); }
                // Magic and PlayerMagic both build MagicTile but with different fluid types and a
                // final argument of 1 against 0. PlayerMagic's case sits at the end of the switch.
                case TileType.Magic: { return new MagicTile(x, y, z, WorkerMagicEntity.MagicFluidType.ConstructionMagic, 1); }
                case TileType.MagicSpawn: { return new MagicSpawnTile(x, y, z); }
                case TileType.MagicHangout: { return new MagicHangoutTile(x, y, z); }
                // MagicMarker reuses MarkerTile with its flag set to true, while the plain Marker
                // case passes false.
                case TileType.MagicMarker: { return new MarkerTile(x, y, z, true); }
                case TileType.BrokenBlock: { return new BrokenBlockTile(x, y, z, 0, false); }
                case TileType.BlockDispenser: { return new BlockDispenserTile(x, y, z, 0, false, 0.5f, 20); }
                case TileType.Particle: { return new ParticleTile(x, y, z); }
                case TileType.GraviTilt: { return new GravityTiltTile(x, y, z); }
                case TileType.MagicBuildBlock: { return new MagicBuildBlockTile(x, y, z); }
                case TileType.Graffiti: { return new GraffitiTile(x, y, z); }
                case TileType.BouncyBlock: { return new BouncyBlockTile(x, y, z); }
                case TileType.Attraction: { return new AttractionTile(x, y, z, 4.0f); }
                case TileType.HalfBrokenBlock: { return new HalfBrokenBlockTile(x, y, z, 0, false); }
                case TileType.FreeBlock: { return new FreeBlockTile(x, y, z, 0, false); }
                case TileType.IntroGiantBlock: { return new IntroGiantBlockTile(x, y, z); }
                case TileType.EndGiantBlock: { return new EndGiantBlockTile(x, y, z); }
                case TileType.InfoBlock: { return new InfoBlockTile(x, y, z); }
                case TileType.Centering: { return new CenteringTile(x, y, z); }
                // The four fluid throw codes map onto one FluidThrowTile class and differ only by
                // FluidThrowType. When loading, only the single FluidThrow code is read.
                case TileType.FluidThrowWater: { return new FluidThrowTile(x, y, z, FluidThrowEntity.FluidThrowType.Water); }
                case TileType.FluidThrowAcid: { return new FluidThrowTile(x, y, z, FluidThrowEntity.FluidThrowType.Acid); }
                case TileType.FluidThrowStone: { return new FluidThrowTile(x, y, z, FluidThrowEntity.FluidThrowType.Stone); }
                case TileType.FluidThrowLava: { return new FluidThrowTile(x, y, z, FluidThrowEntity.FluidThrowType.Lava); }
                // AcceptShot is a SolidBlockTile with its final flag set to true, and it takes the
                // same textureIndex as a plain solid block.
                case TileType.AcceptShot: { return new SolidBlockTile(x, y, z, textureIndex, true); }
                case TileType.PlayerMagic: { return new MagicTile(x, y, z, WorkerMagicEntity.MagicFluidType.PlayerMagic, 0); }
            }
            // Any type without a case ends up here. Debug builds fail the assertion, and every
            // build then returns null, so the caller receives null instead of an exception.
            Debug.Assert(false, "Invalid Tile-Code");
            return null;
        }
        /// <summary>
        /// Creates a Tile with the provided type information and quadrant attributes
        /// </summary>
        public static Tile Create(TileType type, uint x, uint y, uint z, QuadrantAttributes quadrantAttributes)
        {
            // Delegates to the coordinate-based Create with the default textureIndex of 0, so the
            // tile is built exactly as that overload builds it.
            return Create(type, x, y, z);
        }
    }
}
