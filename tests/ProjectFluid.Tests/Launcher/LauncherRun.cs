using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Steamworks;

namespace ProjectFluid.Tests.Launcher
{
    /// <summary>
    /// Starts the launcher's own Program.Main from a game folder and answers each window that comes
    /// up, in order; windows past the given answers are closed.
    /// </summary>
    internal static class LauncherRun
    {
        private static readonly Type program = typeof(ProjectFluid_PCClient.Launcher).Assembly.GetType("ProjectFluid_PCClient.Program");

        /// <summary>
        /// The folder the launcher starts from: a copy of the shipped data that lies beside the program.
        /// </summary>
        public static readonly string GameFolder = Path.Combine(Path.GetTempPath(), "pf-launcher-" + Guid.NewGuid().ToString("N"));

        static LauncherRun()
        {
            string shipped = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(GameFolder);
            foreach (string name in new[] { "GameConstants.bin", "Materials.bin", "LevelPacks", "LevelsSpecial", "ProjectFluidContent", "ShaderContent" })
                Copy(Path.Combine(shipped, name), Path.Combine(GameFolder, name));
            // Program takes its game folder from the working folder once, at type start.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = GameFolder;
            RuntimeHelpers.RunClassConstructor(program.TypeHandle);
            Environment.CurrentDirectory = cwd;
        }

        public static void Copy(string from, string to)
        {
            if (File.Exists(from))
            {
                File.Copy(from, to, true);
                return;
            }
            Directory.CreateDirectory(to);
            foreach (string entry in Directory.GetFileSystemEntries(from))
                Copy(entry, Path.Combine(to, Path.GetFileName(entry)));
        }

        public static string DataDir
        {
            get { return ((string)program.GetField("GameDataDir").GetValue(null)).Replace('\\', '/'); }
        }

        public static object Call(string method, params object[] args)
        {
            return program.GetMethod(method).Invoke(null, args);
        }

        public static T Get<T>(string property)
        {
            return (T)program.GetProperty(property).GetValue(null);
        }

        /// <summary>
        /// A first start: no data folder and no workshop items.
        /// </summary>
        public static void Fresh()
        {
            if (Directory.Exists(DataDir))
                Directory.Delete(DataDir, true);
            SteamUGC.StandInWorkshopFolder = Path.Combine(GameFolder, "workshop");
            if (Directory.Exists(SteamUGC.StandInWorkshopFolder))
                Directory.Delete(SteamUGC.StandInWorkshopFolder, true);
        }

        /// <summary>
        /// Runs Main with the store stand-in owned or not; returns the titles of the windows seen.
        /// </summary>
        public static List<string> Main(bool owned, params Action<Form>[] answers)
        {
            SteamAPI.StandInAppOwned = owned;
            // Like a new process: no loaded profiles and no game yet.
            foreach (string map in new[] { "profileNames", "profileIDs" })
                ((System.Collections.IDictionary)program.GetField(map, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            program.GetProperty("game").SetValue(null, null);
            List<string> seen = new List<string>();
            int next = 0;
            Form last = null, before = null;
            Stopwatch clock = Stopwatch.StartNew();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (clock.Elapsed > TimeSpan.FromSeconds(60) && top != null)
                {
                    seen.Add("TIMEOUT");
                    top.Close();
                    return;
                }
                // A window is answered once, after it has stayed on top for a whole tick.
                bool settled = top == before;
                before = top;
                if (top == null || top == last || !settled)
                    return;
                last = top;
                seen.Add(top.Text);
                Action<Form> answer = next < answers.Length ? answers[next++] : (f => f.Close());
                top.BeginInvoke(answer, top);
            };
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = GameFolder;
            timer.Start();
            try
            {
                program.GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                timer.Dispose();
                // The end of the process would close the log file; a finished game has closed it already.
                try { Get<QUARAREN.Logger>("Logger")?.EndLogging(); } catch (ObjectDisposedException) { }
                Environment.CurrentDirectory = cwd;
            }
            if (seen.Contains("TIMEOUT"))
                throw new TimeoutException("Windows seen: " + string.Join(" | ", seen));
            return seen;
        }

        public static T Control<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        public static void Click(Form f, string button)
        {
            Control<Button>(f, button).PerformClick();
        }

        public static Action<Form> EnterName(string name)
        {
            return f => { Control<TextBox>(f, "tbName").Text = name; Click(f, "buttonOk"); };
        }

        public static Action<Form> Press(string button)
        {
            return f => Click(f, button);
        }

        public static Action<Form> Answer(DialogResult result)
        {
            return f => f.DialogResult = result;
        }
    }
}
