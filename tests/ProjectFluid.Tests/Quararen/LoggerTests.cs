/*
 * Checks both loggers by reading back the text files they write. Logger saves its collected lines
 * when asked, and FileLogger writes to the given path with .txt added.
 */
using System;
using System.IO;
using QUARAREN;
using Xunit;

namespace ProjectFluid.Tests.Quararen
{
    public class LoggerTests
    {
        [Fact]
        public void LoggerSavesItsLog()
        {
            using (var dir = new TempDir())
            {
                var logger = new Logger();
                logger.LogInformation("started");
                logger.LogError("Test", "Run()", "went wrong");
                // The test expects a message given detail 9 to be left out of the saved log, while
                // plain messages and errors stay in.
                logger.LogInformation("too detailed", 9);
                logger.SaveLogging(dir.Sub("log.txt"));
                string text = File.ReadAllText(dir.Sub("log.txt"));
                Assert.Contains("started", text);
                Assert.Contains("[ERROR] <Test> at Run(): went wrong", text);
                Assert.DoesNotContain("too detailed", text);
            }
        }

        [Fact]
        public void FileLoggerWritesLinesToItsFile()
        {
            using (var dir = new TempDir())
            {
                var logger = new FileLogger(5, false, false, dir.Sub("game"));
                logger.LogInformation("first line");
                logger.LogException("Test", "Run()", new InvalidOperationException("boom"));
                // The check below expects EndLogging to write a closing "Logging ended" line.
                logger.EndLogging();
                string text = File.ReadAllText(dir.Sub("game.txt"));
                Assert.Contains("first line", text);
                Assert.Contains("boom", text);
                Assert.Contains("Logging ended", text);
            }
        }
    }
}
