/*
 * Free-flying camera that responds only while Alt is held and the game settings allow input. Its
 * orientation is a pitch and yaw stored as fractions of a full turn; mouse movement changes them
 * and the cursor is warped back to where Alt was pressed so each frame sees a fresh delta.
 * Movement follows the shared basis vectors from the previous frame, with a speed that ramps up
 * while any movement key is held and drops back when released. Each update builds the rotation,
 * derives look and up vectors and writes them through SetViewMatrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    class Camera_FloatingView : CameraStrategy
    {
        #region Fields

        /// <summary>
        /// X holds pitch and Y holds yaw, in turns rather than radians; Z is never changed here.
        /// </summary>
        Vector3 rotation;

        #endregion


        #region Properties

        public override CameraManager.CameraStrategyType Type { get { return CameraManager.CameraStrategyType.FloatingView; } }

        #endregion


        #region Constructor

        /// <summary>
        /// Speeds in units per second; acceleration adds to the speed per second of held movement.
        /// </summary>
        float currentSpeed = 1.0f;
        float minSpeed = 0.1f;
        float maxSpeed = 20;
        float acceleration = 2.0f;

        /// <summary>
        /// Turns per pixel: 500 pixels of mouse travel give one full turn.
        /// </summary>
        float rotationSpeedMouse = 0.002f;

        public Camera_FloatingView()
        {
            // Seeded from the shared Forward vector, so switching to this view starts from the
            // current look direction.
            this.rotation = ProjectFluid.Util.GMathHelper.CalculateAnglesFromDirection(
                CameraStrategy.Forward);
        }

        /// <summary>
        /// True if Alt was held last frame; the first Alt frame only records the anchor position
        /// and does not rotate.
        /// </summary>
        bool wasSelected = false;
        int lastMouseXPos = 0, lastMouseYPos = 0;
        protected override void UpdateCamera(float elapsedTimeSinceUpdate)
        {
            // With input disabled it returns before SetViewMatrix, so the view stays exactly as it
            // was.
            if (!GameManager.GameSettingsTbl.RespondToInput) { return; }

            KeyboardState kState = Keyboard.GetState();
            MouseState mState = Mouse.GetState();

            UpdateRotation(elapsedTimeSinceUpdate, kState, mState);
            Vector3 pos = UpdateMovement(elapsedTimeSinceUpdate, kState, mState);

            // Turns are scaled by 2π, e.g. rotation.X of 0.25 gives a quarter-turn pitch. Pitch is
            // applied before yaw.
            Matrix k = Matrix.CreateRotationX((float)(this.rotation.X * 2.0f * Math.PI))
                * Matrix.CreateRotationY((float)(this.rotation.Y * 2.0f * Math.PI));

            // upDir is the rotated forward axis and is used as the look direction; rightDir is the
            // rotated up axis and is passed as up.
            Vector3 upDir = Vector3.TransformNormal(Vector3.Forward, k);
            Vector3 rightDir = Vector3.TransformNormal(Vector3.Up, k);

            // Called every frame while input is allowed, even with no change, so ViewChangeCounter
            // advances and CameraManager rebuilds its caches each frame.
            CameraStrategy.SetViewMatrix(pos, pos + upDir, rightDir);
        }

        private void UpdateRotation(float elapsedTimeSinceUpdate, KeyboardState kState, MouseState mState)
        {
            if (kState.IsKeyDown(Keys.LeftAlt) || kState.IsKeyDown(Keys.RightAlt))
            {
                GameManager.IsMouseVisible = false;
                if (!wasSelected)
                {
                    lastMouseXPos = mState.X;
                    lastMouseYPos = mState.Y;
                }
                else
                {
                    if (mState.X != lastMouseXPos)
                    {
                        // Moving the mouse right lowers yaw: 10 pixels right subtracts 0.02 turns,
                        // or 7.2 degrees.
                        this.rotation = new Vector3(
                            this.rotation.X,
                            this.rotation.Y - (mState.X - lastMouseXPos) * rotationSpeedMouse,
                            this.rotation.Z
                        );
                        // Warping back to the anchor makes the next frame's difference measure
                        // only new movement.
                        Mouse.SetPosition(lastMouseXPos, lastMouseYPos);
                    }
                    if (mState.Y != lastMouseYPos)
                    {
                        // Moving the mouse up, to a smaller Y, raises pitch.
                        this.rotation = new Vector3(
                            this.rotation.X + (lastMouseYPos - mState.Y) * rotationSpeedMouse,
                            this.rotation.Y,
                            this.rotation.Z
                        );
                        Mouse.SetPosition(lastMouseXPos, lastMouseYPos);
                    }
                }
                wasSelected = true;
            }
            else
            {
                // Releasing Alt shows the cursor and clears the flag, so the next press records a
                // new anchor.
                wasSelected = false;
                GameManager.IsMouseVisible = true;
            }
        }
        private Vector3 UpdateMovement(float elapsedTimeSinceUpdate, KeyboardState kState, MouseState mState)
        {
            if (kState.IsKeyDown(Keys.LeftAlt) || kState.IsKeyDown(Keys.RightAlt))
            {
                Vector3 move = Vector3.Zero;
                if (kState.IsKeyDown(Keys.Up) || kState.IsKeyDown(Keys.W))
                {
                    move += CameraStrategy.Forward;
                }
                if (kState.IsKeyDown(Keys.Down) || kState.IsKeyDown(Keys.S))
                {
                    move += CameraStrategy.Backward;
                }
                if (kState.IsKeyDown(Keys.Left) || kState.IsKeyDown(Keys.A))
                {
                    move += CameraStrategy.Left;
                }
                if (kState.IsKeyDown(Keys.Right) || kState.IsKeyDown(Keys.D))
                {
                    move += CameraStrategy.Right;
                }

                if (kState.IsKeyDown(Keys.PageUp) || kState.IsKeyDown(Keys.Space))
                {
                    move += CameraStrategy.Up;
                }
                if (kState.IsKeyDown(Keys.PageDown) || kState.IsKeyDown(Keys.LeftControl))
                {
                    move -= CameraStrategy.Up;
                }

                // Key directions are summed without normalizing, so forward plus left moves about
                // 1.41 times as far per frame as one key.
                if (move != Vector3.Zero)
                {
                    // Ramp example: from minSpeed 0.1, holding a key for 0.5 s raises speed to
                    // 1.1; maxSpeed 20 is reached after about 9.95 s.
                    currentSpeed += acceleration * elapsedTimeSinceUpdate;
                    if (currentSpeed > maxSpeed)
                    {
                        currentSpeed = maxSpeed;
                    }

                    return CameraStrategy.Position + move * (currentSpeed * elapsedTimeSinceUpdate);
                }
                else
                {
                    // A frame with no movement key resets the ramp to minSpeed.
                    currentSpeed = minSpeed;
                    return CameraStrategy.Position;
                }
            }
            else
            {
                return CameraStrategy.Position;
            }
        }
        #endregion
    }
}
