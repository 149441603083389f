/*
 * Checks that tiles survive a save and load through the level stream format, and that a level
 * written to disk is read as expected by the running game or by the level pack manager. Every test
 * calls GameRun.Start first. The Bytes helper gives a tile's saved form, so a written tile and its
 * read-back copy can be compared byte for byte. Two tests write 3.level into the pack folder with
 * GameRun.WriteLevel and delete it in a finally block, so a failing assertion does not leave that
 * file behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectFluid.Statistics;
using QUARAREN;
using Xunit;

namespace ProjectFluid.Tests.Game
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which keeps the two tests that
    /// share 3.level and the static GameManager state from overlapping.
    /// </summary>
    [Collection("Game")]
    public class TileStreamTests
    {
        /// <summary>
        /// Saves the tile into a fresh MemoryStream and returns everything written, which is one
        /// tile's complete saved form.
        /// </summary>
        private static byte[] Bytes(Tile t)
        {
            MemoryStream ms = new MemoryStream();
            t.Save(new StreamOperator(ms, true, null));
            return ms.ToArray();
        }

        /// <summary>
        /// Every tile the editor can place is written one after another into one level stream, the
        /// way a level holds its tiles, and read back by TileLibrary: the same tiles come back, in
        /// order, each one saving the same bytes again.
        /// </summary>
        [Fact]
        public void TilesWrittenToALevelStreamAreReadBackByTheTileLibrary()
        {
            GameRun.Start();
            // x is read lazily while ToList runs, so each created tile gets the next first
            // coordinate, 1, 2, 3 and so on. That makes the Position check below catch tiles read
            // back out of order. Types for which Create returns null still use up a number.
            uint x = 1;
            List<Tile> tiles = Enum.GetValues(typeof(TileType)).Cast<TileType>()
                // no editor tile: stream-only codes, and achievement triggers load as invisible triggers
                .Where(type => type != TileType.AchievementTrigger && type != TileType.FluidThrow && type != TileType.SlaveOfMagic)
                .Select(type => TileLibrary.Create(type, x++, 2, 3, 1))
                .Where(t => t != null).ToList();
            // Setting the ID and TargetID strings puts them into the saved bytes, so the byte
            // comparison also covers string fields.
            MovableBlockTile movable = (MovableBlockTile)tiles.First(t => t is MovableBlockTile);
            movable.TargetID = "target";
            movable.ID = "block";
            ((AcidFluidTile)tiles.First(t => t is AcidFluidTile)).MaxAcidness = 0.5f;

            MemoryStream ms = new MemoryStream();
            StreamOperator writer = new StreamOperator(ms, true, null);
            foreach (Tile t in tiles) t.Save(writer);
            // Writing leaves the position at the end, so the stream is rewound before the same
            // bytes are read.
            ms.Seek(0, SeekOrigin.Begin);
            StreamOperator reader = new StreamOperator(ms, true, null);

            foreach (Tile written in tiles)
            {
                // Each call reads exactly one tile and leaves the reader just after it. A tile
                // that reads too few or too many bytes shifts every later tile.
                Tile read = TileLibrary.CreateFromStream(reader, Tile.LevelSaveVersion, false);
                Assert.Equal(written.GetType(), read.GetType());
                Assert.Equal(written.Position, read.Position);
                // Saving the read tile again and comparing bytes catches loaded fields that the
                // type and position checks would miss.
                Assert.Equal(Bytes(written), Bytes(read));
            }
            // Position equal to length shows that the reads consumed every written byte and left
            // nothing trailing.
            Assert.Equal(ms.Length, ms.Position);
            // Reading the movable block on its own from its own bytes shows that TargetID comes
            // back without the other tiles around it.
            Assert.Equal("target", ((MovableBlockTile)TileLibrary.CreateFromStream(new StreamOperator(new MemoryStream(Bytes(movable)), true, null), Tile.LevelSaveVersion, false)).TargetID);
        }

        /// <summary>
        /// An achievement trigger turns into the invisible trigger it loads as, still stopping the
        /// music, and a point light with the default attenuation stores the distance where it
        /// reaches 1/100.
        /// </summary>
        [Fact]
        public void ATileLoadsWithTheSettingsItWasSavedWith()
        {
            GameRun.Start();
            AchievementTriggerTile trigger = (AchievementTriggerTile)TileLibrary.Create(TileType.AchievementTrigger, 1, 2, 3, 1);
            trigger.TAStopMusic = true;
            // The invisible trigger is built from the achievement trigger and must keep its
            // TAStopMusic setting.
            Assert.True(new InvisibleTriggerTile(trigger).TAStopMusic);

            Tile light = TileLibrary.CreateFromStream(new StreamOperator(new MemoryStream(Bytes(new PointLightTile(1, 2, 3))), true, null), Tile.LevelSaveVersion, false);
            // The light is saved with its default settings and then read back; Range must be 100
            // when rounded to 3 decimal places.
            Assert.Equal(100f, ((PointLightTile)light).Range, 3);
        }

        [Fact]
        public void ATransparentDestructibleBlockTileMakesADestructibleBlockInItsLevel()
        {
            GameRun.Start();
            string file = Path.Combine(GameRun.PackFolder, "3.level");
            GameRun.WriteLevel(file, 3, new[] { Vector3.Zero, new Vector3(16, 1, 16) },
                new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward), new TransparentDestructibleBlockTile(5, 1, 5, 0.5f));
            try
            {
                GameStateManager game = new GameStateManager(GameRun.Input, GameManager.Logger, GameState.INGAME);
                game.SetNextLevel(3);
                // Each step is 0.1 seconds, so the loop stops after at most 400 steps (40 seconds
                // of game time). A level that never loads then fails the asserts instead of
                // hanging the run.
                for (int i = 0; i < 400 && game.LevelState.State != IngameState.LEVEL; i++) game.Update(0.1f);
                game.Update(0.1f);

                // Index 3 shows that the level written above was the one loaded.
                Assert.Equal(3u, GameManager.Scene.Index);
                // Exactly one entity of that type, made from the single tile placed at (5, 1, 5).
                Assert.Single(GameManager.Scene.AllSceneEntities.OfType<TransparentDestructibleBlockEntity>());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ALevelPacksHeaderTellsALevelThatIsNoDeveloperLevel()
        {
            GameRun.Start();
            string file = Path.Combine(GameRun.PackFolder, "3.level");
            GameRun.WriteLevel(file, 3, new[] { Vector3.Zero, new Vector3(16, 1, 16) }, new PlayerTile(2, 1, 2, PlayerEntity.StartDir.Forward));
            // the developer flag follows version, bounds, name, following levels and best statistics
            byte[] bytes = File.ReadAllBytes(file);
            StreamOperator header = new StreamOperator(new MemoryStream(bytes), true, null);
            // These reads only move the position; their values are thrown away.
            for (int i = 0; i < 7; i++) header.ReadInt32();
            header.ReadString();
            header.ReadInt32();
            // The constructor reads and steps over the statistics record, whatever its length,
            // which leaves StreamPosition on the flag byte.
            new LevelBestPossibleStatistics(header);
            // The flag byte is cleared in the array and the file is rewritten, so the pack manager
            // reads the changed header.
            bytes[header.StreamPosition] = 0;
            File.WriteAllBytes(file, bytes);
            try
            {
                LevelPackManager pack = new LevelPackManager("Default", GameRun.PackFolder, GameRun.SpecialFolder);
                Assert.False(pack.GetLevelHeader(3).IsDeveloperLevel);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
