/*
 * Exercises level jobs in an editor session: creating a level through its dialog, opening levels
 * from the open, recently opened and game level menus, importing a saved level file, and undoing,
 * redoing and reverting a tile edit. Each test passes a body that acts on the editor form. Where a
 * dialog appears, it also passes a callback that fills the dialog and returns true, or returns
 * false for dialogs it leaves alone. Results are read through the static EditorManager, whose
 * Level and LevelIndex follow the level currently open.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProjectFluid;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorSession;

namespace ProjectFluid.Tests.Editor
{
    [Collection("Editor")]
    public class LevelJobTests
    {
        [Fact]
        public void NewLevelRefusesAnEmptyNameAndIsSavedUnderItsIndex()
        {
            bool triedEmpty = false;
            Run(f =>
            {
                // The assertions that follow rely on the creation dialog having been handled by
                // the callback below by the time the click returns.
                Item<ToolStripMenuItem>(f, "newLevelToolStripMenuItem").PerformClick();

                Assert.Equal(new[] { "Please enter a level name" }, Messages);
                EditorLevel level = EditorManager.Level;
                Assert.Equal(1u, level.Index);
                Assert.Equal("Cave", level.Name);
                // The array order Width, LayerCount, Depth matches the 12, 5 and 9 passed to
                // FillNewLevel.
                Assert.Equal(new uint[] { 12, 5, 9 }, new[] { level.Width, level.LayerCount, level.Depth });
                // The level is saved under its index, so level 1 becomes Levels/1.bin inside the
                // pack folder.
                Assert.True(File.Exists(EditorManager.LevelpackMgr.LevelpackPath + "/Levels/1.bin"));
                Assert.Equal(new uint[] { 1 }, EditorManager.RecentlyOpenedLevels);
            }, dialog =>
            {
                if (!(dialog is CreateNewLevelForm))
                    return false;
                // The first time the dialog appears it is submitted without a name, which must
                // raise the single name message; the same dialog is then filled and accepted.
                if (!triedEmpty)
                {
                    triedEmpty = true;
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Create!").PerformClick();
                }
                FillNewLevel(dialog, "Cave", 12, 5, 9);
                return true;
            });
        }

        [Fact]
        public void LevelsOpenFromTheOpenRecentAndGameLevelMenus()
        {
            Run(f =>
            {
                NewLevel("First", 8, 4, 8);
                NewLevel("Second", 8, 4, 8);
                // Only level 2 is put in the game level list, so the game level menu checked below
                // lists just Second.
                EditorManager.LevelpackMgr.SetGameLevelList(new List<uint> { 2 });

                // grouped by folder: Root, All, Levels
                List<ToolStripMenuItem> open = DropDown(f, "openLevelToolStripMenuItem")[1].DropDownItems.OfType<ToolStripMenuItem>().ToList();
                Assert.Equal(new[] { "First (1) (Level_1)", "Second (2) (Level_2)" }, open.Select(i => i.Text));
                open[0].PerformClick();
                Assert.Equal(1u, EditorManager.Level.Index);
                Assert.Equal("First", EditorManager.Level.Name);

                List<ToolStripMenuItem> recent = DropDown(f, "recentlyOpenedToolStripMenuItem");
                // Each recent item carries its level index as a uint Tag, which is what this check
                // reads instead of the item text.
                Assert.Equal(new uint[] { 1, 2 }, recent.Select(i => (uint)i.Tag));
                recent[1].PerformClick();
                Assert.Equal(2u, EditorManager.Level.Index);

                // Switching to level 1 first makes opening level 2 from the game level menu an
                // observable change of Level.Index.
                EditorManager.LevelIndex = 1;
                List<ToolStripMenuItem> game = DropDown(f, "packLevelsToolStripMenuItem");
                Assert.Equal(new[] { "Second (2) (Level_2)" }, game.Select(i => i.Text));
                game[0].PerformClick();
                Assert.Equal(2u, EditorManager.Level.Index);
            });
        }

        [Fact]
        public void AnImportedLevelGetsTheNextIndexAndTakesEdits()
        {
            // The copy to import is kept in EditorRun.Folder, outside the pack, and the file
            // dialog callback picks it by this path.
            string source = Path.Combine(EditorRun.Folder, "import.bin");
            Run(f =>
            {
                EditorLevel first = NewLevel("Imported", 6, 4, 6);
                Edit(() =>
                {
                    first.SetTile(TileLibrary.Create(TileType.SolidBlock, 2, 0, 3));
                    first.RequestUpdateLevelDisplayAndSave();
                });
                // Copying the saved file of level 1 gives an import source that already holds the
                // solid block at 2,0,3, which the import must carry over.
                File.Copy(first.GetFilePath(), source, true);

                Item<ToolStripMenuItem>(f, "importLevelToolStripMenuItem").PerformClick();
                EditorLevel imported = EditorManager.Level;
                // Level 1 already exists, so the imported level takes the next index, 2, while
                // keeping the name stored in the file.
                Assert.Equal(2u, imported.Index);
                Assert.Equal("Imported", imported.Name);
                Assert.Equal(TileType.SolidBlock, imported.GetTile(2, 0, 3).Type);
                Assert.True(File.Exists(EditorManager.LevelpackMgr.LevelpackPath + "/Levels/2.bin"));

                // the first edit is saved in the background, shows in the preview and is undone
                Edit(() =>
                {
                    imported.SetTile(TileLibrary.Create(TileType.SolidBlock, 4, 0, 4));
                    imported.RequestUpdateLevelDisplayAndSave();
                });
                // The undo button is polled until it becomes enabled instead of being clicked
                // straight after the edit.
                WaitUntil(() => Item<ToolStripButton>(f, "toolBar_Undo").Enabled, "undo to become possible");
                Item<ToolStripButton>(f, "toolBar_Undo").PerformClick();
                Assert.Equal(TileType.Empty, imported.GetTile(4, 0, 4).Type);
                File.Delete(source);
            }, dialog =>
            {
                // The import file dialog is recognised by its title rather than by its type.
                if (dialog.Text != "Select Image")
                    return false;
                ChooseFile(dialog, source);
                return true;
            });
        }

        [Fact]
        public void UndoRedoAndResetToTheLoadedState()
        {
            Run(f =>
            {
                NewLevel("Other", 4, 4, 4);
                NewLevel("Edited", 6, 4, 6);
                // Leaving level 2 and opening it again makes it freshly loaded before the edit,
                // which is the state revert goes back to.
                EditorManager.LevelIndex = 1;
                EditorManager.LevelIndex = 2;
                EditorLevel level = EditorManager.Level;

                Edit(() =>
                {
                    level.SetTile(TileLibrary.Create(TileType.SolidBlock, 1, 0, 1));
                    level.RequestUpdateLevelDisplayAndSave();
                });
                WaitUntil(() => Item<ToolStripButton>(f, "toolBar_Undo").Enabled, "undo to become possible");
                Item<ToolStripButton>(f, "toolBar_Undo").PerformClick();
                Assert.Equal(TileType.Empty, level.GetTile(1, 0, 1).Type);
                Assert.True(Item<ToolStripButton>(f, "toolBar_Redo").Enabled);
                Item<ToolStripMenuItem>(f, "redoToolStripMenuItem").PerformClick();
                Assert.Equal(TileType.SolidBlock, level.GetTile(1, 0, 1).Type);

                Item<ToolStripMenuItem>(f, "revertToolStripMenuItem").PerformClick();
                // Revert asks for confirmation first; the single question recorded here and the
                // empty tile afterwards show it was accepted.
                Assert.Equal(new[] { "Do you really want to revert the level to the loaded state?" }, Messages);
                Assert.Equal(TileType.Empty, EditorManager.Level.GetTile(1, 0, 1).Type);
                // Reopening level 2 checks that the reverted state is what loads again, not only
                // what was held in memory.
                EditorManager.LevelIndex = 1;
                EditorManager.LevelIndex = 2;
                Assert.Equal(TileType.Empty, EditorManager.Level.GetTile(1, 0, 1).Type);
            });
        }
    }
}
