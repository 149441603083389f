/*
 * Keeps the editor's brush, edit-mode tabs and recent-brush list in step, rebuilds the tile grid
 * panel and any open layer windows for the current layer, moves queued log lines into a list box
 * and opens side windows. The flags _settingBrush and _tabCtrl_EditType_isSetting stop the brush
 * and tab handlers from re-entering each other while one of them is changing the other's controls.
 * Loading a level closes the layer windows, resets the recent brushes and zone list, then sets
 * Layer to 0 and rebuilds the display while settingLevel is true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUARAREN.GUI;
using Microsoft.Xna.Framework;
using ProjectFluid;

using Graphics = System.Drawing.Graphics;

namespace ProjectFluidEditor.GUI
{
	public partial class EditorForm : Form
	{
		#region EditorState

		/// <summary>
		/// Returns early when a brush update is already under way or nothing is selected; otherwise
		/// makes the chosen brush current, repaints the preview, switches the mode, tab and
		/// palette, redraws the grid and passes the brush to the tile assist window if one is open.
		/// </summary>
		private void listBox_RecentBrushes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_settingBrush || listBox_RecentBrushes.SelectedItem == null) return;
			_settingBrush = true;
			// Set before changing tabCtrl_EditType.SelectedIndex so that
			// tabCtrl_EditType_Selecting returns at once and does not push another recent brush.
			_tabCtrl_EditType_isSetting = true;
			EditorBrush selected = (EditorBrush) listBox_RecentBrushes.SelectedItem;

			CurrentBrush = selected;
			pBBrushPreview.Refresh();
			CurrentEditorMode = selected.Mode;

			SetBrushTypeSelection(CurrentBrush.BrushType);

			switch (selected.Mode)
			{
				case EditorMode.TileType:
					tabCtrl_EditType.SelectedIndex = 0; // Set TabPage View
					listBox_TypePalette.SelectedItem = null;
					listBox_TexturePalette.SelectedItem = null;
					break;
				case EditorMode.TileTexture:
					tabCtrl_EditType.SelectedIndex = 1; // Set TabPage View
					listBox_TexturePalette.SelectedItem = selected.Brush; // Set Brush
					// For a texture brush, Brush holds the texture's name as a string, and its
					// palette index is found by that text.
					Select_TileTexture_PaletteEntry(listBox_TexturePalette.FindString((string) selected.Brush));
					break;
			}
			EditorManager.RefreshLevelGrid(true);
			if (tileAssistForm != null)
			{
				tileAssistForm.UpdateEditorBrush(selected);
			}

			_tabCtrl_EditType_isSetting = false;
			_settingBrush = false;
		}

		/// <summary>
		/// Picking tab 0 or 1 by hand adds a new brush of that mode at the top of the recent list,
		/// keeping the current brush type, and selects it. Tab 2 only switches to zone display, and
		/// any other index changes nothing.
		/// </summary>
		private void tabCtrl_EditType_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (_tabCtrl_EditType_isSetting) return;
			switch (e.TabPageIndex)
			{
				case 0:
					CurrentEditorMode = EditorMode.TileType;
					ResetBrushHeight();
					listBox_RecentBrushes.Items.Insert(0,
						new EditorBrush(EditorMode.TileType, CurrentBrush.BrushType, lastBrushTile));
					listBox_RecentBrushes.SelectedIndex = 0;
					EditorManager.RefreshLevelGrid(true);
					break;
				case 1:
					CurrentEditorMode = EditorMode.TileTexture;
					ResetBrushHeight();
					listBox_RecentBrushes.Items.Insert(0,
						new EditorBrush(EditorMode.TileTexture, CurrentBrush.BrushType,
							listBox_TexturePalette.Items[CurrentTileTextureBrush]));
					listBox_RecentBrushes.SelectedIndex = 0;
					EditorManager.RefreshLevelGrid(true);
					break;
				case 2:
					CurrentEditorMode = EditorMode.ZoneDisplay;
					EditorManager.RefreshLevelGrid(true);
					break;
			}
		}

		private void propertyGrid_Blocks_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			levelEditorPanel.Refresh();
			EditorManager.Level.RequestUpdateLevelDisplayAndSave();
		}

		public void RefreshLevelGrid(bool redrawAll)
		{
			levelEditorPanel.Refresh(redrawAll);

			foreach (LevelLayerForm llf in levelLayerForms)
			{
				llf.RefreshLevelGrid(redrawAll);
			}
		}

		/// <summary>
		/// Clamps Layer to the last layer, so 3 layers with Layer 5 gives 2. It then fills the
		/// panel with one item per tile of that layer, updates the layer windows with true and sets
		/// the layer controls' maxima. With no level, the panel is left empty.
		/// </summary>
		public void RepopulateLevelGrid_Reset()
		{
			levelEditorPanel.ClearItems();

			EditorLevel el = Level;
			if (el == null)
				return;

			if (Layer > el.LayerCount - 1)
			{
				Layer = el.LayerCount - 1;
			}

			uint l = Layer;
			List<TileBitmapItem> l2 = CreateTileBitmapItems(l);

			levelEditorPanel.AddItems(l2);
			levelEditorPanel.ClearColor = TileBitmapItem.Tile_Empty_Color;
			foreach (var f in levelLayerForms)
			{
				f.UpdateLevelForm(l, true);
			}
			nudChangeCurrentLayer.Maximum = el.LayerCount - 1;
			tbChangeCurrentLayer.Maximum = (int) el.LayerCount - 1;
		}

		/// <summary>
		/// Rebuilds the grid the same way but clears and adds through the keep-state calls and
		/// updates the layer windows with false. The layer control maxima are left as they are.
		/// </summary>
		public void RepopulateLevelGrid_KeepPosition()
		{
			levelEditorPanel.ClearItems_KeepState();

			EditorLevel el = Level;
			if (el == null)
				return;

			if (Layer > el.LayerCount - 1)
			{
				Layer = el.LayerCount - 1;
			}

			uint l = Layer;
			List<TileBitmapItem> l2 = CreateTileBitmapItems(l);

			levelEditorPanel.AddItems_KeepState(l2);
			foreach (var f in levelLayerForms)
			{
				f.UpdateLevelForm(l, false);
			}
		}

		/// <summary>
		/// Adds Width × Depth items with x in the outer loop, so a 4 by 3 level gives 12 items
		/// ordered (0,l,0), (0,l,1), (0,l,2), (1,l,0) and so on.
		/// </summary>
		private List<TileBitmapItem> CreateTileBitmapItems(uint l)
		{
			List<TileBitmapItem> l2 = new List<TileBitmapItem>();
			for (uint x = 0; x < editedLevel.Width; x++)
			{
				for (uint z = 0; z < editedLevel.Depth; z++)
				{
					l2.Add(new TileBitmapItem(x, l, z));
				}
			}
			return l2;
		}

		public void LevelLoaded()
		{
			// The loop ends only when Close takes each window out of levelLayerForms.
			while (levelLayerForms.Count > 0)
				levelLayerForms[0].Close();
			levelLayerForms.Clear();

			listBox_RecentBrushes.Items.Clear();
			ResetBrushHeight();
			// The recent list restarts with one type-mode brush that holds an empty tile at the
			// origin.
			listBox_RecentBrushes.Items.Add(new EditorBrush(EditorMode.TileType, CurrentBrush.BrushType,
				new ProjectFluid.EmptyTile(0, 0, 0)));

			// Initialize Panels
			pl_Brushes.Enabled = (Level != null);
			pl_LevelProperties.Enabled = (Level != null);
			if (EditorManager.Level != null)
			{
				listBox_Zones.Items.Clear();
				for (int i = 0; i < EditorManager.Level.LevelZones.Count; i++)
				{
					listBox_Zones.Items.Add(EditorManager.Level.LevelZones[i]);
				}
			}

			settingLevel = true;
			LastSelectedTile = null;
			Layer = 0;
			UpdateLevelDisplay(true);
			settingLevel = false;
			GameManager.StartPassivePlayerView();
		}

		public void SetTitle()
		{
			string appName = $"{EditorManager.ApplicationName} v{EditorManager.VersionName}";
			// Shows only the application name when no levelpack or level is loaded; otherwise the
			// title reads like "[pack/3 - Name] app vX".
			if (EditorManager.LevelpackMgr.LevelpackLoaded == false || editedLevel == null)
			{
				Text = appName;
			}
			else
				Text = $"[{EditorManager.LevelpackMgr.LevelpackName}/{editedLevel.Index} - {editedLevel.Name}] {appName}";
		}

		public void UpdateLevelDisplay(bool resetPos)
		{
			if (editedLevel == null)
			{
				// The cells of the level shown before are taken off the grid.
				RepopulateLevelGrid_Reset();
				return;
			}

			settingLevel = true;

			// The maxima are set before Layer is clamped and the grid is rebuilt.
			nudChangeCurrentLayer.Maximum = editedLevel.LayerCount - 1;
			tbChangeCurrentLayer.Maximum = (int) editedLevel.LayerCount - 1;

			SetTitle();

			if (Layer > editedLevel.LayerCount - 1)
			{
				Layer = editedLevel.LayerCount - 1;
			}

			// Flush Reference to prior Level Items
			propertyGrid_Blocks.SelectedObject = null;

			// Populate Grid
			if (resetPos)
			{
				RepopulateLevelGrid_Reset();
			}
			else
			{
				RepopulateLevelGrid_KeepPosition();
			}
			settingLevel = false;

			// Forms Update
			foreach (LevelLayerForm f in levelLayerForms)
			{
				f.UpdateLevelForm(Layer, true);
			}
		}

		private void trackBar_Zoom_Scroll(object sender, EventArgs e)
		{
			// Each track bar step adds 0.1 to the zoom, so a value of 15 gives 1.5.
			levelEditorPanel.ZoomFactor = 0.1f*trackBar_Zoom.Value;
		}

		#endregion

		#region LoggingListBox

		public void AddLogging_Method(string text)
		{
			loggingBox.Items.Add(text);
			// Selecting the newest entry scrolls the list down to it.
			loggingBox.SelectedIndex = loggingBox.Items.Count - 1;
		}

		private void logBoxTimer_Tick(object sender, EventArgs e)
		{
			if (EditorManager.GetLogger() != null)
			{
				// Takes queued messages from index 0 first, so they appear in the order they were
				// queued.
				while (EditorManager.GetLogger().LoggingBoxStack.Count > 0)
				{
					loggingBox.Items.Add(EditorManager.GetLogger().LoggingBoxStack[0]);
					EditorManager.GetLogger().LoggingBoxStack.RemoveAt(0);
				}
				loggingBox.SelectedIndex = loggingBox.Items.Count - 1;
			}
		}

		private void toolStripComboBoxShadowMap_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 turns shadow maps on and any other index turns them off; the level is then
			// asked to update its display and save.
			EditorManager.ShadowMapsEnabled = (((ToolStripComboBox) sender).SelectedIndex == 0);
			if (Level != null)
			{
				Level.RequestUpdateLevelDisplayAndSave();
			}
		}

		#endregion

		#region MaterialEditor

		private void editMaterialsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// If the material window still exists, it is moved to (200, 200) and focused rather
			// than opened a second time.
			if (materialForm != null && !materialForm.IsDisposed)
			{
				materialForm.SetDesktopLocation(200, 200);
				materialForm.Select();
				return;
			}

			materialForm = new MaterialEditor();
			materialForm.SetDesktopLocation(200, 200);
			materialForm.Show();
		}

		#endregion

		private void pBBrushPreview_Paint(object sender, PaintEventArgs e)
		{
			// Draws the current brush into the area being repainted.
			this.CurrentBrush
				.DrawBrushPreview(e.Graphics, e.ClipRectangle.Location, e.ClipRectangle.Size);
		}

		#region VisualSyntax

		private void levelEditorPanel_MouseMove(object sender, MouseEventArgs e)
		{
		}

		#endregion

		#region Help Menu

		private void showHelpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			EditorManager.ShowEditorHelp();
		}

		private void entropySteamForumToolStripMenuItem_Click(object sender, EventArgs e)
		{
			EditorManager.ShowEntropyCommunity();
		}

		#endregion

		/// <summary>
		/// Disposes the components container only when called with disposing true, then lets the
		/// base form release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
