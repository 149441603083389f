// Stand-in for the Jitter physics engine: Jitter.World and IDebugDrawer. Own code, written from the
// game's callers. One step: contacts are found (and reported), gravity and forces change the
// velocities, contacts and constraints are solved in ten iterations, bodies move and turn, contacts
// push apart what still overlaps, forces clear, and resting bodies fall asleep after two seconds.
using System.Collections.Generic;
using Jitter.Collision;
using Jitter.Dynamics;
using Jitter.Dynamics.Constraints;
using Jitter.LinearMath;

namespace Jitter
{
    /// <summary> Target of Constraint.DebugDraw. </summary>
    public interface IDebugDrawer
    {
    }

    public class World
    {
        private const int Iterations = 10;
        private const float DeactivationTime = 2f;
        /// <summary> Squared linear and angular speed under which a body counts as resting. </summary>
        internal const float InactiveThresholdSq = 0.1f;

        private readonly List<Constraint> constraints = new List<Constraint>();

        public World(CollisionSystem collision)
        {
            CollisionSystem = collision;
            ContactSettings = new ContactSettings();
            Gravity = new JVector(0, -9.81f, 0);
            AllowDeactivation = true;
        }

        public CollisionSystem CollisionSystem { get; private set; }
        public ContactSettings ContactSettings { get; private set; }
        public JVector Gravity { get; set; }
        public bool AllowDeactivation { get; set; }

        public void AddBody(RigidBody body)
        {
            body.UpdateBoundingBox();
            CollisionSystem.Add(body);
        }

        /// <summary> Removes the body and the constraints attached to it. </summary>
        public bool RemoveBody(RigidBody body)
        {
            lock (constraints) constraints.RemoveAll(c => c.Body1 == body || c.Body2 == body);
            return CollisionSystem.Remove(body);
        }

        public void AddConstraint(Constraint constraint)
        {
            lock (constraints) if (!constraints.Contains(constraint)) constraints.Add(constraint);
        }

        public bool RemoveConstraint(Constraint constraint)
        {
            lock (constraints) return constraints.Remove(constraint);
        }

        public void Clear()
        {
            lock (constraints) constraints.Clear();
            CollisionSystem.Clear();
        }

        /// <summary> Advances by timestep seconds; a step of 0 does nothing. The multithread flag is not used. </summary>
        public void Step(float timestep, bool multithread)
        {
            if (timestep <= 0f) return;
            RigidBody[] bodies = CollisionSystem.Bodies();
            Constraint[] joints;
            lock (constraints) joints = constraints.ToArray();

            // Bodies joined by a constraint wake each other.
            foreach (Constraint c in joints)
                if (c.Body2 != null && (c.Body1.Movable || c.Body2.Movable))
                {
                    if (!c.Body1.IsStatic) c.Body1.IsActive = true;
                    if (!c.Body2.IsStatic) c.Body2.IsActive = true;
                }

            foreach (RigidBody b in bodies)
                b.StepStartPosition = b.Position;
            List<Contact> contacts = CollisionSystem.Detect(bodies, Gravity);

            foreach (RigidBody b in bodies)
                if (b.Movable)
                    b.LinearVelocity += (b.Force * b.InverseMass + (b.AffectedByGravity ? Gravity : JVector.Zero)) * timestep;

            foreach (Contact c in contacts) c.PrepareForIteration();
            foreach (Constraint c in joints) c.PrepareForIteration(timestep);
            for (int i = 0; i < Iterations; i++)
            {
                foreach (Contact c in contacts) c.Iterate();
                foreach (Constraint c in joints) c.Iterate();
            }
            // More passes over the contacts alone, so that light bodies under heavy ones hold.
            for (int i = 0; i < Iterations; i++)
                foreach (Contact c in contacts) c.Iterate();

            foreach (RigidBody b in bodies)
                if (b.Movable)
                {
                    b.Move(b.LinearVelocity * timestep);
                    b.Rotate(timestep);
                }
            // A few passes, so that stacks (a body pressed into another by a third one) come apart too.
            for (int i = 0; i < 4; i++)
                foreach (Contact c in contacts) c.Separate(ContactSettings.AllowedPenetration);

            foreach (RigidBody b in bodies)
            {
                b.Force = JVector.Zero;
                if (b.IsStatic) continue;
                if (AllowDeactivation && b.AllowDeactivation && b.IsActive)
                {
                    if (b.LinearVelocity.LengthSquared() < InactiveThresholdSq && b.AngularVelocity.LengthSquared() < InactiveThresholdSq)
                        b.InactiveTime += timestep;
                    else
                        b.InactiveTime = 0f;
                    if (b.InactiveTime > DeactivationTime)
                    {
                        b.IsActive = false;
                        b.LinearVelocity = JVector.Zero;
                        b.AngularVelocity = JVector.Zero;
                    }
                }
                b.UpdateBoundingBox();
            }
        }
    }
}
