using System;
using System.Windows.Forms;

namespace ProjectFluid
{
    /// <summary>
    /// Loads mouse cursors from .cur files.
    /// </summary>
    public static class CursorUtils
    {
        /// <summary>
        /// A file that is missing or can't be read gives the default arrow, so the menu still
        /// opens.
        /// </summary>
        public static Cursor LoadCustomCursor(string path)
        {
            try
            {
                return new Cursor(path);
            }
            catch (Exception e)
            {
                GameManager.Logger.LogException("CursorUtils", "LoadCustomCursor " + path, e);
                return Cursors.Default;
            }
        }
    }
}
