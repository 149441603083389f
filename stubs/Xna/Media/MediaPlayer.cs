// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Media MediaPlayer, MediaState, Song); own code, written from the callers in this repository.
namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Plays nothing; State is Playing once a song is played, until it is stopped.
    /// </summary>
    public static class MediaPlayer
    {
        public static MediaState State { get; private set; }

        public static bool IsRepeating { get; set; }

        public static bool IsShuffled { get; set; }

        public static float Volume { get; set; }

        public static void Play(Song song)
        {
            State = MediaState.Playing;
        }

        public static void Stop()
        {
            State = MediaState.Stopped;
        }
    }

    public enum MediaState
    {
        Stopped,
        Playing
    }

    /// <summary>
    /// A silent song (its music file is not there), named after its asset.
    /// </summary>
    public sealed class Song
    {
        internal Song(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
