using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ProjectFluid;
using ProjectFluidEditor;
using ProjectFluidEditor.GUI;
using QUARAREN;
using QUARAREN.IO;
using Xunit;
using static ProjectFluid.Tests.Editor.EditorRun;

namespace ProjectFluid.Tests.Editor
{
    /// <summary>
    /// Runs one job in the editor started by its own Main: the settings point the editor at a data
    /// folder of its own that holds no level pack yet, so the editor asks for one and gets a fresh
    /// pack. The job runs on the editor form; afterwards the editor is quit and its settings and
    /// data folder deleted.
    /// </summary>
    internal static class EditorSession
    {
        public static string DataFolder { get { return Path.Combine(Folder, "data"); } }

        /// <summary>
        /// The texts of the message boxes shown during the job.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// answer gets each window the job opens first (true: answered); message boxes it leaves
        /// are confirmed with Yes.
        /// </summary>
        public static void Run(Action<EditorForm> job, Func<Form, bool> answer = null)
        {
            string pack = "Pack" + Guid.NewGuid().ToString("N").Substring(0, 8);
            bool running = false;
            ExceptionDispatchInfo failure = null;
            Messages.Clear();
            // the pointer off the windows: resting on the preview, it would take the controls
            // from the editor's form and disable it
            Cursor.Position = System.Drawing.Point.Empty;
            WriteSettings();
            if (Directory.Exists(Path.Combine(Folder, "001_ProjectFluidPCClient")))
                Directory.Delete(Path.Combine(Folder, "001_ProjectFluidPCClient"), true);

            List<string> seen = Main(f =>
            {
                string text;
                if (running && answer != null && answer(f))
                    return;
                if (f is CreateNewLevelForm && newLevel != null)
                    FillNewLevel(f, (string)newLevel[0], (uint)newLevel[1], (uint)newLevel[2], (uint)newLevel[3]);
                else if (f is MustCreateLevelpackForm)
                    Control<Button>(f, "btCreate").PerformClick();
                else if (f is CreateNewLevelpackForm)
                {
                    Control<TextBox>(f, "tbName").Text = pack;
                    Control<TextBox>(f, "tbDescription").Text = "Pack of an editor test";
                    Control<Button>(f, "btCreate").PerformClick();
                }
                else if (f is EditorForm)
                {
                    running = true;
                    try
                    {
                        job((EditorForm)f);
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    Settle();
                    running = false;
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!(open is EditorForm || open is OutputForm))
                            open.Close();
                    }
                    f.Close();
                }
                else if (IsMessageBox(f, out text))
                {
                    if (running)
                        Messages.Add(text);
                    f.DialogResult = DialogResult.Yes;
                }
            });
            // leaves the editor as never started: no settings and no state of this run (and no
            // garbage of its drawing, whose finalizers race drawing in libgdiplus)
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GameManager.IsEditor = false;
            AsInANewProcess();
            foreach (string folder in new[] { DataFolder, EditorManager.EditorAppData })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            if (failure != null)
                failure.Throw();
            Assert.DoesNotContain("TIMEOUT", seen);
            Assert.True(EditorManager.IsClosing);
        }

        /// <summary>
        /// No data folder (so the preview form's first settings save writes nothing), no level
        /// pack loaded and no scene that an earlier run stopped (a running one the editor's first
        /// scene change stops).
        /// </summary>
        private static void AsInANewProcess()
        {
            typeof(EditorManager).GetField("levelDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(EditorManager).GetProperty("LevelpackMgr").SetValue(null, new LevelpackManager());
            if (GameManager.Scene != null && GameManager.Scene.Disposed)
                typeof(GameManager).GetProperty("Scene").SetValue(null, null);
        }

        /// <summary>
        /// EditorData.bin as the editor writes it: version, data folder, pack (none), display
        /// delay, quality, volume.
        /// </summary>
        private static void WriteSettings()
        {
            // The data folder comes first: it sets the editor's application data folder up.
            string dataFolder = DataFolder;
            AsInANewProcess();
            Directory.CreateDirectory(EditorManager.EditorAppData);
            StreamOperator settings = FileStreamOperator.GetSaveStream(EditorManager.EditorAppData + "\\EditorData.bin", null, true, null);
            settings.Write(5);
            settings.Write(dataFolder);
            settings.Write("");
            settings.Write(1);
            settings.Write(0);
            settings.Write(0f);
            settings.Close();
        }

        private static object[] newLevel;

        /// <summary>
        /// File > New Level with the given name and size; returns the level then open.
        /// </summary>
        public static EditorLevel NewLevel(string name, uint width, uint layers, uint depth)
        {
            newLevel = new object[] { name, width, layers, depth };
            EditorManager.CreateNewLevel();
            newLevel = null;
            return EditorManager.Level;
        }

        public static void FillNewLevel(Form f, string name, uint width, uint layers, uint depth)
        {
            f.Controls.OfType<TextBox>().First().Text = name;
            NumericUpDown[] size = f.Controls.OfType<NumericUpDown>().ToArray();
            size[0].Value = width;
            size[1].Value = layers;
            size[2].Value = depth;
            f.Controls.OfType<Button>().First(b => b.Text == "Create!").PerformClick();
        }

        /// <summary>
        /// Lets the editor's windows and worker threads go on until the condition holds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for " + what);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Lets a delayed save of the open level end (it reports to the editor form) before the
        /// editor closes.
        /// </summary>
        private static void Settle()
        {
            WaitUntil(() => true, "");
            Thread.Sleep(50);
            EditorLevel level = EditorManager.Level;
            Stopwatch delay = level == null ? null : (Stopwatch)typeof(EditorLevel).GetField("updateSW", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level);
            if (delay != null && delay.IsRunning)
            {
                FluidScene before = GameManager.Scene;
                WaitUntil(() => !delay.IsRunning && GameManager.Scene != before && GameManager.Scene != null && !GameManager.IsGamePaused, "the last edit to be saved");
            }
        }

        /// <summary>
        /// Runs an edit, then waits until the level's delayed save has rebuilt the preview scene.
        /// </summary>
        public static void Edit(Action edit)
        {
            FluidScene before = GameManager.Scene;
            edit();
            WaitUntil(() => GameManager.Scene != null && GameManager.Scene != before && !GameManager.IsGamePaused, "the level to be saved");
        }

        /// <summary>
        /// A level with a floor on layer 0 and the player standing on it, saved.
        /// </summary>
        public static EditorLevel PlayableLevel(string name)
        {
            EditorLevel level = NewLevel(name, 8, 4, 8);
            Edit(() =>
            {
                for (uint x = 0; x < level.Width; x++)
                    for (uint z = 0; z < level.Depth; z++)
                        level.SetTile(TileLibrary.Create(TileType.SolidBlock, x, 0, z));
                level.SetTile(TileLibrary.Create(TileType.Player, 3, 1, 3));
                level.RequestUpdateLevelDisplayAndSave();
            });
            return level;
        }

        /// <summary>
        /// The editor exports to the launcher's build folders, given relative to the editor's
        /// build folder it runs in; run from such a folder below the test folder, they land in it.
        /// </summary>
        public static void FromExportFolder(Action action)
        {
            string deep = Path.Combine(Folder, "002_ProjectFluidEditor", "bin", "Debug", "net48");
            Directory.CreateDirectory(deep);
            Environment.CurrentDirectory = deep;
            try
            {
                action();
            }
            finally
            {
                Environment.CurrentDirectory = Folder;
            }
        }

        public static string ExportFolder(string build)
        {
            return Path.Combine(Folder, "001_ProjectFluidPCClient", "bin", build, "net48");
        }

        public static T Item<T>(Form f, string name) where T : ToolStripItem
        {
            Stack<ToolStripItem> open = new Stack<ToolStripItem>(f.Controls.OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()));
            while (open.Count > 0)
            {
                ToolStripItem item = open.Pop();
                if (item.Name == name)
                    return (T)item;
                if (item is ToolStripDropDownItem)
                    foreach (ToolStripItem child in ((ToolStripDropDownItem)item).DropDownItems)
                        open.Push(child);
            }
            throw new ArgumentException(name);
        }

        /// <summary>
        /// Opens a drop-down menu item and returns the entries it built.
        /// </summary>
        public static List<ToolStripMenuItem> DropDown(Form f, string name)
        {
            ToolStripMenuItem item = Item<ToolStripMenuItem>(f, name);
            item.ShowDropDown();
            List<ToolStripMenuItem> entries = item.DropDownItems.OfType<ToolStripMenuItem>().ToList();
            item.HideDropDown();
            return entries;
        }

        /// <summary>
        /// Picks a file in the open-file dialog.
        /// </summary>
        public static void ChooseFile(Form dialog, string path)
        {
            // Mono's dialog makes its thumbnails on a thread that waits for the window; closing
            // the dialog before they are done deadlocks it.
            Stopwatch shown = Stopwatch.StartNew();
            WaitUntil(() => shown.ElapsedMilliseconds >= 500, "the dialog's thumbnails");
            List<Control> all = new List<Control>();
            Stack<Control> open = new Stack<Control>(dialog.Controls.Cast<Control>());
            while (open.Count > 0)
            {
                Control c = open.Pop();
                all.Add(c);
                foreach (Control child in c.Controls)
                    open.Push(child);
            }
            all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
        }

        /// <summary>
        /// Picks a tile type of the type palette as the brush.
        /// </summary>
        public static void Brush(EditorForm f, TileType type)
        {
            ListBox palette = Control<ListBox>(f, "listBox_TypePalette");
            palette.SelectedItem = palette.Items.Cast<object>().First(i => !(i is string) && (TileType)i.GetType().GetField("Type").GetValue(i) == type);
        }

        public static int Count(EditorLevel level, uint layer, TileType type)
        {
            int count = 0;
            for (uint x = 0; x < level.Width; x++)
                for (uint z = 0; z < level.Depth; z++)
                    if (level.GetTile(x, layer, z).Type == type)
                        count++;
            return count;
        }

        /// <summary>
        /// Paints or selects the cell x/z of the shown layer as the level panel's mouse does.
        /// </summary>
        public static void Mouse(EditorForm f, uint x, uint z, MouseButtons button)
        {
            TileBitmapItem cell = new TileBitmapItem(x, f.Layer, z);
            MouseEventArgs e = new MouseEventArgs(button, 1, (int)x * TileBitmapItem.TileSize + 1, (int)z * TileBitmapItem.TileSize + 1, 0);
            if (button == MouseButtons.Right)
                cell.HandleMouseDrag(1f, e, Control<QUARAREN.GUI.BitMapItemZoomPanel>(f, "levelEditorPanel"));
            else
                cell.HandleMouseClick(1f, e, Control<QUARAREN.GUI.BitMapItemZoomPanel>(f, "levelEditorPanel"));
        }

        [DllImport("libX11")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11")]
        private static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, byte[] xevent);
        [DllImport("libX11")]
        private static extern int XFlush(IntPtr display);

        /// <summary>
        /// Presses or releases a key (an X keysym) as the X server reports it to the form's window;
        /// modifiers is the X state mask (4: Control held).
        /// </summary>
        public static void Key(Form f, int keysym, bool down, uint modifiers)
        {
            IntPtr display = (IntPtr)typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // an XKeyEvent: type, ..., display, window, ..., state, keycode, same_screen
            byte[] e = new byte[192];
            BitConverter.GetBytes(down ? 2 : 3).CopyTo(e, 0);
            BitConverter.GetBytes(display.ToInt64()).CopyTo(e, 24);
            BitConverter.GetBytes(f.Handle.ToInt64()).CopyTo(e, 32);
            BitConverter.GetBytes(modifiers).CopyTo(e, 80);
            BitConverter.GetBytes((uint)XKeysymToKeycode(display, (IntPtr)keysym)).CopyTo(e, 84);
            BitConverter.GetBytes(1).CopyTo(e, 88);
            XSendEvent(display, f.Handle, true, (IntPtr)(down ? 1 : 2), e);
            XFlush(display);
        }
    }
}
