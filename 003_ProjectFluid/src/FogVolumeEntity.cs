/*
 * Draws a static, non-colliding fog volume as a plane stretched in X and Z. All instances share
 * one static vertex and index buffer, which InitializeEntity fills through CreateMesh. Before each
 * draw, OnBeginDraw passes the fog color, the depth and the renderer's "DepthG" target to the
 * "FogVolume" effect. DrawGeometry then issues one indexed triangle list from the shared buffers.
 */
namespace ProjectFluid
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    #endregion

    public class FogVolumeEntity : OrientedEntity
    {
        public const int DRAWORDER = 2090;
        public readonly float ScaleX;
        public readonly float ScaleZ;
        public readonly float Depth;
        public readonly Vector3 Color;
        protected readonly BoundingBox boundingBox;
        /// <summary>
        /// Static, so every fog volume draws the same buffers, and each InitializeEntity call
        /// replaces them.
        /// </summary>
        private static VertexBuffer verts;
        private static IndexBuffer indices;

        protected override EntityType _type
        {
            get { return EntityType.None; }
        }

        protected override bool _needUpdate
        {
            get { return false; }
        }

        protected override bool _isStatic
        {
            get { return true; }
        }
        protected override bool _isCollidableBodyParent
        {
            get { return false; }
        }

        protected override bool _causesCollisions
        {
            get { return false; }
        }

        public override Matrix Transform
        {
            get 
            {
                // Only X and Z are scaled, so the plane stays flat in Y; e.g. SizeX 4 and SizeZ 2
                // stretch it to 4 by 2.
                Matrix matW = Matrix.CreateScale(ScaleX, 1, ScaleZ);
                Vector3 matPos = Position;
                // XNA matrices keep the translation in the fourth row, so the position is written
                // into M41..M43 directly instead of multiplying a translation matrix.
                matW.M41 = matPos.X;
                matW.M42 = matPos.Y;
                matW.M43 = matPos.Z;
                return matW;
            }
        }

        public override BoundingBox BoundingBox
        {
            get { return boundingBox; }
        }

        public FogVolumeEntity(
            Vector3 Position, 
            FluidScene scene, 
            float SizeX,
            float SizeZ,
            float _Depth,
            Vector3 _Color,
            float _YOffset)
            : base(Position + new Vector3(0, _YOffset, 0), scene, GameManager.EffectManager.Get("FogVolume"), 1.0f)
        {
            // _pos already includes _YOffset because the base received the shifted position. The
            // box reaches up 3 units from it, spanning SizeX by SizeZ.
            boundingBox = new BoundingBox(_pos, _pos + new Vector3(SizeX, 3, SizeZ));
            ActiveRenderStages = 4;
            DrawOrder = DRAWORDER;
            ScaleX = SizeX;
            ScaleZ = SizeZ;
            Color = _Color;
            Depth = _Depth;
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            CreateMesh();
        }

        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            GraphicsDevice device = GameManager.GraphicsDevice;

            device.SetVertexBuffer(verts);
            device.Indices = indices;

            // Each triangle uses three indices, so the primitive count is IndexCount / 3.
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, verts.VertexCount, 0, indices.IndexCount / 3);
            GameManager.Renderer.PushDrawCall();
        }

        protected override Effect OnBeginDraw(int stage)
        {
            DebugRenderer renderer = GameManager.Renderer;

            // For this supporting FX we use a dep/geom texture
            effect.Parameters["FOG_COLOR_DEPTH"].SetValue(new Vector4(Color, Depth));
            effect.Parameters["DEPTHG_TEX"].SetValue(renderer.SemanticTargetCache["DepthG"]);
            
            return base.OnBeginDraw(stage);
        }

        protected static void CreateMesh()
        {
            GeoUtils.CreatePlane(out verts, out indices);
        }
    }
}
