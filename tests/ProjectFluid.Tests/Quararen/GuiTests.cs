/*
 * Builds WinForms controls and print jobs from the QUARAREN GUI library, drives them through
 * protected event methods, private members and modal dialogs, and asserts what they show or store.
 * Raise fires a control's protected On... method by name, so clicks, paints and double-clicks are
 * simulated without real input. WhenDialogOpens has to be set up before the call that opens a
 * modal dialog, because that call does not return until the dialog closes, and only the timer's
 * ticks can reach the open form. RenderPages and HasInk stand in for a print preview: they call a
 * job's private page handler on page-sized bitmaps and sample the result for non-white pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QUARAREN;
using QUARAREN.GUI;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    /// <summary>
    /// Controls nothing in the repository drives, created and driven once (under Xvfb here).
    /// </summary>
    public class GuiTests
    {
        /// <summary>
        /// Looks up the non-public instance method named onEvent on Control, such as OnClick or
        /// OnPaint, and invokes it with e, which raises the event as real input would. A misspelt
        /// name gives a null MethodInfo, so the call fails with a NullReferenceException.
        /// </summary>
        private static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Lets the modal dialog of type T open, hands it to edit, then closes it.
        /// </summary>
        private static void WhenDialogOpens<T>(Action<T> edit) where T : Form
        {
            // The timer ticks on the UI thread every 50 ms while the modal dialog runs its message
            // loop. It must be started before the call that opens the dialog, since that call
            // blocks until the dialog closes.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault();
                // Until the dialog is open, a tick does nothing and the timer keeps polling.
                if (form == null) return;
                // Stopping before edit runs keeps a later tick from handing the same form to edit
                // a second time while edit or Close is still under way.
                timer.Stop();
                edit(form);
                // Closing the dialog ends its modal loop, so the call that opened it returns and
                // the test carries on.
                form.Close();
            };
            timer.Start();
        }

        [Fact]
        public void ColorPaletteSelectsFixedColourAndStoresUserColour()
        {
            using (var palette = new ColorPalette())
            {
                Color selected = Color.Empty;
                palette.OnColorSelected += c => selected = c;
                // Panels are found by their Tag string. The test treats tag "1" as a fixed colour
                // and tag "17" as the user slot that GetUserColors()[0] is checked against.
                Panel fixedColour = palette.Controls.OfType<Panel>().First(p => (string)p.Tag == "1");
                Panel userSlot = palette.Controls.OfType<Panel>().First(p => (string)p.Tag == "17");

                // A left click on the fixed colour is expected to raise OnColorSelected with that
                // panel's BackColor.
                Raise(fixedColour, "OnClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.Equal(fixedColour.BackColor, selected);

                palette.SetCurrentColor(Color.Red);
                // A middle click on the user slot is expected to store the colour set by
                // SetCurrentColor just before it.
                Raise(userSlot, "OnClick", new MouseEventArgs(MouseButtons.Middle, 1, 0, 0, 0));
                // The colours are compared by ToArgb because Color.Equals also compares whether a
                // colour is named, so a stored unnamed red would not equal Color.Red.
                Assert.Equal(Color.Red.ToArgb(), palette.GetUserColors()[0].ToArgb());
            }
        }

        [Fact]
        public void DiagramViewerShowsYLimitsOfASeriesBesideEmptyOnes()
        {
            using (var viewer = new DiagramViewer())
            {
                // Only series 0 gets points, with y values 1 and 5, so these are the limits the
                // labels must show.
                viewer.AddPoint(new PointF(0, 1), 0);
                viewer.AddPoint(new PointF(1, 5), 0);
                Control diagram = viewer.Controls.Find("pb_Diagram", true)[0];
                // The labels are read only after OnPaint has been raised on a bitmap the size of
                // the diagram; the test relies on that paint to fill them.
                using (var bitmap = new Bitmap(diagram.Width, diagram.Height))
                using (Graphics g = Graphics.FromImage(bitmap))
                    Raise(diagram, "OnPaint", new PaintEventArgs(g, diagram.ClientRectangle));
                // The expected texts use the same "0.0" format and the current culture, so the
                // check holds whatever the decimal separator is.
                Assert.Equal(1f.ToString("0.0"), viewer.Controls.Find("lb_Min", true)[0].Text);
                Assert.Equal(5f.ToString("0.0"), viewer.Controls.Find("lb_Max", true)[0].Text);
            }
        }

        [Fact]
        public void BitMapItemZoomPanelKeepsZoomInItsGivenRange()
        {
            // The panel's zoom range is 0.5 to 4. A request for 10 is expected to be clamped to
            // the upper limit, 4.
            using (var panel = new BitMapItemZoomPanel("Level", 0.5f, 4f))
            {
                panel.ZoomFactor = 10f;
                Assert.Equal(4f, panel.ZoomFactor);
            }
        }

        [Fact]
        public void BitMapItemZoomPanelAwayFromItsParentsOriginPopsUpOnDoubleClick()
        {
            using (var form = new Form())
            {
                // The panel sits at (200, 150) on a shown form, so the popup is tested away from
                // the parent's origin.
                var panel = new BitMapItemZoomPanel("Level", 0.5f, 4f) { Location = new Point(200, 150) };
                form.Controls.Add(panel);
                form.Show();
                // The double-click goes to the panel's only PictureBox. The popup has to open
                // without blocking, since the test reads OpenForms right after it.
                Raise(panel.Controls.OfType<PictureBox>().Single(), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0));
                BitMapItemZoomForm popup = Application.OpenForms.OfType<BitMapItemZoomForm>().SingleOrDefault();
                Assert.NotNull(popup);
                // The popup is closed explicitly so that it does not stay open after the test.
                popup.Close();
                form.Close();
            }
        }

        [Fact]
        public void BitMapItemZoomPanelShowsTheFullFrameAfterAScroll()
        {
            using (var form = new Form())
            {
                BitMapItemZoomPanel panel = ShowLargeContent(form, new BitMapItemZoomPanel("Level", 0.5f, 4f));
                HScrollBar scrollBar = panel.Controls.OfType<HScrollBar>().Single();
                scrollBar.Value = 5; // a small pan, below the full redraw threshold
                // The private scroll handler is invoked through reflection because setting Value
                // raises only ValueChanged, not the Scroll event.
                typeof(BitMapItemZoomPanel).GetMethod("hScrollBar_Scroll", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(panel, new object[] { scrollBar, new ScrollEventArgs(ScrollEventType.SmallIncrement, 5) });
                // After the small pan, the PictureBox must show the very object held in the
                // private drawnBitmap field, which is the full frame.
                object drawnBitmap = typeof(BitMapItemZoomPanel).GetField("drawnBitmap", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                Assert.Same(drawnBitmap, panel.Controls.OfType<PictureBox>().Single().Image);
                form.Close();
            }
        }

        /// <summary>
        /// Shows a panel on a form and gives it a 2000 x 2000 extent, far larger than its view.
        /// </summary>
        private static BitMapItemZoomPanel ShowLargeContent(Form form, BitMapItemZoomPanel panel)
        {
            form.Controls.Add(panel);
            form.Show();
            // DefaultMatrixSize is set through reflection. UpdateZoomPanel is then called so that
            // later pans work against the 2000 x 2000 extent.
            typeof(BitMapItemZoomPanel).GetProperty("DefaultMatrixSize").SetValue(panel, new Size(2000, 2000));
            panel.UpdateZoomPanel();
            return panel;
        }

        [Fact]
        public void BitMapItemZoomPanelWithHiddenScrollBarsPansWithTheKeys()
        {
            using (var form = new Form())
            {
                // With the scroll bars hidden, the test pans through MoveCursorOnPanel. A move of
                // 30 to the right is expected to end at (30, 0).
                BitMapItemZoomPanel panel = ShowLargeContent(form, new BitMapItemZoomPanel { ShowScrollBars = false });
                panel.MoveCursorOnPanel(30, 0); // what a held arrow key does
                Assert.Equal(new Point(30, 0), panel.CursorLocationOnPanel);
                form.Close();
            }
        }

        [Fact]
        public void BitMapItemZoomPanelPansToTheFarEdgeOfItsContent()
        {
            using (var form = new Form())
            {
                // Panned by the keys after the panel is made smaller.
                BitMapItemZoomPanel panel = ShowLargeContent(form, new BitMapItemZoomPanel { Size = new Size(400, 400) });
                PictureBox view = panel.Controls.OfType<PictureBox>().Single();
                // The panel shrinks from 400 to 200 after the extent was set, which checks that
                // the pan limits follow the new view size and not the old one.
                panel.Size = new Size(200, 200);
                // The move asked for is the content width minus the view width, the farthest left
                // edge that still shows the content's right edge.
                panel.MoveCursorOnPanel(panel.CurrentMatrixSize.Width - view.Width, 0);
                // The view's right edge must reach the content's right edge, with one pixel
                // allowed for rounding. For a content width W, X plus the view width may be W - 1
                // or W.
                Assert.InRange(panel.CursorLocationOnPanel.X + view.Width, panel.CurrentMatrixSize.Width - 1, panel.CurrentMatrixSize.Width);

                // Scrolled to the end on a panel whose zoom limits are not each other's inverse.
                panel = ShowLargeContent(form, new BitMapItemZoomPanel("Level", 0.5f, 4f));
                view = panel.Controls.OfType<PictureBox>().Single();
                HScrollBar scrollBar = panel.Controls.OfType<HScrollBar>().Single();
                // Moving the scroll bar to Maximum and passing ScrollEventType.Last simulates a
                // scroll to the end. The same right-edge check then applies with zoom limits 0.5
                // and 4.
                scrollBar.Value = scrollBar.Maximum;
                typeof(BitMapItemZoomPanel).GetMethod("hScrollBar_Scroll", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(panel, new object[] { scrollBar, new ScrollEventArgs(ScrollEventType.Last, scrollBar.Maximum) });
                Assert.InRange(panel.CursorLocationOnPanel.X + view.Width, panel.CurrentMatrixSize.Width - 1, panel.CurrentMatrixSize.Width);
                form.Close();
            }
        }

        [Fact]
        public void BitMapManagerGroupsFolderImagesByItemAndState()
        {
            using (var dir = new TempDir())
            {
                // Two images share the item and state parts of their names and differ only in
                // size. They are expected to be grouped into one entry.
                new Bitmap(8, 8).Save(dir.Sub("tree_green_small.png"), System.Drawing.Imaging.ImageFormat.Png);
                new Bitmap(32, 32).Save(dir.Sub("tree_green_big.png"), System.Drawing.Imaging.ImageFormat.Png);
                var manager = new BitMapManager(dir.Path);
                Assert.Equal(1, manager.Count);
                // A request for 30 x 30 must pick the 32 pixel image over the 8 pixel one.
                Assert.Equal(32, manager.GetBitMap("tree", "green", new SizeF(30, 30)).Width);
            }
        }

        [Fact]
        public void ListTextBoxEditsItsListInListForm()
        {
            using (var box = new ListTextBox { Int32Filter = true })
            {
                // A list set on the box must come back unchanged through GetInt32List.
                box.SetTextFromList(new List<int> { 1, 2, 3 });
                Assert.Equal(new List<int> { 1, 2, 3 }, box.GetInt32List());

                // The dialog's only TextBox gets three lines, one of them empty. The expected
                // result 4, 5 shows that the empty line is dropped.
                WhenDialogOpens<ListForm>(f => f.Controls.OfType<TextBox>().Single().Lines = new[] { "4", "", "5" });
                // The double-click opens ListForm modally; the timer set up above fills the dialog
                // and closes it.
                Raise(box, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal(new List<int> { 4, 5 }, box.GetInt32List());
            }
        }

        [Fact]
        public void PopUpTextBoxEditsItsTextInPopUpForm()
        {
            using (var box = new PopUpTextBox { Text = "short" })
            {
                // The popup is expected to start with the box's current text, and its edited text
                // is expected to be copied back to the box once the popup closes.
                WhenDialogOpens<PopUpTextBoxForm>(f =>
                {
                    TextBox text = f.Controls.OfType<TextBox>().Single();
                    Assert.Equal("short", text.Text);
                    text.Text = "a longer text";
                });
                Raise(box, "OnDoubleClick", EventArgs.Empty);
                Assert.Equal("a longer text", box.Text);
            }
        }

        [Fact]
        public void ProgressForm2BarsShowsProgress()
        {
            using (var form = new ProgressForm_2Bars("Copy", "All files", "One file"))
            {
                form.ShowCancelKey = true;
                form.Show();
                // The short pause gives the form time after Show before progress is updated.
                Thread.Sleep(150);
                // With 1 of 2 in the first pair, the caption is expected to read "Copy - 50%": the
                // title, then the overall percentage.
                form.UpdateProgress(1, 2, 0, 2);
                Assert.Equal("Copy - 50%", form.Text);
                Assert.False(form.Canceled);
                form.Close();
            }
        }

        /// <summary>
        /// Renders the job's pages on bitmaps, as a print preview does: Mono's
        /// PreviewPrintController refuses to start without an installed printer, and ExecuteJob
        /// always prints to the default printer, so the job's page handler is called here.
        /// </summary>
        private static List<Bitmap> RenderPages(object job)
        {
            // PrintPage is private and is found on the job's runtime type, so the helper works for
            // any job class that has it. It is invoked with a null sender.
            MethodInfo printPage = job.GetType().GetMethod("PrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
            var pages = new List<Bitmap>();
            PrintPageEventArgs e;
            do
            {
                // 827 x 1169 pixels at 100 dpi is 8.27 x 11.69 inches, an A4 sheet. The margin
                // bounds leave 100 pixels, one inch, on each side: 827 - 200 = 627 and 1169 - 200
                // = 969.
                var page = new Bitmap(827, 1169);
                page.SetResolution(100, 100);
                Graphics g = Graphics.FromImage(page);
                g.Clear(Color.White);
                e = new PrintPageEventArgs(g, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), new PageSettings());
                printPage.Invoke(job, new object[] { null, e });
                g.Dispose();
                pages.Add(page);
            } while (e.HasMorePages && pages.Count < 10);
            return pages;
        }

        private static bool HasInk(Bitmap page)
        {
            // Every third pixel in each direction is sampled, about a ninth of the page, which is
            // enough to find filled areas. Any non-white sample counts as ink.
            for (int x = 0; x < page.Width; x += 3)
                for (int y = 0; y < page.Height; y += 3)
                    if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) return true;
            return false;
        }

        [Fact]
        public void GraphicsPrintJobRendersEachPage()
        {
            var job = new GraphicsPrintJob(20, 20, 20, 20);
            var areas = new List<RectangleF>();
            job.PagePrinting += (area, g) => { areas.Add(area); g.FillRectangle(Brushes.Black, area); };
            // pageCount is private and is set through reflection so that two pages are drawn
            // without calling ExecuteJob.
            typeof(GraphicsPrintJob).GetField("pageCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(job, 2);

            List<Bitmap> pages = RenderPages(job);
            Assert.Equal(2, pages.Count);
            Assert.All(pages, p => Assert.True(HasInk(p)));
            // The area is in millimetres: 827 pixels at 100 dpi is 8.27 inches, times 25.4 gives
            // 210.058 mm. The first page's area starts 20 in and is 40 smaller in each direction.
            Assert.Equal(new RectangleF(20, 20, 0.254f * 827 - 40, 0.254f * 1169 - 40), areas[0]);
        }

        [Fact]
        public void GraphicsPrintJobStartsOverWhenRunAgain()
        {
            var job = new GraphicsPrintJob();
            job.PagePrinting += (area, g) => g.FillRectangle(Brushes.Black, area);
            // Running twice checks that a second ExecuteJob starts the job's page state over, so
            // the second run again yields two inked pages.
            for (int run = 1; run <= 2; run++)
            {
                // Each run is started through its print dialog, closed here so nothing reaches a printer; its pages are drawn as above.
                WhenDialogOpens<Form>(f => { });
                job.ExecuteJob("Run " + run, 2, true);
                List<Bitmap> pages = RenderPages(job);
                Assert.Equal(2, pages.Count);
                Assert.All(pages, p => Assert.True(HasInk(p)));
            }
        }

        [Fact]
        public void ImagePrintJobRendersOneImagePerPage()
        {
            var images = new List<Image> { new Bitmap(40, 40), new Bitmap(40, 40) };
            // Each image is filled blue, so a blue pixel on a page shows that an image was drawn
            // there.
            foreach (Bitmap b in images) using (Graphics g = Graphics.FromImage(b)) g.Clear(Color.Blue);
            var job = new ImagePrintJob(images, true);

            List<Bitmap> pages = RenderPages(job);
            Assert.Equal(2, pages.Count);
            // Pixel (413, 584) is the centre of the 827 x 1169 page. Blue there on the second page
            // shows the second image was drawn over the page's middle.
            Assert.Equal(Color.Blue.ToArgb(), pages[1].GetPixel(413, 584).ToArgb());
        }
    }
}
