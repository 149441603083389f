// Stand-in for the Jitter physics engine: Jitter.Collision.Shapes. Own code, written from the
// game's callers. Each shape breaks down into the few primitives the collision code knows: spheres,
// capsules and oriented boxes (a cylinder is treated as the box around it).
using System;
using System.Collections.Generic;
using Jitter.LinearMath;

namespace Jitter.Collision.Shapes
{
    /// <summary> A sphere (A, Radius), capsule (segment A-B, Radius) or box (A, Orientation rows, Half) in world space. </summary>
    internal struct Primitive
    {
        public const int Sphere = 0, Capsule = 1, Box = 2;
        public int Kind;
        public JVector A, B, Half;
        public JMatrix Orientation;
        public float Radius;
    }

    public abstract class Shape
    {
        /// <summary> Mass and principal inertia at density 1, as Jitter derives them from the shape. </summary>
        internal float Mass;
        internal JVector Inertia;

        internal abstract void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list);

        public virtual void UpdateShape()
        {
            // Inertia of the box around the shape; spheres override it.
            List<Primitive> prims = new List<Primitive>();
            AddPrimitives(JVector.Zero, JMatrix.Identity, prims);
            JBBox box = Bounds(prims);
            JVector s = box.Max - box.Min;
            Mass = s.X * s.Y * s.Z;
            Inertia = new JVector(s.Y * s.Y + s.Z * s.Z, s.X * s.X + s.Z * s.Z, s.X * s.X + s.Y * s.Y) * (Mass / 12f);
        }

        internal static JBBox Bounds(List<Primitive> prims)
        {
            JBBox box = new JBBox { Min = new JVector(float.MaxValue), Max = new JVector(-float.MaxValue) };
            foreach (Primitive p in prims)
            {
                JVector ext;
                if (p.Kind == Primitive.Box)
                {
                    ext = JVector.Zero;
                    for (int i = 0; i < 3; i++)
                    {
                        JVector axis = p.Orientation.Row(i) * (i == 0 ? p.Half.X : i == 1 ? p.Half.Y : p.Half.Z);
                        ext += new JVector(Math.Abs(axis.X), Math.Abs(axis.Y), Math.Abs(axis.Z));
                    }
                }
                else
                    ext = new JVector(p.Radius);
                JVector b = p.Kind == Primitive.Capsule ? p.B : p.A;
                box.Min = JVector.Min(box.Min, JVector.Min(p.A, b) - ext);
                box.Max = JVector.Max(box.Max, JVector.Max(p.A, b) + ext);
            }
            return box;
        }
    }

    public class BoxShape : Shape
    {
        private readonly JVector size;

        /// <summary> Full edge lengths. </summary>
        public BoxShape(JVector size) { this.size = size; UpdateShape(); }
        public BoxShape(float length, float height, float width) : this(new JVector(length, height, width)) { }

        internal override void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list)
        {
            list.Add(new Primitive { Kind = Primitive.Box, A = position, Orientation = orientation, Half = size * 0.5f });
        }
    }

    public class SphereShape : Shape
    {
        private float radius;

        public SphereShape(float radius) { Radius = radius; }

        public float Radius
        {
            get { return radius; }
            set { radius = value; UpdateShape(); }
        }

        public override void UpdateShape()
        {
            Mass = 4f / 3f * (float)Math.PI * radius * radius * radius;
            Inertia = new JVector(0.4f * Mass * radius * radius);
        }

        internal override void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list)
        {
            list.Add(new Primitive { Kind = Primitive.Sphere, A = position, Radius = radius });
        }
    }

    /// <summary> Cylinder along local Y; collides as the box around it. </summary>
    public class CylinderShape : Shape
    {
        private readonly float height, radius;

        public CylinderShape(float height, float radius) { this.height = height; this.radius = radius; UpdateShape(); }

        internal override void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list)
        {
            list.Add(new Primitive { Kind = Primitive.Box, A = position, Orientation = orientation, Half = new JVector(radius, height * 0.5f, radius) });
        }
    }

    /// <summary> Capsule along local Y; the length excludes the two caps. </summary>
    public class CapsuleShape : Shape
    {
        private readonly float length, radius;

        public CapsuleShape(float length, float radius) { this.length = length; this.radius = radius; UpdateShape(); }

        internal override void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list)
        {
            JVector half = orientation.Row(1) * (length * 0.5f);
            list.Add(new Primitive { Kind = Primitive.Capsule, A = position + half, B = position - half, Radius = radius });
        }
    }

    public class CompoundShape : Shape
    {
        public struct TransformedShape
        {
            internal readonly Shape Shape;
            internal readonly JMatrix Orientation;
            internal readonly JVector Position;

            public TransformedShape(Shape shape, JMatrix orientation, JVector position)
            {
                Shape = shape; Orientation = orientation; Position = position;
            }
        }

        private readonly TransformedShape[] shapes;

        public CompoundShape(TransformedShape[] shapes) { this.shapes = shapes; UpdateShape(); }

        internal override void AddPrimitives(JVector position, JMatrix orientation, List<Primitive> list)
        {
            foreach (TransformedShape s in shapes)
                s.Shape.AddPrimitives(position + JVector.Transform(s.Position, orientation), JMatrix.Multiply(s.Orientation, orientation), list);
        }
    }
}
