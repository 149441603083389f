// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.PresentationParameters); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The back buffer's settings; the device reports them as set.
    /// </summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }

        public DepthFormat DepthStencilFormat { get; set; }

        public bool IsFullScreen { get; set; }

        /// <summary>
        /// The window the device presents to; a host that draws into its own control sets it.
        /// </summary>
        public IntPtr DeviceWindowHandle { get; set; }
    }
}
