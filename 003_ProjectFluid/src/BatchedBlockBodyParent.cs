/*
 * Acts as the physics-body owner for batched blocks. It holds a rigid body attached after
 * construction through SetBody, reports zero velocities, ignores collisions and wake-up requests,
 * and logs engine faults.
 */
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace ProjectFluid
{
    public class BatchedBlockBodyParent : ICollidableBodyParent
    {
        public RigidBody Body
        {
            get { return body; }
        }
        RigidBody body;

        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        public readonly bool AcceptShot;

        public void Collided(RigidBody ownBody, RigidBody otherBody, JVector normal, float penetration)
        {

        }

        public int CollidableBodyTag
        {
            get { return 131072; }
        }

        public void WakeUp()
        {
        }

        public JVector CurrentVelocity
        {
            get { return JVector.Zero; }
        }

        public JVector LastVelocity
        {
            get { return JVector.Zero; }
        }

        public BatchedBlockBodyParent(bool acceptShot)
        {
            AcceptShot = acceptShot;
        }
        
        /// <summary>
        /// Body stays null until this is called, so a freshly built instance reports no body.
        /// </summary>
        public void SetBody(RigidBody body)
        {
            this.body = body;
        }

        /// <summary>
        /// Virtual so subclasses can handle faults; the base logs a warning and then fails a debug
        /// assertion, which only halts debug builds.
        /// </summary>
        public virtual void OnPhysicEngineFault(PhysicEngineFaultType faultType)
        {
            GameManager.Logger.LogWarning(ToString(), "", "PhysicEngineFault: " + faultType);
            System.Diagnostics.Debug.Assert(false, "Unhandled  PhysicEngineFault " + faultType + " for " + ToString());
        }
    }
}
