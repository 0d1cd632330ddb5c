using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    /// <summary>
    /// Keeps this frame's and last frame's mouse state, so a button press is seen on the frame the
    /// button goes down.
    /// </summary>
    public class MouseHelper
    {
        private static MouseState state;
        private static MouseState lastState;

        public static void UpdateState()
        {
            lastState = state;
            state = Mouse.GetState();
        }

        public static int GetMouseX()
        {
            return state.X;
        }

        public static int GetMouseY()
        {
            return state.Y;
        }

        public static bool LeftMousePressed()
        {
            return state.LeftButton == ButtonState.Pressed && lastState.LeftButton != ButtonState.Pressed;
        }

        public static bool RightMousePressed()
        {
            return state.RightButton == ButtonState.Pressed && lastState.RightButton != ButtonState.Pressed;
        }
    }
}
