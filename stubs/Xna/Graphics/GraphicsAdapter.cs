// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.GraphicsAdapter); own code, written from the callers in this repository.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// One adapter: the primary screen, whose current mode is the desktop size.
    /// </summary>
    public sealed class GraphicsAdapter
    {
        private static readonly int[,] commonSizes =
        {
            { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 },
            { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 }
        };

        private static ReadOnlyCollection<GraphicsAdapter> adapters;

        private GraphicsAdapter()
        {
        }

        public static ReadOnlyCollection<GraphicsAdapter> Adapters
        {
            get
            {
                if (adapters == null)
                    adapters = new ReadOnlyCollection<GraphicsAdapter>(new[] { new GraphicsAdapter() });
                return adapters;
            }
        }

        public static GraphicsAdapter DefaultAdapter
        {
            get { return Adapters[0]; }
        }

        public bool IsDefaultAdapter
        {
            get { return this == DefaultAdapter; }
        }

        public DisplayMode CurrentDisplayMode
        {
            get
            {
                System.Drawing.Rectangle bounds = Screen.PrimaryScreen.Bounds;
                return new DisplayMode(bounds.Width, bounds.Height, SurfaceFormat.Color);
            }
        }

        /// <summary>
        /// The common sizes that fit the screen, and the screen's own size.
        /// </summary>
        public DisplayModeCollection SupportedDisplayModes
        {
            get
            {
                DisplayMode current = CurrentDisplayMode;
                List<DisplayMode> modes = new List<DisplayMode>();
                // Unlike XNA, which lists the modes the adapter reports, this gives each fixed
                // size that fits within the desktop, then the desktop size itself, last and once.
                // On a 1366 by 768 screen that is 800x600, 1024x768, 1280x720, then 1366x768,
                // since 1280x800 is too tall.
                for (int i = 0; i < commonSizes.GetLength(0); i++)
                {
                    if (commonSizes[i, 0] <= current.Width && commonSizes[i, 1] <= current.Height
                        && (commonSizes[i, 0] != current.Width || commonSizes[i, 1] != current.Height))
                        modes.Add(new DisplayMode(commonSizes[i, 0], commonSizes[i, 1], SurfaceFormat.Color));
                }
                modes.Add(current);
                return new DisplayModeCollection(modes);
            }
        }

        /// <summary>
        /// Every render target format is taken as supported, so the request comes back unchanged.
        /// </summary>
        public bool QueryRenderTargetFormat(GraphicsProfile graphicsProfile, SurfaceFormat format, DepthFormat depthFormat,
            int multiSampleCount, out SurfaceFormat selectedFormat, out DepthFormat selectedDepthFormat, out int selectedMultiSampleCount)
        {
            selectedFormat = format;
            selectedDepthFormat = depthFormat;
            selectedMultiSampleCount = multiSampleCount;
            return true;
        }
    }

    public class DisplayMode
    {
        internal DisplayMode(int width, int height, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public SurfaceFormat Format { get; private set; }
    }

    public class DisplayModeCollection : IEnumerable<DisplayMode>
    {
        private readonly List<DisplayMode> modes;

        internal DisplayModeCollection(List<DisplayMode> modes)
        {
            this.modes = modes;
        }

        public IEnumerator<DisplayMode> GetEnumerator()
        {
            return modes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
