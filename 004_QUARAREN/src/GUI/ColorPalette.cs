/*
 * A color picker control built from 24 clickable swatch panels: sixteen fixed preset colors and
 * eight user slots. One click handler serves every swatch and tells the two kinds apart by each
 * panel's numeric Tag. Clicking a preset, or left-clicking a user slot, gives that swatch a 3D
 * border and raises OnColorSelected with its color. Middle-clicking a user slot stores into it the
 * color the host last passed to SetCurrentColor. The constructor can seed the user slots, and
 * GetUserColors reads them back in the same order, so the two round-trip.
 */
namespace QUARAREN.GUI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ColorPalette : UserControl
    {
        /// <summary>
        /// Color of the most recently selected swatch; it reaches callers only through the
        /// OnColorSelected event.
        /// </summary>
        private Color color = new Color();
        private IContainer components = null;
        /// <summary>
        /// Color that a middle click writes into a user slot. It stays the default empty Color
        /// until SetCurrentColor is called.
        /// </summary>
        private Color currentColor = new Color();
        private Panel pLColColor1;
        private Panel pLColColor10;
        private Panel pLColColor11;
        private Panel pLColColor12;
        private Panel pLColColor13;
        private Panel pLColColor14;
        private Panel pLColColor15;
        private Panel pLColColor16;
        private Panel pLColColor2;
        private Panel pLColColor3;
        private Panel pLColColor4;
        private Panel pLColColor5;
        private Panel pLColColor6;
        private Panel pLColColor7;
        private Panel pLColColor8;
        private Panel pLColColor9;
        private Panel pLUCol1;
        private Panel pLUCol2;
        private Panel pLUCol3;
        private Panel pLUCol4;
        private Panel pLUCol5;
        private Panel pLUCol6;
        private Panel pLUCol7;
        private Panel pLUCol8;

        public event ColorChangedEventHandler OnColorSelected;

        public ColorPalette()
        {
            InitializeComponent();
        }

        public ColorPalette(Color[] userColors)
        {
            InitializeComponent();
            // A null array, or one with fewer than eight colors, leaves every user slot unchanged,
            // and entries after the eighth are ignored.
            if ((userColors != null) && (userColors.Length >= 8))
            {
                pLUCol1.BackColor = userColors[0];
                pLUCol2.BackColor = userColors[1];
                pLUCol3.BackColor = userColors[2];
                pLUCol4.BackColor = userColors[3];
                pLUCol5.BackColor = userColors[4];
                pLUCol6.BackColor = userColors[5];
                pLUCol7.BackColor = userColors[6];
                pLUCol8.BackColor = userColors[7];
            }
        }

        private void pLColColor_Click(object sender, EventArgs e)
        {
            Panel panel = (Panel)sender;
            // Tags 1 to 16 are presets and 17 to 24 are user slots; for example, "17" parses to
            // 17, which is greater than 0x10. Presets accept any click. The short-circuit means
            // the MouseEventArgs cast runs only for user slots, and there only the left button
            // selects.
            if ((Convert.ToByte(panel.Tag) <= 0x10) || (((MouseEventArgs)e).Button == MouseButtons.Left))
            {
                color = panel.BackColor;
                // Reset the border on all 24 swatches so that only the clicked one ends up with
                // the Fixed3D highlight.
                pLColColor1.BorderStyle = BorderStyle.FixedSingle;
                pLColColor2.BorderStyle = BorderStyle.FixedSingle;
                pLColColor3.BorderStyle = BorderStyle.FixedSingle;
                pLColColor4.BorderStyle = BorderStyle.FixedSingle;
                pLColColor5.BorderStyle = BorderStyle.FixedSingle;
                pLColColor6.BorderStyle = BorderStyle.FixedSingle;
                pLColColor7.BorderStyle = BorderStyle.FixedSingle;
                pLColColor8.BorderStyle = BorderStyle.FixedSingle;
                pLColColor9.BorderStyle = BorderStyle.FixedSingle;
                pLColColor10.BorderStyle = BorderStyle.FixedSingle;
                pLColColor11.BorderStyle = BorderStyle.FixedSingle;
                pLColColor12.BorderStyle = BorderStyle.FixedSingle;
                pLColColor13.BorderStyle = BorderStyle.FixedSingle;
                pLColColor14.BorderStyle = BorderStyle.FixedSingle;
                pLColColor15.BorderStyle = BorderStyle.FixedSingle;
                pLColColor16.BorderStyle = BorderStyle.FixedSingle;
                pLUCol1.BorderStyle = BorderStyle.FixedSingle;
                pLUCol2.BorderStyle = BorderStyle.FixedSingle;
                pLUCol3.BorderStyle = BorderStyle.FixedSingle;
                pLUCol4.BorderStyle = BorderStyle.FixedSingle;
                pLUCol5.BorderStyle = BorderStyle.FixedSingle;
                pLUCol6.BorderStyle = BorderStyle.FixedSingle;
                pLUCol7.BorderStyle = BorderStyle.FixedSingle;
                pLUCol8.BorderStyle = BorderStyle.FixedSingle;
                panel.BorderStyle = BorderStyle.Fixed3D;
                if (OnColorSelected != null)
                {
                    OnColorSelected(color);
                }
            }
            else if (((MouseEventArgs)e).Button == MouseButtons.Middle)
            {
                // A middle click overwrites the user slot with currentColor without selecting it
                // or raising the event. Any other button on a user slot does nothing.
                panel.BackColor = currentColor;
            }
        }

        public Color[] GetUserColors()
        {
            // Same slot order as the constructor's userColors array, so the result can be passed
            // back in unchanged.
            return new Color[] { pLUCol1.BackColor, pLUCol2.BackColor, pLUCol3.BackColor, pLUCol4.BackColor, pLUCol5.BackColor, pLUCol6.BackColor, pLUCol7.BackColor, pLUCol8.BackColor };
        }

        public void SetCurrentColor(Color currentColor)
        {
            this.currentColor = currentColor;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Presets sit in two rows of eight, with odd tags at y=3 and even tags at y=0x21. User
        /// slots form a third row at y=0x43. Columns step 0x21 pixels, which equals each panel's
        /// width, so neighbouring swatches touch.
        /// </summary>
        private void InitializeComponent()
        {
            pLUCol1 = new Panel();
            pLUCol4 = new Panel();
            pLUCol2 = new Panel();
            pLUCol3 = new Panel();
            pLUCol8 = new Panel();
            pLUCol7 = new Panel();
            pLUCol5 = new Panel();
            pLUCol6 = new Panel();
            pLColColor14 = new Panel();
            pLColColor13 = new Panel();
            pLColColor16 = new Panel();
            pLColColor12 = new Panel();
            pLColColor15 = new Panel();
            pLColColor10 = new Panel();
            pLColColor11 = new Panel();
            pLColColor8 = new Panel();
            pLColColor9 = new Panel();
            pLColColor6 = new Panel();
            pLColColor7 = new Panel();
            pLColColor5 = new Panel();
            pLColColor4 = new Panel();
            pLColColor3 = new Panel();
            pLColColor2 = new Panel();
            pLColColor1 = new Panel();
            base.SuspendLayout();
            pLUCol1.BorderStyle = BorderStyle.FixedSingle;
            pLUCol1.Cursor = Cursors.Hand;
            pLUCol1.Location = new Point(5, 0x43);
            pLUCol1.Margin = new Padding(4);
            pLUCol1.Name = "pLUCol1";
            pLUCol1.Size = new Size(0x21, 30);
            pLUCol1.TabIndex = 0x2e;
            pLUCol1.Tag = "17";
            pLUCol1.Click += new EventHandler(pLColColor_Click);
            pLUCol4.BorderStyle = BorderStyle.FixedSingle;
            pLUCol4.Cursor = Cursors.Hand;
            pLUCol4.Location = new Point(0x68, 0x43);
            pLUCol4.Margin = new Padding(4);
            pLUCol4.Name = "pLUCol4";
            pLUCol4.Size = new Size(0x21, 30);
            pLUCol4.TabIndex = 0x2c;
            pLUCol4.Tag = "20";
            pLUCol4.Click += new EventHandler(pLColColor_Click);
            pLUCol2.BorderStyle = BorderStyle.FixedSingle;
            pLUCol2.Cursor = Cursors.Hand;
            pLUCol2.Location = new Point(0x26, 0x43);
            pLUCol2.Margin = new Padding(4);
            pLUCol2.Name = "pLUCol2";
            pLUCol2.Size = new Size(0x21, 30);
            pLUCol2.TabIndex = 0x2d;
            pLUCol2.Tag = "18";
            pLUCol2.Click += new EventHandler(pLColColor_Click);
            pLUCol3.BorderStyle = BorderStyle.FixedSingle;
            pLUCol3.Cursor = Cursors.Hand;
            pLUCol3.Location = new Point(0x47, 0x43);
            pLUCol3.Margin = new Padding(4);
            pLUCol3.Name = "pLUCol3";
            pLUCol3.Size = new Size(0x21, 30);
            pLUCol3.TabIndex = 0x2b;
            pLUCol3.Tag = "19";
            pLUCol3.Click += new EventHandler(pLColColor_Click);
            pLUCol8.BorderStyle = BorderStyle.FixedSingle;
            pLUCol8.Cursor = Cursors.Hand;
            pLUCol8.Location = new Point(0xec, 0x43);
            pLUCol8.Margin = new Padding(4);
            pLUCol8.Name = "pLUCol8";
            pLUCol8.Size = new Size(0x21, 30);
            pLUCol8.TabIndex = 40;
            pLUCol8.Tag = "24";
            pLUCol8.Click += new EventHandler(pLColColor_Click);
            pLUCol7.BorderStyle = BorderStyle.FixedSingle;
            pLUCol7.Cursor = Cursors.Hand;
            pLUCol7.Location = new Point(0xcb, 0x43);
            pLUCol7.Margin = new Padding(4);
            pLUCol7.Name = "pLUCol7";
            pLUCol7.Size = new Size(0x21, 30);
            pLUCol7.TabIndex = 0x27;
            pLUCol7.Tag = "23";
            pLUCol7.Click += new EventHandler(pLColColor_Click);
            pLUCol5.BorderStyle = BorderStyle.FixedSingle;
            pLUCol5.Cursor = Cursors.Hand;
            pLUCol5.Location = new Point(0x89, 0x43);
            pLUCol5.Margin = new Padding(4);
            pLUCol5.Name = "pLUCol5";
            pLUCol5.Size = new Size(0x21, 30);
            pLUCol5.TabIndex = 0x2a;
            pLUCol5.Tag = "21";
            pLUCol5.Click += new EventHandler(pLColColor_Click);
            pLUCol6.BorderStyle = BorderStyle.FixedSingle;
            pLUCol6.Cursor = Cursors.Hand;
            pLUCol6.Location = new Point(170, 0x43);
            pLUCol6.Margin = new Padding(4);
            pLUCol6.Name = "pLUCol6";
            pLUCol6.Size = new Size(0x21, 30);
            pLUCol6.TabIndex = 0x29;
            pLUCol6.Tag = "22";
            pLUCol6.Click += new EventHandler(pLColColor_Click);
            pLColColor14.BackColor = Color.CornflowerBlue;
            pLColColor14.BorderStyle = BorderStyle.FixedSingle;
            pLColColor14.Cursor = Cursors.Hand;
            pLColColor14.Location = new Point(0xcb, 0x21);
            pLColColor14.Margin = new Padding(4);
            pLColColor14.Name = "pLColColor14";
            pLColColor14.Size = new Size(0x21, 30);
            pLColColor14.TabIndex = 0x26;
            pLColColor14.Tag = "14";
            pLColColor14.Click += new EventHandler(pLColColor_Click);
            pLColColor13.BackColor = Color.Blue;
            pLColColor13.BorderStyle = BorderStyle.FixedSingle;
            pLColColor13.Cursor = Cursors.Hand;
            pLColColor13.Location = new Point(0xcb, 3);
            pLColColor13.Margin = new Padding(4);
            pLColColor13.Name = "pLColColor13";
            pLColColor13.Size = new Size(0x21, 30);
            pLColColor13.TabIndex = 0x25;
            pLColColor13.Tag = "13";
            pLColColor13.Click += new EventHandler(pLColColor_Click);
            pLColColor16.BackColor = Color.MediumPurple;
            pLColColor16.BorderStyle = BorderStyle.FixedSingle;
            pLColColor16.Cursor = Cursors.Hand;
            pLColColor16.Location = new Point(0xec, 0x21);
            pLColColor16.Margin = new Padding(4);
            pLColColor16.Name = "pLColColor16";
            pLColColor16.Size = new Size(0x21, 30);
            pLColColor16.TabIndex = 0x23;
            pLColColor16.Tag = "16";
            pLColColor16.Click += new EventHandler(pLColColor_Click);
            pLColColor12.BackColor = Color.MediumAquamarine;
            pLColColor12.BorderStyle = BorderStyle.FixedSingle;
            pLColColor12.Cursor = Cursors.Hand;
            pLColColor12.Location = new Point(170, 0x21);
            pLColColor12.Margin = new Padding(4);
            pLColColor12.Name = "pLColColor12";
            pLColColor12.Size = new Size(0x21, 30);
            pLColColor12.TabIndex = 0x24;
            pLColColor12.Tag = "12";
            pLColColor12.Click += new EventHandler(pLColColor_Click);
            pLColColor15.BackColor = Color.Navy;
            pLColColor15.BorderStyle = BorderStyle.FixedSingle;
            pLColColor15.Cursor = Cursors.Hand;
            pLColColor15.Location = new Point(0xec, 3);
            pLColColor15.Margin = new Padding(4);
            pLColColor15.Name = "pLColColor15";
            pLColColor15.Size = new Size(0x21, 30);
            pLColColor15.TabIndex = 0x1c;
            pLColColor15.Tag = "15";
            pLColColor15.Click += new EventHandler(pLColColor_Click);
            pLColColor10.BackColor = Color.DarkOliveGreen;
            pLColColor10.BorderStyle = BorderStyle.FixedSingle;
            pLColColor10.Cursor = Cursors.Hand;
            pLColColor10.Location = new Point(0x89, 0x21);
            pLColColor10.Margin = new Padding(4);
            pLColColor10.Name = "pLColColor10";
            pLColColor10.Size = new Size(0x21, 30);
            pLColColor10.TabIndex = 0x20;
            pLColColor10.Tag = "10";
            pLColColor10.Click += new EventHandler(pLColColor_Click);
            pLColColor11.BackColor = Color.Lime;
            pLColColor11.BorderStyle = BorderStyle.FixedSingle;
            pLColColor11.Cursor = Cursors.Hand;
            pLColColor11.Location = new Point(170, 3);
            pLColColor11.Margin = new Padding(4);
            pLColColor11.Name = "pLColColor11";
            pLColColor11.Size = new Size(0x21, 30);
            pLColColor11.TabIndex = 0x1b;
            pLColColor11.Tag = "11";
            pLColColor11.Click += new EventHandler(pLColColor_Click);
            pLColColor8.BackColor = Color.Yellow;
            pLColColor8.BorderStyle = BorderStyle.FixedSingle;
            pLColColor8.Cursor = Cursors.Hand;
            pLColColor8.Location = new Point(0x68, 0x21);
            pLColColor8.Margin = new Padding(4);
            pLColColor8.Name = "pLColColor8";
            pLColColor8.Size = new Size(0x21, 30);
            pLColColor8.TabIndex = 0x21;
            pLColColor8.Tag = "8";
            pLColColor8.Click += new EventHandler(pLColColor_Click);
            pLColColor9.BackColor = Color.Green;
            pLColColor9.BorderStyle = BorderStyle.FixedSingle;
            pLColColor9.Cursor = Cursors.Hand;
            pLColColor9.Location = new Point(0x89, 3);
            pLColColor9.Margin = new Padding(4);
            pLColColor9.Name = "pLColColor9";
            pLColColor9.Size = new Size(0x21, 30);
            pLColColor9.TabIndex = 0x1d;
            pLColColor9.Tag = "9";
            pLColColor9.Click += new EventHandler(pLColColor_Click);
            pLColColor6.BackColor = Color.Maroon;
            pLColColor6.BorderStyle = BorderStyle.FixedSingle;
            pLColColor6.Cursor = Cursors.Hand;
            pLColColor6.Location = new Point(0x47, 0x21);
            pLColColor6.Margin = new Padding(4);
            pLColColor6.Name = "pLColColor6";
            pLColColor6.Size = new Size(0x21, 30);
            pLColColor6.TabIndex = 0x22;
            pLColColor6.Tag = "6";
            pLColColor6.Click += new EventHandler(pLColColor_Click);
            pLColColor7.BackColor = Color.DarkOrange;
            pLColColor7.BorderStyle = BorderStyle.FixedSingle;
            pLColColor7.Cursor = Cursors.Hand;
            pLColColor7.Location = new Point(0x68, 3);
            pLColColor7.Margin = new Padding(4);
            pLColColor7.Name = "pLColColor7";
            pLColColor7.Size = new Size(0x21, 30);
            pLColColor7.TabIndex = 0x1f;
            pLColColor7.Tag = "7";
            pLColColor7.Click += new EventHandler(pLColColor_Click);
            pLColColor5.BackColor = Color.Red;
            pLColColor5.BorderStyle = BorderStyle.FixedSingle;
            pLColColor5.Cursor = Cursors.Hand;
            pLColColor5.Location = new Point(0x47, 3);
            pLColColor5.Margin = new Padding(4);
            pLColColor5.Name = "pLColColor5";
            pLColColor5.Size = new Size(0x21, 30);
            pLColColor5.TabIndex = 30;
            pLColColor5.Tag = "5";
            pLColColor5.Click += new EventHandler(pLColColor_Click);
            pLColColor4.BackColor = Color.White;
            pLColColor4.BorderStyle = BorderStyle.FixedSingle;
            pLColColor4.Cursor = Cursors.Hand;
            pLColColor4.Location = new Point(0x26, 0x21);
            pLColColor4.Margin = new Padding(4);
            pLColColor4.Name = "pLColColor4";
            pLColColor4.Size = new Size(0x21, 30);
            pLColColor4.TabIndex = 0x1a;
            pLColColor4.Tag = "4";
            pLColColor4.Click += new EventHandler(pLColColor_Click);
            pLColColor3.BackColor = Color.Silver;
            pLColColor3.BorderStyle = BorderStyle.FixedSingle;
            pLColColor3.Cursor = Cursors.Hand;
            pLColColor3.Location = new Point(0x26, 3);
            pLColColor3.Margin = new Padding(4);
            pLColColor3.Name = "pLColColor3";
            pLColColor3.Size = new Size(0x21, 30);
            pLColColor3.TabIndex = 0x19;
            pLColColor3.Tag = "3";
            pLColColor3.Click += new EventHandler(pLColColor_Click);
            pLColColor2.BackColor = Color.DimGray;
            pLColColor2.BorderStyle = BorderStyle.FixedSingle;
            pLColColor2.Cursor = Cursors.Hand;
            pLColColor2.Location = new Point(5, 0x21);
            pLColColor2.Margin = new Padding(4);
            pLColColor2.Name = "pLColColor2";
            pLColColor2.Size = new Size(0x21, 30);
            pLColColor2.TabIndex = 0x18;
            pLColColor2.Tag = "2";
            pLColColor2.Click += new EventHandler(pLColColor_Click);
            pLColColor1.BackColor = Color.Black;
            pLColColor1.BorderStyle = BorderStyle.FixedSingle;
            pLColColor1.Cursor = Cursors.Hand;
            pLColColor1.Location = new Point(5, 3);
            pLColColor1.Margin = new Padding(4);
            pLColColor1.Name = "pLColColor1";
            pLColColor1.Size = new Size(0x21, 30);
            pLColColor1.TabIndex = 0x17;
            pLColColor1.Tag = "1";
            pLColColor1.Click += new EventHandler(pLColColor_Click);
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(pLUCol1);
            base.Controls.Add(pLUCol4);
            base.Controls.Add(pLUCol2);
            base.Controls.Add(pLUCol3);
            base.Controls.Add(pLUCol8);
            base.Controls.Add(pLUCol7);
            base.Controls.Add(pLUCol5);
            base.Controls.Add(pLUCol6);
            base.Controls.Add(pLColColor14);
            base.Controls.Add(pLColColor13);
            base.Controls.Add(pLColColor16);
            base.Controls.Add(pLColColor12);
            base.Controls.Add(pLColColor15);
            base.Controls.Add(pLColColor10);
            base.Controls.Add(pLColColor11);
            base.Controls.Add(pLColColor8);
            base.Controls.Add(pLColColor9);
            base.Controls.Add(pLColColor6);
            base.Controls.Add(pLColColor7);
            base.Controls.Add(pLColColor5);
            base.Controls.Add(pLColColor4);
            base.Controls.Add(pLColColor3);
            base.Controls.Add(pLColColor2);
            base.Controls.Add(pLColColor1);
            base.Name = "ColorPalette";
            base.Size = new Size(275, 100);
            base.ResumeLayout(false);
        }
    }
}
