#region usings

using QUARAREN;

using Jitter.Dynamics;
using Jitter.LinearMath;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using ProjectFluid.Util;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace ProjectFluid
{
    /// <summary>
    /// This class represents the CameraStrategy for viewing the Level from a Passive Player perspective
    /// </summary>
    class Camera_PassivePlayerView : CameraStrategy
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
            get { return CameraManager.CameraStrategyType.PassivePlayerView; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Camera_PassivePlayerView()
        {
        }


        /// <summary>
        /// Updates the view and projection matrix of the graphic device using the this CameraStrategy
        /// </summary>
        /// <param name="elapsedTimeSinceUpdate">The elapsed time in seconds since the last update call</param>
        protected override void UpdateCamera(float elapsedTimeSinceUpdate)
        {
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
            SetViewMatrix(pos, target, up, ref matrix);
        }

        #endregion
    }
}
