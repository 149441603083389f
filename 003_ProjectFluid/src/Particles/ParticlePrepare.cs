/*
 * Picks emission points for a circle emitter. The plane around the origin is tiled with four
 * triangles, and these are split again and again into small leaves, keeping mostly those that
 * touch the ring between MinRadius and MaxRadius. The emitter constructor builds the four top
 * triangles once from its description. Each particle spawn then picks one quarter, walks down to a
 * leaf using cumulative leaf counts, and takes that leaf's centroid. An offset along the normal
 * adds thickness, and the result is scaled by the area size. The description holds the settings
 * and reads and writes them in a fixed field order.
 */
using System;
using Microsoft.Xna.Framework;
using QUARAREN;

namespace ProjectFluid.Particles
{
    //A particle circle acts like a sphere emitter but wit the difference that it releases the particles on a circle
    //and not in a sphere
    public class ParticleCircle : ParticleEmitter
    {
        /// <summary>
        /// Kept for Normal and Thickness, which are read on every spawn; the radii and resolution
        /// are used only while building Triangles.
        /// </summary>
        ParticleCircleDescription CircleDescription;
        /// <summary>
        /// Four quarter triangles that share the origin; built once in the constructor and only
        /// read afterwards.
        /// </summary>
        PCicrle_SubTriangle[] Triangles;

        public ParticleCircle(ParticleCircleDescription description, string techName = "Particle")
            : base(description, techName)
        {
            CircleDescription = description;

            // The two tangents span the plane perpendicular to Normal. Crossing with Up gives a
            // zero vector when Normal is exactly Up or Down, and a zero vector has no direction to
            // normalize, so Right is used for those two cases.
            Vector3 firstTangent;
            if (description.Normal != Vector3.Up && description.Normal != Vector3.Down)
            {
                firstTangent = Vector3.Normalize(Vector3.Cross(description.Normal, Vector3.Up));
            }
            else
            {
                firstTangent = Vector3.Normalize(Vector3.Cross(description.Normal, Vector3.Right));
            }
            // Normal × firstTangent is perpendicular to both, and normalizing it keeps the tangent
            // length independent of Normal's length.
            Vector3 secondTangent = Vector3.Normalize(Vector3.Cross(description.Normal, firstTangent));

            // The four corners form a square whose corners sit 1.5·MaxRadius from the origin. Its
            // edge midpoints lie at 1.5/√2 ≈ 1.06·MaxRadius, so the square covers the whole disc
            // of MaxRadius. Example: MaxRadius 2 puts the corners 3 units out and the edge
            // midpoints about 2.12 out.
            float radius = description.MaxRadius * 1.5f;

            Vector3 cornerUp = firstTangent * radius;
            Vector3 cornerLeft = -(firstTangent * radius);
            Vector3 cornerDown = secondTangent * radius;
            Vector3 cornerRight = -(secondTangent * radius);

            // Each triangle runs from the origin to two neighbouring corners, so together the four
            // tile the square without overlap.
            Triangles = new PCicrle_SubTriangle[4];

            Triangles[0] = new PCicrle_SubTriangle(Vector3.Zero, cornerUp, cornerRight, CircleDescription.ParticleResolution, description.MinRadius, description.MaxRadius);
            Triangles[1] = new PCicrle_SubTriangle(Vector3.Zero, cornerRight, cornerLeft, CircleDescription.ParticleResolution, description.MinRadius, description.MaxRadius);
            Triangles[2] = new PCicrle_SubTriangle(Vector3.Zero, cornerLeft, cornerDown, CircleDescription.ParticleResolution, description.MinRadius, description.MaxRadius);
            Triangles[3] = new PCicrle_SubTriangle(Vector3.Zero, cornerDown, cornerUp, CircleDescription.ParticleResolution, description.MinRadius, description.MaxRadius);
        }

        /// <summary>
        /// Each particle gets its own independently drawn point, while the start translation and
        /// world matrix are passed through unchanged.
        /// </summary>
        protected override void CreateNewParticles(int count, float eAreaSize, float lifeLengthFactor, Vector3 startTranslation, ref Matrix startWorld)
        {
            for (int i = 0; i < count; i++)
            {
                CreateNewParticle(RandomPointOnCircle(eAreaSize), lifeLengthFactor, startTranslation, Vector3.Zero, ref startWorld);
            }
        }

        /// <summary>
        /// Each quarter is chosen with chance 1/4 whatever its leaf count, and the leaf inside it
        /// is chosen by GetRandomPointOnTriangle. The thickness offset comes from GetRandomVector3
        /// between -tVect and tVect, where tVect is half the thickness along Normal, so Thickness 0
        /// adds nothing. Both parts are then scaled by eAreaSize together.
        /// </summary>
        private Vector3 RandomPointOnCircle(float eAreaSize)
        {
            Vector3 tVect = (CircleDescription.Thickness / 2) * CircleDescription.Normal;
            return (Triangles[Helper.Random.Next(4)].GetRandomPointOnTriangle(Helper.Random) + ParticleEmitter.GetRandomVector3(-tVect, tVect)) * eAreaSize;
        }
    }

    public class ParticleCircleDescription : ParticleEmitterDescription
    {
        public Vector3 Normal;
        public float MinRadius;
        public float MaxRadius;
        public float Thickness;
        public float ParticleResolution;

        /// <summary>
        /// Defaults describe a horizontal ring (Normal Up) from radius 1 to 2 with no thickness.
        /// </summary>
        public ParticleCircleDescription(string textureName)
            : base(textureName)
        {
            Normal = Vector3.Up;
            MinRadius = 1.0f;
            MaxRadius = 2.0f;
            ParticleResolution = .0001f;
            Thickness = 0;
        }

        /// <summary>
        /// Fields are read in the same order WriteToStream writes them. Version 1 or lower data has
        /// no Thickness field, so Thickness falls back to 0.
        /// </summary>
        public ParticleCircleDescription(StreamOperator stream, int version)
            : base(stream, version)
        {
            Normal = ProjectFluid.Util.ValueReader.ReadVector3(stream);
            MinRadius = stream.ReadSingle();
            MaxRadius = stream.ReadSingle();
            ParticleResolution = stream.ReadSingle();

            if (version > 1)
                Thickness = stream.ReadSingle();
            else
                Thickness = 0;

        }

        /// <summary>
        /// Thickness is written every time, so the output matches the layout the reader expects
        /// when version is above 1.
        /// </summary>
        public override void WriteToStream(StreamOperator stream)
        {
            base.WriteToStream(stream);
            ProjectFluid.Util.ValueWriter.Write(stream, Normal);
            stream.Write(MinRadius);
            stream.Write(MaxRadius);
            stream.Write(ParticleResolution);
            stream.Write(Thickness);
        }

        public override ParticleEmitter CreateParticleEmitter()
        {
            return new ParticleCircle(this, "Particle");
        }

        protected override short GetTypeCode()
        {
            return 6;
        }
    }

    /// <summary>
    /// One node of the subdivision tree. A node whose Surface exceeds maxSurface is split at its
    /// edge midpoints into up to four children; any other node is a leaf that counts as one sample
    /// point.
    /// </summary>
    public struct PCicrle_SubTriangle
    {
        public readonly PCicrle_SubTriangle[] Children;
        /// <summary>
        /// Cumulative leaf counts: entry i is the number of leaves in all children before i, so
        /// each child owns a run of values as long as its leaf count.
        /// </summary>
        int[] ChildrenChanches;
        /// <summary>
        /// Number of leaves below this node: 1 for a leaf, and 0 for a split node whose children
        /// were all dropped.
        /// </summary>
        public readonly int TotalChildren;
        public readonly Vector3 Corner1;
        public readonly Vector3 Corner2;
        public readonly Vector3 Corner3;
        /// <summary>
        /// Squared length of the edge cross product, which is four times the squared area. It is
        /// compared with maxSurface (the description's ParticleResolution), and halving every edge
        /// divides it by 16.
        /// </summary>
        public readonly float Surface;
        public readonly Vector3 Center;

        public PCicrle_SubTriangle(Vector3 corner1, Vector3 corner2, Vector3 corner3, float maxSurface, float minRadius, float maxRadius)
        {
            Corner1 = corner1;
            Corner2 = corner2;
            Corner3 = corner3;
            Center = (Corner1 + Corner2 + Corner3) / 3;

            Vector3 tCross = Vector3.Cross(Corner2 - Corner1, Corner3 - Corner1);
            Surface = tCross.LengthSquared();

            // Example with the defaults: MaxRadius 2 gives top legs of length 3 at right angles,
            // so Surface = 9² = 81. Each level divides this by 16. Depth 4 has about 0.00124,
            // still above 10·0.0001, so all its children are kept. Depth 5 has about 0.000077, at
            // or below 0.0001, so those nodes are leaves, 4^5 = 1024 per quarter.
            if (Surface > maxSurface)
            {
                Vector3 tPoint1 = (Vector3.Add(Corner1, Corner2)) / 2;
                Vector3 tPoint2 = (Vector3.Add(Corner2, Corner3)) / 2;
                Vector3 tPoint3 = (Vector3.Add(Corner3, Corner1)) / 2;

                // Distances from the origin of the three corners and the three edge midpoints.
                // Each child below is tested with the three of these that are its own vertices.
                float tRadius1 = Corner1.Length();
                float tRadius2 = Corner2.Length();
                float tRadius3 = Corner3.Length();
                float tRadius4 = tPoint1.Length();
                float tRadius5 = tPoint2.Length();
                float tRadius6 = tPoint3.Length();

                System.Collections.Generic.List<PCicrle_SubTriangle> listChildren = new System.Collections.Generic.List<PCicrle_SubTriangle>();
                TotalChildren = 0;
                // Above ten times the leaf limit, children are kept unconditionally. Large
                // triangles are therefore never dropped just because none of their vertices falls
                // inside the ring.
                float tCompareValue = maxSurface * 10;

                //Test if we should create the triangles
                if (Surface > tCompareValue || (tRadius1 >= minRadius && tRadius1 <= maxRadius) || (tRadius4 >= minRadius && tRadius4 <= maxRadius) || (tRadius6 >= minRadius && tRadius6 <= maxRadius))
                {
                    // Corner child at Corner1. It is kept when forced by size or when any of its
                    // vertices lies within [minRadius, maxRadius]; the other three children follow
                    // the same rule and together tile the parent.
                    PCicrle_SubTriangle tTriangle = new PCicrle_SubTriangle(Corner1, tPoint1, tPoint3, maxSurface, minRadius, maxRadius);
                    listChildren.Add(tTriangle);
                    TotalChildren += tTriangle.TotalChildren;
                }

                if (Surface > tCompareValue || (tRadius6 >= minRadius && tRadius6 <= maxRadius) || (tRadius4 >= minRadius && tRadius4 <= maxRadius) || (tRadius5 >= minRadius && tRadius5 <= maxRadius))
                {
                    // Middle child, made only of the three edge midpoints.
                    PCicrle_SubTriangle tTriangle = new PCicrle_SubTriangle(tPoint3, tPoint1, tPoint2, maxSurface, minRadius, maxRadius);
                    listChildren.Add(tTriangle);
                    TotalChildren += tTriangle.TotalChildren;
                }

                if (Surface > tCompareValue || (tRadius4 >= minRadius && tRadius4 <= maxRadius) || (tRadius2 >= minRadius && tRadius2 <= maxRadius) || (tRadius5 >= minRadius && tRadius5 <= maxRadius))
                {
                    PCicrle_SubTriangle tTriangle = new PCicrle_SubTriangle(tPoint1, Corner2, tPoint2, maxSurface, minRadius, maxRadius);
                    listChildren.Add(tTriangle);
                    TotalChildren += tTriangle.TotalChildren;
                }

                if (Surface > tCompareValue || (tRadius6 >= minRadius && tRadius6 <= maxRadius) || (tRadius5 >= minRadius && tRadius5 <= maxRadius) || (tRadius3 >= minRadius && tRadius3 <= maxRadius))
                {
                    PCicrle_SubTriangle tTriangle = new PCicrle_SubTriangle(tPoint3, tPoint2, Corner3, maxSurface, minRadius, maxRadius);
                    listChildren.Add(tTriangle);
                    TotalChildren += tTriangle.TotalChildren;
                }


                Children = listChildren.ToArray();

                // Offsets are built once all children are known, and the first child starts at 0.
                // Example: leaf counts 3, 1, 4 give offsets 0, 3, 4 and TotalChildren 8.
                ChildrenChanches = new int[Children.Length];

                if (Children.Length > 0)
                {
                    ChildrenChanches[0] = 0;
                    for (int i = 1; i < ChildrenChanches.Length; i++)
                        ChildrenChanches[i] = ChildrenChanches[i - 1] + Children[i - 1].TotalChildren;
                }
            }
            else
            {
                // Leaf: it counts as one sample point, its Center.
                Children = null;
                ChildrenChanches = null;
                TotalChildren = 1;
            }
        }

        /// <summary>
        /// Walks down the tree, choosing each child with chance proportional to its leaf count, and
        /// returns the Center of the leaf it reaches. Every leaf is therefore equally likely, and
        /// points come from a fixed set of centroids.
        /// </summary>
        public Vector3 GetRandomPointOnTriangle(ThreadSafeRandom random)
        {
            if (Children != null)
            {
                // Next(1, TotalChildren + 1) excludes its upper bound, so the largest value is
                // TotalChildren. If every child is pruned, TotalChildren is 0 and this
                // call can throw.
                int rand = random.Next(1, TotalChildren + 1);

                // Scanning from the last offset down, the first offset below rand picks the child.
                // With offsets 0, 3, 4 and total 8, rand 1–3 selects child 0, rand 4 selects child
                // 1, and rand 5–8 selects child 2.
                for (int i = ChildrenChanches.Length - 1; i >= 0; i--)
                {
                    if (rand > ChildrenChanches[i])
                        return (Children[i].GetRandomPointOnTriangle(random));
                }
                throw new Exception("Invalid Triangle Values");
            }
            else
                return Center;
        }
    }
}
