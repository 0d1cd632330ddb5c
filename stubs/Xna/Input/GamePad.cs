// Stand-in for the XNA Framework 1.0 API (see README): game pads, which are never connected. Nothing is rasterised.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// The default value is a valid, idle, unconnected pad.
    /// </summary>
    public struct GamePadState
    {
        private bool isConnected;
        private GamePadThumbSticks thumbSticks;
        private GamePadTriggers triggers;
        private GamePadButtons buttons;
        private GamePadDPad dPad;

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return thumbSticks; }
        }

        public GamePadTriggers Triggers
        {
            get { return triggers; }
        }

        public GamePadButtons Buttons
        {
            get { return buttons; }
        }

        public GamePadDPad DPad
        {
            get { return dPad; }
        }
    }

    public struct GamePadThumbSticks
    {
        private Vector2 left;
        private Vector2 right;

        public Vector2 Left
        {
            get { return left; }
        }

        public Vector2 Right
        {
            get { return right; }
        }
    }

    public struct GamePadTriggers
    {
        private float left;
        private float right;

        public float Left
        {
            get { return left; }
        }

        public float Right
        {
            get { return right; }
        }
    }

    public struct GamePadButtons
    {
        private ButtonState a;
        private ButtonState b;
        private ButtonState x;
        private ButtonState y;
        private ButtonState back;
        private ButtonState start;

        public ButtonState A
        {
            get { return a; }
        }

        public ButtonState B
        {
            get { return b; }
        }

        public ButtonState X
        {
            get { return x; }
        }

        public ButtonState Y
        {
            get { return y; }
        }

        public ButtonState Back
        {
            get { return back; }
        }

        public ButtonState Start
        {
            get { return start; }
        }
    }

    public struct GamePadDPad
    {
        private ButtonState up;
        private ButtonState down;
        private ButtonState left;
        private ButtonState right;

        public ButtonState Up
        {
            get { return up; }
        }

        public ButtonState Down
        {
            get { return down; }
        }

        public ButtonState Left
        {
            get { return left; }
        }

        public ButtonState Right
        {
            get { return right; }
        }
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }
    }
}
