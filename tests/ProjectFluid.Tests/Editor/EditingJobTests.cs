/*
 * Drives the level editor's main form through the helpers imported from EditorRun and
 * EditorSession. Each test builds a fresh level with NewLevel, picks a brush, clicks tiles with
 * Mouse (right paints, left only selects, as the asserts show) and presses buttons and menu items
 * found by control name. It then reads the level back through GetTile and Count. Clicks take x and
 * z on the current layer, while GetTile takes x, layer, z. Tests that expect a dialog pass Run a
 * second lambda that returns true only for the dialog it answers, and Messages is compared as a
 * whole list, so one extra confirmation fails the test.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProjectFluid;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using QUARAREN.GUI;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorRun;
using static ProjectFluid.Tests.Editor.EditorSession;

namespace ProjectFluid.Tests.Editor
{
    /// <summary>
    /// EditorManager is used through static members, so these tests share one editor; xUnit runs
    /// the tests of one collection one after another, never in parallel.
    /// </summary>
    [Collection("Editor")]
    public class EditingJobTests
    {
        [Fact]
        public void EachBrushShapePaintsItsSquareAndTheFillFloodsTheChosenLayer()
        {
            Run(f =>
            {
                // NewLevel takes width, layers and depth, as the size asserts further down show; 8
                // layers leave room for the test layers 0 to 7.
                EditorLevel level = NewLevel("Painted", 16, 8, 16);
                Brush(f, TileType.SolidBlock);
                // One shape per layer, 0 to 4, each clicked once at (7, 7); a square brush of size
                // n paints n by n, so the counts are 1, 9, 25, 81 and 225, and the 15 square spans
                // x and z 0 to 14, which is why (14, 4, 14) is solid.
                string[] shapes = { "rb_Brush_Rect_1", "rb_Brush_Rect_3", "rb_Brush_Rect_5", "rb_Brush_Rect_9", "rb_Brush_Rect_15" };
                Edit(() =>
                {
                    for (uint layer = 0; layer < shapes.Length; layer++)
                    {
                        f.Layer = layer;
                        Control<RadioButton>(f, shapes[layer]).Checked = true;
                        Mouse(f, 7, 7, MouseButtons.Right);
                    }
                    // a wall on layer 6 that the fill stops at
                    f.Layer = 6;
                    Control<RadioButton>(f, "rb_Brush_Rect_1").Checked = true;
                    for (uint z = 0; z < 16; z++)
                        Mouse(f, 4, z, MouseButtons.Right);
                    Brush(f, TileType.TransparentBlock);
                    // The 2D fill from (0, 0) on layer 6 floods x 0 to 3 over all 16 rows and
                    // stops at the wall at x = 4: 4 * 16 = 64 transparent tiles, (5, 6, 0) past
                    // the wall stays empty and layer 7 above is untouched.
                    Control<RadioButton>(f, "rb_BucketFill_2D").Checked = true;
                    Mouse(f, 0, 0, MouseButtons.Right);
                });

                Assert.Equal(new[] { 1, 9, 25, 81, 225 }, Enumerable.Range(0, 5).Select(l => Count(level, (uint)l, TileType.SolidBlock)));
                Assert.Equal(TileType.SolidBlock, level.GetTile(14, 4, 14).Type);
                Assert.Equal(4 * 16, Count(level, 6, TileType.TransparentBlock));
                Assert.Equal(TileType.Empty, level.GetTile(5, 6, 0).Type);
                Assert.Equal(0, Count(level, 7, TileType.TransparentBlock));
            });
        }

        [Fact]
        public void ASelectedTileShowsInThePropertyGridWhoseEditsAreSaved()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Selected", 6, 4, 6);
                Brush(f, TileType.SolidBlock);
                Edit(() => Mouse(f, 2, 3, MouseButtons.Right));
                // This left click, outside Edit, only selects the tile painted just before; the
                // cursor label reads x | layer | z.
                Mouse(f, 2, 3, MouseButtons.Left);
                SolidBlockTile tile = (SolidBlockTile)level.GetTile(2, 0, 3);
                Assert.Same(tile, EditorManager.LastSelectedTile);
                Assert.Equal("2 | 0 | 3", Control<Label>(f, "lb_CursorPos").Text);
                PropertyGrid grid = Control<PropertyGrid>(f, "propertyGrid_Blocks");
                Assert.Same(tile, grid.SelectedObject);

                Edit(() =>
                {
                    // Setting a value through the TypeDescriptor changes the tile but raises no
                    // event on the grid, hence the reflective call below.
                    PropertyDescriptor texture = TypeDescriptor.GetProperties(tile)["TextureIndex"];
                    texture.SetValue(tile, 5);
                    // what the grid raises after an edit
                    typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(null, 0) });
                });
                // Switching to level 0 and back to 1 and reading EditorManager.Level again checks
                // that the texture index survived the switch, not only the tile object edited
                // above.
                EditorManager.LevelIndex = 0;
                EditorManager.LevelIndex = 1;
                Assert.Equal(5, ((SolidBlockTile)EditorManager.Level.GetTile(2, 0, 3)).TextureIndex);
            });
        }

        [Fact]
        public void TilesAreCopiedPastedCutAndDeleted()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Clipboard", 6, 4, 6);
                Brush(f, TileType.BouncyBlock);
                Mouse(f, 1, 1, MouseButtons.Right);
                // The brush is changed to solid so the copy below can be seen replacing it with
                // the bouncy block painted at (1, 1).
                Brush(f, TileType.SolidBlock);

                Mouse(f, 1, 1, MouseButtons.Left);
                Item<ToolStripButton>(f, "toolBar_CopyTile").PerformClick();
                Assert.Equal(TileType.BouncyBlock, ((Tile)EditorManager.CurrentBrush.Brush).Type);
                Mouse(f, 4, 4, MouseButtons.Left);
                Item<ToolStripMenuItem>(f, "pasteTileToolStripMenuItem").PerformClick();
                Assert.Equal(TileType.BouncyBlock, level.GetTile(4, 0, 4).Type);

                Brush(f, TileType.SolidBlock);
                Mouse(f, 4, 4, MouseButtons.Left);
                // Cut is done with a solid brush, so the bouncy brush afterwards shows the cut
                // tile went into the brush.
                Item<ToolStripMenuItem>(f, "cutTileToolStripMenuItem").PerformClick();
                Assert.Equal(TileType.Empty, level.GetTile(4, 0, 4).Type);
                Assert.Equal(TileType.BouncyBlock, ((Tile)EditorManager.CurrentBrush.Brush).Type);
                Assert.Null(EditorManager.LastSelectedTile);

                Mouse(f, 1, 1, MouseButtons.Left);
                // Layer 0 ends with no bouncy block at all because the one pasted at (4, 4) was
                // already cut.
                Item<ToolStripMenuItem>(f, "deleteTileToolStripMenuItem").PerformClick();
                Assert.Equal(0, Count(level, 0, TileType.BouncyBlock));
            });
        }

        [Fact]
        public void TheToolbarPastesTheBrushOnTheSelectedTile()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Toolbar", 6, 4, 6);
                Brush(f, TileType.BouncyBlock);
                // A left click only selects, so (2, 2) stays empty until the toolbar paste puts
                // the brush there.
                Mouse(f, 2, 2, MouseButtons.Left);
                Item<ToolStripButton>(f, "toolBar_PasteTile").PerformClick();
                Assert.Equal(TileType.BouncyBlock, level.GetTile(2, 0, 2).Type);
            });
        }

        [Fact]
        public void CtrlVOverTheLevelPastesTheBrushAndCtrlIsLetGoAfterwards()
        {
            // Values handed to the Key helper as it takes them: a key, whether it is pressed, and
            // the modifier state; ControlHeld goes with V and with the release of Ctrl.
            const int ControlL = 0xffe3, V = 'v', ControlHeld = 4;
            Run(f =>
            {
                EditorLevel level = NewLevel("Keyed", 6, 4, 6);
                Brush(f, TileType.BouncyBlock);
                Mouse(f, 2, 2, MouseButtons.Left);
                BitMapItemZoomPanel panel = Control<BitMapItemZoomPanel>(f, "levelEditorPanel");
                panel.Focus();
                // The real cursor is moved to the panel's centre, and the test waits for the form
                // to report it there before any key is sent.
                Cursor.Position = panel.PointToScreen(new System.Drawing.Point(panel.Width / 2, panel.Height / 2));
                WaitUntil(() => f.IsCursorOnLevelPanel, "the cursor to be over the level");

                Key(f, ControlL, true, 0);
                Key(f, V, true, ControlHeld);
                // Each poll calls UpdateScene with 0.02 until the pasted tile shows; the test
                // fails through WaitUntil if it never does.
                WaitUntil(() => { EditorManager.UpdateScene(0.02f); return level.GetTile(2, 0, 2).Type != TileType.Empty; }, "the paste");
                // Keys are let go in reverse order of pressing, and the wait ends only when
                // KeyboardState lists no pressed key, so the right click below runs with no Ctrl
                // left down.
                Key(f, V, false, ControlHeld);
                Key(f, ControlL, false, ControlHeld);
                WaitUntil(() => { EditorManager.UpdateScene(0.02f); return EditorManager.KeyboardState.GetPressedKeys().Length == 0; }, "the keys to be let go");
                Assert.Equal(TileType.BouncyBlock, level.GetTile(2, 0, 2).Type);
                // painting without Ctrl held paints the brush
                Mouse(f, 3, 3, MouseButtons.Right);
                Assert.Equal(TileType.BouncyBlock, level.GetTile(3, 0, 3).Type);
            });
        }

        [Fact]
        public void LayersAreFilledAndCopiedUpAndDownGrowingTheLevel()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Layers", 5, 4, 5);
                Brush(f, TileType.SolidBlock);
                // Layer 1 of a 5 by 5 level fills to 25 tiles, then is copied down to layer 0.
                f.Layer = 1;
                Item<ToolStripMenuItem>(f, "fillLayerToolStripMenuItem").PerformClick();
                Assert.Equal(25, Count(level, 1, TileType.SolidBlock));

                Item<ToolStripMenuItem>(f, "copyLayerDownToolStripMenuItem").PerformClick();
                Assert.Equal(25, Count(level, 0, TileType.SolidBlock));
                // Layer 3 is the top of 4 layers, so copying it up grows the level to 5 layers
                // after one confirmation; the new layer 4 is empty because layer 3 was.
                f.Layer = 3;
                Item<ToolStripMenuItem>(f, "copyLayerUpToolStripMenuItem").PerformClick();
                Assert.Equal(5u, level.LayerCount);
                Assert.Equal(0, Count(level, 4, TileType.SolidBlock));
                // Copying layer 0 up stays inside the level and asks nothing, so Messages still
                // holds only the one question, its 5/5/5 read as width/layers/depth.
                f.Layer = 0;
                Item<ToolStripMenuItem>(f, "copyLayerUpToolStripMenuItem").PerformClick();
                Assert.Equal(25, Count(level, 1, TileType.SolidBlock));
                Assert.Equal(new[] { "Do you really want to change the size to 5/5/5?" }, Messages);
            });
        }

        [Fact]
        public void CopyLayerUpOnTheTopLayerAnsweredNoLeavesTheLevelAsItWas()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Top", 6, 4, 6);
                Brush(f, TileType.SolidBlock);
                f.Layer = 3;
                Item<ToolStripMenuItem>(f, "fillLayerToolStripMenuItem").PerformClick();
                // The copy up from the top layer asks to grow to 6/5/6 (layers 4 to 5); the
                // handler below answers No, so the size stays 6, 4, 6 and layer 3 keeps its 6 * 6
                // = 36 tiles.
                Item<ToolStripMenuItem>(f, "copyLayerUpToolStripMenuItem").PerformClick();
                Assert.Equal(new uint[] { 6, 4, 6 }, new[] { level.Width, level.LayerCount, level.Depth });
                Assert.Equal(36, Count(level, 3, TileType.SolidBlock));
                Assert.Equal(new[] { "Do you really want to change the size to 6/5/6?" }, Messages);
            }, dialog =>
            {
                string text;
                if (!IsMessageBox(dialog, out text))
                    return false;
                Messages.Add(text);
                dialog.DialogResult = DialogResult.No;
                return true;
            });
        }

        [Fact]
        public void AreasAreCopiedMovedClippedAndSet()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Areas", 8, 4, 8);
                Brush(f, TileType.SolidBlock);
                Mouse(f, 0, 0, MouseButtons.Right);
                Mouse(f, 1, 1, MouseButtons.Right);

                // The painted blocks sit at (0, 0, 0) and (1, 0, 1), and the To fields below set
                // the area's far corner to x 1, z 1.
                Item<ToolStripButton>(f, "toolStripButtonCopyMoveAreas").PerformClick();
                Form areas = Application.OpenForms.OfType<TileOperationForm>().Single();
                Control<NumericUpDown>(areas, "nud_ToX").Value = 1;
                Control<NumericUpDown>(areas, "nud_ToZ").Value = 1;
                Control<RadioButton>(areas, "rb_MoveCopy").Checked = true;
                // Move-copy by 4 in x and 1 in layer writes both blocks onto layer 1, to (4, 1, 0)
                // and (5, 1, 1), and keeps the originals: 2 on each layer.
                Control<NumericUpDown>(areas, "nud_MoveCopyX").Value = 4;
                Control<NumericUpDown>(areas, "nud_MoveCopyY").Value = 1;
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal(new[] { 2, 2 }, new[] { Count(level, 0, TileType.SolidBlock), Count(level, 1, TileType.SolidBlock) });
                Assert.Equal(TileType.SolidBlock, level.GetTile(5, 1, 1).Type);

                // The area goes to the clipboard as 2 wide, 1 layer, 2 deep, and is then pasted
                // with the area moved to layer 2, putting a block at (1, 2, 1).
                Control<RadioButton>(areas, "rbToClipbord").Checked = true;
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal("2x1x2", Control<Label>(areas, "lbClipboard").Text);
                Control<NumericUpDown>(areas, "nud_FromY").Value = 2;
                Control<NumericUpDown>(areas, "nud_ToY").Value = 2;
                Control<RadioButton>(areas, "rbFromClipbord").Checked = true;
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal(TileType.SolidBlock, level.GetTile(1, 2, 1).Type);

                // Moving the layer 2 area 5 along z carries (1, 2, 1) to (1, 2, 6) and empties the
                // source.
                Control<RadioButton>(areas, "rb_Move").Checked = true;
                Control<NumericUpDown>(areas, "nud_MoveZ").Value = 5;
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal(TileType.SolidBlock, level.GetTile(1, 2, 6).Type);
                Assert.Equal(TileType.Empty, level.GetTile(1, 2, 1).Type);

                // Setting the area (x 0 to 1, z 0 to 1, layer 2) fills its 4 tiles with bouncy
                // blocks.
                Control<RadioButton>(areas, "rb_SetTo").Checked = true;
                Control<ComboBox>(areas, "cb_SetTo").SelectedItem = TileType.BouncyBlock;
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal(4, Count(level, 2, TileType.BouncyBlock));
            });
        }

        [Fact]
        public void TheClipboardTurnsClockwiseAsTheLevelIsShown()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Turned", 8, 4, 8);
                Brush(f, TileType.SolidBlock);
                Mouse(f, 0, 0, MouseButtons.Right);

                Item<ToolStripButton>(f, "toolStripButtonCopyMoveAreas").PerformClick();
                Form areas = Application.OpenForms.OfType<TileOperationForm>().Single();
                // an area 3 wide and 2 deep with the block in its top left corner
                Control<NumericUpDown>(areas, "nud_ToX").Value = 2;
                Control<NumericUpDown>(areas, "nud_ToZ").Value = 1;
                Control<RadioButton>(areas, "rbToClipbord").Checked = true;
                Control<Button>(areas, "bt_Go").PerformClick();
                // Turning clockwise swaps width and depth, so 3x1x2 becomes 2x1x3.
                Control<Button>(areas, "btRotate90Clockwise").PerformClick();
                Assert.Equal("2x1x3", Control<Label>(areas, "lbClipboard").Text);

                // turned, the corner is the top right one
                Control<NumericUpDown>(areas, "nud_FromX").Value = 4;
                Control<NumericUpDown>(areas, "nud_ToX").Value = 5;
                Control<NumericUpDown>(areas, "nud_FromZ").Value = 4;
                Control<NumericUpDown>(areas, "nud_ToZ").Value = 6;
                Control<RadioButton>(areas, "rbFromClipbord").Checked = true;
                // Pasted into x 4 to 5, z 4 to 6, the block from local (0, 0) lands at local (1,
                // 0), world (5, 0, 4); with the original at (0, 0, 0), layer 0 holds 2.
                Control<Button>(areas, "bt_Go").PerformClick();
                Assert.Equal(TileType.SolidBlock, level.GetTile(5, 0, 4).Type);
                Assert.Equal(2, Count(level, 0, TileType.SolidBlock));
            });
        }

        [Fact]
        public void TheLevelSizeChangesOnTheChosenSide()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Sized", 6, 4, 6);
                Brush(f, TileType.SolidBlock);
                // The block at (0, 0, 0) is painted before resizing so the shift can be seen.
                Mouse(f, 0, 0, MouseButtons.Right);
                Item<ToolStripMenuItem>(f, "setSizeToolStripMenuItem").PerformClick();

                // Growing by 2 on the left makes the width 8 and moves every column right by 2, so
                // the block ends at x = 2 and x = 0 is a new empty column.
                Assert.Equal(new uint[] { 8, 4, 6 }, new[] { level.Width, level.LayerCount, level.Depth });
                Assert.Equal(TileType.SolidBlock, level.GetTile(2, 0, 0).Type);
                Assert.Equal(TileType.Empty, level.GetTile(0, 0, 0).Type);
                Assert.Equal(new[] { "Do you really want to change the size to 8/4/6?" }, Messages);
            }, dialog =>
            {
                // This lambda answers only the size form, choosing the left side and 2; the
                // confirmation found in Messages is not handled here.
                if (!(dialog is SetLevelSizeForm))
                    return false;
                Control<RadioButton>(dialog, "rb_W_L").Checked = true;
                Control<NumericUpDown>(dialog, "nud_Amnt").Value = 2;
                Control<Button>(dialog, "bt_Go").PerformClick();
                return true;
            });
        }

        [Fact]
        public void ShrinkingOnTheLeftCutsOnlyTheLeftColumns()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Shrunk", 6, 4, 6);
                Brush(f, TileType.SolidBlock);
                // Blocks at x = 2 and x = 5 on row 0; cutting 2 on the left removes columns 0 and
                // 1, so they end at x = 0 and x = 3 in a level 4 wide.
                Mouse(f, 2, 0, MouseButtons.Right);
                Mouse(f, 5, 0, MouseButtons.Right);
                Item<ToolStripMenuItem>(f, "setSizeToolStripMenuItem").PerformClick();

                Assert.Equal(new uint[] { 4, 4, 6 }, new[] { level.Width, level.LayerCount, level.Depth });
                Assert.Equal(TileType.SolidBlock, level.GetTile(0, 0, 0).Type);
                Assert.Equal(TileType.SolidBlock, level.GetTile(3, 0, 0).Type);
            }, dialog =>
            {
                if (!(dialog is SetLevelSizeForm))
                    return false;
                Control<RadioButton>(dialog, "rb_W_L").Checked = true;
                Control<NumericUpDown>(dialog, "nud_Amnt").Value = -2;
                Control<Button>(dialog, "bt_Go").PerformClick();
                return true;
            });
        }

        [Fact]
        public void LevelSettingsAreEditedAndSaved()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Before", 4, 4, 4);
                Item<ToolStripButton>(f, "toolBar_LevelSettings").PerformClick();
                // The settings form shows the level object itself in its grid, so the name set
                // through the TypeDescriptor is the level's own, which the display name for index
                // 1 then shows.
                PropertyGrid grid = Application.OpenForms.OfType<LevelPropertiesForm>().Single().Controls.OfType<PropertyGrid>().Single();
                Assert.Same(level, grid.SelectedObject);

                Edit(() => TypeDescriptor.GetProperties(grid.SelectedObject)["Name"].SetValue(grid.SelectedObject, "After"));
                Assert.Equal("After (1) (Level_1)", EditorManager.GetLevelDisplayName(1));
            });
        }

        [Fact]
        public void ZonesAreAddedSizedLinkedAndDeletedAndMarkersToggled()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Zones", 8, 4, 8);
                // Tab 2 switches the editor to zone display.
                Control<TabControl>(f, "tabCtrl_EditType").SelectedIndex = 2;
                Assert.Equal(EditorMode.ZoneDisplay, EditorManager.CurrentEditorMode);
                // The selected tile (2, 3) on layer 0 becomes the new zone's Min; the Max fields
                // then edit that zone, as first.Max shows, before the second click adds another
                // zone.
                Mouse(f, 2, 3, MouseButtons.Left);
                Control<Button>(f, "bt_AddNewLevelZone").PerformClick();
                Control<NumericUpDown>(f, "nud_LevelZone_MaxX").Value = 5;
                Control<NumericUpDown>(f, "nud_LevelZone_MaxY").Value = 1;
                Control<NumericUpDown>(f, "nud_LevelZone_MaxZ").Value = 4;
                Control<Button>(f, "bt_AddNewLevelZone").PerformClick();
                Control<ListBox>(f, "listBox_Zones").SelectedIndex = 0;
                // Adding a link to zone 0 opens the selection dialog, answered below with entry 1,
                // so zone 0 sees zone 1.
                Control<Button>(f, "bt_AddZoneLink").PerformClick();

                Assert.Equal(2, level.LevelZones.Count);
                EditorLevelZone first = level.LevelZones[0];
                Assert.Equal(new Integer3(2, 0, 3), first.Min);
                Assert.Equal(new Integer3(5, 1, 4), first.Max);
                Assert.Equal(new[] { level.LevelZones[1] }, first.VisibleZones);
                // (4, 0, 3) lies inside x 2 to 5, layer 0 to 1, z 3 to 4, so it belongs to zone 0.
                Assert.Equal(0, level.GetZoneIndex(4, 0, 3));

                Control<ListBox>(f, "listBox_Zones").SelectedIndex = 1;
                // Deleting zone 1 also drops it from zone 0's visible zones.
                Edit(() => Control<Button>(f, "bt_DeleteLevelZone").PerformClick());
                Assert.Equal(new[] { first }, level.LevelZones);
                Assert.Empty(first.VisibleZones);

                // Brush tab 1 turns on marker setting, where each right click toggles a mark at x,
                // z: (4, 3) clicked twice ends unmarked.
                Control<TabControl>(f, "tabCtrl_Brushes").SelectedIndex = 1;
                Assert.True(EditorManager.IsMarkerSetting);
                Mouse(f, 3, 3, MouseButtons.Right);
                Mouse(f, 4, 3, MouseButtons.Right);
                Mouse(f, 4, 3, MouseButtons.Right);
                Assert.True(EditorManager.IsMarked(3, 3));
                Assert.False(EditorManager.IsMarked(4, 3));
                Control<Button>(f, "bt_ClearMarkers").PerformClick();
                Assert.False(EditorManager.IsMarked(3, 3));
                Control<TabControl>(f, "tabCtrl_Brushes").SelectedIndex = 0;
                Assert.False(EditorManager.IsMarkerSetting);
            }, dialog =>
            {
                // Answers only the zone link dialog, with entry 1 and OK.
                if (!(dialog is SelectFromCBoxForm))
                    return false;
                dialog.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            });
        }

        [Fact]
        public void TheTileAssistantCountsUpThePlacedMarkers()
        {
            Run(f =>
            {
                EditorLevel level = NewLevel("Assisted", 6, 4, 6);
                Item<ToolStripMenuItem>(f, "showTileAssistantToolStripMenuItem").PerformClick();
                TileAssistantForm assistant = Application.OpenForms.OfType<TileAssistantForm>().Single();
                Brush(f, TileType.Marker);
                // Choosing the brush updates the assistant's tile name.
                Assert.Equal("Marker", Control<Label>(assistant, "lbTileName").Text);
                // With step 1 and appending on, each marker placed takes the next index: 0, 1, 2
                // for (1, 1), (2, 2), (3, 3).
                Control<NumericUpDown>(assistant, "nudIncrInt1").Value = 1;
                Control<CheckBox>(assistant, "cbAppendInt1").Checked = true;

                for (uint x = 1; x <= 3; x++)
                    Mouse(f, x, x, MouseButtons.Right);
                Assert.Equal(new[] { 0, 1, 2 }, new uint[] { 1, 2, 3 }.Select(x => ((MarkerTile)level.GetTile(x, 0, x)).MarkerIndex));
                assistant.Close();
            });
        }

        [Fact]
        public void TheMagicPathViewListsTheMagicTiles()
        {
            Run(f =>
            {
                NewLevel("Magic", 6, 4, 6);
                Brush(f, TileType.MagicSpawn);
                Mouse(f, 1, 1, MouseButtons.Right);
                Brush(f, TileType.Magic);
                Mouse(f, 2, 1, MouseButtons.Right);
                Item<ToolStripMenuItem>(f, "showMagicPathViewToolStripMenuItem").PerformClick();
                MagicPathView view = Application.OpenForms.OfType<MagicPathView>().Single();
                // what the window system raises when the view gets the focus
                typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { EventArgs.Empty });
                // The list is polled until both the spawn and the path tile are in it.
                WaitUntil(() => view.Controls.OfType<ListBox>().Single().Items.Count == 2, "the magic tiles to be listed");
            });
        }

        [Fact]
        public void ValidationFindsTheMissingPlayerAndTheOpenLevel()
        {
            Run(f =>
            {
                NewLevel("Empty", 4, 4, 4);
                // A level with no player fails the closure check on that first.
                Assert.Equal(new object[] { "ERROR: CheckClosure: no player in scene" }, Results(new ValidationForm()));
                PlayableLevel("Open");
                // The second level no longer reports a missing player, only that it is not closed.
                Assert.Equal(new object[] { "ERROR: CheckClosure: level is not closed" }, Results(new ValidationForm()));
            });
        }

        /// <summary>
        /// Reads every entry of the form's only ListBox, in order, for comparison with the expected
        /// lines.
        /// </summary>
        private static object[] Results(Form validation)
        {
            return validation.Controls.OfType<ListBox>().Single().Items.Cast<object>().ToArray();
        }
    }
}
