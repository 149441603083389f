namespace QUARAREN.GUI
{
    partial class BitMapItemZoomForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.zoomPanel = new QUARAREN.GUI.BitMapItemZoomPanel();
            this.SuspendLayout();
            // 
            // zoomPanel
            // 
            this.zoomPanel.Location = new System.Drawing.Point(0, 0);
            this.zoomPanel.Name = "zoomPanel";
            this.zoomPanel.Size = new System.Drawing.Size(304, 248);
            this.zoomPanel.TabIndex = 0;
            // 
            // BitMapItemZoomForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 248);
            this.Controls.Add(this.zoomPanel);
            this.KeyPreview = true;
            this.Name = "BitMapItemZoomForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Grey Scale Image View";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GreyScaleBitmapItemZoomForm_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private QUARAREN.GUI.BitMapItemZoomPanel zoomPanel;


    }
}
