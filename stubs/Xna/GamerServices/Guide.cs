// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.GamerServices Guide, Gamer, SignedInGamer, SignedInGamerCollection, MessageBoxIcon); own code, written from the callers in this repository.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The console guide does not exist on this platform: it is never visible and shows nothing.
    /// </summary>
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return null;
        }
    }

    public enum MessageBoxIcon
    {
        Error
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }
    }

    /// <summary>
    /// No gamer is ever signed in.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }
}
