/*
 * Acts as the collision parent for a rigid body that SetBody attaches after construction. It
 * reports the CollidableBodyChild tag and zero velocities, and ignores collisions and wake-ups. A
 * physics fault is logged as a warning and then stops at an assertion in debug builds.
 */
using Jitter.Dynamics;
using Jitter.LinearMath;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    public class BatchedPipeBodyParent : ICollidableBodyParent
    {
        private RigidBody body;

        /// <summary>
        /// Stays null until SetBody is called.
        /// </summary>
        public RigidBody Body
        {
            get { return body; }
        }

        public void Collided(RigidBody ownBody, RigidBody otherBody, JVector normal, float penetration)
        {
        }

        public int CollidableBodyTag
        {
            get { return (int)TrueJitterTags.CollidableBodyChild; }
        }

        public void WakeUp()
        {
        }

        /// <summary>
        /// Both velocities are always zero, so the body is reported as never moving.
        /// </summary>
        public JVector CurrentVelocity { get { return JVector.Zero; } }
        public JVector LastVelocity { get { return JVector.Zero; } }

        public BatchedPipeBodyParent()
        {
        }

        public void SetBody(RigidBody body)
        {
            this.body = body;
        }

        public virtual void OnPhysicEngineFault(PhysicEngineFaultType faultType)
        {
            GameManager.Logger.LogWarning(ToString(), "", "PhysicEngineFault: " + faultType);
            // Runs after the log call, so the warning is recorded even when the assertion halts a
            // debug run.
            System.Diagnostics.Debug.Assert(false, "Unhandled  PhysicEngineFault " + faultType + " for " + ToString());
        }
    }
}
