/*
 * Event handlers for the level editor window. Toolbar controls drive scene updating and display
 * through EditorManager. Brush controls build an EditorBrush and push it onto the recent-brushes
 * list. Zone controls edit an EditorLevelZone's bounds and visibility links, and level property
 * controls write into Level and repopulate the grid. The flags _settingBrush,
 * settingLevelZoneControls and settingLevel make guarded handlers return early while code is
 * writing controls itself, and level menus are rebuilt on each opening from .bin files whose
 * numeric name becomes the item's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARAREN.GUI;
using ProjectFluid;
using ProjectFluidEditor.GUI;

namespace ProjectFluidEditor.GUI
{
    public partial class EditorForm : Form
    {
        /// <summary>
        /// Asks the active level to rebuild its display, passing true. With no level loaded it only
        /// shows a message and changes nothing.
        /// </summary>
        public void toolStripButton_ReloadScene_Click(object sender, EventArgs e)
        {
            if (EditorManager.Level != null)
            {
                EditorManager.Level.UpdateLevelDisplay(true);
            }
            else
            {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Same null guard as the reload button, but calls ResetLevelDisplay on the active level
        /// instead.
        /// </summary>
        public void toolStripButton_ResetScene_Click(object sender, EventArgs e)
        {
            if (EditorManager.Level != null)
            {
                EditorManager.Level.ResetLevelDisplay();
            }
            else
            {
                MessageboxHelper.ShowEditorMessage("No level active", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Maps the three combo entries onto the two EditorManager flags: 0 clears both, 1 displays
        /// the scene without updating it, and 2 sets both. Any other index, such as -1 when nothing
        /// is selected, leaves the flags unchanged.
        /// </summary>
        public void toolStripComboBox_ShowSceneMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (((ToolStripComboBox)sender).SelectedIndex)
            {
                case 0: // off
                    EditorManager.UpdateScene_Enabled = false;
                    EditorManager.DisplayScene_Enabled = false;
                    break;
                case 1: // display
                    EditorManager.UpdateScene_Enabled = false;
                    EditorManager.DisplayScene_Enabled = true;
                    break;
                case 2: // on
                    EditorManager.UpdateScene_Enabled = true;
                    EditorManager.DisplayScene_Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// The sender is cast to ToolStripTextBox, so this handler must be attached to a text box.
        /// Text like "", "-" or "abc" makes Convert.ToInt32 throw; the catch then shows a message
        /// and SceneDisplayDelay keeps its previous value.
        /// </summary>
        public void toolStripComboBox_SceneDisplaySleep_TextChanged(object sender, EventArgs e)
        {
            int result;
            try
            {
                result = Convert.ToInt32(((ToolStripTextBox)sender).Text);
                EditorManager.SceneDisplayDelay = result;
            }
            catch
            {
                MessageboxHelper.ShowEditorMessage("No valid number entered", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Runs one scene update with a timestep of 0.
        /// </summary>
        public void toolStripButton_UpdateNow_Click(object sender, EventArgs e)
        {
            EditorManager.UpdateScene(0);
        }

        public void toolStripButton_UpdateStep_Click(object sender, EventArgs e)
        {
            // The entered value is cast to float and used as the timestep for a single update.
            // Cancelling the dialog does nothing.
            EnterNumberForm enf = new EnterNumberForm(3, 0, 100, "Enter timestep");
            if (enf.ShowDialog() == DialogResult.OK)
            {
                EditorManager.UpdateScene((float)enf.EnteredValue);
            }
        }

        /// <summary>
        /// Opens the validation dialog modally, owned by this form, so the editor takes no input
        /// until it closes.
        /// </summary>
        private void onValidate(object sender, EventArgs e)
        {
            ValidationForm vf = new ValidationForm();
            vf.ShowDialog(this);
        }

        /// <summary>
        /// Adds each fps and pps sample to running sums and counts. The first call only starts the
        /// stopwatch; its sample is still counted. Once more than 500 ms have elapsed, the sums are
        /// turned into averages and scaled, and then sums and counts are cleared for the next
        /// window.
        /// </summary>
        public void ShowFrameCount(float fps, float pps)
        {
            fps_Sum += fps;
            pps_Sum += pps;
            fps_Ct++;
            pps_Ct++;

            if (updateFrameSW.IsRunning)
            {
                if (updateFrameSW.ElapsedMilliseconds > 500)
                {
                    // Reset also stops the stopwatch, so the next call takes the else branch and
                    // restarts timing. That call's sample opens the new window.
                    updateFrameSW.Reset();
                    fps_Sum /= fps_Ct;
                    pps_Sum /= pps_Ct;

                    // Example: ten samples of 60 fps give a sum of 600 and a count of 10, so the
                    // average is 60. That is not above 62.5, so it becomes 60 / 0.66 ≈ 90.9. An
                    // average of 70 would be replaced by 95.
                    if (fps_Sum > 62.5f)
                    {
                        fps_Sum = 95;
                    }
                    else
                    {
                        fps_Sum /= 0.66f;
                    }

                    // Example: an average of 200 pps becomes 200 / 2.63 ≈ 76.0. Anything above 250
                    // is replaced by 95.
                    if (pps_Sum > 250)
                    {
                        pps_Sum = 95;
                    }
                    else
                    {
                        pps_Sum /= 2.63f;
                    }
                    // Clearing sums and counts here means the next 500 ms window averages only its
                    // own samples.
                    fps_Sum = 0;
                    pps_Sum = 0;
                    fps_Ct = 0;
                    pps_Ct = 0;                    
                }
            }
            else
            {
                updateFrameSW.Start();
            }
        }

        /// <summary>
        /// Marker setting is turned on when tab index 1 is being selected. The checkbox is checked
        /// to match it.
        /// </summary>
        private void tabCtrl_Brushes_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPageIndex == 1)
            {
                IsMarkerSetting = true;
                cb_SetMarkers.Checked = true;
            }
            else
            {
                // Other tabs turn marker setting off but leave cb_SetMarkers in whatever state it
                // had.
                IsMarkerSetting = false;
            }
        }

        /// <summary>
        /// Does nothing while _settingBrush is true, which the palette handlers set during their
        /// own updates. Only a radio button that is now checked is acted on, and only if its Tag
        /// brush type differs from the current one. Tag must hold an EditorBrushType, or the cast
        /// throws.
        /// </summary>
        private void OnBrushType_Changed(object sender, EventArgs e)
        {
            if (_settingBrush)
            {

            }
            else
            {
                RadioButton rb = (RadioButton)sender;
                if (rb.Checked)
                {
                    if (CurrentBrush.BrushType != (EditorBrushType)rb.Tag)
                    {
                        // The new brush keeps the current mode and brush content and changes only
                        // the type. In TileTexture mode the content is then replaced with the
                        // palette item at index CurrentTileTextureBrush.
                        CurrentBrush = new EditorBrush(CurrentEditorMode, (EditorBrushType)rb.Tag, CurrentBrush.Brush);
                        switch (CurrentEditorMode)
                        {
                            case EditorMode.TileType:
                                CurrentBrush = new EditorBrush(CurrentEditorMode, CurrentBrush.BrushType, CurrentBrush.Brush);
                                break;

                            case EditorMode.TileTexture:
                                CurrentBrush = new EditorBrush(CurrentEditorMode, CurrentBrush.BrushType,
                                    this.listBox_TexturePalette.Items[CurrentTileTextureBrush]);
                                break;
                        }
                        pBBrushPreview.Refresh();

                        // The newest brush goes to the top of the recent list and is selected.
                        // Existing entries are not checked, so choosing the same brush again adds
                        // another entry.
                        listBox_RecentBrushes.Items.Insert(0, CurrentBrush);
                        listBox_RecentBrushes.SelectedIndex = 0;

                        // Every change of brush type sets both height offsets back to 0.
                        ResetBrushHeight();

                        // The height buttons are enabled only for the five rectangular sizes.
                        // Fill2D and any other type disable them.
                        this.pl_BrushUpDown.Enabled = CurrentBrush.BrushType == EditorBrushType.Brush1
                            || CurrentBrush.BrushType == EditorBrushType.Brush3
                            || CurrentBrush.BrushType == EditorBrushType.Brush5
                            || CurrentBrush.BrushType == EditorBrushType.Brush9
                            || CurrentBrush.BrushType == EditorBrushType.Brush15;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the radio button that matches the argument; types not listed in the switch check
        /// nothing. The height panel's state is taken from CurrentBrush.BrushType, not from the
        /// argument.
        /// </summary>
        private void SetBrushTypeSelection(EditorBrushType brush)
        {
            switch (brush)
            {
                case EditorBrushType.Brush1: rb_Brush_Rect_1.Checked = true; break;
                case EditorBrushType.Brush3: rb_Brush_Rect_3.Checked = true; break;
                case EditorBrushType.Brush5: rb_Brush_Rect_5.Checked = true; break;
                case EditorBrushType.Brush9: rb_Brush_Rect_9.Checked = true; break;
                case EditorBrushType.Brush15: rb_Brush_Rect_15.Checked = true; break;
                case EditorBrushType.Fill2D: rb_BucketFill_2D.Checked = true; break;
            }

            this.pl_BrushUpDown.Enabled = CurrentBrush.BrushType == EditorBrushType.Brush1
                || CurrentBrush.BrushType == EditorBrushType.Brush3
                || CurrentBrush.BrushType == EditorBrushType.Brush5
                || CurrentBrush.BrushType == EditorBrushType.Brush9
                || CurrentBrush.BrushType == EditorBrushType.Brush15;
        }

        /// <summary>
        /// A left click adds one and a right click subtracts one; other buttons only refresh the
        /// label. The value wraps within 0..99: 99 + 1 gives 100, which becomes 0, and 0 - 1 gives
        /// -1, which becomes 99.
        /// </summary>
        private void bt_Brush_HeightUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                CurrentBrushHeightUp++;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                CurrentBrushHeightUp--;
            }

            if (CurrentBrushHeightUp >= 100)
            {
                CurrentBrushHeightUp = 0;
            }
            if (CurrentBrushHeightUp < 0)
            {
                CurrentBrushHeightUp = 99;
            }
            bt_Brush_HeightUp.Text = "+" + CurrentBrushHeightUp.ToString();
        }

        /// <summary>
        /// Mirror of the upward counter for the downward offset, with the same 0..99 wrap and a "-"
        /// prefix on the label.
        /// </summary>
        private void bt_Brush_HeightDown_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                CurrentBrushHeightDown++;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                CurrentBrushHeightDown--;
            }

            if (CurrentBrushHeightDown >= 100)
            {
                CurrentBrushHeightDown = 0;
            }
            if (CurrentBrushHeightDown < 0)
            {
                CurrentBrushHeightDown = 99;
            }
            bt_Brush_HeightDown.Text = "-" + CurrentBrushHeightDown.ToString();
        }

        /// <summary>
        /// Puts both offsets at 0, so the labels read "+0" and "-0". The brush-type and palette
        /// handlers call this whenever the brush changes.
        /// </summary>
        public void ResetBrushHeight()
        {
            CurrentBrushHeightUp = 0;
            bt_Brush_HeightUp.Text = "+" + CurrentBrushHeightUp.ToString();
            CurrentBrushHeightDown = 0;
            bt_Brush_HeightDown.Text = "-" + CurrentBrushHeightDown.ToString();
        }

        /// <summary>
        /// Keeps IsMarkerSetting in step with the checkbox's state.
        /// </summary>
        private void cb_SetMarkers_CheckedChanged(object sender, EventArgs e)
        {
            IsMarkerSetting = cb_SetMarkers.Checked;
        }

        private void bt_ClearMarkers_Click(object sender, EventArgs e)
        {
            // Clears the markers through EditorManager, then redraws the level grid with true so
            // the cleared markers vanish from view.
            EditorManager.ClearMarkers();
            this.RefreshLevelGrid(true);
        }

        /// <summary>
        /// Returns null when nothing is selected. A selected item that is not an EditorLevelZone
        /// makes the cast throw.
        /// </summary>
        public EditorLevelZone SelectedLevelZone
        {
            get
            {
                if (listBox_Zones.SelectedItem != null)
                {
                    return (EditorLevelZone)this.listBox_Zones.SelectedItem;
                }
                return null;
            }
        }

        private void listBox_Zones_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This flag makes the Min/Max ValueChanged handlers return early while the fields are
            // filled below. Without it, filling them would write values back into the zone and
            // request a save for each field.
            settingLevelZoneControls = true;

            if (this.listBox_Zones.SelectedItem != null)
            {
                this.gb_SelectedLevelZone.Enabled = true;
                EditorLevelZone lezo = ((EditorLevelZone)this.listBox_Zones.SelectedItem);
                // Setting a NumericUpDown to a coordinate outside its Minimum/Maximum throws.
                this.nud_LevelZone_MinX.Value = lezo.Min.X;
                this.nud_LevelZone_MinY.Value = lezo.Min.Y;
                this.nud_LevelZone_MinZ.Value = lezo.Min.Z;
                this.nud_LevelZone_MaxX.Value = lezo.Max.X;
                this.nud_LevelZone_MaxY.Value = lezo.Max.Y;
                this.nud_LevelZone_MaxZ.Value = lezo.Max.Z;
                this.listBox_ZoneLinks.Items.Clear();
                // The link list is rebuilt from the selected zone's VisibleZones, in that list's
                // order.
                for (int i = 0; i < lezo.VisibleZones.Count; i++)
                {
                    this.listBox_ZoneLinks.Items.Add(lezo.VisibleZones[i]);
                }
            }
            else
            {
                // With no selection, the group is disabled and every bound field shows 0.
                this.gb_SelectedLevelZone.Enabled = false;
                this.nud_LevelZone_MinX.Value = 0;
                this.nud_LevelZone_MinY.Value = 0;
                this.nud_LevelZone_MinZ.Value = 0;
                this.nud_LevelZone_MaxX.Value = 0;
                this.nud_LevelZone_MaxY.Value = 0;
                this.nud_LevelZone_MaxZ.Value = 0;
                this.listBox_ZoneLinks.Items.Clear();
            }

            settingLevelZoneControls = false;

            // The grid is redrawn after the flag is cleared, in both branches.
            this.RefreshLevelGrid(true);
        }

        private void bt_AddNewLevelZone_Click(object sender, EventArgs e)
        {
            // The new zone covers one cell: the last selected tile's position, truncated to int,
            // or the origin if no tile was selected. Min and Max are the same point.
            Integer3 pos;
            if (this.LastSelectedTile != null)
            {
                pos = new Integer3((int)this.LastSelectedTile.X, (int)this.LastSelectedTile.Y, (int)this.LastSelectedTile.Z);
            }
            else
            {
                pos = new Integer3(0, 0, 0);
            }
            EditorLevelZone lZone = new EditorLevelZone(pos, pos);
            listBox_Zones.Items.Add(lZone);
            listBox_Zones.SelectedItem = lZone;
            // The zone is added to both the list box and the level's zone list. A save is then
            // requested and the grid redrawn.
            EditorManager.Level.LevelZones.Add(lZone);
            EditorManager.Level.RequestUpdateLevelDisplayAndSave();
            this.RefreshLevelGrid(true);
        }

        private void bt_DeleteLevelZone_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection. The deleted zone is first removed from every
            // zone's VisibleZones so no link still points at it. It is then removed from the level
            // and from the list box.
            if (listBox_Zones.SelectedItem != null)
            {
                EditorLevelZone lezo = (EditorLevelZone)this.listBox_Zones.SelectedItem;
                foreach (EditorLevelZone z in EditorManager.Level.LevelZones)
                {
                    z.VisibleZones.Remove(lezo);
                }
                EditorManager.Level.LevelZones.Remove(lezo);
                EditorManager.Level.RequestUpdateLevelDisplayAndSave();
                this.listBox_Zones.Items.Remove(listBox_Zones.SelectedItem);
                this.listBox_Zones.SelectedItem = null;
                this.RefreshLevelGrid(true);
            }
        }

        private void nud_LevelZone_Min_ValueChanged(object sender, EventArgs e)
        {
            // Returns early while listBox_Zones_SelectedIndexChanged is copying a zone into the
            // fields.
            if (settingLevelZoneControls)
            {
                return;
            }

            EditorLevelZone lezo = (EditorLevelZone)listBox_Zones.SelectedItem;
            // The three decimal field values are truncated to int to form the new Min. A zone must
            // be selected here, or the dereference throws.
            lezo.Min = new Integer3((int)nud_LevelZone_MinX.Value, (int)nud_LevelZone_MinY.Value, (int)nud_LevelZone_MinZ.Value);
            // Assigning the selected item back to its own slot makes the list box show the item's
            // text again, so the label reflects the new bounds.
            listBox_Zones.Items[listBox_Zones.SelectedIndex] = listBox_Zones.SelectedItem;
            EditorManager.Level.RequestUpdateLevelDisplayAndSave();
            this.RefreshLevelGrid(true);
        }

        /// <summary>
        /// Same as the Min handler, but writes the three Max fields into lezo.Max.
        /// </summary>
        private void nud_LevelZone_Max_ValueChanged(object sender, EventArgs e)
        {
            if (settingLevelZoneControls)
            {
                return;
            }

            EditorLevelZone lezo = (EditorLevelZone)listBox_Zones.SelectedItem;
            lezo.Max = new Integer3((int)nud_LevelZone_MaxX.Value, (int)nud_LevelZone_MaxY.Value, (int)nud_LevelZone_MaxZ.Value);
            listBox_Zones.Items[listBox_Zones.SelectedIndex] = listBox_Zones.SelectedItem;
            EditorManager.Level.RequestUpdateLevelDisplayAndSave();
            this.RefreshLevelGrid(true);
        }

        /// <summary>
        /// Offers every zone in the list box, the selected one included. The chosen zone is added
        /// only if it is not already linked and is not the selected zone itself.
        /// </summary>
        private void bt_AddZoneLink_Click(object sender, EventArgs e)
        {
            if (settingLevelZoneControls)
            {
                return;
            }

            EditorLevelZone selectedZone = (EditorLevelZone)listBox_Zones.SelectedItem;
            List<object> zlist = new List<object>();
            for (int i = 0; i < listBox_Zones.Items.Count; i++)
            {
                zlist.Add(listBox_Zones.Items[i]);
            }

            SelectFromCBoxForm form = new SelectFromCBoxForm(zlist, "Editor", "Select visible zone");
            if (form.ShowDialog() == DialogResult.OK)
            {
                if (!selectedZone.VisibleZones.Contains((EditorLevelZone)form.SelectedItem)
                    && (EditorLevelZone)form.SelectedItem != selectedZone)
                {
                    // Links are one-way. Making A see B adds B to A's VisibleZones only; B's list
                    // is not changed.
                    selectedZone.VisibleZones.Add((EditorLevelZone)form.SelectedItem);
                    listBox_ZoneLinks.Items.Add(form.SelectedItem);
                    EditorManager.Level.RequestUpdateLevelDisplayAndSave();
                }
            }
        }

        /// <summary>
        /// Removes a link only when one is selected in the link list and is present in the zone's
        /// VisibleZones. The other zone's links are untouched.
        /// </summary>
        private void bt_DelZoneLink_Click(object sender, EventArgs e)
        {
            EditorLevelZone selectedZone = (EditorLevelZone)listBox_Zones.SelectedItem;
            if (listBox_ZoneLinks.SelectedItem != null
                && selectedZone.VisibleZones.Contains((EditorLevelZone)listBox_ZoneLinks.SelectedItem))
            {
                selectedZone.VisibleZones.Remove((EditorLevelZone)listBox_ZoneLinks.SelectedItem);
                listBox_ZoneLinks.Items.Remove(listBox_ZoneLinks.SelectedItem);
                EditorManager.Level.RequestUpdateLevelDisplayAndSave();
            }
        }

        private void tbChangeCurrentLayer_ValueChanged(object sender, EventArgs e)
        {
            // Copies the trackbar position into the numeric layer selector. A value outside that
            // control's range throws.
            this.nudChangeCurrentLayer.Value = this.tbChangeCurrentLayer.Value;
        }

        private void OnChangeLayer(object sender, EventArgs e)
        {
            // Ignored while settingLevel is true.
            if (settingLevel) return;

            // Matches the trackbar to the numeric selector, then repopulates the grid while
            // keeping the view position.
            tbChangeCurrentLayer.Value = (int)nudChangeCurrentLayer.Value;
            // The panel's cursor location is saved before repopulating and restored after, so the
            // cursor stays on the same panel point when changing layer.
            Point cursorLocation = levelEditorPanel.CursorLocation;
            this.RepopulateLevelGrid_KeepPosition();
            levelEditorPanel.CursorLocation = cursorLocation;
        }

        private void OnChangeLayerCount(object sender, EventArgs e)
        {
            if (settingLevel) return;

            // The new layer count becomes the layer selector's Maximum and Level.LayerCount. The
            // grid is then rebuilt from scratch with RepopulateLevelGrid_Reset.
            uint value = (uint)((NumericUpDown)sender).Value;
            this.nudChangeCurrentLayer.Maximum = value;
            this.tbChangeCurrentLayer.Maximum = 1;
            Level.LayerCount = value;
            this.RepopulateLevelGrid_Reset();
        }

        private void OnChangeDepth(object sender, EventArgs e)
        {
            if (settingLevel) return;

            // A depth change alters the level's dimensions, so the grid is rebuilt with a full
            // reset rather than keeping its position.
            uint value = (uint)((NumericUpDown)sender).Value;
            Level.Depth = value;
            this.RepopulateLevelGrid_Reset();
        }

        private void OnChangeWidth(object sender, EventArgs e)
        {
            if (settingLevel) return;

            // Same as depth: the new width goes into Level and the grid is fully rebuilt.
            uint value = (uint)((NumericUpDown)sender).Value;
            Level.Width = value;
            this.RepopulateLevelGrid_Reset();
        }

        private void OnChangeName(object sender, EventArgs e)
        {
            if (settingLevel) return;

            // A name containing "§" is rejected with a message, and Level.Name keeps its last
            // accepted value. Example: typing "A" then "§" leaves the name as "A".
            if (((TextBox)sender).Text.Contains("§"))
            {
                MessageboxHelper.ShowEditorMessage("Name must not contain \"§\"", MessageBoxButtons.OK);
                return;
            }
            Level.Name = ((TextBox)sender).Text;
        }

        private void changeWorkingTitle_TextChanged(object sender, EventArgs e)
        {
            if (settingLevel) return;

            // Same "§" check as the level name, applied to Level.InternalName.
            if (((TextBox)sender).Text.Contains("§"))
            {
                MessageboxHelper.ShowEditorMessage("Name must not contain \"§\"", MessageBoxButtons.OK);
                return;
            }
            Level.InternalName = ((TextBox)sender).Text;
        }

        #region Level Menu

        private void PopulateOpenLevelMenu(object sender, EventArgs e)
        {
            // Rebuilt on each opening. Old entries are cleared first, and the menu stays empty
            // when no levelpack is loaded.
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            item.DropDownItems.Clear();
            if (!EditorManager.LevelpackMgr.LevelpackLoaded)
            {
                return;
            }
            
            List<List<uint>> allLists = new List<List<uint>>();
            List<string> allListNames = new List<string>();

            List<uint> allLevels = new List<uint>();
            List<uint> rootLevels = new List<uint>();
            
            foreach (FileInfo f in EditorManager.GetRootLevelDir().GetFiles())
            {
                if (f.Extension == ".bin")
                {
                    // The level index is the file name without its four-character ".bin" suffix.
                    // For example, "12.bin" gives 12. A non-numeric name makes Convert.ToUInt32
                    // throw.
                    uint l = Convert.ToUInt32(f.Name.Substring(0, f.Name.Length - 4));
                    rootLevels.Add(l);
                    allLevels.Add(l);
                }
            }
            rootLevels.Sort();

            DirectoryInfo[] subLevels = EditorManager.GetAllLevelDirs();

            // Flat layout: there are no .bin files in the root, and the only level directory is
            // the pack's "Levels" folder. That folder's levels are listed directly under the menu,
            // sorted.
            if (rootLevels.Count == 0 && subLevels.Length == 1 && subLevels[0].FullName == EditorManager.LevelpackMgr.LevelpackPath + "\\Levels")
            {
                // no sublevels, so just populate non-sectioned
                List<uint> list = new List<uint>();
                foreach (FileInfo f in subLevels[0].GetFiles())
                {
                    if (f.Extension == ".bin")
                    {
                        uint l = Convert.ToUInt32(f.Name.Substring(0, f.Name.Length - 4));
                        list.Add(l);
                        allLevels.Add(l);
                    }
                }
                list.Sort();
                foreach (uint l in list)
                {
                    ToolStripMenuItem i = new ToolStripMenuItem(EditorManager.GetLevelDisplayName(l));
                    i.Tag = l;
                    i.Click += new EventHandler(this.OnOpenExistingLevel);
                    item.DropDownItems.Add(i);
                }
                return;
            }
            // Grouped layout: a "Root" submenu first, then "All" with the levels from the root and
            // every directory, sorted. After that comes one submenu per directory, named after it.
            ToolStripMenuItem rootItem = new ToolStripMenuItem("Root");
            foreach (uint l in rootLevels)
            {
                ToolStripMenuItem i = new ToolStripMenuItem(EditorManager.GetLevelDisplayName(l));
                i.Tag = l;
                i.Click += new EventHandler(this.OnOpenExistingLevel);
                rootItem.DropDownItems.Add(i);
            }
            item.DropDownItems.Add(rootItem);

            foreach (DirectoryInfo g in EditorManager.GetAllLevelDirs())
            {
                List<uint> list = new List<uint>();
                foreach (FileInfo f in g.GetFiles())
                {
                    if (f.Extension == ".bin")
                    {
                        uint l = Convert.ToUInt32(f.Name.Substring(0, f.Name.Length - 4));
                        list.Add(l);
                        allLevels.Add(l);   
                    }
                }
                list.Sort();
                // Each directory's list and its name are added at the same position, so
                // allLists[i] always pairs with allListNames[i]. Inserting "All" at index 0 in
                // both keeps them aligned.
                allLists.Add(list);
                allListNames.Add(g.Name);
            }
            allLevels.Sort();
            allLists.Insert(0, allLevels);
            allListNames.Insert(0, "All");

            for (int i = 0; i < allLists.Count; i++)
            {
                ToolStripMenuItem cluster = new ToolStripMenuItem(allListNames[i]);
                List<uint> gamestatelist = allLists[i];
                foreach (uint l in gamestatelist)
                {
                    ToolStripMenuItem it = new ToolStripMenuItem(EditorManager.GetLevelDisplayName(l));
                    it.Tag = l;
                    it.Click += new EventHandler(this.OnOpenExistingLevel);
                    cluster.DropDownItems.Add(it);
                }
                item.DropDownItems.Add(cluster);
            }
        }

        private void PopulateRecentlyOpenedLevelMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Lists EditorManager.RecentlyOpenedLevels in that collection's order, with no sorting
            // and no levelpack check.
            item.DropDownItems.Clear();
            
            foreach (uint l in EditorManager.RecentlyOpenedLevels)
            {
                ToolStripMenuItem i = new ToolStripMenuItem(EditorManager.GetLevelDisplayName(l));
                i.Tag = l;
                i.Click += new EventHandler(this.OnOpenExistingLevel);
                item.DropDownItems.Add(i);
            }
        }

        private void packLevelsToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            item.DropDownItems.Clear();
            // Lists the levels from GetGameLevelList in the order returned. The menu stays empty
            // when no pack is loaded.
            if (EditorManager.LevelpackMgr.LevelpackLoaded)
            {
                List<uint> gamestatelist = EditorManager.LevelpackMgr.GetGameLevelList();
                foreach (uint l in gamestatelist)
                {
                    ToolStripMenuItem i = new ToolStripMenuItem(EditorManager.GetLevelDisplayName(l));
                    i.Tag = l;
                    i.Click += new EventHandler(this.OnOpenExistingLevel);
                    item.DropDownItems.Add(i);
                }
            }
        }

        /// <summary>
        /// Shared click handler for all the level menus. Tag must hold a boxed uint, or the
        /// unboxing throws. Assigning LevelIndex switches the level, and the layer selector then
        /// moves to the layer holding the player.
        /// </summary>
        public void OnOpenExistingLevel(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            EditorManager.LevelIndex = (uint)item.Tag;
            nudChangeCurrentLayer.Value = (decimal)EditorManager.Level.GetLayerWithPlayer();
        }

        private void mapPackToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            item.DropDownItems.Clear();
            // Adds one entry per subdirectory of the level packs path. The entry matching the
            // current pack name is checked, and its Tag holds the directory name.
            DirectoryInfo d = new DirectoryInfo(EditorManager.GetEditorLevelPacksPath());

            foreach (DirectoryInfo g in d.EnumerateDirectories())
            {
                ToolStripMenuItem i = new ToolStripMenuItem(g.Name);
                if (g.Name == EditorManager.LevelpackMgr.LevelpackName)
                {
                    i.Checked = true;
                }
                i.Tag = g.Name;

                i.Click += new EventHandler(this.OnSelectMapPack);
                item.DropDownItems.Add(i);
            }
        }

        public void OnSelectMapPack(object sender, EventArgs e)
        {
            // Passes the directory name from Tag, with false. A failed selection is reported in an
            // error box.
            if (!EditorManager.TrySelectLevelPack((String)(sender as ToolStripMenuItem).Tag, false))
            {
                MessageboxHelper.ShowEditorErrorMessage("Failed to select levelpack", MessageBoxButtons.OK);
            }
        }

        #endregion

        #region Brushes

        private void OnSelect_TileType_PaletteEntry(object sender, EventArgs e)
        {
            // Nothing happens while _settingBrush is already true. The flag is held true for the
            // body, so the other handlers guarded by it do nothing if they are raised meanwhile.
            if (_settingBrush)
            {

            }
            else
            {
                _settingBrush = true;

                ListBox lb = (ListBox)sender;
                TileTypePaletteItem pi = lb.SelectedItem as TileTypePaletteItem;
                if (pi != null)
                {
                    this.ResetBrushHeight();
                    this.CurrentEditorMode = EditorMode.TileType;
                    // The brush content is a tile of the chosen type created at (0, 0, 0). The
                    // current brush type is kept, and the tile assist window, if open, receives
                    // the new brush.
                    lastBrushTile = TileLibrary.Create(pi.Type, 0, 0, 0);
                    lastSelectedTileType = pi.Type;
                    CurrentBrush = new EditorBrush(EditorMode.TileType, CurrentBrush.BrushType, lastBrushTile);
                    pBBrushPreview.Refresh();

                    listBox_RecentBrushes.Items.Insert(0, CurrentBrush);
                    listBox_RecentBrushes.SelectedIndex = 0;

                    if (tileAssistForm != null)
                    {
                        tileAssistForm.UpdateEditorBrush(CurrentBrush);
                    }
                }
                else
                {
                    // Entries that are not TileTypePaletteItem, drawn in bold by the draw handler,
                    // are not applied. The selection is set to lastSelectedTileType instead.
                    lb.SelectedItem = lastSelectedTileType;
                }

                _settingBrush = false;
            }
        }

        private void listBox_TypePalette_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;

            Debug.Assert(lb != null);

            // Palette entries draw an icon square at the left and text to its right. Any other
            // entry is drawn as bold text across the whole row.
            e.DrawBackground();
            e.DrawFocusRectangle();

            object item = lb.Items[e.Index];
            if (item is TileTypePaletteItem)
            {
                TileTypePaletteItem pi = item as TileTypePaletteItem;

                // Example: with a row height of 17, the icon is 16x16 at X+1 and the text starts
                // at X+18.
                int bitmapSideLen = e.Bounds.Height - 1;

                Rectangle textDrawLocation = new Rectangle(e.Bounds.X + bitmapSideLen + 2,
                e.Bounds.Y, e.Bounds.Width - (bitmapSideLen + 2), e.Bounds.Height);
                // Draw the text in the Font (choosable) with a choosable Brush
                e.Graphics.DrawString(pi.PaletteText,
                listFont,
                new SolidBrush(Color.Black), textDrawLocation);

                TileBitmapItem.DrawTileIconToGraphics(e.Graphics,
                    new Point(e.Bounds.X + 1, e.Bounds.Y + 1), new Size(bitmapSideLen, bitmapSideLen),
                    pi.TilePreview, 0, 0, 0);
            }
            else
            {
                e.Graphics.DrawString(item.ToString(),
                listFontBold,
                new SolidBrush(Color.Black), e.Bounds);
            }
        }

        // The list fonts are made once: under Mono, fonts left to the finalizer corrupt
        // libgdiplus's memory while the editor draws.
        private static readonly Font listFont = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        private static readonly Font listFontBold = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);

        /// <summary>
        /// One cached icon per texture palette index. The whole array is discarded and reallocated
        /// when the item count changes.
        /// </summary>
        Image[] listBox_TexturePalette_IconCache = null;

        private void listBox_TexturePalette_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;

            Debug.Assert(lb != null);

            // A changed item count drops every cached icon. Each index is then rendered again on
            // its next draw.
            if (listBox_TexturePalette_IconCache == null || listBox_TexturePalette_IconCache.Length != lb.Items.Count)
            {
                listBox_TexturePalette_IconCache = new Image[lb.Items.Count];
            }

            e.DrawBackground();
            e.DrawFocusRectangle();

            object item = lb.Items[e.Index];
            int bitmapSideLen = e.Bounds.Height - 1;

            Rectangle textDrawLocation = new Rectangle(e.Bounds.X + bitmapSideLen + 2,
            e.Bounds.Y, e.Bounds.Width - (bitmapSideLen + 2), e.Bounds.Height);
            // Draw the text in the Font (choosable) with a choosable Brush
            e.Graphics.DrawString(item.ToString(),
            listFont,
            new SolidBrush(Color.Black), textDrawLocation);

            // The item's index is used as the texture number. The icon is rendered at the row size
            // on first draw and reused afterwards, scaled into the rectangle by DrawImage. A null
            // result is not cached, so it is tried again on the next draw.
            Image cached = listBox_TexturePalette_IconCache[e.Index];
            if (cached == null)
            {
                cached = listBox_TexturePalette_IconCache[e.Index]
                    = EditorHelper.TextureToBitmap(e.Index,
                    bitmapSideLen, bitmapSideLen);
            }
            if (cached != null)
            {
                e.Graphics.DrawImage(cached, new Rectangle(
                    new Point(e.Bounds.X + 1, e.Bounds.Y + 1),
                    new Size(bitmapSideLen, bitmapSideLen)));
            }
        }

        private void OnSelect_TileTexture_PaletteEntry(object sender, EventArgs e)
        {
            if (_settingBrush)
            {

            }
            else
            {
                _settingBrush = true;

                ListBox lb = (ListBox)sender;
                // Updates the texture index and its preview, resets the heights and switches to
                // TileTexture mode. A new brush with the selected texture is then pushed to the
                // top of the recent list.
                if (lb.SelectedItem != null)
                {
                    this.Select_TileTexture_PaletteEntry(lb.SelectedIndex);

                    this.ResetBrushHeight();
                    this.CurrentEditorMode = EditorMode.TileTexture;

                    listBox_RecentBrushes.Items.Insert(0,
                    new EditorBrush(EditorMode.TileTexture, CurrentBrush.BrushType, lb.SelectedItem));
                    listBox_RecentBrushes.SelectedIndex = 0;
                }

                _settingBrush = false;
            }
        }
        
        private void listBox_RecentBrushes_DrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox lb = sender as ListBox;

            Debug.Assert(lb != null);

            e.DrawBackground();
            e.DrawFocusRectangle();

            object item = lb.Items[e.Index];
            // EditorBrush entries show their text next to a preview drawn by the brush itself.
            // Other entries are drawn in bold across the row, as in the type palette.
            if (item is EditorBrush)
            {
                EditorBrush brush = (EditorBrush)item;

                int bitmapSideLen = e.Bounds.Height - 1;

                Rectangle textDrawLocation = new Rectangle(e.Bounds.X + bitmapSideLen + 2,
                    e.Bounds.Y, e.Bounds.Width - (bitmapSideLen + 2), e.Bounds.Height);
                // Draw the text in the Font (choosable) with a choosable Brush
                e.Graphics.DrawString(brush.ToString(),
                listFont,
                new SolidBrush(Color.Black), textDrawLocation);

                brush.DrawBrushPreview(e.Graphics,
                    new Point(e.Bounds.X + 1, e.Bounds.Y + 1), 
                    new Size(bitmapSideLen, bitmapSideLen));
            }
            else
            {
                e.Graphics.DrawString(item.ToString(),
                listFontBold,
                new SolidBrush(Color.Black), e.Bounds);
            }
        }
        
        #endregion

        private void Select_TileTexture_PaletteEntry(int texture)
        {
            // Stores the texture index used by later TileTexture brushes. The preview is rendered
            // at the picture box's current size and replaces its Image.
            CurrentTileTextureBrush = texture;

            int w = this.pBox_TileTexturePrev.Width;
            int h = this.pBox_TileTexturePrev.Height;
            Image bitmapNew = EditorHelper.TextureToBitmap(CurrentTileTextureBrush, w, h);
            this.pBox_TileTexturePrev.Image = bitmapNew;
        }
    }
}
