#region usings

using System;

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
    /// This class represents the CameraStrategy for viewing the Level from a Spaceship perspective
    /// </summary>
    class Camera_SpaceshipView : CameraStrategy
    {
        #region member fields

        /// <summary>
        /// The MAX speed of movement of the xz-velocity
        /// </summary>
        private const float MOVE_MAX_SPEED_XZ = 2f;

        /// <summary>
        /// The MAX speed of movement of the y-velocity
        /// </summary>
        private const float MOVE_MAX_SPEED_Y = 2f;

        /// <summary>
        /// The acceleration of the xz-velocity
        /// </summary>
        private const float MOVE_ACCELERATION_FACTOR_XZ = 0.03f;

        /// <summary>
        /// The acceleration of the y-velocity
        /// </summary>
        private const float MOVE_ACCELERATION_FACTOR_Y = 0.03f;

        /// <summary>
        /// The inverted damping of the xz-velocity
        /// </summary>
        private const float MOVE_DAMP_INVERSE_FACTOR_XZ = 1f;

        /// <summary>
        /// The inverted damping of the y-velocity
        /// </summary>
        private const float MOVE_DAMP_INVERSE_FACTOR_Y = 1f;

        /// <summary>
        /// This is the exponent factor for the speed of the xz-velocity. The larger the factor, the faster the acceleration of the camera.
        /// </summary>
        private const float MOVE_SMOOTHNESS_POW_XZ = 1.5f;

        /// <summary>
        /// This is the exponent factor for the speed of the y-velocity. The larger the factor, the faster the acceleration of the camera.
        /// </summary>
        private const float MOVE_SMOOTHNESS_POW_Y = 1.5f;

        /// <summary>
        /// The rotation speed of the camera
        /// </summary>
        private const float ROT_MAX_SPEED = 0.2f;

        /// <summary>
        /// The acceleration of the rotation
        /// </summary>
        private const float ROT_ACCELERATION = 0.05f;

        /// <summary>
        /// This is the exponent factor for the speed of the rotation. The larger the factor, the faster the acceleration of the camera.
        /// </summary>
        private const float ROT_SMOOTHNESS_POW = 2f;

        /// <summary>
        /// The inverted damping of the rotation
        /// </summary>
        private const float ROT_DAMP_INVERSE_FACTOR = 1f;

        /// <summary>
        /// The current xz and y velocity of the camera
        /// </summary>
        private Vector3 moveMomentum = Vector3.Zero;

        /// <summary>
        /// The current pitch and yaw of the camera
        /// </summary>
        private Vector2 rotMomentum = Vector2.Zero;

        /// <summary>
        /// A 3D vector of the current pitch, yaw and roll of the camera
        /// </summary>
        private Vector3 rotation;

        /// <summary>
        /// The x-position of the mouse of the each last update
        /// </summary>
        private int lastMouseXPos;

        /// <summary>
        /// The y-position of the mouse of the each last update
        /// </summary>
        private int lastMouseYPos;

        #endregion

        #region constructor

        public Camera_SpaceshipView()
        {
            // The starting angles come from the inherited Forward, so switching into this mode
            // keeps the current view direction instead of snapping.
            rotation = GMathHelper.CalculateAnglesFromDirection(Forward);
            // The mouse position at construction becomes the fixed anchor that the cursor is
            // warped back to on every move, so any change measured later is a delta from this
            // point.
            MouseState mState = Mouse.GetState();
            lastMouseXPos = mState.X;
            lastMouseYPos = mState.Y;
        }

        #endregion

        #region override CameraStrategy

        /// <summary>
        /// The type of this CameraStrategy
        /// </summary>
        public override CameraManager.CameraStrategyType Type
        {
            get { return CameraManager.CameraStrategyType.SpaceshipView; }
        }

        /// <summary>
        /// Updates the view and projection matrix of the graphic device using the this CameraStrategy
        /// </summary>
        /// <param name="elapsedTimeSinceUpdate">The elapsed time in seconds since the last update call</param>
        protected override void UpdateCamera(float elapsedTimeSinceUpdate)
        {
            // When input is disabled, the view matrix is not updated and the camera keeps its last
            // view. The momentum is also left untouched, so any leftover motion carries on when
            // input resumes.
            if (!GameManager.GameSettingsTbl.RespondToInput)
                return;

            KeyboardState kbState = Keyboard.GetState();
            MouseState mState = Mouse.GetState();
            UpdateRotation(elapsedTimeSinceUpdate, kbState, mState);
            // Rotation components are stored in turns, not radians, so they are scaled by 2π here;
            // a value of 0.25 becomes a quarter turn. Pitch is applied before yaw, and the Z
            // (roll) component is never used.
            Matrix rotationMatrix = Matrix.CreateRotationX((float)(rotation.X * 2f * Math.PI)) * Matrix.CreateRotationY((float)(rotation.Y * 2f * Math.PI));
            Vector3 targetDir = Vector3.TransformNormal(Vector3.Forward, rotationMatrix);
            Vector3 upDir = Vector3.TransformNormal(Vector3.Up, rotationMatrix);
            Vector3 cameraPos = UpdateMovement(elapsedTimeSinceUpdate, kbState, mState);

            SetViewMatrix(cameraPos, cameraPos + targetDir, upDir);
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Updates the rotation variable using the specified values
        /// </summary>
        /// <param name="deltaSecs">The elapsed time in seconds since the last update call</param>
        /// <param name="kState">The current KeyboardState</param>
        /// <param name="mState">The current MouseState</param>
        private void UpdateRotation(float deltaSecs, KeyboardState kState, MouseState mState)
        {
            // The cursor is hidden because it is warped back to the anchor every frame and would
            // otherwise flicker.
            GameManager.IsMouseVisible = false;
            #region yaw

            if (mState.X != lastMouseXPos)
            {
                // The mouse offset adds to the yaw momentum scaled by frame time, clamped to [-1,
                // 1]. Moving right gives a negative offset, so the camera turns the other way
                // round Y.
                rotMomentum.X = Math.Max(-1, Math.Min(1, rotMomentum.X + (lastMouseXPos - mState.X) * ROT_ACCELERATION * deltaSecs));
                // Warping the cursor back to the anchor lets the next frame measure a fresh delta,
                // and keeps the cursor from reaching the screen edge.
                Mouse.SetPosition(lastMouseXPos, lastMouseYPos);
            }
            #endregion

            #region pitch
            if (mState.Y != lastMouseYPos)
            {
                rotMomentum.Y = Math.Max(-1, Math.Min(1, rotMomentum.Y + (lastMouseYPos - mState.Y) * ROT_ACCELERATION * deltaSecs));
                Mouse.SetPosition(lastMouseXPos, lastMouseYPos);
            }
            #endregion
            // The damping factor is 1, so momentum never decays and the camera keeps turning after
            // the mouse stops until it is pushed back. A value below 1 would bring it to rest.
            rotMomentum *= ROT_DAMP_INVERSE_FACTOR;

            // exponential damp
            float deltaX = rotMomentum.X * (float)Math.Pow(Math.Abs(rotMomentum.X), ROT_SMOOTHNESS_POW) * ROT_MAX_SPEED;
            // Multiplying momentum by |momentum|^2 gives a cubic response that keeps the sign. For
            // example, 0.5 → 0.125 × 0.2 = 0.025 turns per second, and full deflection 1 gives 0.2
            // turns per second.
            float deltaY = rotMomentum.Y * (float)Math.Pow(Math.Abs(rotMomentum.Y), ROT_SMOOTHNESS_POW) * ROT_MAX_SPEED;

            // don't allow rolling

            rotation = new Vector3(rotation.X + deltaY * deltaSecs, rotation.Y + deltaX * deltaSecs, rotation.Z);
        }


        /// <summary>
        /// Updates the movement variable using the specified values
        /// </summary>
        /// <param name="elapsedTimeSinceUpdate">The elapsed time in seconds since the last update call</param>
        /// <param name="kState">The current KeyboardState</param>
        /// <param name="mState">The current MouseState</param>
        private Vector3 UpdateMovement(float elapsedTimeSinceUpdate, KeyboardState kState, MouseState mState)
        {
            Vector3 newDir = Vector3.Zero;
            if (kState.IsKeyDown(Keys.Up) || kState.IsKeyDown(Keys.W))
            {
                newDir += Vector3.Forward;
            }
            if (kState.IsKeyDown(Keys.Down) || kState.IsKeyDown(Keys.S))
            {
                newDir += Vector3.Backward;
            }
            if (kState.IsKeyDown(Keys.Left) || kState.IsKeyDown(Keys.A))
            {
                newDir += Vector3.Left;
            }
            if (kState.IsKeyDown(Keys.Right) || kState.IsKeyDown(Keys.D))
            {
                newDir += Vector3.Right;
            }
            if (kState.IsKeyDown(Keys.PageUp) || kState.IsKeyDown(Keys.LeftControl))
            {
                newDir += Vector3.Up;
            }
            if (kState.IsKeyDown(Keys.PageDown) || kState.IsKeyDown(Keys.F))
            {
                newDir += Vector3.Down;
            }

            // Only yaw is applied to the key direction, so forward stays level and up and down
            // stay world-vertical however far the camera is pitched.
            Matrix rm = Matrix.CreateRotationY((float)(rotation.Y * 2f * Math.PI));
            newDir = Vector3.TransformNormal(newDir, rm);

            // Opposite keys cancel to zero, in which case no acceleration is added this frame.
            if (newDir != Vector3.Zero)
            {
                // Acceleration is added per frame, not scaled by time, so frame rate changes how
                // fast the camera speeds up.
                moveMomentum.X += newDir.X * MOVE_ACCELERATION_FACTOR_XZ;
                moveMomentum.Y += newDir.Y * MOVE_ACCELERATION_FACTOR_Y;
                moveMomentum.Z += newDir.Z * MOVE_ACCELERATION_FACTOR_XZ;
            }
            moveMomentum.X *= MOVE_DAMP_INVERSE_FACTOR_XZ;
            moveMomentum.Y *= MOVE_DAMP_INVERSE_FACTOR_Y;
            moveMomentum.Z *= MOVE_DAMP_INVERSE_FACTOR_XZ;

            // These factors turn normalized momentum into units per second. At full momentum 1
            // with a max speed of 2, the camera moves 2 units per second.
            float flactorXZ = elapsedTimeSinceUpdate * MOVE_MAX_SPEED_XZ;
            float flactorY = elapsedTimeSinceUpdate * MOVE_MAX_SPEED_Y;

            Vector2 hMomentum = new Vector2(moveMomentum.X, moveMomentum.Z);
            Vector3 deltaPos = new Vector3();
            float l = hMomentum.Length();
            // Vector2.Normalize of a zero vector gives NaN, so the horizontal step is skipped when
            // there is no horizontal momentum.
            if (l > float.Epsilon)
            {
                Vector2 j = Vector2.Normalize(hMomentum);
                // Horizontal momentum is capped at length 1 as a vector, so diagonal movement is
                // no faster than straight movement.
                if (hMomentum.Length() > 1f)
                {
                    moveMomentum.X = j.X;
                    moveMomentum.Z = j.Y;
                    l = 1f;
                }

                // A length raised to the power 1.5 softens low speeds. For example, 0.5^1.5 ≈
                // 0.354, times a factor of 2 gives about 0.71 units per second.
                float momentum = (float)Math.Pow(Math.Abs(l), MOVE_SMOOTHNESS_POW_XZ);

                deltaPos.X = moveMomentum.X * momentum * flactorXZ;
                deltaPos.Z = moveMomentum.Z * momentum * flactorXZ;
            }

            // Vertical momentum is clamped on its own axis, separate from the horizontal cap.
            moveMomentum.Y = Math.Max(-1, Math.Min(1, moveMomentum.Y));

            deltaPos.Y = moveMomentum.Y * (float)Math.Pow(Math.Abs(moveMomentum.Y), MOVE_SMOOTHNESS_POW_Y) * flactorY;

            // The new position is only returned here; the caller applies it through SetViewMatrix.
            return Position + deltaPos;
        }

        #endregion
    }
}
