
namespace ProjectFluid.Statistics
{
	public interface IGameStatsEventHandler
	{
		/// <summary>
		/// Indicates that the player was playing for another time unit.
		/// </summary>
		/// <param name="timeElapsed">Time which has elapsed since last frame.</param>
		void OnTimePlayed(float timeElapsed);

		/// <summary>
		/// Indicates that the player was rewinding time for another time unit.
		/// </summary>
		/// <param name="timeElapsed">Time which has elapsed since last frame.</param>
		void OnTimeReversed(float timeElapsed);

		/// <summary>
		/// Triggered when the player died.
		/// </summary>
		void OnDied();

		/// <summary>
		/// Triggered when the players own shot anchored.
		/// </summary>
		void OnShotAnchored();

		/// <summary>
		/// Triggered when a level was started.
		/// </summary>
		void OnLevelStarted();

		/// <summary>
		/// Triggered, when a level was successfully finished.
		/// </summary>
		void OnLevelFinished();

		/// <summary>
		/// Triggered when the player collected all build blocks.
		/// </summary>
		/// <param name="totalCollected">The number of collected build blocks.</param>
		bool OnBuildblockCollected(int totalCollected);

		/// <summary>
		/// Triggered when the player finds the hidden nuclear-triggered to start the
		/// "elemental salad" event.
		/// </summary>
		/// <returns>If achievement was triggered.</returns>
		bool OnLavaMagicTriggered(int totalTriggered);

		/// <summary>
		/// Triggered when the player finds the hidden painting in forest level.
		/// </summary>
		/// <param name="totalFound">The total number of so far found paintings</param>
		bool OnHiddenPaintingFound(int totalFound); 

		/// <summary>
		/// Each of these returns whether the achievement was triggered, following the documented
		/// handlers above.
		/// </summary>
		bool OnAgonyAchievement();
		bool OnReincarnAchievement();
		bool OnFireworksAchievement();
		bool OnBurstBubbleAchievement();
		bool OnAchievementMinGravShot();
		bool OnAchievementMinLevelTime();
		bool OnAchievementNoReverse();
		bool OnAchievementNoDeath();
		bool OnAchievementThreeStar();
		bool OnAchievementCurious();
		bool OnAchievementGeneric(string achId);
	}
}
