/*
 * Wraps a physics body that has no behaviour of its own in the collision-parent interface. The
 * rigid body is assigned later through SetBody. The class ignores collisions and wake-ups, reports
 * zero velocities and a fixed tag, and records whether it accepts shots.
 */
using Jitter;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace ProjectFluid
{
    public class BatchedIBeamBodyParent : ICollidableBodyParent
    {
        private RigidBody body;
        public readonly bool AcceptShot;

        public RigidBody Body => body;

        public void Collided(RigidBody ownBody, RigidBody otherBody, JVector normal, float penetration) {}

        public int CollidableBodyTag => 131072;
        
        public void WakeUp() { }

        public JVector CurrentVelocity => JVector.Zero;

        public JVector LastVelocity => JVector.Zero;

        public BatchedIBeamBodyParent(bool acceptShot) {
            AcceptShot = acceptShot;
        }

        public void SetBody(RigidBody body) {
            this.body = body;
        }
    }
}
