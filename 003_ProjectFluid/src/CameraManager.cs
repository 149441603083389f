/*
 * Holds the perspective projection and serves the view-related matrices for whichever camera
 * strategy is active, while the view matrix, position and basis vectors live in static members of
 * CameraStrategy. Setting CamStrategy creates a strategy object, Update forwards the frame time to
 * it, and the strategy writes a new view through CameraStrategy.SetViewMatrix, which increments
 * ViewChangeCounter. The combined and inverted matrices and the cull frustum are rebuilt lazily on
 * the first read after the projection was recomputed or the counter moved. Aspect reads the back
 * buffer through GameManager.GraphicsDevice, so that device must exist before construction or any
 * projection update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace ProjectFluid
{
    public class CameraManager : ICamera
    {
        #region Static

        /// <summary>
        /// Field of view limits in degrees; UpdateProjectionMatrix converts the value with
        /// ToRadians.
        /// </summary>
        public const int MIN_FOV = 55;
        public const int DEFAULT_FOV = 65;
        public const int MAX_FOV = 120;

        public static bool CaptureMouse = true;

        #endregion

        #region Fields and Properties

        private Matrix projection;

        /// <summary>
        /// Derived from View and projection in UpdateCachedState; they are only valid when read
        /// through the properties below, which refresh them first.
        /// </summary>
        Matrix cachedVP;
        Matrix cachedVPI;
        Matrix cachedPI;
        Matrix cachedVI;
        BoundingFrustum cullFrustum;

        public Matrix View { get { return CameraStrategy.View; } }
        public Matrix Projection { get { return this.projection; } }

        public Matrix ViewProjection
        {
            get
            {
                UpdateCachedState();
                return cachedVP;
            }
        }
        public Matrix ViewProjectionInverse
        {
            get
            {
                UpdateCachedState();
                return cachedVPI;
            }
        }
        public Matrix ProjectionInverse
        {
            get
            {
                UpdateCachedState();
                return cachedPI;
            }
        }
        public Matrix ViewInverse
        {
            get
            {
                UpdateCachedState();
                return cachedVI;
            }
        }

        public Vector3 Position { get { return CameraStrategy.Position; } }
        public Vector3 LookDirection { get { return CameraStrategy.Forward; } }
        public Vector3 Target { get { return CameraStrategy.Target; } }
        public Vector3 Up { get { return CameraStrategy.Up; } }
        public Vector3 Right { get { return CameraStrategy.Right; } }

        public enum CameraStrategyType
        {
            FloatingView, PlayerView, PassivePlayerView, PathView, SpaceshipView
        }
        private CameraStrategy currentStrategy;

        private float fieldOfView = DEFAULT_FOV;
        private float nearPlane = 0.1f;
        private float farPlane = 100.0f;
        /// <summary>
        /// Set whenever the projection is rebuilt, so the cached matrices are recomputed on the
        /// next read even if the view did not change.
        /// </summary>
        bool dirtyP = true;

        public float FarPlane
        {
            get { return farPlane; }
            // Each setter rebuilds the projection at once, so assigning near and far in sequence
            // builds it twice.
            set { farPlane = value; UpdateProjectionMatrix(); }
        }
        public float NearPlane
        {
            get { return nearPlane; }
            set { nearPlane = value; UpdateProjectionMatrix(); }
        }
        public float FieldOfView
        {
            get { return fieldOfView; }
            // Clamped before storing: 150 becomes 120, 40 becomes 55, 90 stays 90.
            set { fieldOfView = Math.Max(MIN_FOV, Math.Min(MAX_FOV, value)); UpdateProjectionMatrix(); }
        }
        public float Aspect
        {
            get
            {
                // Width over height, e.g. 1280 / 720 gives about 1.78. It is only read in
                // UpdateProjectionMatrix, so a resized back buffer affects the projection only
                // after that method runs again.
                return (float)GameManager.GraphicsDevice.PresentationParameters.BackBufferWidth /
                    (float)GameManager.GraphicsDevice.PresentationParameters.BackBufferHeight;
            }
        }

        public BoundingFrustum CullFrustum
        {
            get
            {
                UpdateCachedState();
                return cullFrustum;
            }
        }

        #endregion


        #region Constructor / Destructor

        public CameraManager()
        {
            // A stored Fov of 20 or less is treated as unset and the default 65 is kept; larger
            // values are clamped, so 30 becomes 55.
            if (GameManager.Fov > 20)
            {
                this.fieldOfView = Math.Max(MIN_FOV, Math.Min(MAX_FOV, GameManager.Fov));
            }

            this.UpdateProjectionMatrix();

            // The setter sees a null strategy and creates Camera_PlayerView, so currentStrategy is
            // non-null once construction finishes.
            CamStrategy = CameraManager.CameraStrategyType.PlayerView;
        }

        #endregion


        #region General Methods

        public void Update(float elapsedSeconds)
        {
            this.currentStrategy.Update(elapsedSeconds);
        }


        public void UpdateProjectionMatrix()
        {
            projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(this.FieldOfView), this.Aspect, this.NearPlane, this.FarPlane);
            dirtyP = true;
        }

        #endregion

        public CameraStrategyType CamStrategy
        {
            get { return this.currentStrategy.Type; }
            set
            {
                // Assigning the type already active keeps the existing instance and its state; any
                // other type replaces it with a new object. The static view fields in
                // CameraStrategy are untouched, so the new strategy starts from the last view.
                if (this.currentStrategy == null || this.currentStrategy.Type != value)
                {
                    switch (value)
                    {
                        case CameraStrategyType.FloatingView:
                            this.currentStrategy = new Camera_FloatingView();
                            break;
                        case CameraStrategyType.PlayerView:
                            this.currentStrategy = new Camera_PlayerView();
                            break;
                        case CameraStrategyType.PathView:
                            this.currentStrategy = new Camera_PathView();
                            break;
                        case CameraStrategyType.SpaceshipView:
                            this.currentStrategy = new Camera_SpaceshipView();
                            break;
                        case CameraStrategyType.PassivePlayerView:
                            this.currentStrategy = new Camera_PassivePlayerView();
                            break;
                    }
                }
            }
        }

        public CameraStrategy GetCurrentStrategy()
        {
            return this.currentStrategy;
        }

        long lastViewUpdate = 0;

        /// <summary>
        /// Rebuilds all five cached values together when the projection is dirty or the static
        /// counter differs from the last value seen; otherwise the getters return the stored
        /// copies. Because the counter is static, any SetViewMatrix call anywhere triggers the
        /// rebuild.
        /// </summary>
        private void UpdateCachedState()
        {
            if (dirtyP || lastViewUpdate != CameraStrategy.ViewChangeCounter)
            {
                this.cachedVP = this.View * projection;
                this.cachedVPI = Matrix.Invert(this.cachedVP);
                this.cachedPI = Matrix.Invert(projection);
                cachedVI = Matrix.Invert(View);
                // Built from view times projection, so the frustum is in world space.
                this.cullFrustum = new BoundingFrustum(this.cachedVP);
                lastViewUpdate = CameraStrategy.ViewChangeCounter;
                dirtyP = false;
            }
        }

        /// <summary>
        /// Returns a rotation at the origin that faces the camera's look direction flattened onto
        /// the XZ plane, with world up as up. Only the horizontal heading is kept, e.g. a look of
        /// (1, 1, 0) yields a facing of (1, 0, 0).
        /// </summary>
        public Matrix GetCameraXZ_World()
        {
            var dir = this.Target - this.Position;
            dir.Y = 0;
            return Matrix.CreateWorld(Vector3.Zero, dir, Vector3.Up);
        }
    }
}
