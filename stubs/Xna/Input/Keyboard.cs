// Stand-in for the XNA Framework 1.0 API (see README): keyboard state, set by the game host each frame. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public struct KeyboardState
    {
        private Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            pressed = keys == null ? null : (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key)
        {
            return pressed != null && Array.IndexOf(pressed, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            if (pressed == null)
            {
                return new Keys[0];
            }
            return (Keys[])pressed.Clone();
        }
    }

    public static class Keyboard
    {
        internal static KeyboardState Current;

        public static KeyboardState GetState()
        {
            return Current;
        }

        public static KeyboardState GetState(PlayerIndex playerIndex)
        {
            return Current;
        }
    }
}
