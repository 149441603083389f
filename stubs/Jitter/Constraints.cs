// Stand-in for the Jitter physics engine: Jitter.Dynamics.Constraints (Constraint, PointPointDistance).
// Own code, written from the game's callers. The world calls PrepareForIteration once and Iterate
// ten times per step for every added constraint.
using System;
using Jitter.LinearMath;

namespace Jitter.Dynamics.Constraints
{
    public abstract class Constraint
    {
        public RigidBody Body1 { get; private set; }
        public RigidBody Body2 { get; private set; }

        protected Constraint(RigidBody body1, RigidBody body2)
        {
            Body1 = body1;
            Body2 = body2;
        }

        public abstract void PrepareForIteration(float timestep);
        public abstract void Iterate();
        /// <summary>
        /// The base draws nothing and PointPointDistance does not override it, so this stub's
        /// distance constraint never draws anything; in Jitter, PointPointDistance overrides
        /// DebugDraw to draw a line between its two anchors.
        /// </summary>
        public virtual void DebugDraw(IDebugDrawer drawer) { }
    }

    /// <summary> Keeps two anchor points (fixed on their bodies) at, above or below a distance. </summary>
    public class PointPointDistance : Constraint
    {
        public enum DistanceBehavior { LimitDistance, LimitMaximumDistance, LimitMinimumDistance }

        public DistanceBehavior Behavior { get; set; } = DistanceBehavior.LimitDistance;
        public float Distance { get; set; }
        public float Softness { get; set; } = 0.01f;
        public float BiasFactor { get; set; } = 0.1f;

        private readonly JVector localAnchor1, localAnchor2;
        private JVector r1, r2, n;
        private float effectiveMass, bias, softnessOverDt, accumulatedImpulse;
        private bool skip;

        public PointPointDistance(RigidBody body1, RigidBody body2, JVector anchor1, JVector anchor2)
            : base(body1, body2)
        {
            localAnchor1 = JVector.TransposedTransform(anchor1 - body1.Position, body1.Orientation);
            localAnchor2 = JVector.TransposedTransform(anchor2 - body2.Position, body2.Orientation);
            Distance = (anchor1 - anchor2).Length();
        }

        public override void PrepareForIteration(float timestep)
        {
            r1 = JVector.Transform(localAnchor1, Body1.Orientation);
            r2 = JVector.Transform(localAnchor2, Body2.Orientation);
            JVector dp = (Body2.Position + r2) - (Body1.Position + r1);
            float deltaLength = dp.Length() - Distance;
            skip = (Behavior == DistanceBehavior.LimitMaximumDistance && deltaLength <= 0f)
                || (Behavior == DistanceBehavior.LimitMinimumDistance && deltaLength >= 0f);
            if (skip)
            {
                accumulatedImpulse = 0;
                return;
            }
            n = dp.LengthSquared() != 0f ? JVector.Normalize(dp) : JVector.Zero;
            float k = Mass(Body1, r1) + Mass(Body2, r2);
            softnessOverDt = Softness / timestep;
            k += softnessOverDt;
            effectiveMass = k != 0f ? 1f / k : 0f;
            bias = deltaLength * BiasFactor / timestep;
            Apply(accumulatedImpulse);
        }

        public override void Iterate()
        {
            if (skip) return;
            float jv = JVector.Dot(Body2.VelocityAt(r2) - Body1.VelocityAt(r1), n);
            float lambda = -effectiveMass * (jv + bias + accumulatedImpulse * softnessOverDt);
            float previous = accumulatedImpulse;
            accumulatedImpulse += lambda;
            // A maximum only pulls together, a minimum only pushes apart.
            if (Behavior == DistanceBehavior.LimitMinimumDistance) accumulatedImpulse = Math.Max(accumulatedImpulse, 0f);
            else if (Behavior == DistanceBehavior.LimitMaximumDistance) accumulatedImpulse = Math.Min(accumulatedImpulse, 0f);
            Apply(accumulatedImpulse - previous);
        }

        private float Mass(RigidBody b, JVector r)
        {
            if (!b.Movable) return 0f;
            JVector rn = JVector.Cross(r, n);
            return b.InverseMass + JVector.Dot(JVector.Transform(rn, b.InverseInertiaWorld), rn);
        }

        private void Apply(float lambda)
        {
            Body1.ApplyImpulse(n * -lambda, r1);
            Body2.ApplyImpulse(n * lambda, r2);
        }
    }
}
