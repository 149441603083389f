// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics Model, ModelMesh, ModelMeshPart and their collections); own code, written from the callers in this repository.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A blank model (its model file is not there): one mesh with one part, whose buffers hold no geometry.
    /// </summary>
    public sealed class Model
    {
        internal Model()
        {
            Meshes = new ModelMeshCollection(new List<ModelMesh> { new ModelMesh() });
        }

        public ModelMeshCollection Meshes { get; private set; }
    }

    public sealed class ModelMesh
    {
        internal ModelMesh()
        {
            MeshParts = new ModelMeshPartCollection(new List<ModelMeshPart> { new ModelMeshPart() });
        }

        public ModelMeshPartCollection MeshParts { get; private set; }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMeshPart()
        {
            VertexBuffer = new VertexBuffer(null, VertexPositionNormalTexture.VertexDeclaration, 0, BufferUsage.WriteOnly);
            IndexBuffer = new IndexBuffer(null, IndexElementSize.SixteenBits, 0, BufferUsage.WriteOnly);
        }

        public VertexBuffer VertexBuffer { get; private set; }

        public IndexBuffer IndexBuffer { get; private set; }

        public int VertexOffset { get { return 0; } }

        public int NumVertices { get { return 0; } }

        public int StartIndex { get { return 0; } }

        public int PrimitiveCount { get { return 0; } }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes)
            : base(meshes)
        {
        }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts)
            : base(parts)
        {
        }
    }
}
