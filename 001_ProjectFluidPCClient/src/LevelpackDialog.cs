/*
 * Lets the player pick a level pack and passes its folder and name to the FileStreamProvider
 * through ChangeLevelPack. The constructor fills the list once: first a fixed default entry, then
 * one entry for each installed workshop folder that holds all three pack files, labelled with the
 * name read from that folder's LP_Info.bin. btSelect applies the choice and closes the form, and
 * btCancel closes it with no change.
 */
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System;
using QUARAREN.IO;

namespace ProjectFluid_PCClient {
    public partial class LevelpackDialog : Form {

        FileStreamProvider fsp;

        public LevelpackDialog(FileStreamProvider fsp, FluidGame game) {
            InitializeComponent();
            this.fsp = fsp;

            // Entry 0 is a plain string, not a LevelPackItem; btSelect takes it for the shipped Default pack.
            listBox1.Items.Add("Default Levelpack");
            foreach (string path in SteamWorkshopAccess.InstalledUgcFolders) {
                DirectoryInfo di = new DirectoryInfo(path);
                // A folder lacking any one of the three files gets no list entry, and no message
                // is shown.
                if (File.Exists(path + "\\LP_Info.bin") && File.Exists(path + "\\LP_Levels.bin") && File.Exists(path + "\\LP_InfoBlockTexts.txt")) {
                    var fs = FileStreamOperator.GetLoadStream(path + "\\LP_Info.bin", Program.Logger);
                    try {
                        // The leading Int32 is read only to step past it; the string after it
                        // becomes the entry's label.
                        fs.ReadInt32();
                        string lpname = fs.ReadString();
                        listBox1.Items.Add(new LevelPackItem(lpname, path));
                    }
                    finally {
                        // Closing in finally releases the file even when a read throws; the
                        // exception still leaves the constructor, since nothing catches it.
                        fs.Close();
                    }
                }
            }

        }

        private void btMore_Click(object sender, EventArgs e) {
            Process.Start("http://steamcommunity.com/workshop/browse/?appid=334830&browsesort=trend&section=readytouseitems");
        }

        private void btSelect_Click(object sender, EventArgs e) {
            if (listBox1.SelectedItem == null) {
                MessageBox.Show("No levelpack selected", "Entropy Rising");
                return;
            }

            // load levelpack
            LevelPackItem lpi = listBox1.SelectedItem as LevelPackItem ?? new LevelPackItem("Default", Program.GameDir + "\\LevelPacks\\Default");
            fsp.ChangeLevelPack(lpi.Path, lpi.Name);

            Close();
        }

        private void btCancel_Click(object sender, EventArgs e) {
            Close();
        }

        private class LevelPackItem {
            public readonly string Name;
            public readonly string Path;

            public LevelPackItem(string name, string path) {
                Name = name;
                Path = path;
            }

            /// <summary>
            /// The ListBox displays items through ToString, so each pack shows by its Name.
            /// </summary>
            public override string ToString() {
                return Name;
            }
        }
    }
}
