using System.Collections.Generic;
using ProjectFluid;

namespace ProjectFluidEditor
{
    /// <summary>
    /// The game logger of the editor; every logged line is also queued for the editor's log box,
    /// which the editor form's timer drains.
    /// </summary>
    public class EditorLogger : ProjFluidLogger
    {
        public readonly List<string> LoggingBoxStack = new List<string>();

        public EditorLogger(string appDir, int detailness, bool stackLogging)
            : base(appDir, detailness, stackLogging)
        {
        }

        protected override void _LogText(string textToLog, int level)
        {
            base._LogText(textToLog, level);
            LoggingBoxStack.Add(textToLog);
        }
    }
}
