#region usings


using QUARAREN;

using Jitter.Dynamics;
using Jitter.LinearMath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace ProjectFluid
{
    /// <summary>
    /// This class represents the CameraStrategy for viewing the Level from a Player First Person perspective
    /// </summary>
    class Camera_PlayerView : CameraStrategy
    {
        #region Members

        #region Const

        /// <summary>
        /// This camera height
        /// </summary>
        private static readonly Vector3 CamHeight = new Vector3(0f, 1.5f, 0f);

        #endregion

        #endregion
        
        #region override CameraStrategy

        /// <summary>
        /// The type of this CameraStrategy
        /// </summary>
        public override CameraManager.CameraStrategyType Type
        {
            get { return CameraManager.CameraStrategyType.PlayerView; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Camera_PlayerView()
        {
        }


        /// <summary>
        /// Updates the view and projection matrix of the graphic device using the this CameraStrategy
        /// </summary>
        /// <param name="elapsedTimeSinceUpdate">The elapsed time in seconds since the last update call</param>
        protected override void UpdateCamera(float elapsedTimeSinceUpdate)
        {
            // Scene index 65536 is matched as a literal alongside the capture flag, and either one
            // hides the cursor. This mode sets no view here; the view only changes through
            // SetPlayerView.
            if (CameraManager.CaptureMouse || GameManager.Scene.Index == 65536u)
                GameManager.IsMouseVisible = false;
            else
                GameManager.IsMouseVisible = true;
        }


        /// <summary>
        /// Sets the camera to view the specified position, target and up vector
        /// </summary>
        /// <param name="pos">The new position of the camera</param>
        /// <param name="target">The new target position of the camera</param>
        /// <param name="up">The new up vector of the camera</param>
        public void SetPlayerView(Vector3 pos, Vector3 target, Vector3 up)
        {
            // We have to do this, because the camera needs the graviTilt matrix but the player is who the graviTilt
            // will be attached newly to. Hence, the graviTilt for the player must be set in another update earlier
            // than this.

            Matrix matrix;
            // The gravity tilt matrix must already be up to date for the current frame before this
            // is called, otherwise the view uses last frame's tilt.
            GameManager.Scene.FlPhysics.GetGraviTiltMatrixWorld(out matrix);
            // This passes the tilt matrix as an extra argument to the four-argument SetViewMatrix
            // overload, unlike the free-flying camera.
            SetViewMatrix(pos, target, up, ref matrix);
        }

        #endregion
    }
}
