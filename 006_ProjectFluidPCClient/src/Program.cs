/*
 * Starts the client. It builds the stream provider on the current directory and a logger in the
 * per-user data folder, then shows the options dialog seeded from the saved config. The confirmed
 * options are saved, and then the game is constructed and run. Any exception ends in message
 * boxes, and the log is flushed only when a game and its logger exist.
 */
using System;
using System.Windows.Forms;

namespace ProjectFluid_PCClient
{
    /// <summary>
    /// The program-entry point.
    /// </summary>
    static class Program
    {
        #region methods

        /// <summary>
        /// Starts the application.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", Justification = "Result not needed")]        
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            FluidGame game = null;

            //application exceptions caught in fluid-form
            //game exceptions caught in Update or Draw
            //if constructor fails no exception handler available!

            try
            {
                //initialize logger for all instances
                var fsProvider = new FileStreamProvider(Environment.CurrentDirectory);
                var logger = new ProjectFluid.ProjFluidLogger(fsProvider.GetAppdataDir(), 5, true);
        
                //run the game
                var form = new OptionsDialog(FluidGame.LoadUserConfig(fsProvider.GetUserConfigLoadStream(), logger));

                form.StartPosition = FormStartPosition.CenterScreen;
                
                // Cancel returns from Main, so no config is written and no game window opens.
                if(form.ShowDialog() == DialogResult.Cancel)
                {
                    return;
                }

                //save new kofig
                FluidGame.SaveUserConfig(fsProvider.GetUserConfigSaveStream(), logger, form.Options);

                // Full HD is requested only when the first argument is exactly -fullhd. SetGame
                // follows at once so the provider can forward saves.
                game = new FluidGame(fsProvider, logger, args.Length > 0 && args[0] == "-fullhd", form.Options);
                fsProvider.SetGame(game);                

                game.Run();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fatal error at game execution: " + ex.Message, "Entropy - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);

                try
                {
                    // game is still null when the failure came before the FluidGame constructor
                    // returned, for example in the dialog or config stages, so nothing is logged
                    // in that case.
                    if (game == null || game.Logger == null)
                    {
                        MessageBox.Show("Game crashed at intialization - please contact Developer-Team", "Entropy - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        game.Logger.LogException("Program", "Main", ex);
                        game.Logger.EndLogging();

                        MessageBox.Show("Logging saved - please contact Developer-Team", "Entropy - Crash", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Unable to save logging: " + exc.Message, "Entropy - Crash", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        #endregion
    }
}
