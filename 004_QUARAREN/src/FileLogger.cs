/*
 * Mirrors each logged line into the file named by loggingFile plus ".txt", alongside whatever the
 * base logger does. Opening the file keeps one earlier run as "_old.txt". Clearing closes the file
 * and opens it again. Ending closes it for good. A null name means no file is ever written.
 */
using System.IO;

namespace QUARAREN
{
    public class FileLogger : Logger
    {
        private string loggingFile;
        private TextWriter logWriter;

        public FileLogger(int detailedness = 5, bool stackLogging = false, bool logToConsole = false, string loggingFile = null)
            : base(detailedness, stackLogging, logToConsole)
        {
            this.loggingFile = loggingFile;
            StartLogFile();
        }

        private void StartLogFile()
        {
            if (loggingFile != null)
            {
                // The existing log is copied over any earlier "_old.txt" first, because
                // FileMode.Create below truncates the live file.
                if (File.Exists(loggingFile + ".txt"))
                {
                    File.Copy(loggingFile + ".txt", loggingFile + "_old.txt", true);
                }
                logWriter = new StreamWriter(new FileStream(loggingFile + ".txt", FileMode.Create, FileAccess.Write));
            }
            else
            {
                logWriter = null;
            }
        }

        protected override void _LogText(string textToLog, int level)
        {
            base._LogText(textToLog, level);

            if (logWriter != null)
            {
                logWriter.WriteLine(textToLog);
                // Flushing per line means written text reaches the file even if EndLogging is
                // never called.
                logWriter.Flush();
            }
        }

        public override void ClearLogging()
        {
            if (logWriter != null)
            {
                logWriter.Close();
                // Reopening moves the just-closed log into "_old.txt" and starts an empty file.
                StartLogFile();
            }
        }

        public override void EndLogging()
        {
            base.EndLogging();
            if (logWriter != null)
            {
                logWriter.Close();
                logWriter.Dispose();
                // Null makes later _LogText calls and a repeated EndLogging skip file output.
                logWriter = null;
            }
        }
    }
}
