// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.DeviceLostException); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Thrown by a real device that was lost; the stand-in's device is never lost.
    /// </summary>
    public sealed class DeviceLostException : Exception
    {
    }
}
