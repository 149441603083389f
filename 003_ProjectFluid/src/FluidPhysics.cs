/*
 * Steers the physics world's gravity and batches raycasts. Gravity tilt keeps a current and a
 * target angle for the X and Z axes. UpdateGravity steps the current values toward the targets.
 * UpdateGravityPhysics turns them, together with a smoothed copy of the camera's XZ orientation,
 * into the gravity vector set on the scene's physics system. Raycasts are queued with
 * RequestRaycast, which returns a ticket number; DoRequestedRaycasts runs them all, and
 * GetRequestedRaycast reads each result back by ticket. A result therefore exists only after a
 * DoRequestedRaycasts call that followed the request.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Jitter;
using Jitter.LinearMath;
using Jitter.Collision.Shapes;
using Jitter.Collision;
using Jitter.Dynamics;

using ProjectFluid.Util;
using QUARAREN;

namespace ProjectFluid
{
    public class FluidPhysics
    {
        #region Temporary Static Gravi Control
        private float currGravyTiltZ = 0;
        private float currGravyTiltX = 0;

        private float targetGravyTiltZ;

        public float TargetGravyTiltZ
        {
            get { return targetGravyTiltZ; }
            set { this.targetGravyTiltZ = value; }
        }
        private float targetGravyTiltX;

        public float TargetGravyTiltX
        {
            get { return targetGravyTiltX; }
            set { this.targetGravyTiltX = value; }
        }

        private Matrix lastCameraXZ;

        /// <summary>
        /// Is true as long as the change between the current value and the target value is not done
        /// </summary>
        public bool GravyTiltChanging
        {
            get
            {
                return this.currGravyTiltZ != this.targetGravyTiltZ || this.currGravyTiltX != this.targetGravyTiltX;
            }
        }

        public float GetGravityTiltX()
        {
            return this.currGravyTiltX;
        }
        public float GetGravityTiltZ()
        {
            return this.currGravyTiltZ;
        }

        //To instantly change gravityTilt without changing targetTile
        public void SetGravityTiltX(float tilzX)
        {
            // The target is left unchanged, so GravyTiltChanging turns true if the two differ, and
            // UpdateGravity then moves the value back toward the target.
            this.currGravyTiltX = tilzX;
        }
        public void SetGravityTiltZ(float tilzZ)
        {
            this.currGravyTiltZ = tilzZ;
        }
        #endregion

        #region raycasts async
        private readonly List<RaycastRequest> raycasts_Todo = new List<RaycastRequest>();
        private readonly Dictionary<int, RaycastResult> raycasts_Done = new Dictionary<int, RaycastResult>();
        private int raycast_WaitingNumber_Counter = 0;
        #endregion

        public FluidPhysics()
        {
            // Seeds the smoothed camera matrix with the current camera, so the first blend in
            // UpdateGravityPhysics starts from the real orientation instead of an all-zero matrix.
            this.SetLastCameraXZ();
        }

        public void SetLastCameraXZ()
        {
            this.lastCameraXZ = GameManager.Camera.GetCameraXZ_World();
        }

        public void UpdateGravity(float deltaSecs)
        {
            //Update gravi
            if (GravyTiltChanging)
            {
                // Step size per call; both axes move by the same amount.
                float change = deltaSecs * GameConstants.GRAVI_CHANGE_FACTOR;

                //Increase gravi X
                if (currGravyTiltX < targetGravyTiltX)
                {
                    currGravyTiltX += change;
                }
                else if (currGravyTiltX > targetGravyTiltX)
                {
                    currGravyTiltX -= change;
                }
                // Snaps once the value is within one step, so it cannot overshoot and oscillate.
                // E.g. with a step of 0.1, a value of 0.95 heading for 1 becomes 1.05; its
                // difference of 0.05 is within the step, so it is set to exactly 1, which ends
                // GravyTiltChanging.
                if (Helper.Diff(currGravyTiltX, targetGravyTiltX) <= change)
                {
                    currGravyTiltX = targetGravyTiltX;
                }

                //Increase gravi Z
                if (currGravyTiltZ < targetGravyTiltZ)
                {
                    currGravyTiltZ += change;
                }
                else if (currGravyTiltZ > targetGravyTiltZ)
                {
                    currGravyTiltZ -= change;
                }
                if (Helper.Diff(currGravyTiltZ, targetGravyTiltZ) <= change)
                {
                    currGravyTiltZ = targetGravyTiltZ;
                }
            }
        }

        public void UpdateGravityPhysics(float deltaSecs, Entity[] allDynEnts, int allDynEntCt)
        {
            // While the tilt changes, sleeping bodies are woken so they react to the new gravity.
            // Only the first allDynEntCt entries of the array are read.
            if (this.GravyTiltChanging)
            {
                for (int i = 0; i < allDynEntCt; i++)
                {
                    RigidBody body = allDynEnts[i].Body;
                    if (body != null && !body.IsActive)
                    {
                        body.IsActive = true;
                    }
                }
            }

            //Update gravi direction
            Matrix cameraXZDif = GameManager.Camera.GetCameraXZ_World() - this.lastCameraXZ;
            // Moves the stored camera matrix, entry by entry, a fraction min(1, 5·deltaSecs) of
            // the way toward the current one. At 60 updates per second about 8% of the gap closes
            // per call, and any step of 0.2 s or more snaps it fully.
            this.lastCameraXZ += cameraXZDif * Math.Min(1, 5 * deltaSecs);
            // The base direction is rotated by the tilt, then by the smoothed camera orientation,
            // then by a half turn about Y, and is then scaled by 10.
            Vector3 newGraviDir = Vector3.TransformNormal(GameConstants.BASE_GRAVITY_DIR, this.GetGraviTiltMatrixWorld() * this.lastCameraXZ * Matrix.CreateRotationY((float)Math.PI));
            newGraviDir *= 10.0f;
            GameManager.Scene.PhysicsSystem.Gravity = JitterConvert.Convert(newGraviDir);
        }

        public Matrix GetGraviTiltMatrixWorld()
        {
            // Each tilt unit is 0.07 of a full turn (about 25.2 degrees), with the sign reversed.
            // With XNA's row vectors, the X rotation applies before the Z rotation.
            return Matrix.CreateRotationX((float)(-this.currGravyTiltX * 0.07f * 2 * Math.PI))
                * Matrix.CreateRotationZ((float)(-this.currGravyTiltZ * 0.07f * 2 * Math.PI));
        }

        public void GetGraviTiltMatrixWorld(out Matrix mat)
        {
            mat = Matrix.CreateRotationX((float)(-this.currGravyTiltX * 0.07f * 2 * Math.PI))
                * Matrix.CreateRotationZ((float)(-this.currGravyTiltZ * 0.07f * 2 * Math.PI));
        }

        /// <summary>
        /// Same X rotation as the world matrix, without the Z tilt.
        /// </summary>
        public Matrix GetGraviTiltMatrixPlayer()
        {
            return Matrix.CreateRotationX((float)(-this.currGravyTiltX * 0.07f * 2 * Math.PI));
        }

        public void GetGraviTiltMatrixPlayer(out Matrix mat)
        {
            mat = Matrix.CreateRotationX((float)(-this.currGravyTiltX * 0.07f * 2 * Math.PI));
        }

        public int RequestRaycast(JVector start, JVector direction, RaycastCallback rayCallback = null)
        {
            // Tickets start at 1 and count up; after int.MaxValue the counter restarts at 0.
            if (this.raycast_WaitingNumber_Counter != int.MaxValue)
            {
                this.raycast_WaitingNumber_Counter++;
            }
            else
            {
                //Should never happen
                this.raycast_WaitingNumber_Counter = 0;
            }
            this.raycasts_Todo.Add(new RaycastRequest(start, direction, rayCallback, raycast_WaitingNumber_Counter));
            return raycast_WaitingNumber_Counter;
        }

        public RaycastResult GetRequestedRaycast(int waitingNumber, bool deleteEntry = true)
        {
            RaycastResult result;
            // Returns null when no result is stored for the number, for example before
            // DoRequestedRaycasts has run. A result stays stored until it is fetched with
            // deleteEntry true.
            this.raycasts_Done.TryGetValue(waitingNumber, out result);
            if (deleteEntry)
            {
                this.raycasts_Done.Remove(waitingNumber);
            }
            return result;
        }

        public void DoRequestedRaycasts()
        {
            while (this.raycasts_Todo.Count > 0)
            {
                // Processes requests in the order they were made; each request is removed only
                // after its result is stored.
                RaycastRequest r = this.raycasts_Todo[0];
                RaycastResult result = new RaycastResult();
                GameManager.Scene.PhysicsSystem.CollisionSystem.Raycast(r.Start, r.Direction, r.RayCallback, out result.OutBody, out result.OutNormal, out result.OutFraction);
                // Dictionary.Add throws if a result with the same ticket is still stored.
                this.raycasts_Done.Add(r.WaitingNumber, result);
                this.raycasts_Todo.RemoveAt(0);
            }
        }
    }

    public class RaycastRequest
    {
        public readonly JVector Start;
        public readonly JVector Direction;
        public readonly int WaitingNumber;
        public readonly RaycastCallback RayCallback = null;

        public RaycastRequest(JVector start, JVector direction, RaycastCallback rayCallback, int waitingNumber)
        {
            Start = start;
            Direction = direction;
            RayCallback = rayCallback;
            WaitingNumber = waitingNumber;
        }
    }

    /// <summary>
    /// Filled through the out parameters of the collision system's Raycast.
    /// </summary>
    public class RaycastResult
    {
        public RigidBody OutBody;
        public JVector OutNormal;
        public Single OutFraction;
    }
}
