// Stand-in for the customised Jitter physics engine: Jitter.Dynamics (RigidBody, Material,
// ContactSettings, ICollidableBodyParent). Own code, written from the game's callers. The game's
// fork gives bodies a parent (the game object owning them) and materials a three-value constructor.
using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.LinearMath;

namespace Jitter.Dynamics
{
    /// <summary> The game object that owns a body; contacts are reported to it. </summary>
    public interface ICollidableBodyParent
    {
        RigidBody Body { get; }
        int CollidableBodyTag { get; }
        void Collided(RigidBody ownBody, RigidBody otherBody, JVector normal, float penetration);
    }

    /// <summary>
    /// Surface values: restitution, static friction, kinetic friction (read off the game's values: the
    /// bouncy block differs from the free block only in the first). Contacts take the larger
    /// restitution and the mean of the two frictions.
    /// </summary>
    public class Material
    {
        internal readonly float Restitution, StaticFriction, KineticFriction;

        public Material(float restitution, float staticFriction, float kineticFriction)
        {
            Restitution = restitution;
            StaticFriction = staticFriction;
            KineticFriction = kineticFriction;
        }
    }

    /// <summary>
    /// AllowedPenetration is the overlap left in place, so resting contacts persist from step to step.
    /// The stand-in pushes overlapping bodies apart directly and keeps BiasFactor and MaximumBias unused.
    /// </summary>
    public class ContactSettings
    {
        public float AllowedPenetration { get; set; } = 0.01f;
        public float BiasFactor { get; set; } = 0.25f;
        public float MaximumBias { get; set; } = 10f;
    }

    public class RigidBody
    {
        private static readonly Material defaultMaterial = new Material(0f, 0.6f, 0.3f);

        private Shape shape;
        internal float InverseMass;
        /// <summary> Inverse inertia in body space. </summary>
        internal JMatrix InverseInertia;
        internal float InactiveTime;
        /// <summary> Position at the start of the current step (for the contacts' push-apart). </summary>
        internal JVector StepStartPosition;
        /// <summary> The shape in world space; replaced whole, as the game's threads read it while others write. </summary>
        internal Primitive[] Primitives;
        private bool isActive = true;
        private JVector position;
        private JMatrix orientation = JMatrix.Identity;

        public RigidBody(Shape shape, Material material) : this(shape, material, null) { }

        public RigidBody(Shape shape, Material material, ICollidableBodyParent parent)
        {
            Shape = shape;
            Material = material ?? defaultMaterial;
            Parent = parent;
            AffectedByGravity = true;
            AllowDeactivation = true;
            Mass = shape.Mass;
        }

        public ICollidableBodyParent Parent { get; set; }
        public Material Material { get; set; }
        public JVector Position
        {
            get { return position; }
            set { position = value; UpdateBoundingBox(); }
        }

        public JMatrix Orientation
        {
            get { return orientation; }
            set { orientation = value; UpdateBoundingBox(); }
        }

        public JVector LinearVelocity { get; set; }
        public JVector AngularVelocity { get; set; }
        public JVector Force { get; set; }
        public bool IsStatic { get; set; }
        public bool AffectedByGravity { get; set; }
        public bool AllowDeactivation { get; set; }
        public JBBox BoundingBox { get; private set; }

        public Shape Shape
        {
            get { return shape; }
            set { shape = value; UpdateBoundingBox(); }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { if (value && !isActive) InactiveTime = 0; isActive = value; }
        }

        public float Mass
        {
            get { return 1f / InverseMass; }
            set
            {
                // Keeps the shape's inertia, scaled to the new mass.
                JVector inertia = shape.Inertia * (value / shape.Mass);
                InverseMass = 1f / value;
                InverseInertia = new JMatrix { M11 = 1f / inertia.X, M22 = 1f / inertia.Y, M33 = 1f / inertia.Z };
            }
        }

        /// <summary> Sets inertia and mass; with setAsInverseValues both are given as inverses (a zero inverse inertia never rotates). </summary>
        public void SetMassProperties(JMatrix inertia, float mass, bool setAsInverseValues)
        {
            if (setAsInverseValues)
            {
                InverseInertia = inertia;
                InverseMass = mass;
            }
            else
            {
                InverseInertia = new JMatrix { M11 = 1f / inertia.M11, M22 = 1f / inertia.M22, M33 = 1f / inertia.M33 };
                InverseMass = 1f / mass;
            }
        }

        public void AddForce(JVector force)
        {
            Force += force;
        }

        public void ApplyImpulse(JVector impulse)
        {
            LinearVelocity += impulse * InverseMass;
        }

        /// <summary> Static and sleeping bodies are not moved by contacts and constraints. </summary>
        internal bool Movable { get { return !IsStatic && isActive; } }

        internal JMatrix InverseInertiaWorld
        {
            get { return JMatrix.Multiply(JMatrix.Multiply(JMatrix.Transpose(Orientation), InverseInertia), Orientation); }
        }

        /// <summary> Applies an impulse at offset r from the centre. </summary>
        internal void ApplyImpulse(JVector impulse, JVector r)
        {
            if (!Movable) return;
            LinearVelocity += impulse * InverseMass;
            AngularVelocity += JVector.Transform(JVector.Cross(r, impulse), InverseInertiaWorld);
        }

        internal JVector VelocityAt(JVector r)
        {
            return LinearVelocity + JVector.Cross(AngularVelocity, r);
        }

        /// <summary> Moves without updating the bounding box (the world does that after the step). </summary>
        internal void Move(JVector delta)
        {
            position += delta;
        }

        /// <summary> Turns by the angular velocity over dt (about a world axis) and keeps the rows orthonormal. </summary>
        internal void Rotate(float dt)
        {
            float w = AngularVelocity.Length();
            if (w == 0f) return;
            JVector k = AngularVelocity * (1f / w);
            float c = (float)System.Math.Cos(w * dt), s = (float)System.Math.Sin(w * dt), t = 1f - c;
            JMatrix r = new JMatrix
            {
                M11 = c + t * k.X * k.X, M12 = t * k.X * k.Y + s * k.Z, M13 = t * k.X * k.Z - s * k.Y,
                M21 = t * k.Y * k.X - s * k.Z, M22 = c + t * k.Y * k.Y, M23 = t * k.Y * k.Z + s * k.X,
                M31 = t * k.Z * k.X + s * k.Y, M32 = t * k.Z * k.Y - s * k.X, M33 = c + t * k.Z * k.Z
            };
            JMatrix o = JMatrix.Multiply(orientation, r);
            JVector x = JVector.Normalize(o.Row(0)), y = o.Row(1);
            y = JVector.Normalize(y - x * JVector.Dot(x, y));
            orientation = JMatrix.FromRows(x, y, JVector.Cross(x, y));
        }

        internal void UpdateBoundingBox()
        {
            List<Primitive> list = new List<Primitive>();
            shape.AddPrimitives(position, orientation, list);
            Primitives = list.ToArray();
            BoundingBox = Shape.Bounds(list);
        }
    }
}
