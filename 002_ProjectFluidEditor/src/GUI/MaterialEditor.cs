/*
 * Edits the five material values of each block texture set and writes every set out when Save is
 * pressed. Selecting a set in the list copies that set's values into the five number boxes. Edits
 * in the boxes go straight back into the MaterialSettings that the library returns for the
 * selected set, so they apply before any save. The settingValues flag stops the list handler's own
 * filling of the boxes from being taken as edits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ProjectFluid;
using QUARAREN;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Edits the material settings of the block textures and saves them to Materials.bin in the
    /// editor folder: version, the palette's materials, then the materials after the palette.
    /// </summary>
    public class MaterialEditor : Form
    {
        private const int MaterialFileVersion = 2;

        private ListBox lbTextures;
        /// <summary>
        /// Index order matches the labels array and the field order used when reading, writing and
        /// saving: bump, gloss, parallax offset, parallax scale, specular.
        /// </summary>
        private NumericUpDown[] values = new NumericUpDown[5];
        /// <summary>
        /// True while the list handler fills the boxes. Without it, filling box 0 would fire
        /// value_ValueChanged and copy the previous set's values still in boxes 1 to 4 into the
        /// newly selected set.
        /// </summary>
        private bool settingValues = false;

        public MaterialEditor()
        {
            lbTextures = new ListBox();
            lbTextures.Location = new Point(12, 12);
            lbTextures.Size = new Size(220, 160);
            for (int i = 0; i < BlockTextureLibrary.NUM_BLOCK_TEXTURE_SETS; i++)
            {
                lbTextures.Items.Add(i + " " + BlockTextureLibrary.GetBlockColorMap_Name(i));
            }
            lbTextures.SelectedIndexChanged += new EventHandler(lbTextures_SelectedIndexChanged);
            this.Controls.Add(lbTextures);

            string[] labels = { "Bump", "Gloss", "Parallax Offset", "Parallax Scale", "Specular" };
            for (int i = 0; i < values.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(244, 15 + i * 28);
                label.AutoSize = true;
                values[i] = new NumericUpDown();
                values[i].DecimalPlaces = 3;
                values[i].Increment = 0.01m;
                // Range -100 to 100 with three decimals; stored values outside this range are
                // clamped when displayed.
                values[i].Minimum = -100;
                values[i].Maximum = 100;
                values[i].Location = new Point(344, 12 + i * 28);
                values[i].Size = new Size(80, 20);
                values[i].ValueChanged += new EventHandler(value_ValueChanged);
                this.Controls.Add(label);
                this.Controls.Add(values[i]);
            }

            Button btSave = new Button();
            btSave.Location = new Point(339, 152);
            btSave.Size = new Size(85, 27);
            btSave.Text = "Save";
            btSave.Click += new EventHandler(btSave_Click);
            this.Controls.Add(btSave);
            this.ClientSize = new Size(436, 188);
            this.Text = "Edit Materials";
            // Set last, after every box exists, because it raises SelectedIndexChanged, whose
            // handler fills all five boxes from set 0.
            lbTextures.SelectedIndex = 0;
        }

        private void lbTextures_SelectedIndexChanged(object sender, EventArgs e)
        {
            MaterialSettings mat = BlockTextureLibrary.GetBlockMaterialSettings(lbTextures.SelectedIndex);
            settingValues = true;
            float[] current = { mat.BumpStrength, mat.Glossiness, mat.ParallaxHeightOffset, mat.ParallaxHeightScale, mat.SpecularStrength };
            for (int i = 0; i < values.Length; i++)
            {
                // Clamped because a NumericUpDown throws when given a value outside its Minimum to
                // Maximum range. A stored gloss of 250 shows as 100 and stays 250 until the user
                // edits any box, after which all five boxes are written back and it becomes 100.
                values[i].Value = Math.Max(values[i].Minimum, Math.Min(values[i].Maximum, (decimal)current[i]));
            }
            settingValues = false;
        }

        private void value_ValueChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so there is no set to write to.
            if (settingValues || lbTextures.SelectedIndex < 0)
                return;
            // All five fields are copied from the boxes on every change, not only the field whose
            // box changed.
            MaterialSettings mat = BlockTextureLibrary.GetBlockMaterialSettings(lbTextures.SelectedIndex);
            mat.BumpStrength = (float)values[0].Value;
            mat.Glossiness = (float)values[1].Value;
            mat.ParallaxHeightOffset = (float)values[2].Value;
            mat.ParallaxHeightScale = (float)values[3].Value;
            mat.SpecularStrength = (float)values[4].Value;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                StreamOperator stream = ((FileStreamProvider)GameManager.FileStreamProvider).GetMaterialSaveStream();
                stream.Write(MaterialFileVersion);
                stream.Write(BlockTextureLibrary.NUM_BLOCK_PALETTE_TEXTURE_SETS);
                for (int i = 0; i < BlockTextureLibrary.NUM_BLOCK_TEXTURE_SETS; i++)
                {
                    // The count of remaining sets goes right before the first non-palette set.
                    // With 10 sets, 6 of them in the palette, the stream holds the version, 6,
                    // sets 0 to 5, 4, then sets 6 to 9.
                    if (i == BlockTextureLibrary.NUM_BLOCK_PALETTE_TEXTURE_SETS)
                        stream.Write(BlockTextureLibrary.NUM_BLOCK_TEXTURE_SETS - BlockTextureLibrary.NUM_BLOCK_PALETTE_TEXTURE_SETS);
                    MaterialSettings mat = BlockTextureLibrary.GetBlockMaterialSettings(i);
                    // Each set is written as five floats, in the same order as the edit boxes.
                    stream.Write(mat.BumpStrength);
                    stream.Write(mat.Glossiness);
                    stream.Write(mat.ParallaxHeightOffset);
                    stream.Write(mat.ParallaxHeightScale);
                    stream.Write(mat.SpecularStrength);
                }
                stream.Close();
            }
            catch (Exception ex)
            {
                // On failure the values edited in memory stay as they are.
                MessageboxHelper.ShowEditorErrorMessage("Unable to save materials: " + ex.Message, MessageBoxButtons.OK);
            }
        }
    }
}
