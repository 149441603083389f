/*
 * Extends the file logger with a count of logged errors and exceptions, a copy of every logged
 * line in an optional list box, and message boxes for the show-message variants. The error prompts
 * ask whether to continue. Answering No sets ApplicationManager.ErrorState and, when
 * directShutdown was set, calls Helper.KillApplication. EndLogging appends a summary with the
 * error count before handing over to the base class.
 */
using System;
using QUARAREN.GUI;
using System.Windows.Forms;

namespace QUARAREN
{
    public class GUILogger : FileLogger
    {
        #region Constructors

        /// <summary>
        /// The optional arguments default to level 5, no stack or console logging, no file and no
        /// list box; a box can be attached later through SetLoggingBox.
        /// </summary>
        public GUILogger(bool directShutdown, String applicationName, int detailedness = 5, bool stackLogging = false, bool logToConsole = false, String loggingFile = null, LoggingListbox loggingBox = null) : base(detailedness, stackLogging, logToConsole, loggingFile)
        {
            this.directShutdown = directShutdown;
            this.applicationName = applicationName;
            this.loggingBox = loggingBox;
        }

        #endregion

        public int Errors
        {
            get { return errors; }
        }

        public void SetLoggingBox(LoggingListbox box) 
        {
            this.loggingBox = box;
        }

        #region LogAndShowMessage-Methods
        public void LogWarningShowMessage(String sender, String messageLocation, String message)
        {
            // Warnings are logged at level 0 and shown with an OK button only, and they do not add
            // to Errors.
            LogWarning(sender, messageLocation, message, 0);
            MessageBox.Show(message, applicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public override void LogErrorShowMessage(String sender, String errorLocation, String error, int level = 0)
        {
            // The level argument is not passed on here; 0 is used instead.
            base.LogErrorShowMessage(sender, errorLocation, error, 0);
            if (MessageBox.Show(error + "\r\nContinue game?", applicationName + " - Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
            {
                // The error state is set whether or not the application is killed, so it is
                // recorded even when directShutdown is false.
                ApplicationManager.ErrorState = true;
                if (directShutdown)
                {
                    Helper.KillApplication();
                }
            }
        }

        public override void LogExceptionShowMessage(String sender, String exceptionLocation, Exception exception, int level = 0)
        {
            base.LogExceptionShowMessage(sender, exceptionLocation, exception, level);
            if (MessageBox.Show("Error: \r\n" + exception.Message + "\r\nContinue game?", applicationName + " - Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
            {
                ApplicationManager.ErrorState = true;
                if (directShutdown)
                {
                    Helper.KillApplication();
                }
            }
        }

        #endregion

        #region Log-Methods

        public override void LogError(String sender, String errorLocation, String error, int level = 0)
        {
            // Each call adds one to Errors, and the base call always receives level 0 whatever
            // level was given.
            errors++;
            base.LogError(sender, errorLocation, error, 0);
        }


        public override void LogException(String sender, String exceptionLocation, Exception exception, int level = 0)
        {
            errors++;
            base.LogException(sender, exceptionLocation, exception, 0);
        }

        public override void EndLogging()
        {
            // Any failure while finishing is reported in a message box instead of being thrown.
            try
            {
                // The inherited closed flag limits the summary lines to the case where logging is
                // still open.
                if (!closed)
                {
                    LogStripLine();
                    base.LogText(errors.ToString() + " Error(s) while Game-Execution", 0);
                    base.LogText("Logging ended, ready for Game-Shutdown", 0);
                    base.EndLogging();
                }
            }
            catch { MessageBox.Show("Unable to finish Logging", applicationName + " - Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }
        #endregion

        #region other methods

        protected override void _LogText(string textToLog, int level)
        {
            // Every line the base class writes passes through here, so the list box mirrors the
            // log once attached; lines logged before SetLoggingBox are not added.
            base._LogText(textToLog, level);
            if (loggingBox != null)
            {
                loggingBox.AddLine(textToLog);
            }
        }

        #endregion

        #region attributes

        private bool directShutdown;
        private int errors = 0;

        private String applicationName;
        private LoggingListbox loggingBox;
        #endregion
    }
}
