using System.Drawing;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    public delegate void ColorChangedEventHandler(Color color);

    /// <summary>
    /// Chooses how the timers of zoom items count time while the items are on screen.
    /// </summary>
    public enum TimerMode
    {
        /// <summary>
        /// Timers are disabled
        /// </summary>
        Disabled,

        /// <summary>
        /// The Time, which asset is on screen
        /// </summary>
        Simple,

        /// <summary>
        /// Enables the Synchronization of the Timer's Time of object, as the object is on screen. 
        /// The synchronized time is the AVERAGE of the zoomstates
        /// </summary>
        SynchronizedAverage,

        /// <summary>
        /// Enables the Synchronization of the Timer's Time of object, as the object is on screen. 
        /// The synchronized time is the SUM of the zoomstates
        /// </summary>
        SynchronizedSum
    }

    /// <summary>
    /// Location and size are given at zoom 1 and scaled by the zoomFactor passed to each call.
    /// </summary>
    public interface IZoomBitMapItem
    {
        /// <summary>
        /// Returns true, if the ZoombitMapItem requires a redaw
        /// </summary>
        bool IsRedrawRequiered();
        
        /// <summary>
        /// Draws the current State of the ZoomBitMapItem to graphics-Instance
        /// </summary>
        /// <param name="location">relative Location of the ZoomBitMapItem</param>
        /// <param name="size">relative Size of the ZoomBitMapItem</param>
        void DrawToGraphics(Graphics graphics, Point location, Size size);

        /// <summary>
        /// Returns absolute Location of the ZoombitMapItem
        /// </summary>
        Point GetLocation(float zoomFactor);
        
        /// <summary>
        /// Returns absolute size of the ZoombitMapItem
        /// </summary>
        Size GetSize(float zoomFactor);

        /// <summary>
        /// True, if the ZoomBitMapItem surrounds the given Point
        /// </summary>
        bool ContainsPoint(float zoomFactor, Point point);

        void HandleMouseDown(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender);

        void HandleMouseClick(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender);

        void HandleMouseDoubleClick(float zoomFactor, MouseEventArgs e,BitMapItemZoomPanel sender);

        void HandleMouseDrag(float zoomFactor, MouseEventArgs e, BitMapItemZoomPanel sender);

        /// <summary>
        /// Ends a drag begun through HandleMouseDrag.
        /// </summary>
        void UnDrag();
    }

    /// <summary>
    /// Absolute uses fixed values; Relative scales with the zoom.
    /// </summary>
    public enum ScaleMode
    {
        Absolute,
        Relative
    }
}
