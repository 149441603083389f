/*
 * Draws one part of a named model, or all of its parts, for an owning entity. Initialize must run
 * first: it loads the model once through GameContentManager and counts its mesh parts.
 * DrawGeometry sets vertex and index buffers and draws each selected part directly.
 * DispatchToInstancer instead hands the parts to a MeshInstancer, marking the last one so the
 * batch can clear.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Jitter.LinearMath;
using Jitter.Dynamics;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace ProjectFluid
{
    public class EffectMeshComp : IEntityComponent
    {
        public Entity Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// The total part count over all meshes, set in CreateModel and used to spot the last part
        /// in dispatch.
        /// </summary>
        private int meshCount;
        private Model model;
        private string modelName;

        /// <summary>
        /// mesh and meshPart default to the first part of the first mesh.
        /// </summary>
        private readonly int mesh = 0;
        /// <summary>
        /// If -1, all parts are drawn
        /// </summary>
        private readonly int meshPart = 0;

        public EffectMeshComp(Entity _Owner, string name, int _meshPart = 0, int _mesh = 0)
        {
            modelName = name;
            Owner = _Owner;
            meshPart = _meshPart;
            mesh = _mesh;
        }

        public void Initialize()
        {
            // Loads only once; repeated calls keep the existing model.
            if (model == null)
                CreateModel();
        }

        public void Update(float deltaSecs)
        {

        }

        public void DispatchToInstancer(MeshInstancer instancer, int stage, bool clear = true)
        {
            Debug.Assert(!(model == null)); //this module is shared and this shouldn't be null!
            if(meshPart == -1)
            {
                // The counter counts down to flag the last part: with three parts it reaches 2, 1,
                // 0, so only the third dispatch passes true. The caller's clear is ignored here.
                int countMesh = meshCount;
                foreach(var Mesh in model.Meshes)
                {
                    foreach(var part in Mesh.MeshParts)
                    {
                        instancer.Dispatch(part, --countMesh == 0);
                    }
                }
            }
            else
                instancer.Dispatch(model.Meshes[mesh].MeshParts[meshPart], clear);
        }

        public void DrawGeometry(int stage, EffectPass pass)
        {
            Debug.Assert(!(model == null)); //this module is shared and this shouldn't be null!

            // Called before every draw from this component.
            GameManager.Renderer.FixNullSamplerBug();
            if(meshPart == -1)
            {
                foreach(var Mesh in model.Meshes)
                {
                    foreach(var part in Mesh.MeshParts)
                    {
                        var device = GameManager.GraphicsDevice;

                        // Tell the GPU to read from the model's vertex buffer.
                        device.SetVertexBuffer(part.VertexBuffer);

                        // Set the part's index buffer as well.
                        device.Indices = part.IndexBuffer;

                        // VertexOffset is the base vertex and StartIndex the first index, so each
                        // part draws its own slice of shared buffers.
                        device.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            part.VertexOffset,
                            0,
                            part.NumVertices,
                            part.StartIndex,
                            part.PrimitiveCount);
                        // Each part counts as one draw call.
                        GameManager.Renderer.PushDrawCall();
                    }
                }
                // Return so the single-part path below doesn't draw again.
                return;
            }
            // mesh and meshPart must be valid indices for the loaded model, or this lookup throws.
            var part2 = model.Meshes[mesh].MeshParts[meshPart];
            var device2 = GameManager.GraphicsDevice;

            // Tell the GPU to read from the model's vertex buffer.
            device2.SetVertexBuffer(part2.VertexBuffer);

            // Set the part's index buffer as well.
            device2.Indices = part2.IndexBuffer;

            device2.DrawIndexedPrimitives(
                PrimitiveType.TriangleList,
                part2.VertexOffset,
                0,
                part2.NumVertices,
                part2.StartIndex,
                part2.PrimitiveCount);
            GameManager.Renderer.PushDrawCall();
        }

        protected void CreateModel()
        {
            model = GameManager.GameContentManager.Load<Model>(modelName);
            // The count is reset so it matches the model just loaded.
            meshCount = 0;
            foreach (var Mesh in model.Meshes)
                meshCount += Mesh.MeshParts.Count;
        }
    }
}
