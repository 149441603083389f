/*
 * Starts the editor: enables visual styles, creates the editor form and an output window bound to
 * it, and passes both to HostingGame, whose Run drives the application from then on.
 */
using System;
using System.Windows.Forms;
using QUARAREN;
using ProjectFluid;
using ProjectFluidEditor.GUI;

namespace ProjectFluidEditor
{
    static class Program
    {
        /// <summary>
        /// The Main entry point of the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();


                EditorForm windowsEditor = new EditorForm();
                OutputForm outputForm = new OutputForm(windowsEditor);
                outputForm.Show();

                HostingGame gameHoster = new HostingGame(outputForm,windowsEditor);
                gameHoster.Run();
            }
            catch (Exception e)
            {
                // When the editor logger exists, the exception is logged, logging is ended, an
                // error box is shown and the exception is rethrown. Otherwise it is not rethrown
                // and Main returns.
                if (EditorManager.GetLogger() != null)
                {
                    EditorManager.GetLogger().LogException("Program", "Main()", e, 0);
                    EditorManager.GetLogger().EndLogging();
                    MessageboxHelper.ShowEditorErrorMessage("Fatal Exception in Entropy Rising Editor: " + e.Message, MessageBoxButtons.OK);
                    throw;
                }
            }
        }
    }
}
