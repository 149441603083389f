/*
 * Static wrappers around MessageBox.Show that give every editor dialog the same title and pick the
 * icon for the kind of message. Warning and error boxes add a suffix to the title, and each
 * wrapper returns the DialogResult so callers such as the close confirmation can branch on the
 * answer.
 */
using System.Windows.Forms;

namespace ProjectFluidEditor
{
    public static class MessageboxHelper
    {
        #region Consts

        /// <summary>
        /// Title shared by all five wrappers; the warning and error boxes append " - Warning" or "
        /// - Error".
        /// </summary>
        private const string MESSAGE_TITLE = "Entropy Rising Editor";

        #endregion

        #region Methods

        //PLAIN BOX
        public static DialogResult ShowEditorMessage(string message,MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MessageBox.Show(message, MESSAGE_TITLE, buttons, MessageBoxIcon.None);
        }

        //INFO BOX
        public static DialogResult ShowEditorInfoMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MessageBox.Show(message, MESSAGE_TITLE, buttons, MessageBoxIcon.Asterisk);
        }

        //QUESTION BOX
        public static DialogResult ShowEditorQuestionMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.YesNo)
        {
            // Defaults to Yes and No buttons so the result can be compared with DialogResult.Yes.
            return MessageBox.Show(message, MESSAGE_TITLE, buttons, MessageBoxIcon.Question);
        }

        //WARNING BOX
        public static DialogResult ShowEditorWarnMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK) 
        {
            return MessageBox.Show(message, MESSAGE_TITLE+" - Warning", buttons, MessageBoxIcon.Exclamation);
        }

        //ERROR BOX
        public static DialogResult ShowEditorErrorMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            return MessageBox.Show(message, MESSAGE_TITLE + " - Error", buttons, MessageBoxIcon.Hand);
        }

        #endregion
    }
}
