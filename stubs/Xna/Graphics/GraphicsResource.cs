// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.GraphicsResource); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Base of the device's resources; the stand-in holds no device memory, so Dispose frees nothing.
    /// </summary>
    public abstract class GraphicsResource : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
