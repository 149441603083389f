using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectFluid
{
    /// <summary>
    /// Draws a pulsing, colored cube for teleport markers, their blocks and controllers, using the
    /// shared block cube buffers and the Marker effect. fullBlock draws the whole cell, otherwise a
    /// half-size cube in its middle.
    /// </summary>
    public class MarkerComp : IEntityComponent
    {
        public const float PULSE_SPEED = 3.0f;

        private Entity _Owner;
        public Entity Owner { get { return _Owner; } private set { _Owner = value; } }

        private readonly OrientedEntity orientedOwner;
        private readonly Vector3 color;
        private readonly bool fullBlock;
        private readonly Effect effect;
        private VertexBuffer cube_verts;
        private IndexBuffer cube_indices;
        private float absTime;

        public MarkerComp(OrientedEntity _Owner, Vector3 color, bool fullBlock = false)
        {
            this.Owner = _Owner;
            this.orientedOwner = _Owner;
            this.color = color;
            this.fullBlock = fullBlock;
            this.effect = GameManager.EffectManager.Get("Marker");
        }

        public void Initialize()
        {
            BlockEntity.GetCubeVB(out cube_verts, out cube_indices);
        }

        public void Update(float deltaSecs)
        {
            absTime += Math.Abs(deltaSecs);
        }

        public Effect OnBeginDraw(int stage)
        {
            Matrix world = orientedOwner.Transform;
            if (!fullBlock)
            {
                // Half size, centered in the unit cube of the owner.
                world = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(new Vector3(0.25f)) * world;
            }
            float pulse = 0.75f + 0.25f * (float)Math.Sin(absTime * PULSE_SPEED);
            effect.Parameters["COLOR"].SetValue(new Vector4(color, pulse));
            EffectParameters.SetupStandardEffectParameters(effect, world);
            return effect;
        }

        public void DrawGeometry(int stage, EffectPass pass)
        {
            var device = GameManager.GraphicsDevice;
            device.SetVertexBuffer(cube_verts);
            device.Indices = cube_indices;
            device.DrawIndexedPrimitives(
                PrimitiveType.TriangleList,
                0, 0, cube_verts.VertexCount, 0, cube_indices.IndexCount / 3);
            GameManager.Renderer.PushDrawCall();
        }
    }
}
