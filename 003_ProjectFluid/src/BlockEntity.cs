/*
 * Renders an immovable block as one shared unit cube scaled by Scale. The constructor fixes the
 * bounding box from position and scale. The world transform is cached and rebuilt from scale and
 * position only when the dirty flag is set. Every instance draws the same static vertex/index
 * buffer pair, which is created the first time InitializeEntity or GetCubeVB finds it missing.
 * DrawGeometry uses that pair for normal stages, and DrawToShadowMap uses it after setting the
 * world matrix. Setting Position or Orientation through these setters throws, while setting Scale
 * marks the transform dirty.
 */
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectFluid.Util;

namespace ProjectFluid
{
    /// <summary>
    /// This class is the starting point for any entities that want to be blocks. It's a simple construct that scales a unit cube.
    /// </summary>
    public abstract class BlockEntity : OrientedEntity
    {
        /// <summary>
        /// Computed once in the constructor. Later changes to Scale or _pos do not move or resize
        /// it.
        /// </summary>
        protected Microsoft.Xna.Framework.BoundingBox boundingBox;

        /// <summary>
        /// Cached world matrix, valid only while dirtyTransform is false. FluidInstancer reads this
        /// field directly, so it calls UpdateTransform first.
        /// </summary>
        protected Matrix transform;
        protected bool dirtyTransform;

        // Entity already has Effect e.
        protected static VertexBuffer cube_verts;
        /// <summary>
        /// Together with cube_verts, this is shared by all block entities and subclasses, and it
        /// stays null until CreateCube runs.
        /// </summary>
        protected static IndexBuffer cube_indices;

        #region Constructors
        public BlockEntity(Vector3 pos, FluidScene scene, short blockID, Effect e, int _OcclusionBodyRef = -1, float _Scale = 1.0f) : base(pos, scene, e, _Scale, null, _OcclusionBodyRef, blockID)
        {
            // The box runs from pos to pos plus BlockSize times scale on every axis, so the
            // block's corner sits at pos rather than its centre.
            boundingBox = new BoundingBox(pos, pos + new Vector3(GameConstants.BlockSize) * _Scale);
            Scale = _Scale; //handles Matrix.
            dirtyTransform = true;
        }
        #endregion

        #region Entity Overrides

        //We are immobile.
        protected override bool _isStatic { get { return true; } }

        protected override bool _isCollidableBodyParent { get { return false; } }

        public override BoundingBox BoundingBox { get { return boundingBox; } }

        public override Vector3 Position {
            get
            {
                return _pos;
            }
            protected set
            {
                // Blocks are immovable, so any attempt to move one fails loudly instead of being
                // ignored.
                throw new Exception("Blocks are immovable");
            }
        }

        public override Vector3 Center
        {
            get
            {
                // Center is the corner position plus half the scale on each axis. For example, pos
                // (2,0,4) with scale 1 gives (2.5,0.5,4.5).
                Vector3 center = _pos;
                float offset = Scale * .5f;
                center.X += offset;
                center.Y += offset;
                center.Z += offset;

                return center;
            }
        }

        public override float Scale {
            get
            {
                return scale;
            }
            set
            {
                // The flag is set so that the next Transform read rebuilds the matrix with the new
                // scale.
                dirtyTransform = true;
                scale = value;
            }
        }

        public override Matrix Orientation
        {
            get
            {
                return orient;
            }
            protected set
            {
                throw new Exception("Blocks cannot be rotated");
            }
        }
        #endregion

        #region Geometry Access
        /// <summary>
        /// Override of IOrientedEntity's method. Returns lazy-init transform.
        /// </summary>
        public override Matrix Transform
        {
            get
            {
                // The transform is built lazily, so a run of Scale changes costs one rebuild, paid
                // on first use.
                if (dirtyTransform) UpdateTransform();
                return transform;
            }
        }

        public virtual void UpdateTransform()
        {
            // Returning early keeps repeated calls cheap once the cached matrix is current.
            if (!dirtyTransform) return;

            // In XNA's row-vector convention, a uniform scale followed by a translation puts the
            // translation in the fourth row. Writing M41–M43 directly is therefore the same as
            // multiplying by CreateTranslation. For example, scale 2 at (3,0,5) gives a diagonal
            // of 2,2,2 and a fourth row of (3,0,5,1).
            transform = Matrix.CreateScale(Scale);

            //Position is already world relative as are ALL matrices, so we have to scoot it again. Easy version of matrix multiply at double-time.
            Vector3 pos = Position;
            transform.M41 = pos.X;
            transform.M42 = pos.Y;
            transform.M43 = pos.Z;

            dirtyTransform = false;
        }
        #endregion

        #region Shared Geometry Resources
        public static void GetCubeVB(out VertexBuffer vb, out IndexBuffer ib)
        {
            // The cube is created on demand, so callers can fetch the buffers before any entity
            // has been initialized.
            if (cube_verts == null) CreateCube();

            vb = cube_verts;
            ib = cube_indices;
        }
        #endregion

        #region IEntityBody Overrides
        #region IEntityBody Overrides
        /// <summary>
        /// The shadow effect reads the world matrix from its parameter "W", so it is set before the
        /// first pass is applied. The cube is then drawn under the Border stage id.
        /// </summary>
        public override void DrawToShadowMap(ref Matrix lightViewProjection, Effect defaultEffect)
        {
            // Gross, but effect has hardcoded semantics. Future technique hack?
            // W = world
            defaultEffect.Parameters["W"].SetValue(this.Transform);

            EffectPass pass = defaultEffect.CurrentTechnique.Passes[0];
            pass.Apply();
            DrawGeometry((int)Renderer.dbug_RenderStages.Border, pass);
        }
        #endregion
        #endregion

        #region IntializeEntity Overrides
        /// <summary>
        /// Makes sure the shared cube geometry exists.
        /// </summary>
        public override void InitializeEntity()
        {
            base.InitializeEntity();
            // The null check is required because CreateCube asserts that the buffers do not exist
            // yet.
            if (cube_verts == null) CreateCube();
        }

        #region Geometry Init
        protected static void CreateCube()
        {
            Debug.Assert(cube_verts == null);
            // The cube is built with inward-facing normals. Tangents go into the vertex buffer
            // only when the system settings ask for them.
            GeoUtils.CreateCube(
                out cube_verts,
                out cube_indices,
                GameManager.SystemSettings.IncludeTangentsInVB,
                /*bool inward_normals:*/ true
                );
        }
        #endregion
        #endregion

        #region IDrawableEntity Overrides
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            GraphicsDevice graphics = GameManager.GraphicsDevice;
                
            graphics.SetVertexBuffer(cube_verts);
            graphics.Indices = cube_indices;
            // The buffer is drawn as a triangle list, so the primitive count is the index count
            // divided by three. For example, 36 indices give 12 triangles.
            graphics.DrawIndexedPrimitives(
                PrimitiveType.TriangleList, 0, 0, cube_verts.VertexCount, 0, cube_indices.IndexCount / 3);
            // Each completed draw is reported to the renderer.
            GameManager.Renderer.PushDrawCall();
        }
        #endregion
    }
}
