// Stand-in for the Jitter physics engine: Jitter.Collision (CollisionSystem, CollisionSystemPersistentSAP,
// raycasts, contact events). Own code, written from the game's callers. Detection sweeps the bounding
// boxes along X, then per primitive: sphere-sphere and sphere-box exact, capsules sampled as spheres
// along their segment (deepest contact kept), box-box by separating axes and clipped edges.
using System;
using System.Collections.Generic;
using Jitter.Collision.Shapes;
using Jitter.Dynamics;
using Jitter.LinearMath;

namespace Jitter.Collision
{
    /// <summary> Filter for raycasts: return true to accept the hit. </summary>
    public delegate bool RaycastCallback(RigidBody body, JVector normal, float fraction);

    /// <summary> A contact; the normal points from body2 to body1, point1 lies on body1, point2 on body2. </summary>
    public delegate void CollisionDetectedHandler(RigidBody body1, RigidBody body2, JVector point1, JVector point2, JVector normal, float penetration);

    public abstract class CollisionSystem
    {
        public event CollisionDetectedHandler CollisionDetected;

        private readonly List<RigidBody> bodies = new List<RigidBody>();

        internal void Add(RigidBody body) { lock (bodies) if (!bodies.Contains(body)) bodies.Add(body); }
        internal bool Remove(RigidBody body) { lock (bodies) return bodies.Remove(body); }
        internal void Clear() { lock (bodies) bodies.Clear(); }
        internal RigidBody[] Bodies() { lock (bodies) return bodies.ToArray(); }

        /// <summary>
        /// Nearest hit the filter accepts, with fraction in units of the direction's length (the ray
        /// is unbounded). A ray starting inside a shape hits it at fraction 0 with a zero normal.
        /// No hit: body null, normal zero, fraction float.MaxValue.
        /// </summary>
        public bool Raycast(JVector rayOrigin, JVector rayDirection, RaycastCallback raycast,
            out RigidBody body, out JVector normal, out float fraction)
        {
            body = null; normal = JVector.Zero; fraction = float.MaxValue;
            foreach (RigidBody b in Bodies())
            {
                float best = float.MaxValue; JVector bestNormal = JVector.Zero;
                foreach (Primitive p in b.Primitives)
                {
                    float f; JVector n;
                    if (RayPrimitive(p, rayOrigin, rayDirection, out f, out n) && f < best) { best = f; bestNormal = n; }
                }
                if (best < fraction && (raycast == null || raycast(b, bestNormal, best)))
                {
                    body = b; normal = bestNormal; fraction = best;
                }
            }
            return body != null;
        }

        private static bool RayPrimitive(Primitive p, JVector o, JVector d, out float t, out JVector n)
        {
            t = float.MaxValue; n = JVector.Zero;
            if (p.Kind == Primitive.Capsule)
            {
                foreach (Primitive s in Samples(p))
                {
                    float ts; JVector ns;
                    if (RayPrimitive(s, o, d, out ts, out ns) && ts < t) { t = ts; n = ns; }
                }
                return t < float.MaxValue;
            }
            if (p.Kind == Primitive.Sphere)
            {
                JVector oc = o - p.A;
                float a = d.LengthSquared(), b = JVector.Dot(oc, d), c = oc.LengthSquared() - p.Radius * p.Radius;
                if (c <= 0) { t = 0; return true; }
                float disc = b * b - a * c;
                if (disc < 0 || b >= 0 || a == 0) return false;
                t = (-b - (float)Math.Sqrt(disc)) / a;
                n = JVector.Normalize(o + d * t - p.A);
                return true;
            }
            // Box: slabs in box space.
            JVector lo = JVector.TransposedTransform(o - p.A, p.Orientation), ld = JVector.TransposedTransform(d, p.Orientation);
            float tmin = float.MinValue, tmax = float.MaxValue; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(lo, i), di = Get(ld, i), h = Get(p.Half, i);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > h) return false;
                    continue;
                }
                float t1 = (-h - oi) / di, t2 = (h - oi) / di;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0 ? -1 : 1; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax || tmax < 0) return false;
            }
            if (tmin <= 0) { t = 0; return true; }
            t = tmin;
            n = p.Orientation.Row(axis) * sign;
            return true;
        }

        /// <summary> Finds the contacts of all pairs in which at least one body moves, and raises CollisionDetected for each. </summary>
        internal List<Contact> Detect(RigidBody[] all, JVector gravity)
        {
            List<Contact> contacts = new List<Contact>();
            List<Hit> hits = new List<Hit>();
            // Sweep along X: only bodies whose boxes overlap in X are looked at.
            RigidBody[] sorted = (RigidBody[])all.Clone();
            float[] minX = new float[sorted.Length];
            for (int i = 0; i < sorted.Length; i++) minX[i] = sorted[i].BoundingBox.Min.X;
            Array.Sort(minX, sorted);
            // The first pass only wakes sleeping bodies that moving ones run into, so that their own
            // contacts are found in the second.
            for (int pass = 0; pass < 2; pass++)
            for (int i = 0; i < sorted.Length; i++)
            {
                RigidBody a = sorted[i];
                for (int j = i + 1; j < sorted.Length && minX[j] <= a.BoundingBox.Max.X; j++)
                {
                    RigidBody b = sorted[j];
                    if ((!a.Movable && !b.Movable) || !Overlap(a.BoundingBox, b.BoundingBox)) continue;
                    if (pass == 0)
                    {
                        WakeUp(a, b);
                        WakeUp(b, a);
                        continue;
                    }
                    hits.Clear();
                    foreach (Primitive pa in a.Primitives)
                        foreach (Primitive pb in b.Primitives)
                            Collide(pa, pb, hits);
                    if (hits.Count == 0) continue;
                    foreach (Hit h in hits)
                    {
                        // The body on the gravity side becomes body2, so a ground contact's normal points up.
                        Contact c = JVector.Dot(h.Normal, gravity) > 0
                            ? new Contact(b, a, h.Flip())
                            : new Contact(a, b, h);
                        contacts.Add(c);
                        CollisionDetected?.Invoke(c.Body1, c.Body2, c.Point2 - c.Normal * c.Penetration, c.Point2, c.Normal, c.Penetration);
                    }
                }
            }
            return contacts;
        }

        /// <summary> A moving body wakes a sleeping one it runs into. </summary>
        private static void WakeUp(RigidBody sleeper, RigidBody mover)
        {
            if (!sleeper.IsStatic && !sleeper.IsActive && mover.Movable && mover.LinearVelocity.LengthSquared() > World.InactiveThresholdSq)
                sleeper.IsActive = true;
        }

        private static bool Overlap(JBBox a, JBBox b)
        {
            return a.Min.X <= b.Max.X && b.Min.X <= a.Max.X && a.Min.Y <= b.Max.Y && b.Min.Y <= a.Max.Y
                && a.Min.Z <= b.Max.Z && b.Min.Z <= a.Max.Z;
        }

        private static float Get(JVector v, int i) { return i == 0 ? v.X : i == 1 ? v.Y : v.Z; }

        /// <summary> Spheres along a capsule's segment, at most a radius apart. </summary>
        private static IEnumerable<Primitive> Samples(Primitive c)
        {
            JVector seg = c.B - c.A;
            int n = 2 + (int)(seg.Length() / c.Radius);
            for (int i = 0; i < n; i++)
                yield return new Primitive { Kind = Primitive.Sphere, A = c.A + seg * (i / (float)(n - 1)), Radius = c.Radius };
        }

        /// <summary> Adds the contacts of a with b; normals point to a, Point lies on b's surface. </summary>
        private static void Collide(Primitive a, Primitive b, List<Hit> hits)
        {
            if (a.Kind == Primitive.Capsule || b.Kind == Primitive.Capsule)
            {
                int start = hits.Count;
                bool first = a.Kind == Primitive.Capsule;
                foreach (Primitive s in Samples(first ? a : b))
                    Collide(first ? s : a, first ? b : s, hits);
                if (hits.Count == start) return;
                Hit deepest = hits[start];
                for (int i = start + 1; i < hits.Count; i++)
                    if (hits[i].Penetration > deepest.Penetration) deepest = hits[i];
                hits.RemoveRange(start, hits.Count - start);
                hits.Add(deepest);
            }
            else if (a.Kind == Primitive.Sphere && b.Kind == Primitive.Sphere)
            {
                JVector d = a.A - b.A;
                float dist = d.Length(), pen = a.Radius + b.Radius - dist;
                if (pen <= 0) return;
                JVector n = dist > 1e-6f ? d * (1f / dist) : JVector.Up;
                hits.Add(new Hit { Point = b.A + n * b.Radius, Normal = n, Penetration = pen });
            }
            else if (a.Kind == Primitive.Sphere)
                SphereBox(a, b, hits, false);
            else if (b.Kind == Primitive.Sphere)
                SphereBox(b, a, hits, true);
            else
                BoxBox(a, b, hits);
        }

        private static void SphereBox(Primitive s, Primitive box, List<Hit> hits, bool flip)
        {
            JVector l = JVector.TransposedTransform(s.A - box.A, box.Orientation);
            JVector c = JVector.Min(JVector.Max(l, box.Half * -1f), box.Half);
            Hit h;
            if (c == l)
            {
                // Centre inside: out through the nearest face.
                int axis = NearestFace(l, box.Half);
                float sign = Get(l, axis) < 0 ? -1 : 1, depth = Get(box.Half, axis) - Math.Abs(Get(l, axis));
                h.Normal = box.Orientation.Row(axis) * sign;
                h.Penetration = s.Radius + depth;
                h.Point = s.A + h.Normal * depth;
            }
            else
            {
                h.Point = box.A + JVector.Transform(c, box.Orientation);
                JVector d = s.A - h.Point;
                float dist = d.Length();
                h.Penetration = s.Radius - dist;
                if (h.Penetration <= 0) return;
                h.Normal = d * (1f / dist);
            }
            hits.Add(flip ? h.Flip() : h);
        }

        /// <summary>
        /// Separating axes (the faces and edge pairs of both boxes) give the normal, the face axis of least
        /// overlap; the contacts are the ends of each box's edges clipped to the other box (a little
        /// enlarged, so faces lying on each other count) that lie below its surface along the normal.
        /// </summary>
        private static void BoxBox(Primitive a, Primitive b, List<Hit> hits)
        {
            JVector d = a.A - b.A, n = JVector.Zero;
            float pen = float.MaxValue;
            for (int k = 0; k < 15; k++)
            {
                JVector axis = k < 3 ? a.Orientation.Row(k) : k < 6 ? b.Orientation.Row(k - 3)
                    : JVector.Cross(a.Orientation.Row((k - 6) / 3), b.Orientation.Row((k - 6) % 3));
                if (axis.LengthSquared() < 1e-6f) continue;
                axis = JVector.Normalize(axis);
                float overlap = Radius(a, axis) + Radius(b, axis) - Math.Abs(JVector.Dot(d, axis));
                if (overlap <= 0) return;
                if (k < 6 && overlap < pen) { pen = overlap; n = JVector.Dot(d, axis) < 0 ? axis * -1f : axis; }
            }
            int start = hits.Count;
            float topOfB = JVector.Dot(b.A, n) + Radius(b, n), bottomOfA = JVector.Dot(a.A, n) - Radius(a, n);
            foreach (JVector p in ClippedEdges(a, b))
            {
                float depth = topOfB - JVector.Dot(p, n);
                if (depth > 0) AddOnce(hits, start, new Hit { Point = p + n * depth, Normal = n, Penetration = depth });
            }
            foreach (JVector p in ClippedEdges(b, a))
            {
                float depth = JVector.Dot(p, n) - bottomOfA;
                if (depth > 0) AddOnce(hits, start, new Hit { Point = p, Normal = n, Penetration = depth });
            }
        }

        private static void AddOnce(List<Hit> hits, int start, Hit h)
        {
            for (int i = start; i < hits.Count; i++)
                if ((hits[i].Point - h.Point).LengthSquared() < 1e-6f) return;
            hits.Add(h);
        }

        /// <summary> Half the box's extent along a unit axis. </summary>
        private static float Radius(Primitive box, JVector axis)
        {
            return box.Half.X * Math.Abs(JVector.Dot(box.Orientation.Row(0), axis))
                + box.Half.Y * Math.Abs(JVector.Dot(box.Orientation.Row(1), axis))
                + box.Half.Z * Math.Abs(JVector.Dot(box.Orientation.Row(2), axis));
        }

        /// <summary> The end points of box's twelve edges, each clipped to other (enlarged by a small margin). </summary>
        private static IEnumerable<JVector> ClippedEdges(Primitive box, Primitive other)
        {
            const float margin = 0.01f;
            JVector[] corners = new JVector[8];
            for (int k = 0; k < 8; k++)
            {
                corners[k] = box.A;
                for (int i = 0; i < 3; i++)
                    corners[k] += box.Orientation.Row(i) * (((k >> i) & 1) == 0 ? -Get(box.Half, i) : Get(box.Half, i));
            }
            for (int k = 0; k < 8; k++)
                for (int e = 0; e < 3; e++)
                {
                    if (((k >> e) & 1) != 0) continue;
                    JVector p0 = corners[k], p1 = corners[k | (1 << e)];
                    JVector l0 = JVector.TransposedTransform(p0 - other.A, other.Orientation), ld = JVector.TransposedTransform(p1 - p0, other.Orientation);
                    float t0 = 0, t1 = 1;
                    for (int i = 0; i < 3 && t0 <= t1; i++)
                    {
                        float o = Get(l0, i), dir = Get(ld, i), h = Get(other.Half, i) + margin;
                        if (Math.Abs(dir) < 1e-9f)
                        {
                            if (Math.Abs(o) > h) t1 = -1;
                            continue;
                        }
                        float ta = (-h - o) / dir, tb = (h - o) / dir;
                        t0 = Math.Max(t0, Math.Min(ta, tb));
                        t1 = Math.Min(t1, Math.Max(ta, tb));
                    }
                    if (t0 > t1) continue;
                    yield return p0 + (p1 - p0) * t0;
                    yield return p0 + (p1 - p0) * t1;
                }
        }

        private static int NearestFace(JVector l, JVector half)
        {
            int axis = 0;
            for (int i = 1; i < 3; i++)
                if (Get(half, i) - Math.Abs(Get(l, i)) < Get(half, axis) - Math.Abs(Get(l, axis))) axis = i;
            return axis;
        }
    }

    public class CollisionSystemPersistentSAP : CollisionSystem
    {
    }
}
