// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Input.KeyboardState); own code, written from the callers in this repository.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The keys held down when the state was taken.
    /// </summary>
    public struct KeyboardState
    {
        private readonly Keys[] pressedKeys;

        internal KeyboardState(Keys[] pressedKeys)
        {
            this.pressedKeys = pressedKeys;
        }

        public bool IsKeyDown(Keys key)
        {
            return pressedKeys != null && Array.IndexOf(pressedKeys, key) >= 0;
        }

        public Keys[] GetPressedKeys()
        {
            return pressedKeys == null ? new Keys[0] : (Keys[])pressedKeys.Clone();
        }
    }
}
