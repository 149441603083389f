// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GameTime); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Time of one frame: the time since the previous update and the time since Run started.
    /// </summary>
    public class GameTime
    {
        public GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan TotalGameTime { get; private set; }

        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
