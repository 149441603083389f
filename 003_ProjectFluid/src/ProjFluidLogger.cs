/*
 * Extends the shared Logger so that every logged line also goes to the console and, when a writer
 * exists, to a text file or a caller-supplied stream. One constructor rotates the previous log
 * file to a backup before truncating it. The other wraps a given stream and may leave the writer
 * null. LogInfoHeader adds OS bitness plus CPU, memory and video details read through WMI queries.
 * Writes and the final flush-and-close share one lock, and EndLogging must run last so buffered
 * text reaches the file.
 */
#region Using Statements

#region Using F
using System;
using System.IO;

using QUARAREN;

using Microsoft.Xna.Framework;
using System.Management;
#endregion

#endregion

namespace ProjectFluid
{
    public class ProjFluidLogger : Logger
    {
        /// <summary>
        /// Stays null when the stream constructor receives null, in which case output only goes to
        /// the base logger and the console.
        /// </summary>
        TextWriter writer;

        // very simple locking. since all logging should happen
        // in the main thread, this should never even be needed
        // though
        object mutex = new object();

        public ProjFluidLogger(string appDir, int detailness, bool stackLogging)
            : base(detailness, stackLogging, false) // always disable the stack for the F Logger
        {
            // An empty appDir puts the file in the working directory; appDir "C:\Game" gives
            // "C:\Game\Logging.txt".
            string fileName = appDir != "" ? appDir + "\\Logging.txt" : "Logging.txt";

            if (File.Exists(fileName))
            {
                // The previous run's log is kept as "Logging.txt.old.txt", overwriting any older
                // backup, before FileMode.Create truncates the current file.
                File.Copy(fileName, fileName + ".old.txt", true);
            }
            // StreamWriter buffers text by default, so lines reach the file as its buffer fills or
            // when EndLogging flushes it.
            writer = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write));
        }

        public ProjFluidLogger(Stream loggingStream, int detailness, bool stackLogging)
            : base(detailness, stackLogging, false) // always disable the stack for the F Logger
        {
            if (loggingStream != null)
            {
                writer = new StreamWriter(loggingStream);
            }
        }

        public override void LogInfoHeader()
        {
            base.LogInfoHeader();

            // Any failure in the WMI queries, including on platforms without WMI, is logged as an
            // exception, and the header still ends with the empty line.
            try
            {
                LogText("Is64BitOperatingSystem: " + (Environment.Is64BitOperatingSystem ? "Yes" : "No"));
                LogText("Is64BitProcess: " + (Environment.Is64BitProcess ? "Yes" : "No"));

                // Each returned processor object logs its own lines, so a machine with several
                // sockets yields several CPU entries.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    foreach (PropertyData pd in queryObj.Properties)
                    {
                        if (pd.Name == "Name")
                            LogText("CPU-Name: " + pd.Value);
                        else if (pd.Name == "NumberOfCores")
                            LogText("CPU-NumberOfCores: " + pd.Value);
                        else if (pd.Name == "NumberOfLogicalProcessors")
                            LogText("CPU-NumberOfLogicalProcessors: " + pd.Value);
                    }
                };

                // One set of memory lines is written per installed memory module that WMI reports.
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    foreach (PropertyData pd in queryObj.Properties)
                    {
                        if (pd.Name == "Manufacturer")
                            LogText("Mem-Manufacturer: " + pd.Value);
                        if (pd.Name == "Model")
                            LogText("Mem-Model: " + pd.Value);
                        if (pd.Name == "Name")
                            LogText("Mem-Name: " + pd.Value);
                        else if (pd.Name == "Capacity")
                            LogText("Mem-Capacity: " + pd.Value);
                        else if (pd.Name == "Speed")
                            LogText("Mem-Speed: " + pd.Value);
                    }
                }

                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    foreach (PropertyData pd in queryObj.Properties)
                    {
                        if (pd.Name == "Name")
                            LogText("Video-Name: " + pd.Value);
                        else if (pd.Name == "VideoProcessor")
                            LogText("Video-VideoProcessor: " + pd.Value);
                        else if (pd.Name == "VideoModeDescription")
                            LogText("Video-VideoModeDescription: " + pd.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging the failure here keeps a missing hardware detail from aborting startup
                // logging.
                this.LogException(this.ToString(), "Log System Infos", ex);
            }

            LogEmptyLine();
        }

        protected override void _LogText(string textToLog, int level)
        {
            // The base logger, console and file each receive the line inside one lock, so
            // concurrent lines do not interleave in the file.
            lock (mutex)
            {
                base._LogText(textToLog, level);

                Console.WriteLine(textToLog);
                if (writer != null)
                {
                    writer.WriteLine(textToLog);
                }
            }
        }

        public override void EndLogging()
        {
            lock (mutex)
            {
                base.EndLogging();
                if (writer != null)
                {
                    // Flushing before Close writes any text still held in the buffer to the file.
                    writer.Flush();
                    writer.Close();
                }
            }
        }
    }
}
