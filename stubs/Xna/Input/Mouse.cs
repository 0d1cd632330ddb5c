// Stand-in for the XNA Framework 1.0 API (see README): mouse state, set by the game host each frame. Nothing is rasterised.
namespace Microsoft.Xna.Framework.Input
{
    public struct MouseState
    {
        private int x;
        private int y;
        private ButtonState leftButton;
        private ButtonState rightButton;

        internal MouseState(int x, int y, ButtonState leftButton, ButtonState rightButton)
        {
            this.x = x;
            this.y = y;
            this.leftButton = leftButton;
            this.rightButton = rightButton;
        }

        public int X
        {
            get { return x; }
        }

        public int Y
        {
            get { return y; }
        }

        public ButtonState LeftButton
        {
            get { return leftButton; }
        }

        public ButtonState RightButton
        {
            get { return rightButton; }
        }

        public ButtonState MiddleButton
        {
            get { return ButtonState.Released; }
        }

        public int ScrollWheelValue
        {
            get { return 0; }
        }
    }

    public static class Mouse
    {
        internal static MouseState Current;

        public static MouseState GetState()
        {
            return Current;
        }
    }
}
