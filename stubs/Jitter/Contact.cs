// Stand-in for the Jitter physics engine: contact points and their solver (internal to the stand-in).
// Own code. Each contact removes approaching velocity (bouncing back by the restitution above 1 m/s),
// applies friction, and after integration pushes the bodies apart down to the allowed penetration.
using System;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter.Collision
{
    /// <summary> A contact of primitive a with b: normal towards a, Point on b's surface. </summary>
    internal struct Hit
    {
        public JVector Point, Normal;
        public float Penetration;

        /// <summary> The same contact seen from the other primitive. </summary>
        public Hit Flip()
        {
            return new Hit { Point = Point - Normal * Penetration, Normal = Normal * -1f, Penetration = Penetration };
        }
    }

    internal class Contact
    {
        internal readonly RigidBody Body1, Body2;
        /// <summary> Point on body2's surface; normal from body2 to body1. </summary>
        internal readonly JVector Point2, Normal;
        internal readonly float Penetration;

        private JVector r1, r2, frictionImpulse;
        private float massNormal, targetVelocity, staticFriction, kineticFriction, normalImpulse;

        internal Contact(RigidBody body1, RigidBody body2, Hit hit)
        {
            Body1 = body1; Body2 = body2;
            Point2 = hit.Point; Normal = hit.Normal; Penetration = hit.Penetration;
        }

        internal void PrepareForIteration()
        {
            JVector p = Point2 - Normal * (Penetration * 0.5f);
            r1 = p - Body1.Position;
            r2 = p - Body2.Position;
            float k = Mass(Normal);
            massNormal = k > 0 ? 1f / k : 0f;
            float vn = JVector.Dot(RelativeVelocity(), Normal);
            targetVelocity = vn < -1f ? -Math.Max(Body1.Material.Restitution, Body2.Material.Restitution) * vn : 0f;
            staticFriction = (Body1.Material.StaticFriction + Body2.Material.StaticFriction) * 0.5f;
            kineticFriction = (Body1.Material.KineticFriction + Body2.Material.KineticFriction) * 0.5f;
        }

        internal void Iterate()
        {
            float vn = JVector.Dot(RelativeVelocity(), Normal);
            float total = Math.Max(normalImpulse + massNormal * (targetVelocity - vn), 0f);
            Apply(Normal * (total - normalImpulse));
            normalImpulse = total;

            JVector v = RelativeVelocity();
            JVector vt = v - Normal * JVector.Dot(v, Normal);
            float speed = vt.Length();
            if (speed < 1e-6f) return;
            JVector t = vt * (1f / speed);
            float k = Mass(t);
            if (k <= 0) return;
            float max = (speed < 0.1f ? staticFriction : kineticFriction) * normalImpulse;
            JVector friction = frictionImpulse - t * (speed / k);
            float length = friction.Length();
            if (length > max) friction *= max / length;
            Apply(friction - frictionImpulse);
            frictionImpulse = friction;
        }

        /// <summary> After integration: moves the bodies apart along the normal by what is left of the penetration. </summary>
        internal void Separate(float allowedPenetration)
        {
            JVector moved = (Body1.Position - Body1.StepStartPosition) - (Body2.Position - Body2.StepStartPosition);
            float depth = Penetration - JVector.Dot(moved, Normal) - allowedPenetration;
            float w1 = Body1.Movable ? Body1.InverseMass : 0f, w2 = Body2.Movable ? Body2.InverseMass : 0f;
            if (depth <= 0 || w1 + w2 <= 0) return;
            Body1.Move(Normal * (depth * w1 / (w1 + w2)));
            Body2.Move(Normal * (-depth * w2 / (w1 + w2)));
        }

        private JVector RelativeVelocity()
        {
            return Body1.VelocityAt(r1) - Body2.VelocityAt(r2);
        }

        private float Mass(JVector n)
        {
            return Mass(Body1, r1, n) + Mass(Body2, r2, n);
        }

        private static float Mass(RigidBody b, JVector r, JVector n)
        {
            if (!b.Movable) return 0f;
            JVector rn = JVector.Cross(r, n);
            return b.InverseMass + JVector.Dot(JVector.Transform(rn, b.InverseInertiaWorld), rn);
        }

        private void Apply(JVector impulse)
        {
            Body1.ApplyImpulse(impulse, r1);
            Body2.ApplyImpulse(impulse * -1f, r2);
        }
    }
}
