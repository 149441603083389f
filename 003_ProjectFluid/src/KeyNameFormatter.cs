/*
 * Turns XNA key values into short display names. A fixed table maps some keys to abbreviations,
 * and any other key falls back to the name of its enum value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace ProjectFluid
{
    /// <summary>
    /// Has no instance state; all of its behavior is the static Format method and the shared
    /// substitution table it reads.
    /// </summary>
    public class KeyNameFormatter
    {
        /// <summary>
        /// Display names for keys whose enum names are long. Left-hand modifiers get the bare name
        /// (LeftShift becomes "Shift", LeftControl becomes "Ctrl"), while right-hand ones keep an R
        /// prefix. Letters, digits, function keys and other keys not listed here are shown under
        /// their enum names.
        /// </summary>
        private static Dictionary<Keys, string> KeyNameSubstitutions = new Dictionary<Keys, string>
        {
            {Keys.Escape, "Esc"},
            {Keys.PageDown, "PgDown"},
            {Keys.PageUp, "PgUp"},
            {Keys.PrintScreen, "PrintScr"},
            {Keys.Insert, "Ins"},
            {Keys.Delete, "Del"},
            {Keys.LeftWindows, "LWin"},
            {Keys.RightWindows, "RWin"},
            {Keys.NumPad0, "Num0"},
            {Keys.NumPad1, "Num1"},
            {Keys.NumPad2, "Num2"},
            {Keys.NumPad3, "Num3"},
            {Keys.NumPad4, "Num4"},
            {Keys.NumPad5, "Num5"},
            {Keys.NumPad6, "Num6"},
            {Keys.NumPad7, "Num7"},
            {Keys.NumPad8, "Num8"},
            {Keys.NumPad9, "Num9"},
            {Keys.Multiply, "Mul"},
            {Keys.Separator, "Sep"},
            {Keys.Subtract, "Sub"},
            {Keys.Decimal, "Dec"},
            {Keys.Divide, "Div"},
            {Keys.NumLock, "NumLck"},
            {Keys.LeftShift, "Shift"},
            {Keys.RightShift, "RShift"},
            {Keys.LeftControl, "Ctrl"},
            {Keys.RightControl, "RCtrl"},
            {Keys.LeftAlt, "Alt"},
            {Keys.RightAlt, "RAlt"},
            {Keys.BrowserBack, "WebBack"},
            {Keys.BrowserForward, "WebForward"},
            {Keys.BrowserRefresh, "WebRefresh"},
            {Keys.BrowserStop, "WebStop"},
            {Keys.BrowserSearch, "WebSearch"},
            {Keys.BrowserFavorites, "WebFav"},
            {Keys.BrowserHome, "WebHome"},
            {Keys.VolumeMute, "Mute"},
            {Keys.VolumeDown, "VolDown"},
            {Keys.VolumeUp, "VolUp"},
            {Keys.MediaNextTrack, "MediaNext"},
            {Keys.MediaPreviousTrack, "MediaPrev"},
            {Keys.MediaStop, "MediaStop"},
            {Keys.MediaPlayPause, "MediaPause"},
            {Keys.LaunchMail, "Mail"},
            {Keys.SelectMedia, "Media"},
            {Keys.LaunchApplication1, "App1"},
            {Keys.LaunchApplication2, "App2"},
            {Keys.OemSemicolon, "Semicolon"},
            {Keys.OemPlus, "Plus"},
            {Keys.OemComma, "Comma"},
            {Keys.OemMinus, "Minus"},
            {Keys.OemPeriod, "Period"},
            {Keys.OemQuestion, "Question"},
            {Keys.OemTilde, "Tilde"},
            {Keys.ChatPadGreen, "ChatGreen"},
            {Keys.ChatPadOrange, "ChatOrange"},
            {Keys.OemOpenBrackets, "LBracket"},
            {Keys.OemPipe, "Unix"},
            {Keys.OemCloseBrackets, "RBracket"},
            {Keys.OemQuotes, "Quote"},
            {Keys.OemBackslash, "Backslash"},
            {Keys.ProcessKey, "Process"},
            {Keys.OemCopy, "Copy"},
            {Keys.OemAuto, "Auto"},
            {Keys.Attn, "Attn"},
            {Keys.OemClear, "Clear"}
        };

        /// <summary>
        /// Returns the table entry when the key has one: Keys.Escape gives "Esc" and Keys.NumPad7
        /// gives "Num7". Otherwise it returns the enum's ToString, so Keys.A gives "A" and Keys.F5
        /// gives "F5".
        /// </summary>
        public static string Format(Keys key)
        {
            // In the shown code the table is only filled by its initializer, so once ContainsKey
            // succeeds the indexer below cannot throw.
            if (KeyNameSubstitutions.ContainsKey(key))
            {
                return KeyNameSubstitutions[key];
            }
            return key.ToString();
        }
    }
}
