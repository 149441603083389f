/*
 * A modal dialog that asks the user to pick one entry from a combo box, with a caption and prompt
 * set by the constructor. Both buttons copy the combo box's current selection into fields before
 * closing. The read-only SelectedItem and SelectedIndex properties expose those fields to the
 * caller once ShowDialog returns. OK closes the dialog only when an item is selected, and Sorted
 * passes straight through to the combo box.
 */
namespace QUARAREN.GUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class SelectFromCBoxForm : Form
    {
        private Button bTCancel;
        private Button bTOK;
        private IContainer components = null;
        private ComboBox comboBox;
        private Label label1;
        /// <summary>
        /// Stays 0, with selectedItem null, if the form is closed without either button. After a
        /// button click it is -1 when nothing was chosen.
        /// </summary>
        private int selectedIndex;
        private object selectedItem;

        public SelectFromCBoxForm(IEnumerable<object> Items, string formCaption, string text)
        {
            InitializeComponent();
            Text = formCaption;
            label1.Text = text;
            comboBox.Items.Clear();
            // A null Items sequence makes this foreach throw.
            foreach (object item in Items)
            {
                comboBox.Items.Add(item);
            }
        }

        public SelectFromCBoxForm(IEnumerable<string> Items, string formCaption, string text)
        {
            InitializeComponent();
            Text = formCaption;
            label1.Text = text;
            comboBox.Items.Clear();
            foreach (string str in Items)
            {
                comboBox.Items.Add(str);
            }
        }

        private void bTCancel_Click(object sender, EventArgs e)
        {
            // The selection is recorded even on cancel, so callers must check DialogResult before
            // relying on SelectedItem.
            selectedItem = comboBox.SelectedItem;
            selectedIndex = comboBox.SelectedIndex;
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private void bTOK_Click(object sender, EventArgs e)
        {
            selectedItem = comboBox.SelectedItem;
            selectedIndex = comboBox.SelectedIndex;
            if (selectedItem != null)
            {
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
            else
            {
                // No DialogResult is set on this path, so the dialog stays open for another try.
                MessageBox.Show("Kein Element ausgewählt");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            comboBox = new ComboBox();
            bTOK = new Button();
            bTCancel = new Button();
            label1 = new Label();
            base.SuspendLayout();
            comboBox.FormattingEnabled = true;
            comboBox.Location = new Point(0x11, 0x24);
            comboBox.Margin = new Padding(4);
            comboBox.Name = "comboBox";
            comboBox.Size = new Size(0x11a, 0x18);
            comboBox.TabIndex = 0;
            bTOK.Location = new Point(0xc7, 0x4e);
            bTOK.Margin = new Padding(4);
            bTOK.Name = "bTOK";
            bTOK.Size = new Size(100, 0x1c);
            bTOK.TabIndex = 2;
            bTOK.Text = "OK";
            bTOK.UseVisualStyleBackColor = true;
            bTOK.Click += new EventHandler(bTOK_Click);
            bTCancel.Location = new Point(0x5b, 0x4e);
            bTCancel.Margin = new Padding(4);
            bTCancel.Name = "bTCancel";
            bTCancel.Size = new Size(100, 0x1c);
            bTCancel.TabIndex = 3;
            bTCancel.Text = "Abbrechen";
            bTCancel.UseVisualStyleBackColor = true;
            bTCancel.Click += new EventHandler(bTCancel_Click);
            label1.AutoSize = true;
            label1.Location = new Point(14, 9);
            label1.Name = "label1";
            label1.Size = new Size(0x2e, 0x11);
            label1.TabIndex = 4;
            label1.Text = "label1";
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x138, 0x77);
            base.Controls.Add(label1);
            base.Controls.Add(bTCancel);
            base.Controls.Add(bTOK);
            base.Controls.Add(comboBox);
            base.Margin = new Padding(4);
            base.Name = "SelectFromCBoxForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            Text = "Auswahl";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
        }

        public object SelectedItem
        {
            get
            {
                return selectedItem;
            }
        }

        /// <summary>
        /// Setting this to true makes the combo box order its items. SelectedIndex then refers to
        /// the sorted position, not the position in the constructor's sequence.
        /// </summary>
        public bool Sorted
        {
            get
            {
                return comboBox.Sorted;
            }
            set
            {
                comboBox.Sorted = value;
            }
        }
    }
}
