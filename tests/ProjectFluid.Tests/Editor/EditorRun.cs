using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProjectFluidEditor;

namespace ProjectFluid.Tests.Editor
{
    /// <summary>
    /// Starts the editor's own Program.Main from a folder with the game's content folders, with a
    /// fresh settings folder, and hands each window that comes up to the test.
    /// </summary>
    internal static class EditorRun
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "pf-editor-" + Guid.NewGuid().ToString("N"));

        static EditorRun()
        {
            foreach (string sub in new[] { "ProjectFluidContent", "ShaderContent", "config" })
                Directory.CreateDirectory(Path.Combine(Folder, sub));
            // The editor keeps its settings under the application data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            // Mono's file dialog opens in the desktop folder, which a fresh home folder lacks.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Folder);
        }

        /// <summary>
        /// Runs Main; answer gets every newly shown window, message boxes included. Returns the
        /// titles of the windows seen.
        /// </summary>
        public static List<string> Main(Action<Form> answer)
        {
            List<string> seen = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            Stopwatch clock = Stopwatch.StartNew();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only the topmost window is answered; the windows below wait while it is open.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (clock.Elapsed > TimeSpan.FromSeconds(90) && top != null)
                {
                    seen.Add("TIMEOUT");
                    top.Close();
                    return;
                }
                if (top == null || handled.Contains(top))
                    return;
                handled.Add(top);
                seen.Add(top.Text);
                top.BeginInvoke(answer, top);
            };
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Folder;
            timer.Start();
            try
            {
                typeof(EditorManager).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                timer.Dispose();
                Environment.CurrentDirectory = cwd;
            }
            return seen;
        }

        public static T Control<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        public static bool IsMessageBox(Form f, out string text)
        {
            FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            text = field == null ? null : (string)field.GetValue(f);
            return field != null;
        }
    }
}
