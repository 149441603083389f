using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace QUARAREN.GUI
{
    public class ListTextBox : TextBox
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ListTextBox
            // 
            this.TextChanged += new EventHandler(ListTextBox_TextChanged);
            this.DoubleClick += new EventHandler(ListTextBox_DoubleClick);
            this.ResumeLayout(false);
        }

        #region Event
        private void ListTextBox_DoubleClick(object sender, EventArgs e)
        {
            // The list dialog is modal, and its result always replaces the text, including when it
            // is closed without edits.
            ListForm list = new ListForm(Helper.GetListFromString(this.Text));
            list.ShowDialog();

            Text = Helper.GetStringFromList<String>(list.Data);
        }

        private void ListTextBox_TextChanged(object sender, EventArgs e)
        {
            // With the filter on, any text that does not convert to a list of Int32 values shows
            // an error and clears the box. Clearing the text raises TextChanged again, so the
            // conversion must accept empty text or the message repeats.
            try // Überprüfung damit die getList Methoden nicht fehlschlagen
            {
                if (int32Filter)
                {
                    GetInt32List();
                }
            }
            catch
            {
                MessageBox.Show("Fehlerhafte Eingabe");
                this.Text = "";
            }
        }
        #endregion

        #endregion

        private IContainer components = null;

        private bool int32Filter = false;

        public ListTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set the content of the <see cref="ListTextBox"/> from a <see cref="List"/>
        /// </summary>
        /// <typeparam name="T"> The type of the entry of the list </typeparam>
        /// <param name="list"> A <see cref="List"/> with content </param>
        public void SetTextFromList<T>(List<T> list)
        {
            Text = Helper.GetStringFromList<T>(list);
        }

        /// <summary>
        /// Create a <see cref="List"/> from the content of <see cref="ListTextBox"/>
        /// </summary>
        /// <returns> A <see cref="List"/> with type string </returns>
        public List<string> GetStringList()
        {
            return Helper.GetListFromString(Text);
        }

        /// <summary>
        /// Create a <see cref="List"/> from the content of <see cref="ListTextBox"/>
        /// </summary>
        /// <returns> A <see cref="List"/> with type int </returns>
        public List<int> GetInt32List()
        {
            List<string> list = Helper.GetListFromString(Text);
            List<int> returnList = new List<int>();

            foreach (string value in list)
            {
                // Convert.ToInt32 throws on non-numeric or out-of-range entries; the TextChanged
                // handler relies on this to reject input.
                returnList.Add(Convert.ToInt32(value));
            }

            return returnList;
        }

        /// <summary>
        /// Gets or sets a bool value that indicates if the text contains int values only
        /// </summary>
        public bool Int32Filter
        {
            get { return int32Filter; }
            set { int32Filter = value; }
        }
    }
}
