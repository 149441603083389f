/*
 * Gathers per-instance transforms for hardware-instanced mesh drawing on top of the Instancer
 * base. Add packs an entity's transform into three Vector4s. Dispatch passes a model part's vertex
 * and index buffers, offsets and counts to the base dispatch. InitInstanceVertexDeclaration
 * describes how the three vectors are laid out in the instance vertex stream.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
    public class MeshInstancer : Instancer<MeshInstanceData>
    {
        /// <summary>
        /// Chooses whether instance data starts at texture-coordinate index 0 instead of 1.
        /// </summary>
        private readonly bool useTexCoord0;

        public MeshInstancer(Renderer _Renderer, ProjFluidLogger _Logger, int _CacheSize, bool _useTexCoord0 = false)
            : base(_Renderer, _Logger, _CacheSize)
        {
            useTexCoord0 = _useTexCoord0;
        }

        public bool Add(OrientedEntity ent)
        {
            MeshInstanceData temp;
            var t = ent.Transform;

            // Each vector holds one column of the matrix. The fourth column (M14 to M44) is
            // dropped, so only affine transforms carry over. For a pure translation (x, y, z),
            // Orient0 = (1, 0, 0, x).
            temp.Orient0 = new Vector4(t.M11, t.M21, t.M31, t.M41);
            temp.Orient1 = new Vector4(t.M12, t.M22, t.M32, t.M42);
            temp.Orient2 = new Vector4(t.M13, t.M23, t.M33, t.M43);

            return Add(ref temp);
        }

        public void Dispatch(ModelMeshPart m, bool clear=true)
        {
            Dispatch(m.VertexBuffer, m.IndexBuffer, clear, false, m.VertexOffset, 0, m.NumVertices, m.StartIndex, m.PrimitiveCount, 0, -1);
        }

        public void Dispatch(Model model, bool clear = true)
        {
            foreach (var mesh in model.Meshes)
            {
                foreach (var meshpart in mesh.MeshParts)
                {
                    Dispatch(meshpart, clear);
                }
            }
        }

        protected override void InitInstanceVertexDeclaration()
        {
            VertexElement[] instanceStreamElements = new VertexElement[3];

            // The elements sit at byte offsets 0, 16 and 32, one Vector4 apart, matching Orient0
            // to Orient2. They use texture-coordinate usage indices 1 to 3 by default, or 0 to 2
            // with useTexCoord0, so the shader's instance inputs must use the same indices.
            instanceStreamElements[0] = new VertexElement(
                0, VertexElementFormat.Vector4,
                VertexElementUsage.TextureCoordinate, this.useTexCoord0 ? 0 : 1);

            instanceStreamElements[1] = new VertexElement(
                16, VertexElementFormat.Vector4,
                VertexElementUsage.TextureCoordinate, this.useTexCoord0 ? 1 : 2);

            instanceStreamElements[2] = new VertexElement(
                32, VertexElementFormat.Vector4,
                VertexElementUsage.TextureCoordinate, this.useTexCoord0 ? 2 : 3);

            instanceVertexDeclaration = new VertexDeclaration(instanceStreamElements);
        }
    }
}
