/*
 * Keeps log lines in memory, optionally echoing each one to the console. Every entry passes
 * through LogText, which drops it once EndLogging has set closed, and then through the virtual
 * _LogText, which subclasses can override. Information, warning, error and exception entries are
 * skipped when their level exceeds Detailedness. StackLogging adds a blank line and stack traces
 * to errors and exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QUARAREN
{
	public class Logger
	{
		private List<string> logging = null;

		/// <summary>
		/// Entries whose level is greater than this are dropped; with the default of 5, levels 0 to
		/// 5 are kept and level 6 is skipped.
		/// </summary>
		public int Detailedness;
		public bool StackLogging;
		private bool logToConsole;

		/// <summary>
		/// Only EndLogging sets this, and nothing resets it; ClearLogging empties the lines but
		/// does not reopen the logger.
		/// </summary>
		protected bool closed = false;

		public Logger(int detailedness = 5, bool stackLogging = false, bool logToConsole = false)
		{
			logging = new List<string>();

			this.logToConsole = logToConsole;
			this.Detailedness = detailedness;
			this.StackLogging = stackLogging;
		}

		public virtual void LogInfoHeader()
		{
			if (!closed)
			{
				LogText("Logging started at " + DateTime.Now.ToString(), 0);
				LogEmptyLine();
				LogText("OS Version: " + System.Environment.OSVersion.ToString(), 0);
				LogText("ProcessorCount: " + System.Environment.ProcessorCount.ToString(), 0);
				LogText("CLR Version: " + System.Environment.Version.ToString(), 0);
				LogText("WorkingSet: " + System.Environment.WorkingSet.ToString(), 0);
				LogText("CurrentDirectory: " + System.Environment.CurrentDirectory.ToString(), 0);
				LogEmptyLine();
			}
		}

		/// <summary>
		/// The level is passed on, but the base _LogText ignores it.
		/// </summary>
		protected void LogText(string textToLog, int level = 0)
		{
			if (!closed)
			{
				_LogText(textToLog, level);
			}
		}

		protected virtual void _LogText(string textToLog, int level)
		{
			logging.Add(textToLog);

			if (logToConsole)
			{
				Console.WriteLine(textToLog);
			}
		}

		public virtual void LogNewPart(string name)
		{
			if (closed)
			{
				return;
			}

			LogText("------------------------------------------------------", 0);
			LogText("---" + name + "---", 0);
			LogText("------------------------------------------------------", 0);
		}

		public virtual void LogStripLine()
		{
			if (closed)
			{
				return;
			}

			LogText("------------------------------------------------------", 0);
		}

		public virtual void LogEmptyLine()
		{
			if (closed)
			{
				return;
			}

			LogText("", 0);
		}

		public virtual void LogInformation(string information, int level = 0)
		{
			if (closed || level > Detailedness)
			{
				return;
			}

			LogText(DateTime.Now.ToString() + ": " + information, level);
		}

		public virtual void LogWarning(string sender, string warningLocation, string warning, int level = 0)
		{
			if (closed || level > Detailedness)
			{
				return;
			}

			string logText = DateTime.Now.ToString() + ": [Warning] <" + sender + "> at " + warningLocation + ": " + warning;
			LogText(logText, level);
		}

		/// <summary>
		/// The base versions of the ShowMessage methods only forward to the plain call.
		/// </summary>
		public virtual void LogWarningShowMessage(string sender, string warningLocation, string warning, int level = 0)
		{
			LogWarning(sender, warningLocation, warning, level);
		}

		public virtual void LogError(string sender, string errorLocation, string error, int level = 0)
		{
			if (closed || level > Detailedness)
			{
				return;
			}
			if(StackLogging)
			{
				LogEmptyLine();
			}
			LogText(DateTime.Now.ToString() + ": [ERROR] <" + sender + "> at " + errorLocation + ": " + error, level);
			if(StackLogging)
			{
				// This records the stack of the current call. Its level + 1 is not checked against
				// Detailedness, because LogText does no level filtering.
				LogText("StackTrace: \"" + Environment.StackTrace + "\"", level + 1);
			}
		}

		public virtual void LogErrorShowMessage(string sender, string errorLocation, string error, int level = 0)
		{
			LogError(sender, errorLocation, error, level);
		}

		public virtual void LogException(string sender, string exceptionLocation, Exception exception, int level = 0)
		{
			if (closed || level > Detailedness)
			{
				return;
			}

			if(StackLogging)
			{
				LogEmptyLine();
			}
			LogText(DateTime.Now.ToString() + ": [Exception] <" + sender + "> at " + exceptionLocation + ": \"" + exception.Message + "\"", level);
			LogInnerException(exception, level);
			if(StackLogging)
			{
				LogText("StackTrace: \"" + exception.StackTrace + "\"", level + 1);
			}
		}

		public virtual void LogExceptionShowMessage(string sender, string exceptionLocation, Exception exception, int level = 0)
		{
			LogException(sender, exceptionLocation, exception, level);
		}

		/// <summary>
		/// Walks the whole InnerException chain recursively, logging each message and, with
		/// StackLogging, its trace. The level stays the same at every depth: for A wrapping B
		/// wrapping C, both B and C are written at level + 1.
		/// </summary>
		private void LogInnerException(Exception parent, int exceptionLevel)
		{
			if (parent.InnerException != null)
			{
				LogText("<InnerException>", exceptionLevel + 1);
				LogText("\"" + parent.InnerException.Message + "\"", exceptionLevel + 1);
				if (StackLogging)
				{
					LogText("StackTrace: \"" + parent.InnerException.StackTrace + "\"", exceptionLevel + 1);
				}

				LogInnerException(parent.InnerException, exceptionLevel);
			}
		}

		public virtual void ClearLogging()
		{
			logging.Clear();

			if (logToConsole)
			{
				Console.Clear();
			}
		}

		/// <summary>
		/// The footer is also dropped by LogText if the logger is already closed. Console.Out is
		/// flushed even when console echo is off.
		/// </summary>
		public virtual void EndLogging()
		{
			LogText("Logging ended at " + DateTime.Now.ToString(), 0);
			LogText("", 0);
			LogText("", 0);
			LogText("", 0);
			Console.Out.Flush();
			closed = true;
		}

		public string[] Logging
		{
			get
			{
				return logging.ToArray();
			}
		}

		/// <summary>
		/// StreamWriter replaces any existing file. A failure is written into this log, where it is
		/// lost if logging has already ended.
		/// </summary>
		public void SaveLogging(string path)
		{
			try
			{
				using (TextWriter tw = new StreamWriter(path))
				{
					for (int i = 0; i < logging.Count; i++)
					{
						tw.WriteLine(logging[i]);
					}
				}
			}
			catch (Exception e)
			{
				LogException(ToString(), "SaveLogging", e, 0);
			}
		}
	}
}
