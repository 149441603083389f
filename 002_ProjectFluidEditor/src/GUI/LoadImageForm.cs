/*
 * Lets the user pick an image file and turns it into a bitmap of the size given to the
 * constructor, which the caller reads from LoadedImage after the dialog closes with OK. The
 * constructor lays out a preview box and three buttons. OK starts disabled and is enabled only
 * after a load succeeds, so a caller showing the form modally gets OK only once LoadedImage is
 * set. Cancel is both that button's result and the form's CancelButton, so Escape also closes with
 * Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Loads an image file and scales it to the requested size. DialogResult is OK only with an
    /// image loaded; LoadedImage then holds it.
    /// </summary>
    public class LoadImageForm : Form
    {
        /// <summary>
        /// Set on each successful load and never cleared, so after a later failed load it still
        /// holds the earlier image.
        /// </summary>
        public Image LoadedImage { get; private set; }

        private readonly Size imageSize;
        private PictureBox pbImage;
        private Button btLoad;
        private Button btOk;
        private Button btCancel;

        public LoadImageForm(Size imageSize, string caption)
        {
            this.imageSize = imageSize;
            pbImage = new PictureBox();
            btLoad = new Button();
            btOk = new Button();
            btCancel = new Button();

            pbImage.Location = new Point(12, 12);
            pbImage.Size = new Size(278, 167);
            // Zoom fits the whole bitmap into the fixed 278x167 preview without distorting its
            // aspect ratio, whatever imageSize is.
            pbImage.SizeMode = PictureBoxSizeMode.Zoom;
            pbImage.BorderStyle = BorderStyle.FixedSingle;
            btLoad.Location = new Point(12, 188);
            btLoad.Size = new Size(85, 27);
            btLoad.Text = "Load...";
            btLoad.Click += new EventHandler(btLoad_Click);
            btCancel.Location = new Point(114, 188);
            btCancel.Size = new Size(85, 27);
            btCancel.Text = "Cancel";
            btCancel.DialogResult = DialogResult.Cancel;
            btOk.Location = new Point(205, 188);
            btOk.Size = new Size(85, 27);
            btOk.Text = "OK";
            btOk.Enabled = false;
            btOk.DialogResult = DialogResult.OK;
            this.Controls.Add(pbImage);
            this.Controls.Add(btLoad);
            this.Controls.Add(btCancel);
            this.Controls.Add(btOk);
            this.CancelButton = btCancel;
            this.ClientSize = new Size(302, 227);
            this.Text = caption;
        }

        private void btLoad_Click(object sender, EventArgs e)
        {
            OpenFileDialog openfile = new OpenFileDialog();
            openfile.Title = "Select Image";
            openfile.Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp|All Files (*.*)|*.*";
            if (openfile.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The source image is disposed right after copying, which releases the file
                    // that Image.FromFile opened. The new Bitmap is a separate copy stretched to
                    // imageSize, so a 1024x768 file loaded with a 256x256 size becomes a 256x256
                    // bitmap.
                    using (Image source = Image.FromFile(openfile.FileName))
                    {
                        LoadedImage = new Bitmap(source, imageSize);
                    }
                    pbImage.Image = LoadedImage;
                    btOk.Enabled = true;
                }
                catch (Exception ex)
                {
                    // Any failure, such as an unreadable or non-image file, leaves the preview,
                    // LoadedImage and the OK button as they were.
                    MessageboxHelper.ShowEditorErrorMessage("Failed to load image: " + ex.Message, MessageBoxButtons.OK);
                }
            }
        }
    }
}
