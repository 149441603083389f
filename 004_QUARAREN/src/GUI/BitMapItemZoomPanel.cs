/*
 * Displays a list of IZoomBitMapItem objects in a scrollable, zoomable view by drawing the visible
 * ones into an off-screen bitmap that a PictureBox shows. Every setting and the item list live in
 * one PrivateBitMapItemZoomPanelValues object, which a pop-up form shares through PrivateValues
 * and CloneValues. The view position is kept in cursor-matrix units, which are item pixels at zoom
 * 1 divided by MinZoomFactor, and is turned into screen pixels by multiplying by MinZoomFactor and
 * the zoom. Scrollbars, mouse panning and arrow-key timers all move this position. Small moves
 * show a shifted half-resolution copy of the last frame, while larger moves or the pan timer call
 * Refresh(bool), which calls DrawItems. Mouse input is shifted by the scroll offset and then
 * passed to every item and to the public events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QUARAREN.GUI
{
    public class BitMapItemZoomPanel : UserControl
    {
        /// <summary>
        /// Drag steps longer than this and shorter than 200 pixels are split by OnMouseDragging
        /// into sub-steps of at most about this length, so items receive a continuous trail.
        /// </summary>
        const int MaxDragDist = 10;

        /// <summary>
        /// Lower zoom bound, and also the divisor that turns item pixels into cursor-matrix units
        /// when DefaultMatrixSize is set.
        /// </summary>
        private float minZoomFactor;
        private float maxZoomFactor;

        /// <summary>
        /// Last arrow key seen for each axis, read on every tick by that axis's timer; separate
        /// fields let horizontal and vertical scrolling run together.
        /// </summary>
        private Keys pressedKeyX;
        private Keys pressedKeyY;

        /// <summary>
        /// Last cursor position handled by OnMovedCursor or painted by Refresh; a repeat of it is
        /// ignored.
        /// </summary>
        private Point lastMovedLocation;
        /// <summary>
        /// Cursor position of the last Refresh; panning offsets are measured from here.
        /// </summary>
        private Point lastPaintedLocation;

        /// <summary>
        /// Raised with coordinates that include the scroll offset in screen pixels at the current
        /// zoom, not the raw position inside the draw area.
        /// </summary>
        public event MouseEventHandler OnMouseClickOnZoomMatrix;
        public event MouseEventHandler OnMouseDownOnZoomMatrix;

        /// <summary>
        /// Holds all per-view state in public fields so that the whole state can be handed to
        /// another panel as a single reference; CloneValues stores that reference, so both panels
        /// then share items and settings.
        /// </summary>
        public class PrivateBitMapItemZoomPanelValues
        {
            public string description;

            /// <summary>
            /// Items are drawn in list order, so later items paint over earlier ones; the list
            /// instance itself is never replaced, only cleared and refilled.
            /// </summary>
            public readonly List<IZoomBitMapItem> items = new List<IZoomBitMapItem>();

            public MouseButtons _mouseScrollButton;
            public MouseButtons _mouseDragButton;
            public MouseButtons _mousePopUpButton;

            /// <summary>
            /// Bounding extent of all items at zoom 1, taken as the largest right and bottom edges;
            /// the top-left is always the origin.
            /// </summary>
            public Size _defaultMatrixSize;
            /// <summary>
            /// Default size divided by MinZoomFactor, giving the range of the cursor; for example
            /// 500x400 with a minimum of 0.1 gives 5000x4000.
            /// </summary>
            public Size _cursorMatrixSize;
            /// <summary>
            /// Top-left of the visible window in cursor-matrix units; the same numbers are used as
            /// scrollbar values.
            /// </summary>
            public Point _cursorLocation;
            public bool _clickedWhenMousePositionChanged;

            public bool _showScrollBars;
            public bool _mouseScrollEnabled;
            public bool _mouseDragEnabled;

            /** How many pixels can the mouse move when a click is handled */
            public int _panClickThreshold;
            /** How many pixels can the mouse move without redrawing the contained bitmap */
            public int _panRedrawMoveThreshold;
            /** The maximum time in ms without redrawing the contained bitmap */
            public int _panRedrawInterval;

            public bool _popUpWhenDoubleClicked;

            public float _zoomFactor;
            public bool showZoomFactor;
            public int showZoomFactorDuration;

            public bool scrollWithKeyBoard;
            /// <summary>
            /// Screen pixels moved per timer tick while an arrow key is held.
            /// </summary>
            public int scrollWithKeyBoardIncrement;
            /// <summary>
            /// Sets the key timer interval as 1000 divided by this value in milliseconds; for
            /// example 25 gives 40 ms.
            /// </summary>
            public int scrollWithKeyBoardIncrementsPerSecond;

            public bool zoomWithMouseWheel;
            /// <summary>
            /// Divisor for the wheel zoom step size in OnMouseWheel.
            /// </summary>
            public int zoomWithMouseWheelSteps;

            public Color clearColor;

            public bool backgroundGridEnabled;
            public bool foregroundGridEnabled;
            public Color gridColor;
            /// <summary>
            /// Grid spacing in item pixels at zoom 1; it is scaled by the zoom when drawn.
            /// </summary>
            public int gridScale;
            public int gridLineThickness;

            /// <summary>
            /// The mask rectangle is given in item pixels at zoom 1; DrawItems scales it by the
            /// zoom and fills only that part with clearColor.
            /// </summary>
            public bool maskEnabled;
            public Point maskRectangleMin;
            public Point maskRectangleMax;
        }

        /// <summary>
        /// Re-entry guard for both Refresh overloads; while it is set, CheckCursorLocation does not
        /// start its own redraw either.
        /// </summary>
        public Boolean isRefreshing = false;
        public Boolean isPopUpKeyPressed = false;

        /// <summary>
        /// Set while code writes scrollbar values itself, so that the Scroll handlers return early
        /// instead of moving the cursor a second time.
        /// </summary>
        private Boolean updatingValues = false;

        /// <summary>
        /// Full-resolution frame reused while the draw area keeps its size, so a redraw with
        /// redrawAll false can paint only changed items over the old content.
        /// </summary>
        private Bitmap drawnBitmap = null;
        /// <summary>
        /// Half-size copy of the last frame, rebuilt on every Refresh and stretched back to full
        /// size for pan previews.
        /// </summary>
        private Bitmap drawnBmpLowRes = null;
        /// <summary>
        /// Decides in DrawItems whether every visible item is drawn or only those whose
        /// IsRedrawRequiered returns true.
        /// </summary>
        private Boolean mustRedrawAll = false;

        /// <summary>
        /// Stops nested DrawItems calls, which can occur because DrawItems clamps the cursor and
        /// clamping may trigger Refresh.
        /// </summary>
        private Boolean isDrawing = false;

        /// <summary>
        /// Scratch image for pan previews, recreated only when the draw area changes size.
        /// </summary>
        private Bitmap bufferBmp = null;

        /// <summary>
        /// True while a drag-button move sequence is running; OnMouseDragging measures a step from
        /// LastDragPos only when it is set.
        /// </summary>
        private Boolean wasMouseDragged = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// SetDefaultValues has to run after InitializeComponent because it sets panRefreshTimer,
        /// and before the zoom bounds because their setters call UpdateZoomPanel, which reads
        /// privateValues.
        /// </summary>
        public BitMapItemZoomPanel()
        {
            InitializeComponent();
            SetDefaultValues();

            MinZoomFactor = 0.1f;
            MaxZoomFactor = 10.0f;
            UpdateZoomPanel();
        }

        /// <summary>
        /// Same order as the default constructor, with the description stored before the zoom
        /// bounds trigger layout and the first redraw.
        /// </summary>
        public BitMapItemZoomPanel(string description, float minZoomFactor, float maxZoomFactor)
        {
            InitializeComponent();
            SetDefaultValues();
            privateValues.description = description;
            MinZoomFactor = minZoomFactor;
            MaxZoomFactor = maxZoomFactor;
            UpdateZoomPanel();
        }

        /// <summary>
        /// Creates a fresh values object and replaces any earlier one, so items and settings from
        /// before are dropped.
        /// </summary>
        private void SetDefaultValues()
        {
            privateValues = new PrivateBitMapItemZoomPanelValues();
            privateValues.description = "";
            privateValues._mouseScrollButton = MouseButtons.Left;
            privateValues._mouseDragButton = MouseButtons.Right;
            privateValues._mousePopUpButton = MouseButtons.Left;
            privateValues._defaultMatrixSize = new Size(0, 0);
            privateValues._cursorMatrixSize = new Size(0, 0);
            privateValues._cursorLocation = new Point(0, 0);
            privateValues._zoomFactor = 1.0f;
            privateValues._popUpWhenDoubleClicked = true;
            privateValues._clickedWhenMousePositionChanged = false;
            privateValues._showScrollBars = true;
            privateValues._mouseScrollEnabled = true;
            privateValues._mouseDragEnabled = false;
            privateValues.showZoomFactor = true;
            privateValues.showZoomFactorDuration = 3000;
            privateValues._popUpWhenDoubleClicked = true;
            privateValues.showZoomFactor = true;
            privateValues.zoomWithMouseWheel = false;
            privateValues.scrollWithKeyBoard = true;
            privateValues.scrollWithKeyBoardIncrement = 3;
            privateValues.scrollWithKeyBoardIncrementsPerSecond = 25;
            privateValues._panClickThreshold = 5;
            privateValues._panRedrawMoveThreshold = 50;
            privateValues._panRedrawInterval = 1000;
            // Keeps the timer in step with the default interval; later changes go through
            // PanRedrawInterval.
            panRefreshTimer.Interval = privateValues._panRedrawInterval;
            privateValues.zoomWithMouseWheelSteps = 20;

            // Takes the control's background colour at construction time; later BackColor changes
            // are not copied.
            privateValues.clearColor = BackColor;
            privateValues.backgroundGridEnabled = false;
            privateValues.foregroundGridEnabled = false;
            privateValues.gridColor = Color.DarkGray;
            privateValues.gridScale = 32;
            privateValues.gridLineThickness = 1;

            privateValues.maskEnabled = false;
            privateValues.maskRectangleMin = new Point(0, 0);
            // With masking off, these corners are not read.
            privateValues.maskRectangleMax = new Point(1, 1);
        }

        /// <summary>
        /// Sets all properties (scale factor, view port, items, ...) to the passed values.
        /// </summary>
        /// <param name="values">Values to set.</param>
        public void CloneValues(PrivateBitMapItemZoomPanelValues values)
        {
            // The zoom clamp, layout and zoom label run against the old values object; the
            // assignment then makes the passed object, shared by reference with its owner, the
            // live state, so the zoom in use afterwards is whatever that object holds.
            this.ZoomFactor = values._zoomFactor;
            this.privateValues = values;
            UpdateZoomPanel();
            Refresh(true);
        }

        /// <summary>
        /// Sets Items to be drawn on the images.
        /// </summary>
        /// <param name="items">Items which might be drawn to the image, depending on their position.</param>
        public void SetItems(List<IZoomBitMapItem> items)
        {
            // Refills the existing list rather than replacing it, then recomputes the full extent,
            // because the new items may be smaller than the old ones.
            privateValues.items.Clear();
            privateValues.items.AddRange(items);
            CheckSize();
            UpdateZoomPanel();
        }

        /// <summary>
        /// Adds the specified Item to the list of drawable items.
        /// </summary>
        /// <param name="item">Item to be added.</param>
        public void AddItem(IZoomBitMapItem item)
        {
            // Grows the extent for the one item instead of rescanning all items, then re-lays out
            // the scrollbars and redraws everything.
            _AddItem(item);
            UpdateZoomPanel();
        }

        /// <summary>
        /// Adds the specified Item to the list of drawable items.
        /// </summary>
        /// <param name="item">Item to be added.</param>
        public void AddItem_KeepState(IZoomBitMapItem item)
        {
            // Grows the extent but skips the scrollbar layout step and only redraws, so the
            // scrollbar ranges keep their old values until a layout call.
            _AddItem(item);
            Refresh(true);
        }

        /// <summary>
        /// Can only grow the extent. For example, an item at (100, 20) of size 50x30 with an extent
        /// of 120x200 widens it to 150 and leaves the height at 200.
        /// </summary>
        private void _AddItem(IZoomBitMapItem item)
        {
            privateValues.items.Add(item);
            var location = item.GetLocation(1.0f);
            var size = item.GetSize(1.0f);
            if (location.X + size.Width > DefaultMatrixSize.Width)
            {
                // Each assignment goes through the DefaultMatrixSize setter, which recomputes the
                // cursor range and clamps the cursor.
                DefaultMatrixSize = new Size(location.X + size.Width, DefaultMatrixSize.Height);
            }
            if (location.Y + size.Height > DefaultMatrixSize.Height)
            {
                DefaultMatrixSize = new Size(DefaultMatrixSize.Width, location.Y + size.Height);
            }
        }

        /// <summary>
        /// Adds the specified Items to the list of drawable items.
        /// </summary>
        /// <param name="items">Items to be added.</param>
        public void AddItems(IEnumerable<IZoomBitMapItem> items)
        {
            // Adds everything first and then rescans once, rather than growing the extent per
            // item.
            foreach (IZoomBitMapItem item in items)
                privateValues.items.Add(item);
            CheckSize();
            UpdateZoomPanel();
        }

        /// <summary>
        /// Adds the specified Items to the list of drawable items.
        /// </summary>
        /// <param name="items">Items to be added.</param>
        public void AddItems_KeepState(IEnumerable<IZoomBitMapItem> items)
        {
            // Neither the extent nor the scrollbars are updated here, so the scroll range covers
            // only the items known before the call.
            foreach (IZoomBitMapItem item in items)
                privateValues.items.Add(item);
            Refresh(true);
        }

        /// <summary>
        /// Removes the specified Item from the list of drawable items.
        /// </summary>
        /// <param name="item">Item to be removed.</param>
        public void RemoveItem(IZoomBitMapItem item)
        {
            // List.Remove drops only the first matching entry and does nothing when the item is
            // absent; the rescan may shrink the extent.
            privateValues.items.Remove(item);
            CheckSize();
            UpdateZoomPanel();
        }

        /// <summary>
        /// Removes the specified Item from the list of drawable items.
        /// </summary>
        /// <param name="item">Item to be removed.</param>
        public void RemoveItem_KeepState(IZoomBitMapItem item)
        {
            // The extent is not recomputed, so the scroll range still includes the removed item's
            // area.
            privateValues.items.Remove(item);
            Refresh(true);
        }

        /// <summary>
        /// Removes the specified Items from the list of drawable items.
        /// </summary>
        /// <param name="items">Items to be removed.</param>
        public void RemoveItems(IEnumerable<IZoomBitMapItem> items)
        {
            foreach (IZoomBitMapItem item in items)
                privateValues.items.Remove(item);
            CheckSize();
            UpdateZoomPanel();
        }

        /// <summary>
        /// Removes the specified Items from the list of drawable items.
        /// </summary>
        /// <param name="items">Items to be removed.</param>
        public void RemoveItems_KeepState(IEnumerable<IZoomBitMapItem> items)
        {
            foreach (IZoomBitMapItem item in items)
                privateValues.items.Remove(item);
            Refresh(true);
        }

        /// <summary>
        /// Removes all Items from the list of drawable items.
        /// </summary>
        public void ClearItems()
        {
            // After this the extent is 0x0, and CheckCursorLocation then returns at once without
            // changing the cursor.
            privateValues.items.Clear();
            CheckSize();
            UpdateZoomPanel();
        }

        /// <summary>
        /// Removes all Items from the list of drawable items.
        /// </summary>
        public void ClearItems_KeepState()
        {
            // Keeps the old extent and scroll range even though nothing is left to draw.
            privateValues.items.Clear();
            Refresh(true);
        }

        /// <summary>
        /// Updates DefaultMatrixSize to the currently used one.
        /// </summary>
        private void CheckSize()
        {
            // Starts from 0x0 and takes the largest right and bottom edge over all items at zoom
            // 1; every growth step goes through the setter, so the cursor is clamped and a redraw
            // may run several times during one scan.
            DefaultMatrixSize = new Size(0, 0);
            for (int i = 0; i < privateValues.items.Count; i++)
            {
                IZoomBitMapItem item = privateValues.items[i];
                Point location = item.GetLocation(1.0f);
                Size size = item.GetSize(1.0f);
                if (location.X + size.Width > DefaultMatrixSize.Width)
                {
                    DefaultMatrixSize = new Size(location.X + size.Width, DefaultMatrixSize.Height);
                }
                if (location.Y + size.Height > DefaultMatrixSize.Height)
                {
                    DefaultMatrixSize = new Size(DefaultMatrixSize.Width, location.Y + size.Height);
                }
            }
        }

        /// <summary>
        /// Sets each bar's maximum to the part of the cursor range not covered by the visible
        /// window. For example, an extent 500 wide at zoom 2 is 1000 pixels wide; with a minimum of
        /// 0.1 the cursor range is 5000, and a 400-pixel area gives 5000 − 0.4·5000 = 3000, which
        /// at 0.1·2 pixels per unit is 600 = 1000 − 400 pixels.
        /// </summary>
        public void UpdateScrollBars()
        {
            // Hidden bars are left untouched.
            if (!ShowScrollBars) return;
            Size matrix = CurrentMatrixSize;
            if (CurrentMatrixSize.Width > drawPanel.Size.Width)
            {
                hScrollBar.Enabled = true;
                hScrollBar.Maximum = CursorMatrixSize.Width - (int)(((decimal)drawPanel.Size.Width / (decimal)matrix.Width) * (decimal)CursorMatrixSize.Width);
                // The value is set after the maximum because a scrollbar value must lie within its
                // range; with LargeChange 1 the largest reachable value equals Maximum.
                hScrollBar.Value = CursorLocation.X;
            }
            else
            {
                // Content fits on this axis, so the bar is disabled and reset to zero.
                hScrollBar.Enabled = false;
                hScrollBar.Maximum = 0;
                hScrollBar.Value = 0;
            }

            if (CurrentMatrixSize.Height > drawPanel.Size.Height)
            {
                vScrollBar.Enabled = true;
                vScrollBar.Maximum = CursorMatrixSize.Height - (int)(((decimal)drawPanel.Size.Height / (decimal)matrix.Height) * (decimal)CursorMatrixSize.Height);
                vScrollBar.Value = CursorLocation.Y;
            }
            else
            {
                vScrollBar.Enabled = false;
                vScrollBar.Maximum = 0;
                vScrollBar.Value = 0;
            }
        }

        /// <summary>
        /// Redraws the bitmap first and then lets the base class repaint; isRefreshing is set
        /// around the base call so that any nested Refresh returns at once.
        /// </summary>
        public override void Refresh()
        {
            if (!isRefreshing)
            {
                Refresh(true);
                isRefreshing = true;
                base.Refresh();
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Redraws the image-box.
        /// </summary>
        /// <param name="redrawAll">if false only the items which need redrawing are redrawn</param>
        public void Refresh(Boolean redrawAll)
        {
            // Refresh(bool) returns at once while a refresh is already in progress.
            if (isRefreshing) return;
            // Once the view has moved since the last paint, every item sits at a new position in
            // the cached frame, so a full redraw is forced.
            if (CursorLocation.X != lastPaintedLocation.X || CursorLocation.Y != lastPaintedLocation.Y)
            {
                mustRedrawAll = true;
            }
            else
            {
                mustRedrawAll = redrawAll;
            }

            isRefreshing = true;
            // A zero-sized draw area skips drawing but still rebuilds the low-resolution copy
            // below.
            if (drawPanel.Width != 0 && drawPanel.Height != 0)
            {
                // A new bitmap starts blank, so it is always fully cleared and redrawn. Otherwise
                // redrawAll decides whether to clear, while mustRedrawAll decides which items are
                // drawn.
                if (drawnBitmap == null || drawnBitmap.Width != drawPanel.Width || drawnBitmap.Height != drawPanel.Height)
                {
                    drawnBitmap = new Bitmap(drawPanel.Width, drawPanel.Height);
                    DrawItems(Graphics.FromImage(drawnBitmap), true);
                }
                else
                {
                    DrawItems(Graphics.FromImage(drawnBitmap), redrawAll);
                }
                drawPanel.Image = drawnBitmap;
            }
            // Half width and half height of the frame; OnMovedCursor stretches it back during
            // small pans, which keeps previews cheap.
            drawnBmpLowRes = new Bitmap(drawnBitmap, drawnBitmap.Width / 2, drawnBitmap.Height / 2);
            // Both markers are set to the painted position, so OnMovedCursor measures later pans
            // from here.
            lastMovedLocation = lastPaintedLocation = privateValues._cursorLocation;
            isRefreshing = false;
            // Restarting the timer delays its catch-up redraw to one full interval after this
            // paint.
            panRefreshTimer.Stop();
            panRefreshTimer.Start();
        }

        #region Event Handlers
        /// <summary>
        /// All drawing goes into drawnBitmap or bufferBmp, which the PictureBox shows as its Image.
        /// </summary>
        private void drawPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// The CursorLocation setter already redraws when the new value is in range, which sets
        /// lastMovedLocation to the cursor, so OnMovedCursor then returns at its first check.
        /// </summary>
        private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (updatingValues) return;
            CursorLocation = new Point(hScrollBar.Value, CursorLocation.Y);
            OnMovedCursor();
        }

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            if (updatingValues) return;
            CursorLocation = new Point(CursorLocation.X, vScrollBar.Value);
            OnMovedCursor();
        }
        #endregion

        /// <summary>
        /// Reserves a 17-pixel strip plus a 1-pixel gap for each bar. For example, a 275x275
        /// control gets a 256x256 draw area with the vertical bar at x = 257, matching the designer
        /// layout.
        /// </summary>
        public void UpdateZoomPanel(Boolean redrawAll = true)
        {
            if (ShowScrollBars)
            {
                vScrollBar.Visible = true;
                vScrollBar.Location = new Point(this.Size.Width - 18, 0);
                vScrollBar.Size = new Size(17, this.Height - 19);
                hScrollBar.Visible = true;
                hScrollBar.Location = new Point(0, this.Size.Height - 18);
                hScrollBar.Size = new Size(this.Width - 19, 17);
                drawPanel.Size = new Size(this.Width - 19, this.Height - 19);
                // Runs after drawPanel is resized, so the ranges are based on the new panel size.
                UpdateScrollBars();
            }
            else
            {
                vScrollBar.Visible = false;
                hScrollBar.Visible = false;
                // Without bars, the draw area fills the whole control; the bars' ranges and values
                // are left as they were.
                drawPanel.Size = this.Size;
            }
            Refresh(redrawAll);
        }

        /// <summary>
        /// Draws into a graphics object the size of the draw area. Items are asked for their
        /// position and size at the current zoom and are drawn shifted by the scroll offset in
        /// screen pixels.
        /// </summary>
        public void DrawItems(Graphics graphics, bool clear)
        {
            if (isDrawing) return;
            isDrawing = true;

            try
            {
                // Clamps the cursor first, so that the window computed below starts at a valid
                // position.
                CheckCursorLocation();

                // Visible window in zoomed item pixels, running from xPos to xMax and from yPos to
                // yMax.
                int xPos = CursorLocationOnPanel.X;
                int xMax = xPos + drawPanel.Width;
                int yPos = CursorLocationOnPanel.Y;
                int yMax = yPos + drawPanel.Height;

                if (clear)
                {
                    // Paints the background in the system control colour first, so that only the
                    // masked area gets clearColor.
                    graphics.FillRectangle(new SolidBrush(SystemColors.Control), new Rectangle(0, 0, drawPanel.Width, yPos + drawPanel.Height));

                    int maskXMin = 0;
                    int maskXMax = drawPanel.Width;
                    int maskYMin = 0;
                    int maskYMax = drawPanel.Height;

                    // The mask is scaled by the zoom and clipped to the draw area, without the
                    // scroll offset. For example, a mask from (10, 10) to (200, 100) at zoom 2 on
                    // a 256x256 area covers (20, 20) to (256, 200).
                    if (privateValues.maskEnabled)
                    {
                        maskXMin = (int)Math.Max(privateValues.maskRectangleMin.X * ZoomFactor, maskXMin);
                        maskYMin = (int)Math.Max(privateValues.maskRectangleMin.Y * ZoomFactor, maskYMin);
                        maskXMax = (int)Math.Min(privateValues.maskRectangleMax.X * ZoomFactor, maskXMax);
                        maskYMax = (int)Math.Min(privateValues.maskRectangleMax.Y * ZoomFactor, maskYMax);
                    }

                    graphics.FillRectangle(new SolidBrush(privateValues.clearColor), new Rectangle(maskXMin, maskYMin, maskXMax - maskXMin, maskYMax - maskYMin));
                }

                // The background grid is drawn only when clearing, because on a partial redraw it
                // would paint over items already in the frame.
                if (clear && BackgroundGridEnabled)
                {
                    DrawGridToGraphics(graphics, xPos, xMax, yPos, yMax);
                }

                for (int i = 0; i < privateValues.items.Count; i++)
                {
                    IZoomBitMapItem item = privateValues.items[i];
                    Point location = item.GetLocation(ZoomFactor);
                    Size size = item.GetSize(ZoomFactor);
                    Point end = new Point(location.X + size.Width, location.Y + size.Height);
                    Boolean locationInBounds, endInBounds;
                    // Accepts an item when its start or its end lies within the window widened by
                    // the item's own size on each side. For example, with a window from 100 to 356
                    // and an item 50 wide, any start between 50 and 406 passes.
                    locationInBounds = location.X >= xPos - size.Width && location.X <= xMax + size.Width && location.Y >= yPos - size.Height && location.Y <= yMax + size.Height;
                    endInBounds = end.X >= xPos - size.Width && end.X <= xMax + size.Width && end.Y >= yPos - size.Height && end.Y <= yMax + size.Height;

                    if (locationInBounds || endInBounds)
                    {
                        // On a partial redraw, only items that report a pending change are drawn
                        // again.
                        if (mustRedrawAll || item.IsRedrawRequiered())
                        {
                            // Item position relative to the window's top-left corner.
                            item.DrawToGraphics(graphics, new Point(location.X - xPos, location.Y - yPos), size);
                        }
                    }
                }
                // The foreground grid is drawn on every call, including partial ones, so it stays
                // on top of redrawn items.
                if (ForegroundGridEnabled)
                {
                    DrawGridToGraphics(graphics, xPos, xMax, yPos, yMax);
                }
            }
            finally
            {
                // Releases the guard even if an item throws while drawing.
                isDrawing = false;
            }
        }

        /// <summary>
        /// Steps through grid lines in zoom-1 units and scales each one to screen pixels. For
        /// example, with xPos 100, zoom 2 and scale 32: 100/2 = 50, 50 % 32 = 18, so firstPosX =
        /// −18, and lines fall at −36, 28, 92 … on screen, where 28 maps back to (28 + 100)/2 = 64,
        /// a multiple of 32.
        /// </summary>
        private void DrawGridToGraphics(Graphics g, int xPos, int xMax, int yPos, int yMax)
        {
            Pen gridPen = new Pen(new SolidBrush(privateValues.gridColor), privateValues.gridLineThickness);

            // The modulus requires a nonzero gridScale; zero throws a DivideByZeroException.
            int firstPosX = -(((int)(xPos / ZoomFactor)) % privateValues.gridScale);
            int firstPosY = -(((int)(yPos / ZoomFactor)) % privateValues.gridScale);

            // This works out to the area size plus firstPosX; in the example, 256 − 18 = 238, so
            // the loop runs up to 238/2 = 119.
            int xRange = xMax - (xPos - firstPosX);
            int yRange = yMax - (yPos - firstPosY);

            if (privateValues.maskEnabled)
            {
                // With masking on, lines stop at the mask's scaled right and bottom edges.
                xRange = (int)Math.Min(privateValues.maskRectangleMax.X * ZoomFactor, xRange);
                yRange = (int)Math.Min(privateValues.maskRectangleMax.Y * ZoomFactor, yRange);
            }

            for (int posX = firstPosX; posX <= (int)(xRange / ZoomFactor); posX += privateValues.gridScale)
            {
                int pos = (int)(posX * ZoomFactor);
                g.DrawLine(gridPen, pos, firstPosY, pos, yRange);
            }

            for (int posY = firstPosY; posY <= (int)(yRange / ZoomFactor); posY += privateValues.gridScale)
            {
                int pos = (int)(posY * ZoomFactor);
                g.DrawLine(gridPen, firstPosX, pos, xRange, pos);
            }
        }


        /// <summary>
        /// Accepts a move only if the target is fully in range and rejects it whole otherwise.
        /// Unlike the clamping check, a move past an edge leaves the cursor where it was instead of
        /// moving it up to the edge.
        /// </summary>
        private Boolean MoveCursor(int deltaX, int deltaY)
        {
            Point newLocation = new Point(CursorLocation.X + deltaX, CursorLocation.Y + deltaY);
            if (CheckCursorLocation(newLocation))
            {
                updatingValues = true;
                // Writes the field directly, so the setter's redraw does not run; the caller shows
                // the move through OnMovedCursor.
                privateValues._cursorLocation = newLocation;
                // Scrollbar values are set directly here, and updatingValues stops the handlers
                // from reacting. Hidden scrollbars keep no range; UpdateScrollBars sets them when
                // they are shown.
                if (ShowScrollBars)
                {
                    hScrollBar.Value = privateValues._cursorLocation.X;
                    vScrollBar.Value = privateValues._cursorLocation.Y;
                }
                updatingValues = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A rejected move leaves the view unchanged. For example, at X = 5 a move of −30 units
        /// does not reach 0.
        /// </summary>
        public void MoveCursorOnPanel(int deltaX, int deltaY)
        {
            // Converts screen pixels into cursor-matrix units by the factor 1/(MinZoomFactor*zoom).
            // For example, 3 px at zoom 1 with min 0.1 moves the cursor 30 units.
            Boolean movedCursor = MoveCursor((int)(deltaX / MinZoomFactor / privateValues._zoomFactor), (int)(deltaY / MinZoomFactor / privateValues._zoomFactor));
            // Runs even for rejected moves, resetting the bars to the unchanged cursor.
            UpdateScrollBars();
            if (movedCursor)
            {
                OnMovedCursor();
            }
        }

        /// <summary>
        /// Chooses between a cheap preview and a full redraw. The offset since the last full paint
        /// is converted to screen pixels and compared, as a Manhattan distance, with
        /// PanRedrawMoveThreshold. For example, at zoom 1 with a minimum of 0.1, 300 units give 30
        /// pixels and a preview, and another 300 give 60 pixels and a full redraw.
        /// </summary>
        private void OnMovedCursor()
        {
            // Repeat notifications for an already handled position are ignored.
            if (CursorLocation.X == lastMovedLocation.X && CursorLocation.Y == lastMovedLocation.Y) return;

            int dragPosX = CursorLocation.X - lastPaintedLocation.X;
            int dragPosY = CursorLocation.Y - lastPaintedLocation.Y;

            dragPosX = (int)(dragPosX * MinZoomFactor * privateValues._zoomFactor);
            dragPosY = (int)(dragPosY * MinZoomFactor * privateValues._zoomFactor);

            if (Math.Abs(dragPosX) + Math.Abs(dragPosY) > PanRedrawMoveThreshold)
            {
                // Both markers are updated before Refresh, so that Refresh sees no pending pan.
                lastMovedLocation = lastPaintedLocation = CursorLocation;
                Refresh(true);
            }
            else
            {
                // The preview fills the buffer with white and stretches the half-resolution frame
                // back to full size, shifted against the pan; for example, after a 30-pixel pan to
                // the right the frame is drawn at x = −30.
                if (bufferBmp == null || bufferBmp.Width != drawPanel.Width || bufferBmp.Height != drawPanel.Height)
                {
                    bufferBmp = new Bitmap(drawPanel.Width, drawPanel.Height);
                }
                Graphics g = Graphics.FromImage(bufferBmp);
                g.FillRectangle(new SolidBrush(Color.White), new Rectangle(0, 0, drawPanel.Image.Width, drawPanel.Image.Height));
                g.DrawImage(drawnBmpLowRes, -dragPosX, -dragPosY, drawnBitmap.Width, drawnBitmap.Height);
                // drawnBitmap stays as painted, and lastPaintedLocation is kept, so later previews
                // keep measuring from the last real paint; the next Refresh sees the cursor has
                // moved and redraws everything.
                drawPanel.Image = bufferBmp;
                lastMovedLocation = CursorLocation;
            }
        }

        /// <summary>
        /// Clamps the stored cursor into the range from zero to the largest start that still fills
        /// the draw area, and returns true only when nothing had to change. With an empty extent it
        /// returns false without touching the cursor.
        /// </summary>
        private Boolean CheckCursorLocation()
        {
            if (DefaultMatrixSize.Width == 0 || DefaultMatrixSize.Height == 0)
            {
                return false;
            }
            Boolean result = true;
            Size currentMatrix = CurrentMatrixSize;
            if (CursorMatrixSize.Width > 0 && CursorMatrixSize.Height > 0 && currentMatrix.Width > 0 && currentMatrix.Height > 0)
            {
                // Same formula as the scrollbar maximum; it turns negative when the content is
                // smaller than the draw area, and is then raised to zero. Decimal avoids float
                // rounding, and the cast truncates the fraction.
                int maxLocationX = CursorMatrixSize.Width - (int)(((decimal)drawPanel.Size.Width / (decimal)currentMatrix.Width) * (decimal)CursorMatrixSize.Width);
                if (maxLocationX < 0)
                {
                    maxLocationX = 0;
                }
                int maxLocationY = CursorMatrixSize.Height - (int)(((decimal)drawPanel.Size.Height / (decimal)currentMatrix.Height) * (decimal)CursorMatrixSize.Height);
                if (maxLocationY < 0)
                {
                    maxLocationY = 0;
                }
                if (privateValues._cursorLocation.X < 0)
                {
                    privateValues._cursorLocation.X = 0;
                    result = false;
                }
                else if (privateValues._cursorLocation.X > maxLocationX)
                {
                    privateValues._cursorLocation.X = maxLocationX;
                    result = false;
                }
                if (privateValues._cursorLocation.Y < 0)
                {
                    privateValues._cursorLocation.Y = 0;
                    result = false;
                }
                else if (privateValues._cursorLocation.Y > maxLocationY)
                {
                    privateValues._cursorLocation.Y = maxLocationY;
                    result = false;
                }
            }
            else
            {
                // A zero cursor range or a zero scaled size resets the view to the origin.
                privateValues._cursorLocation = new Point(0, 0);
                result = false;
            }
            // A correction outside a refresh triggers a full redraw; the nested DrawItems then
            // finds the cursor in range.
            if (!result && !isRefreshing)
            {
                Refresh(true);
            }
            return result;
        }

        /// <summary>
        /// Pure test of a candidate position, without clamping or redrawing, used by MoveCursor.
        /// Any zero size or any axis out of range gives false.
        /// </summary>
        private Boolean CheckCursorLocation(Point locationToCheck)
        {
            Boolean result = true;
            Size currentMatrix = CurrentMatrixSize;
            if (DefaultMatrixSize.Width <= 0 || DefaultMatrixSize.Height <= 0 ||
                CursorMatrixSize.Width <= 0 || CursorMatrixSize.Height <= 0 ||
                currentMatrix.Width <= 0 || currentMatrix.Height <= 0)
            {
                result = false;
            }
            else
            {
                int maxLocationX = CursorMatrixSize.Width - (int)(((decimal)drawPanel.Size.Width / (decimal)currentMatrix.Width) * (decimal)CursorMatrixSize.Width);
                if (maxLocationX < 0)
                {
                    maxLocationX = 0;
                }
                int maxLocationY = CursorMatrixSize.Height - (int)(((decimal)drawPanel.Size.Height / (decimal)currentMatrix.Height) * (decimal)CursorMatrixSize.Height);
                if (maxLocationY < 0)
                {
                    maxLocationY = 0;
                }
                if (locationToCheck.X < 0)
                {
                    return false;
                }
                if (locationToCheck.X > maxLocationX)
                {
                    return false;
                }
                if (locationToCheck.Y < 0)
                {
                    result = false;
                }
                else if (locationToCheck.Y > maxLocationY)
                {
                    result = false;
                }
            }
            return result;
        }

        #region MouseScrolling

        /// <summary>
        /// Position of the last handled mouse move, from which panning deltas are taken.
        /// </summary>
        Point oldMouseLocation;
        /// <summary>
        /// Position at the press, used at release to tell a click from a pan.
        /// </summary>
        Point whenPressedMouseLocation;

        private void drawPanel_MouseDown(object sender, MouseEventArgs e)
        {
            oldMouseLocation = e.Location;
            whenPressedMouseLocation = e.Location;
            // Adds the scroll offset in screen pixels; for example, a cursor at 300 at zoom 2 with
            // a minimum of 0.1 adds 60.
            MouseEventArgs matrixArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + (int)(CursorLocation.X * ZoomFactor * MinZoomFactor), e.Y + (int)(CursorLocation.Y * ZoomFactor * MinZoomFactor), e.Delta);
            for (int i = 0; i < privateValues.items.Count; i++)
            {
                // Every item receives the press and decides for itself whether it is hit.
                privateValues.items[i].HandleMouseDown(ZoomFactor, matrixArgs, this);
            }
            if (OnMouseDownOnZoomMatrix != null)
            {
                OnMouseDownOnZoomMatrix(this, matrixArgs);
            }

            if (MouseDragEnabled && e.Button == MouseDragButton)
            {
                // OnMouseDragging runs before wasMouseDragged is set, so its distance check uses
                // the flag left by earlier mouse events.
                OnMouseDragging(matrixArgs);
                wasMouseDragged = true;
            }
            else
            {
                wasMouseDragged = false;
            }
        }

        private void drawPanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Manhattan distance between press and release; for example, 3 pixels right and 2 down
            // gives 5, which with the default threshold of 5 still counts as a click.
            int distance = Math.Abs(e.Location.X - whenPressedMouseLocation.X) + Math.Abs(e.Location.Y - whenPressedMouseLocation.Y);
            // A release after a pan farther than the threshold is not forwarded, so panning does
            // not also click; with mouse scrolling off, every release counts as a click.
            if (!MouseScrollEnabled || distance <= PanClickThreshold)
            {
                MouseEventArgs matrixArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + (int)(CursorLocation.X * ZoomFactor * MinZoomFactor), e.Y + (int)(CursorLocation.Y * ZoomFactor * MinZoomFactor), e.Delta);
                for (int i = 0; i < privateValues.items.Count; i++)
                {
                    privateValues.items[i].HandleMouseClick(ZoomFactor, matrixArgs, this);
                }
                if (OnMouseClickOnZoomMatrix != null)
                {
                    OnMouseClickOnZoomMatrix(this, matrixArgs);
                }
            }
        }

        /// <summary>
        /// Last drag position in the shifted coordinates; the next step is interpolated from here.
        /// </summary>
        Point LastDragPos;

        /// <summary>
        /// Splits mid-length steps into evenly spaced points. For example, from (0, 0) to (35, 0)
        /// the distance is 35, giving 4 sub-steps at x = 8, 17, 26 and 35 by integer division.
        /// Steps of 200 or more are passed as a single event.
        /// </summary>
        private void OnMouseDragging(MouseEventArgs e)
        {
            int dragPosX = e.Location.X - LastDragPos.X;
            int dragPosY = e.Location.Y - LastDragPos.Y;

            // Without a running drag, the distance counts as zero, so the first step is passed
            // unsplit.
            int distance = wasMouseDragged ? (int)(Math.Sqrt(Math.Pow(dragPosX, 2) + Math.Pow(dragPosY, 2))) : 0;

            if (distance > MaxDragDist && distance < 200)     // Draw in Increments of MaxDragDist
            {
                int iterations = (distance / MaxDragDist) + 1;

                for (int i = 1; i <= iterations; i++)
                {
                    MouseEventArgs matrixArgs = new MouseEventArgs(e.Button, e.Clicks, LastDragPos.X + dragPosX * i / iterations, LastDragPos.Y + dragPosY * i / iterations, e.Delta);
                    for (int j = 0; j < privateValues.items.Count; j++)
                    {
                        privateValues.items[j].HandleMouseDrag(ZoomFactor, matrixArgs, this);
                    }
                }
            }
            else
            {
                for (int j = 0; j < privateValues.items.Count; j++)
                {
                    privateValues.items[j].HandleMouseDrag(ZoomFactor, e, this);
                }
            }
            // Stored after the items are handled, so the next step starts at this point.
            LastDragPos = e.Location;
        }

        Boolean _IsCursorOnPanel;
        public Boolean IsCursorOnPanel
        {
            get { return _IsCursorOnPanel; }
            private set { _IsCursorOnPanel = value; }
        }

        /// <summary>
        /// Moves that do not change the position are skipped. The scroll delta is old minus new, so
        /// dragging the mouse left moves the view right and the content follows the pointer.
        /// </summary>
        private void drawPanel_MouseMove(object sender, MouseEventArgs e)
        {
            IsCursorOnPanel = true;
            if (oldMouseLocation.X != e.X || oldMouseLocation.Y != e.Y)
            {
                Boolean _wasMouseDragged = false;
                if (MouseScrollEnabled && e.Button == MouseScrollButton)
                {
                    MoveCursorOnPanel(oldMouseLocation.X - e.X, oldMouseLocation.Y - e.Y);
                }
                else if (MouseDragEnabled && e.Button == MouseDragButton)
                {
                    MouseEventArgs matrixArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + (int)(CursorLocation.X * ZoomFactor * MinZoomFactor), e.Y + (int)(CursorLocation.Y * ZoomFactor * MinZoomFactor), e.Delta);
                    OnMouseDragging(matrixArgs);
                    _wasMouseDragged = true;
                }
                // The drag flag is rewritten on every real move, so one move without the drag
                // button ends the drag sequence.
                wasMouseDragged = _wasMouseDragged;
                // Updated even when neither branch ran, so a later pan does not jump by the
                // distance covered without the button held.
                oldMouseLocation = e.Location;
            }


        }

        private void drawPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Every item is released, whichever button went up.
            for (int i = 0; i < privateValues.items.Count; i++)
            {
                privateValues.items[i].UnDrag();
            }
        }
        #endregion

        #region PopUpForm
        /// <summary>
        /// When pop-ups are on, a double-click opens a window on this panel; otherwise it is passed
        /// to the items, and the public events get no double-click.
        /// </summary>
        private void drawPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (PopUpWhenDoubleClicked)
            {
                // The mouse position is local to the draw area, so it is checked against this
                // control's own size.
                if (this.Enabled && this.Visible && e.Button == MousePopUpButton && e.X >= 0 && e.X < this.Size.Width && e.Y >= 0 && e.Y < this.Size.Height)
                {
                    // The new form shares this panel's values object through CloneValues.
                    BitMapItemZoomForm newBitmapItemZoomForm = new BitMapItemZoomForm(privateValues.description, this);
                    // Show returns at once, so several such windows can be open together.
                    newBitmapItemZoomForm.Show();
                }
            }
            else
            {
                MouseEventArgs matrixArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + (int)(CursorLocation.X * ZoomFactor * MinZoomFactor), e.Y + (int)(CursorLocation.Y * ZoomFactor * MinZoomFactor), e.Delta);
                for (int i = 0; i < privateValues.items.Count; i++)
                {
                    privateValues.items[i].HandleMouseDoubleClick(ZoomFactor, matrixArgs, this);
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Backing store for almost every property; it is replaced by SetDefaultValues and
        /// CloneValues, so no reference to the old object should be kept.
        /// </summary>
        private PrivateBitMapItemZoomPanelValues privateValues;

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob die ScrollBars sichtbar sind")]
        [DefaultValue(true)]
        public Boolean ShowScrollBars
        {
            get { return privateValues._showScrollBars; }
            // Changing visibility re-lays out the draw area and redraws.
            set
            {
                privateValues._showScrollBars = value;
                UpdateZoomPanel();
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob scrollen mit der Maus möglich ist")]
        [DefaultValue(true)]
        public Boolean MouseScrollEnabled
        {
            get { return privateValues._mouseScrollEnabled; }
            set
            {
                // Throws and leaves the value unchanged when scrolling and dragging would both be
                // on with the same button.
                if (CheckDragScrollCollisions(value, MouseDragEnabled, MouseScrollButton, MouseDragButton))
                {
                    throw new System.InvalidOperationException("Werte von MouseScroll und MouseDrag kollidieren");
                }
                privateValues._mouseScrollEnabled = value;
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob Mouse-Drage-Events bei gedrückter Maustaste ausgelöst werden")]
        [DefaultValue(false)]
        public Boolean MouseDragEnabled
        {
            get { return privateValues._mouseDragEnabled; }
            set
            {
                // With the defaults, scrolling uses Left and dragging uses Right, so enabling
                // dragging passes this check.
                if (CheckDragScrollCollisions(MouseScrollEnabled, value, MouseScrollButton, MouseDragButton))
                {
                    throw new System.InvalidOperationException("Werte von MouseScroll und MouseDrag kollidieren");
                }
                privateValues._mouseDragEnabled = value;
            }
        }

        /// <summary>
        /// True only when both modes are enabled and use the same button.
        /// </summary>
        private Boolean CheckDragScrollCollisions(Boolean scrollWithMouse, Boolean mouseDrag, MouseButtons scrollButton, MouseButtons dragButton)
        {
            return (scrollWithMouse && mouseDrag == true && scrollButton == dragButton);
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob bei einem Doppelklick ein Fenster mit dem Panel geöffnet wird")]
        [DefaultValue(true)]
        public Boolean PopUpWhenDoubleClicked
        {
            get { return privateValues._popUpWhenDoubleClicked; }
            set
            {
                privateValues._popUpWhenDoubleClicked = value;
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Maustaste die für das öffnen des PopUpForm doppelgeklickt werden muss")]
        [DefaultValue(MouseButtons.Left)]
        public MouseButtons MousePopUpButton
        {
            get { return privateValues._mousePopUpButton; }
            set
            {
                privateValues._mousePopUpButton = value;
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Maustaste bei deren Gedrückthalten gescrollt wird")]
        [DefaultValue(MouseButtons.Left)]
        public MouseButtons MouseScrollButton
        {
            get { return privateValues._mouseScrollButton; }
            set
            {
                // Checked against the current enable flags, so a button may match while one of the
                // modes is off.
                if (CheckDragScrollCollisions(MouseScrollEnabled, MouseDragEnabled, value, MouseDragButton))
                {
                    throw new System.InvalidOperationException("Werte von MouseScroll und MouseDrag kollidieren");
                }
                privateValues._mouseScrollButton = value;
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Maustaste bei deren Gedrückthalten Drag-Events ausgelöst werden")]
        [DefaultValue(MouseButtons.Right)]
        public MouseButtons MouseDragButton
        {
            get { return privateValues._mouseDragButton; }
            set
            {
                if (CheckDragScrollCollisions(MouseScrollEnabled, MouseDragEnabled, MouseScrollButton, value))
                {
                    throw new System.InvalidOperationException("Werte von MouseScroll und MouseDrag kollidieren");
                }
                privateValues._mouseDragButton = value;
            }
        }

        /// <summary>
        /// Besides bounding the zoom, this is the scale between cursor units and pixels; the cursor
        /// range is recomputed from it only when DefaultMatrixSize is set, and the current zoom is
        /// not clamped again here.
        /// </summary>
        [Category("BitMapItemZoomPanel")]
        [Description("Kleinstmöglicher Zoomfaktor")]
        [DefaultValue(0.1f)]
        public float MinZoomFactor
        {
            get { return minZoomFactor; }
            set
            {
                minZoomFactor = value;
                UpdateZoomPanel();
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Größtmöglicher Zoomfaktor")]
        [DefaultValue(10.0f)]
        public float MaxZoomFactor
        {
            get { return maxZoomFactor; }
            // Only stores the bound and redraws; an existing zoom above the new bound stays in use
            // until ZoomFactor is set.
            set
            {
                maxZoomFactor = value;
                UpdateZoomPanel();
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob der Zoomfaktor nach der Änderung angezeigt wird")]
        [DefaultValue(true)]
        public Boolean ShowZoomFactor
        {
            // Read only in the ZoomFactor setter.
            get { return privateValues.showZoomFactor; }
            set { privateValues.showZoomFactor = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt den Zeitraum an wie lange der Zoomfaktor angezeigt wird; in Milisekunden")]
        [DefaultValue(3000)]
        public int ShowZoomFactorDuration
        {
            get
            {
                return privateValues.showZoomFactorDuration;
            }
            set
            {
                privateValues.showZoomFactorDuration = value;
            }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an ob mit dem Mausrad gezoomt werden kann")]
        [DefaultValue(false)]
        public Boolean ZoomWithMouseWheel
        {
            // Read only in OnMouseWheel.
            get { return privateValues.zoomWithMouseWheel; }
            set { privateValues.zoomWithMouseWheel = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Gibt an in wie vielen Schritten mit dem Mausrad gezoomt werden kann")]
        [DefaultValue(20)]
        public Int32 ZoomWithMouseWheelSteps
        {
            get { return privateValues.zoomWithMouseWheelSteps; }
            set { privateValues.zoomWithMouseWheelSteps = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Background color when clearing")]
        public Color ClearColor
        {
            // Takes effect on the next clearing redraw; setting it alone does not redraw.
            get { return privateValues.clearColor; }
            set { privateValues.clearColor = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Enables drawing the grid in the background")]
        [DefaultValue(false)]
        public Boolean BackgroundGridEnabled
        {
            // Like the other grid settings, this only stores the value; the change is seen on the
            // next redraw.
            get { return privateValues.backgroundGridEnabled; }
            set { privateValues.backgroundGridEnabled = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Enables drawing the grid in the foreground")]
        [DefaultValue(false)]
        public Boolean ForegroundGridEnabled
        {
            get { return privateValues.foregroundGridEnabled; }
            set { privateValues.foregroundGridEnabled = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Color of the grid")]
        public Color GridColor
        {
            get { return privateValues.gridColor; }
            set { privateValues.gridColor = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Scale of the grid")]
        [DefaultValue(32)]
        public int GridScale
        {
            // Used as both a modulus and a loop step, so it has to be positive.
            get { return privateValues.gridScale; }
            set { privateValues.gridScale = value; }
        }

        [Category("BitMapItemZoomPanel")]
        [Description("Thickness of the grid lines")]
        [DefaultValue(1)]
        public int GridLineThickness
        {
            get { return privateValues.gridLineThickness; }
            set { privateValues.gridLineThickness = value; }
        }

        [Category("BitMapItemZoomPanel - Panning")]
        [Description("Threshold after how many pixels panning a \"click\" is ignored (in pixels)")]
        [DefaultValue(5)]
        public int PanClickThreshold
        {
            // Measured as a Manhattan distance in screen pixels.
            get { return privateValues._panClickThreshold; }
            set { privateValues._panClickThreshold = value; }
        }
        [Category("BitMapItemZoomPanel - Panning")]
        [Description("Threshold after how many pixels panning the display picture is redrawn (in pixels)")]
        [DefaultValue(50)]
        public int PanRedrawMoveThreshold
        {
            // Measured as a Manhattan distance in screen pixels from the last full paint.
            get { return privateValues._panRedrawMoveThreshold; }
            set { privateValues._panRedrawMoveThreshold = value; }
        }
        [Category("BitMapItemZoomPanel - Panning")]
        [Description("Threshold after how milliseconds panning the display picture is redrawn")]
        [DefaultValue(1000)]
        public int PanRedrawInterval
        {
            get { return privateValues._panRedrawInterval; }
            set
            {
                // Applied to the timer at once; every Refresh restarts the timer.
                privateValues._panRedrawInterval = value;
                panRefreshTimer.Interval = value;
            }
        }

        /// <summary>
        /// Gets or sets the zoom factor applied when drawing the map. Is clamped to the range between MinZoomFactor and MaxZoomFactor.
        /// </summary>
        public float ZoomFactor
        {
            get { return privateValues._zoomFactor; }
            set
            {
                // Clamps to the range from the minimum to the maximum; for example, 12 with a
                // maximum of 10 becomes 10, and 0.05 with a minimum of 0.1 becomes 0.1. Because
                // the cursor is kept in zoom-independent units, the item pixel at the top-left
                // corner stays the same across zoom changes.
                if (value > minZoomFactor)
                {
                    if (value < maxZoomFactor)
                    {
                        privateValues._zoomFactor = value;
                    }
                    else
                    {
                        privateValues._zoomFactor = MaxZoomFactor;
                    }
                }
                else
                {
                    privateValues._zoomFactor = MinZoomFactor;
                }
                // Re-lays out the scrollbars for the new scaled extent and redraws everything.
                UpdateZoomPanel();
                if (privateValues.showZoomFactor)
                {
                    // The percentage is truncated; for example, 1.555 shows as 155%. The label
                    // timer hides it after the configured duration.
                    zoomFactorLabel.Text = ((int)(privateValues._zoomFactor * 100.0f)).ToString() + "%";
                    zoomFactorLabel.Visible = true;
                    zoomLabelTimer.Interval = privateValues.showZoomFactorDuration;
                    zoomLabelTimer.Start();
                }
            }
        }

        /// <summary>
        /// Declares the current viewing position.
        /// </summary>
        public Point CursorLocation
        {
            get
            {
                // The getter clamps first, so merely reading the position can correct it and start
                // a redraw.
                CheckCursorLocation();
                return privateValues._cursorLocation;
            }
            set
            {
                // Stores the raw value and mirrors it to the bars while the scroll handlers are
                // muted, then clamps. An in-range value redraws here; a clamped value is redrawn
                // by CheckCursorLocation itself.
                updatingValues = true;
                privateValues._cursorLocation = value;
                if (ShowScrollBars)
                {
                    hScrollBar.Value = privateValues._cursorLocation.X;
                    vScrollBar.Value = privateValues._cursorLocation.Y;
                }
                updatingValues = false;
                if (CheckCursorLocation())
                {
                    Refresh(true);
                }
            }
        }

        public Point CursorLocationOnPanel
        {
            // Cursor-matrix units to screen pixels. For example, 300 at zoom 2 with min 0.1 gives
            // 60.
            get { return new Point((int)(CursorLocation.X * MinZoomFactor * privateValues._zoomFactor), (int)(CursorLocation.Y * MinZoomFactor * privateValues._zoomFactor)); }
            // Moves through MoveCursor, so a target out of range leaves the cursor unchanged.
            private set
            {
                Point currentLocationOnPanel = CursorLocationOnPanel;
                int deltaX = (int)((value.X - currentLocationOnPanel.X) / MinZoomFactor * privateValues._zoomFactor);
                int deltaY = (int)((value.Y - currentLocationOnPanel.Y) / MinZoomFactor * privateValues._zoomFactor);
                MoveCursor(deltaX, deltaY);
            }
        }

        /// <summary>
        /// Extent of all items at zoom 1, which sets the cursor range.
        /// </summary>
        public Size DefaultMatrixSize
        {
            get { return privateValues._defaultMatrixSize; }
            private set
            {
                privateValues._defaultMatrixSize = value;
                // Truncated by the cast; for example, 100 with a minimum of 0.3 gives 333.
                privateValues._cursorMatrixSize = new Size((int)(value.Width / MinZoomFactor), (int)(value.Height / MinZoomFactor));
                // Clamps the cursor to the new range, which may redraw.
                CheckCursorLocation();
            }
        }

        public Size CursorMatrixSize
        {
            get { return privateValues._cursorMatrixSize; }
        }

        /// <summary>
        /// Extent at the current zoom; for example, 500 at zoom 2 gives 1000.
        /// </summary>
        public Size CurrentMatrixSize
        {
            get
            {
                return new Size((int)(DefaultMatrixSize.Width * ZoomFactor), (int)(DefaultMatrixSize.Height * ZoomFactor));
            }
        }

        /// <summary>
        /// Returns the live object, not a copy; fields changed through it skip the setters' layout,
        /// redraw and button-collision checks.
        /// </summary>
        public PrivateBitMapItemZoomPanelValues PrivateValues
        {
            get
            {
                return privateValues;
            }
        }

        /// <summary>
        /// Used as the pop-up window's title.
        /// </summary>
        public String Description
        {
            get
            {
                return privateValues.description;
            }
            set
            {
                privateValues.description = value;
            }
        }
        #endregion

        /// <summary>
        /// Re-lays out the bars and draw area for the new control size.
        /// </summary>
        private void BitMapItemZoomPanel_SizeChanged(object sender, EventArgs e)
        {
            // Mono scales the control inside InitializeComponent, before the values are set.
            if (privateValues == null) return;
            UpdateZoomPanel();
        }

        private void zoomLabelTimer_Tick(object sender, EventArgs e)
        {
            zoomFactorLabel.Visible = false;
        }

        /// <summary>
        /// KeyData includes modifiers, so Shift+Up matches no case. Each arrow key starts its axis
        /// timer at 1000 divided by the increments per second, so that value has to be between 1
        /// and 1000 to give a positive interval.
        /// </summary>
        private void BitMapItemZoomPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (privateValues.scrollWithKeyBoard)
            {
                switch (e.KeyData)
                {
                    case Keys.Up:
                        pressedKeyY = Keys.Up;
                        keyPressedYTimer.Interval = 1000 / privateValues.scrollWithKeyBoardIncrementsPerSecond;
                        keyPressedYTimer.Start();
                        break;
                    case Keys.Down:
                        pressedKeyY = Keys.Down;
                        keyPressedYTimer.Interval = 1000 / privateValues.scrollWithKeyBoardIncrementsPerSecond;
                        keyPressedYTimer.Start();
                        break;
                    case Keys.Left:
                        pressedKeyX = Keys.Left;
                        keyPressedXTimer.Interval = 1000 / privateValues.scrollWithKeyBoardIncrementsPerSecond;
                        keyPressedXTimer.Start();
                        break;
                    case Keys.Right:
                        pressedKeyX = Keys.Right;
                        keyPressedXTimer.Interval = 1000 / privateValues.scrollWithKeyBoardIncrementsPerSecond;
                        keyPressedXTimer.Start();
                        break;
                }
            }
        }

        /// <summary>
        /// Releasing either key of an axis stops that axis; for example, holding Left, pressing
        /// Right and releasing Left stops horizontal scrolling while Right is still held.
        /// </summary>
        private void BitMapItemZoomPanel_KeyUp(object sender, KeyEventArgs e)
        {
            if (privateValues.scrollWithKeyBoard)
            {
                switch (e.KeyData)
                {
                    case Keys.Up:
                        keyPressedYTimer.Stop();
                        break;
                    case Keys.Down:
                        keyPressedYTimer.Stop();
                        break;
                    case Keys.Left:
                        keyPressedXTimer.Stop();
                        break;
                    case Keys.Right:
                        keyPressedXTimer.Stop();
                        break;
                }
            }
        }

        /// <summary>
        /// Each tick moves by the increment in screen pixels; at zoom 1 with a minimum of 0.1, the
        /// default 3 pixels is 30 cursor units.
        /// </summary>
        private void keyPressedXTimer_Tick(object sender, EventArgs e)
        {
            if (privateValues.scrollWithKeyBoard)
            {
                switch (pressedKeyX)
                {
                    case Keys.Left:
                        MoveCursorOnPanel(-privateValues.scrollWithKeyBoardIncrement, 0);
                        break;
                    case Keys.Right:
                        MoveCursorOnPanel(privateValues.scrollWithKeyBoardIncrement, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same conversion as the horizontal timer, applied to the vertical axis.
        /// </summary>
        private void keyPressedYTimer_Tick(object sender, EventArgs e)
        {
            if (privateValues.scrollWithKeyBoard)
            {
                switch (pressedKeyY)
                {
                    case Keys.Up:
                        MoveCursorOnPanel(0, -privateValues.scrollWithKeyBoardIncrement);
                        break;
                    case Keys.Down:
                        MoveCursorOnPanel(0, privateValues.scrollWithKeyBoardIncrement);
                        break;
                }
            }
        }

        /// <summary>
        /// Uses large steps of twice the maximum over the step count at or above zoom 1, and small
        /// steps of twice the distance from the minimum to 1 over the step count below it. With a
        /// maximum of 10, a minimum of 0.1 and 20 steps, these are 1.0 and 0.09. A zero delta
        /// counts as zooming out, and the ZoomFactor setter clamps the result.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (privateValues.zoomWithMouseWheel && e.Delta > 0)
            {
                if (ZoomFactor >= 1.0f)
                {
                    ZoomFactor += (maxZoomFactor / privateValues.zoomWithMouseWheelSteps) * 2;
                }
                else
                {
                    ZoomFactor += ((1f - minZoomFactor) / privateValues.zoomWithMouseWheelSteps) * 2;
                }
            }
            else if (privateValues.zoomWithMouseWheel)
            {
                // The large step is used only while the zoom stays at or above 1 after the step,
                // so it applies from 2.0 upward; below that, zooming out uses 0.09 steps.
                if (ZoomFactor >= 1.0f + (maxZoomFactor / privateValues.zoomWithMouseWheelSteps) * 2)
                {
                    ZoomFactor -= (maxZoomFactor / privateValues.zoomWithMouseWheelSteps) * 2;
                }
                else
                {
                    ZoomFactor -= ((1f - minZoomFactor) / privateValues.zoomWithMouseWheelSteps) * 2;
                }
            }
        }

        /// <summary>
        /// Catches up with a full paint after pan previews; reading CursorLocation clamps it first.
        /// When the view has not moved since the last paint, the tick does nothing.
        /// </summary>
        private void dragRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (CursorLocation.X != lastPaintedLocation.X || CursorLocation.Y != lastPaintedLocation.Y)
            {
                lastMovedLocation = lastPaintedLocation = CursorLocation;
                Refresh(true);
            }
        }

        private void drawPanel_MouseLeave(object sender, EventArgs e)
        {
            // Mouse moves set the flag back to true.
            IsCursorOnPanel = false;
        }

        private void drawPanel_MouseEnter(object sender, EventArgs e)
        {
            IsCursorOnPanel = true;
        }

        #region Windows Form-Designer generierter Code

        /// <summary>
        /// Bereinigen der verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.drawPanel = new System.Windows.Forms.PictureBox();
            this.zoomFactorLabel = new System.Windows.Forms.Label();
            this.zoomLabelTimer = new System.Windows.Forms.Timer(this.components);
            this.keyPressedXTimer = new System.Windows.Forms.Timer(this.components);
            this.keyPressedYTimer = new System.Windows.Forms.Timer(this.components);
            this.panRefreshTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.drawPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // hScrollBar
            // 
            this.hScrollBar.Enabled = false;
            this.hScrollBar.LargeChange = 1;
            this.hScrollBar.Location = new System.Drawing.Point(0, 257);
            this.hScrollBar.Maximum = 0;
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(256, 17);
            this.hScrollBar.TabIndex = 1;
            this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            // 
            // vScrollBar
            // 
            this.vScrollBar.Enabled = false;
            this.vScrollBar.LargeChange = 1;
            this.vScrollBar.Location = new System.Drawing.Point(257, 0);
            this.vScrollBar.Maximum = 0;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 256);
            this.vScrollBar.TabIndex = 2;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // drawPanel
            // 
            this.drawPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.drawPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.drawPanel.Location = new System.Drawing.Point(0, 0);
            this.drawPanel.Name = "drawPanel";
            this.drawPanel.Size = new System.Drawing.Size(256, 256);
            this.drawPanel.TabIndex = 0;
            this.drawPanel.TabStop = false;
            this.drawPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.drawPanel_Paint);
            this.drawPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.drawPanel_MouseClick);
            this.drawPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.drawPanel_MouseDoubleClick);
            this.drawPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.drawPanel_MouseDown);
            this.drawPanel.MouseEnter += new System.EventHandler(this.drawPanel_MouseEnter);
            this.drawPanel.MouseLeave += new System.EventHandler(this.drawPanel_MouseLeave);
            this.drawPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.drawPanel_MouseMove);
            this.drawPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.drawPanel_MouseUp);
            // 
            // zoomFactorLabel
            // 
            this.zoomFactorLabel.AutoSize = true;
            this.zoomFactorLabel.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.zoomFactorLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.zoomFactorLabel.Location = new System.Drawing.Point(3, 3);
            this.zoomFactorLabel.Name = "zoomFactorLabel";
            this.zoomFactorLabel.Size = new System.Drawing.Size(0, 20);
            this.zoomFactorLabel.TabIndex = 3;
            this.zoomFactorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.zoomFactorLabel.Visible = false;
            // 
            // zoomLabelTimer
            // 
            this.zoomLabelTimer.Tick += new System.EventHandler(this.zoomLabelTimer_Tick);
            // 
            // keyPressedXTimer
            // 
            this.keyPressedXTimer.Tick += new System.EventHandler(this.keyPressedXTimer_Tick);
            // 
            // keyPressedYTimer
            // 
            this.keyPressedYTimer.Tick += new System.EventHandler(this.keyPressedYTimer_Tick);
            // 
            // panRefreshTimer
            // 
            this.panRefreshTimer.Enabled = true;
            this.panRefreshTimer.Interval = 1000;
            this.panRefreshTimer.Tick += new System.EventHandler(this.dragRefreshTimer_Tick);
            // 
            // BitMapItemZoomPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zoomFactorLabel);
            this.Controls.Add(this.drawPanel);
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.hScrollBar);
            this.Name = "BitMapItemZoomPanel";
            this.Size = new System.Drawing.Size(275, 275);
            this.SizeChanged += new System.EventHandler(this.BitMapItemZoomPanel_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BitMapItemZoomPanel_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.BitMapItemZoomPanel_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.drawPanel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.HScrollBar hScrollBar;
        private System.Windows.Forms.VScrollBar vScrollBar;
        /// <summary>
        /// Shows drawnBitmap after a paint, or bufferBmp during a pan preview.
        /// </summary>
        private System.Windows.Forms.PictureBox drawPanel;
        private System.Windows.Forms.Label zoomFactorLabel;
        private System.Windows.Forms.Timer zoomLabelTimer;
        private System.Windows.Forms.Timer keyPressedXTimer;
        private System.Windows.Forms.Timer keyPressedYTimer;
        /// <summary>
        /// Enabled from construction and restarted by every Refresh, so it fires one interval after
        /// the last paint.
        /// </summary>
        private System.Windows.Forms.Timer panRefreshTimer;
    }
}
