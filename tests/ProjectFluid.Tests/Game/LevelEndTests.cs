using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ProjectFluid.Util;
using Xunit;

namespace ProjectFluid.Tests.Game
{
    [Collection("Game")]
    public class LevelEndTests
    {
        private const float Frame = 0.1f;

        private static void UpdateUntil(GameStateManager game, System.Func<bool> done, int maxFrames = 400)
        {
            for (int i = 0; i < maxFrames && !done(); i++) game.Update(Frame);
        }

        /// <summary>
        /// The first pack level is played until the player stands at its exit: the level ends and
        /// the next level of the pack starts.
        /// </summary>
        [Fact]
        public void LevelUpEntityEndsTheLevelWhenThePlayerComesWithinItsRange()
        {
            GameRun.Start();
            GameStateManager game = new GameStateManager(GameRun.Input, GameManager.Logger, GameState.INGAME);
            LevelStateManager level = game.LevelState;
            UpdateUntil(game, () => level.State == IngameState.LEVEL);
            Assert.Equal(IngameState.LEVEL, level.State);
            Assert.Equal(GameRun.FirstLevel, level.LevelIndex);

            // far from the exit nothing happens
            UpdateUntil(game, () => false, 5);
            Assert.Equal(IngameState.LEVEL, level.State);

            LevelUpEntity exit = (LevelUpEntity)GameManager.Scene.GetFirstEntityWithId(LevelUpEntity.LEVELUP_ENTITY_ID);
            GameManager.Scene.CurrentPlayer.PlayerBody.Position = JitterConvert.Convert(exit.Center);
            game.Update(Frame);
            Assert.Equal(IngameState.LEVEL_END, level.State);

            UpdateUntil(game, () => level.LevelIndex == GameRun.SecondLevel);
            Assert.Equal(GameRun.SecondLevel, GameManager.Scene.Index);
            game.Update(Frame);
        }

        /// <summary>
        /// The credits run their seven slides on the credits projector, which is lit while a
        /// slide shows, and switch it off at the end.
        /// </summary>
        [Fact]
        public void TheCreditsProjectorRunsItsSlides()
        {
            GameRun.Start();
            GameStateManager game = new GameStateManager(GameRun.Input, GameManager.Logger, GameState.CREDITS);
            List<int> slides = new List<int>();
            bool litWhileShowing = true;
            for (int i = 0; i < 600 && !slides.Contains(-1); i++)
            {
                game.Update(Frame);
                ProjectorEntity projector = (ProjectorEntity)GameManager.Scene.GetFirstEntityWithId("credits_projector");
                if (slides.Count == 0 || slides.Last() != projector.ImageID) slides.Add(projector.ImageID);
                if (projector.State == ProjectorEntity.ProjectorState.On)
                    litWhileShowing &= projector.ImageID < 0 || projector.light.Intensity > 0f;
            }
            Assert.Equal(new[] { 1, 2, 36, 3, 4, 5, 15, -1 }, slides);
            Assert.True(litWhileShowing);
        }
    }
}
