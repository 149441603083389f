/*
 * Draws a flat reflective plane with the ReflectionPlane effect. All instances share one static
 * plane mesh, built on the first InitializeEntity. Transform stretches the local X axis by ScaleX
 * and the local Z axis by ScaleY. Drawing is skipped when reflection quality is 0; otherwise it
 * uses alpha blending and binds the renderer's depth and refraction-source targets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QUARAREN;
using ProjectFluid.Sounds;
using Jitter.Collision.Shapes;
using Jitter.Collision;
using Jitter.Dynamics;
using ProjectFluid.Util;


namespace ProjectFluid
{
    public class ReflectionPlaneEntity : OrientedEntity
    {
        public const int DRAWORDER = 1091;
        
        /// <summary>
        /// Spans ScaleX by 0.1 by ScaleY from the construction position and never changes after
        /// construction.
        /// </summary>
        private readonly BoundingBox boundingBox;
        public readonly float ScaleX;
        public readonly float ScaleY;
        public readonly Direction Dir;

        public enum Direction { UP };
        
        protected override EntityType _type { get { return EntityType.None; } }
        protected override bool _needUpdate { get { return true; } }
        protected override bool _isStatic { get { return false; } }
        protected override bool _isCollidableBodyParent { get { return false; } }
        protected override bool _causesCollisions { get { return false; } }
        public override BoundingBox BoundingBox { get { return boundingBox; } }

        /// <summary>
        /// Scales only rows 1 and 3, so the Y thickness stays unchanged, and replaces the
        /// translation with Position. For example, ScaleX 4 and ScaleY 2 give a 4 by 2 plane at
        /// Position.
        /// </summary>
        public override Matrix Transform { get { Matrix o = Orientation; o.M11 *= ScaleX; o.M12 *= ScaleX; o.M13 *= ScaleX; o.M31 *= ScaleY; o.M32 *= ScaleY; o.M33 *= ScaleY; Vector3 pos = Position; o.M41 = pos.X; o.M42 = pos.Y; o.M43 = pos.Z; return o; } } 

        public ReflectionPlaneEntity(Vector3 pos, FluidScene scene, float _ScaleX, float _ScaleY, Direction _Dir = Direction.UP)
            : base(pos, scene, GameManager.EffectManager.Get("ReflectionPlane"))
        {
            boundingBox = new BoundingBox(
                pos, 
                pos + new Vector3(_ScaleX, .1f, _ScaleY));
            ActiveRenderStages = 256;
            DrawOrder = DRAWORDER;
            Dir = _Dir;
            ScaleX = _ScaleX;
            ScaleY = _ScaleY;
		}


        /// <summary>
        /// Shared by all planes; null until CreateMesh runs.
        /// </summary>
        private static VertexBuffer verts;
        private static IndexBuffer indices;
        protected override void DrawGeometry(int stage, EffectPass pass)
        {
            var d = GameManager.GraphicsDevice;

            d.SetVertexBuffer(verts);
            d.Indices = indices;
            // Draws every index as a triangle list, so the triangle count is IndexCount / 3.
            d.DrawIndexedPrimitives(
                PrimitiveType.TriangleList,
                0,
                0,
                verts.VertexCount,
                0,
                indices.IndexCount / 3);
            GameManager.Renderer.PushDrawCall();
        }

        public override void InitializeEntity()
        {
            base.InitializeEntity();
            if (verts == null) { CreateMesh(); }
        }
        

        public override void UpdateVisualization(Single deltaSec)
        {
            base.UpdateVisualization(deltaSec);
        }
        
        protected override Effect OnBeginDraw(int stage)
        {
            // Returns null instead of calling base when reflections are disabled.
            if (GameManager.GameGraphics.ReflectionQualityLevel == 0)
            { return null; }
            var rend = GameManager.Renderer;
            rend.GraphicsDevice.BlendState = rend.BlendState_AlphaBlend;
            effect.Parameters["DEPTHG_TEX"].SetValue(rend.SemanticTargetCache["DepthG"] as Texture);
            effect.Parameters["SCENETEX"].SetValue(rend.SemanticTargetCache["RefractionSource"] as Texture);
            return base.OnBeginDraw(stage);
        }

        protected static void CreateMesh()
        {
            GeoUtils.CreatePlane(out verts, out indices);
        }
    }
}
