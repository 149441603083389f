/*
 * Base class for camera behaviours whose entire view state is static and therefore shared by every
 * strategy instance, so switching strategies keeps the current position and orientation.
 * Subclasses override UpdateCamera and call SetViewMatrix, which stores position, target and up,
 * derives the normalized forward, backward, left and right vectors, tells the scene which zone the
 * position is in, rebuilds View and increments ViewChangeCounter so CameraManager refreshes its
 * caches. The static constructor places the camera at the origin looking down negative Z.
 */
using Microsoft.Xna.Framework;
using System;

namespace ProjectFluid
{
    public abstract class CameraStrategy
    {
        #region Fields and Properties

        public static Matrix View;
        /// <summary>
        /// Incremented on each SetViewMatrix call; compared by CameraManager to detect a changed
        /// view.
        /// </summary>
        public static long ViewChangeCounter;
        public static Vector3 Position { get; set; }
        public static Vector3 Target { get; set; }
        public static Vector3 Up { get; set; }

        public static Vector3 Forward { get; private set; }
        public static Vector3 Backward { get; private set; }
        public static Vector3 Left { get; private set; }
        public static Vector3 Right { get; private set; }

        /// <summary>
        /// Added to both position and target only when building View, so it offsets the rendered
        /// eye without changing the Position other code reads.
        /// </summary>
        public static Vector3 Translation { get; protected set; }
        public abstract CameraManager.CameraStrategyType Type { get; }

        #endregion

        #region Constructor / Destructor

        static CameraStrategy()
        {
            ViewChangeCounter = 0;
            CameraStrategy.SetViewMatrix(new Vector3(0, 0, 0), new Vector3(0, 0, -1), Vector3.Up);
        }

        #endregion


        #region General Methods

        public void Update(float elapsedTimeSinceUpdate)
        {
            this.UpdateCamera(elapsedTimeSinceUpdate);
        }

        protected virtual void UpdateCamera(float elapsedTimeSinceUpdate)
        {
        }

        public static void SetViewMatrix(
            Vector3 position, Vector3 target, Vector3 up)
        {
            CameraStrategy.Position = position;
            // The active-zone update is skipped when no scene is loaded.
            if (GameManager.Scene != null)
            {
                GameManager.Scene.SetActiveZone(CameraStrategy.Position);
            }
            CameraStrategy.Target = target;
            CameraStrategy.Up = Vector3.Normalize(up);

            CameraStrategy.Forward = Vector3.Normalize(CameraStrategy.Target - CameraStrategy.Position);
            CameraStrategy.Backward = -CameraStrategy.Forward;

            // Up crossed with Forward gives Left: up (0, 1, 0) and forward (0, 0, -1) give (-1, 0,
            // 0).
            CameraStrategy.Left = Vector3.Normalize(Vector3.Cross(CameraStrategy.Up, CameraStrategy.Forward));
            CameraStrategy.Right = -CameraStrategy.Left;

            View = Matrix.CreateLookAt(
                Translation + CameraStrategy.Position, Translation + CameraStrategy.Target, CameraStrategy.Up);
            ViewChangeCounter++;
        }
        /// <summary>
        /// Same steps as the overload above, but the look-at matrix is multiplied by m afterwards,
        /// so m acts in view space after the view transform.
        /// </summary>
        public static void SetViewMatrix(
            Vector3 position, Vector3 target, Vector3 up, ref Matrix m)
        {
            CameraStrategy.Position = position;
            if (GameManager.Scene != null)
            {
                GameManager.Scene.SetActiveZone(CameraStrategy.Position);
            }
            CameraStrategy.Target = target;
            CameraStrategy.Up = Vector3.Normalize(up);

            CameraStrategy.Forward = Vector3.Normalize(CameraStrategy.Target - CameraStrategy.Position);
            CameraStrategy.Backward = -CameraStrategy.Forward;

            CameraStrategy.Left = Vector3.Normalize(Vector3.Cross(CameraStrategy.Up, CameraStrategy.Forward));
            CameraStrategy.Right = -CameraStrategy.Left;

            View = Matrix.CreateLookAt(
                Translation + CameraStrategy.Position, Translation + CameraStrategy.Target, CameraStrategy.Up) * m;
            ViewChangeCounter++;
        }

        #endregion
    }
}
