using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    /// <summary>
    /// Keeps this frame's and last frame's keyboard state. UpdateState runs once a frame, before
    /// the screens update.
    /// </summary>
    public class KeyboardHelper
    {
        private static KeyboardState state;
        private static KeyboardState lastState;

        public static void UpdateState()
        {
            lastState = state;
            state = Keyboard.GetState();
        }

        public static KeyboardState State
        {
            get { return state; }
        }

        /// <summary>
        /// True while the key is down this frame and was up the last one. Asking does not use the
        /// hit up, so every caller in the frame sees it.
        /// </summary>
        public static bool KeyHit(Keys key)
        {
            return state.IsKeyDown(key) && lastState.IsKeyUp(key);
        }

        /// <summary>
        /// Adds the letter or digit of each key hit this frame to the text, a capital letter while
        /// Shift is held; Back removes the last character.
        /// </summary>
        public static void ReadString(ref string text)
        {
            bool shift = state.IsKeyDown(Keys.LeftShift) || state.IsKeyDown(Keys.RightShift);

            foreach (Keys key in state.GetPressedKeys())
            {
                if (!KeyHit(key))
                {
                    continue;
                }

                string name = key.ToString();
                if (key == Keys.Back)
                {
                    if (text.Length > 0)
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                }
                else if (name.Length == 1)
                {
                    text += shift ? name : name.ToLower();
                }
                else if (name.Length == 2 && name[0] == 'D' && char.IsDigit(name[1]))
                {
                    text += name[1];
                }
            }
        }
    }
}
