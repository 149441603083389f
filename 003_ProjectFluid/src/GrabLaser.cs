/*
 * Draws the gravity gun's grab beam as one camera-facing strip of quads. The constructor loads the
 * Laser effect and its texture and builds a fixed vertex and index buffer once. SetCurrentShot and
 * SetWeaponAnchorPos supply the two ends, Update counts down a start delay, and Draw, once the
 * delay is over, computes the strip's sideways offsets at both ends and hands everything to the
 * effect. Nothing is drawn while no target is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Beam drawn from the weapon anchor to the entity the gravity gun drags, with the same fade-in
    /// and quad strip as Laser.
    /// </summary>
    public class GrabLaser
    {
        /// <summary>
        /// What the beam points at: the dragged entity, the point on it, the beam thickness and
        /// its strength.
        /// </summary>
        public class Target
        {
            /// <summary>
            /// The fields are read-only, so a new point or strength means passing a new Target to
            /// SetCurrentShot.
            /// </summary>
            public readonly float Thickness;
            public readonly Vector3 Point;
            public readonly float Strength;
            public readonly Entity Entity;

            public Target(float thickness, Vector3 point, float strength, Entity entity)
            {
                Thickness = thickness;
                Point = point;
                Strength = strength;
                Entity = entity;
            }
        }

        private const int COUNT_SEGMENTS = 50;
        /// <summary>
        /// Seconds of Update that must pass after a new target entity before Draw shows the beam.
        /// </summary>
        private const float START_TIME = 0.3f;
        /// <summary>
        /// Target.Thickness is scaled by this, so a thickness of 5 gives an offset of 0.2 at each
        /// end.
        /// </summary>
        private const float THICKNESS_SCALE = 0.04f;
        private const float STIFFNESS = 0.1f;

        private readonly Effect effect_;
        private readonly VertexBuffer vb_;
        private readonly IndexBuffer ib_;
        private Target target_;
        private Vector3 weaponAnchorPos_;
        private float time_;
        private float fadeinTTL = -1;

        public GrabLaser()
        {
            this.effect_ = GameManager.EffectManager.Get("Laser");
            this.effect_.Parameters["LASERTEX"].SetValue(GameManager.TextureManager.LoadNoAsync<Texture2D>("lasertex", null));

            // Each segment is a quad of four vertices and six indices, 200 and 300 for 50
            // segments; the largest index, 199, fits the 16-bit index buffer.
            VertexPositionTexture[] vertices = new VertexPositionTexture[4 * COUNT_SEGMENTS];
            ushort[] indices = new ushort[6 * COUNT_SEGMENTS];
            for (int i = 0; i < COUNT_SEGMENTS; i++)
            {
                float start = (float)i / COUNT_SEGMENTS;
                float end = (float)(i + 1) / COUNT_SEGMENTS;
                // Positions stay zero and only texture coordinates carry data: V runs over the
                // segment's share of 0 to 1 along the beam and U is 0 or 1 across it, so placement
                // depends on the effect parameters set in Draw.
                vertices[i * 4] = new VertexPositionTexture(Vector3.Zero, new Vector2(0, start));
                vertices[i * 4 + 1] = new VertexPositionTexture(Vector3.Zero, new Vector2(1, start));
                vertices[i * 4 + 2] = new VertexPositionTexture(Vector3.Zero, new Vector2(1, end));
                vertices[i * 4 + 3] = new VertexPositionTexture(Vector3.Zero, new Vector2(0, end));

                // Triangles (0,1,2) and (2,3,0) cover each quad, and no vertex is shared between
                // segments.
                indices[i * 6] = (ushort)(i * 4);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);
                indices[i * 6 + 3] = (ushort)(i * 4 + 2);
                indices[i * 6 + 4] = (ushort)(i * 4 + 3);
                indices[i * 6 + 5] = (ushort)(i * 4);
            }

            var device = GameManager.Renderer.GraphicsDevice;
            this.vb_ = new VertexBuffer(device, VertexPositionTexture.VertexDeclaration, vertices.Length, BufferUsage.WriteOnly);
            this.vb_.SetData(vertices);
            this.ib_ = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            this.ib_.SetData(indices);
        }

        /// <summary>
        /// A target on another entity than before restarts the fade-in; the same entity only
        /// updates point and strength.
        /// </summary>
        public void SetCurrentShot(Target target)
        {
            // A null target clears the beam but leaves fadeinTTL alone; since target_ is then
            // null, the next non-null target restarts the delay whatever its entity.
            if (target != null && (target_ == null || target_.Entity != target.Entity))
            {
                fadeinTTL = START_TIME;
            }
            target_ = target;
        }

        public bool HasCurrentShot()
        {
            return target_ != null;
        }

        public void SetWeaponAnchorPos(Vector3 weaponAnchorPos)
        {
            weaponAnchorPos_ = weaponAnchorPos;
        }

        public void Update(float dt)
        {
            if (target_ == null) return;
            // Counting stops once the value is negative. With dt 0.1, 0.3 falls to about zero
            // after three updates, and Draw starts once it is no longer above zero.
            if (fadeinTTL >= 0)
                fadeinTTL -= dt;
        }

        public void Draw(float dt)
        {
            if (target_ == null || fadeinTTL > 0)
                return;

            // time_ advances only while the beam is drawn and feeds the effect's TIME.
            time_ += dt;
            Vector3 centerA = weaponAnchorPos_;
            Vector3 centerB = target_.Point;
            float thickness = target_.Thickness * THICKNESS_SCALE;

            EffectParameters.SetupStandardEffectParameters_NoWorld(this.effect_);

            var cam = GameManager.Camera.Position;
            // Crossing the camera-to-end direction with the beam axis gives a vector at right
            // angles to both, so the strip faces the viewer; each end gets its own vector under
            // perspective. This needs the camera off the beam line and the ends apart, or the
            // cross product is zero and has no direction to normalize.
            var a = centerA - centerB;
            var da = Vector3.Cross(centerA - cam, a);
            da.Normalize();
            da *= thickness;
            var db = Vector3.Cross(centerB - cam, a);
            db.Normalize();
            db *= thickness;

            effect_.Parameters["A_DIAG"].SetValue(da);
            effect_.Parameters["B_DIAG"].SetValue(db);
            effect_.Parameters["A_POS"].SetValue(centerA);
            effect_.Parameters["B_POS"].SetValue(centerB);
            effect_.Parameters["STIFFNESS"].SetValue(STIFFNESS);
            effect_.Parameters["ANCHOR_POINT"].SetValue(weaponAnchorPos_);
            effect_.Parameters["B_POS_BLEND"].SetValue(centerB);
            effect_.Parameters["TIME"].SetValue(time_);
            effect_.Parameters["STRENGTH"].SetValue(target_.Strength);
            effect_.CurrentTechnique = this.effect_.Techniques["Technique_Normal"];
            effect_.CurrentTechnique.Passes[0].Apply();

            var device = GameManager.Renderer.GraphicsDevice;
            device.Indices = ib_;
            device.SetVertexBuffer(vb_);
            // One call draws all COUNT_SEGMENTS * 2 = 100 triangles over every vertex in the
            // buffer.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vb_.VertexCount, 0, COUNT_SEGMENTS * 2);
        }
    }
}
