/*
 * One contact between an entity's Jitter body and another body: velocities, normal, penetration
 * depth.
 */
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace ProjectFluid
{
	public struct EntityCollision
	{
		public RigidBody OwnBody;
		public JVector OwnBodyVelocity;
		public RigidBody OtherBody;
		public JVector OtherBodyVelocity;
		public JVector Normal;
		public float Penetration;
	}
}
