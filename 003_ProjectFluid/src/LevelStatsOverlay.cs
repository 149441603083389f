/*
 * Holds overlay data for one level: its index plus a list of points, each an immutable position,
 * direction, RGBA color and force. The nested OverlayMode enum lists the values an overlay can
 * select, with Off as its first value.
 */
#region using

using Microsoft.Xna.Framework;
using System.Collections.Generic;

#endregion

namespace ProjectFluid
{
    #region OverlayMode enum
    public class LevelStatsOverlay
    {
        public enum OverlayMode
        {
            Off,
            Position,
            FPS,
            Deaths,
            ShotsAnchored,
            ShotsFired,
            TimeReverse,
            BuildblocksCollect,
            LavaThrows
        }

        public class OverlayPoint
        {
            public readonly Vector3 Position;
            public readonly Vector3 Direction;
            public readonly Vector4 Color;
            public readonly float Force;

            public OverlayPoint(Vector3 position, Vector3 direction, Vector4 color, float force)
            {
                Position = position;
                Direction = direction;
                Color = color;
                Force = force;
            }
        }
        #endregion

        public readonly uint LevelIndex;
        /// <summary>
        /// Stores the caller's list reference as given; readonly fixes the reference only, so
        /// points can still be added or removed through it.
        /// </summary>
        public readonly List<OverlayPoint> OverlayPoints;

        /// <summary>
        /// Null is not rejected here, so a null list reaches OverlayPoints unchanged.
        /// </summary>
        public LevelStatsOverlay(uint levelIndex, List<OverlayPoint> overlayPoints)
        {
            LevelIndex = levelIndex;
            OverlayPoints = overlayPoints;
        }
    }
}
