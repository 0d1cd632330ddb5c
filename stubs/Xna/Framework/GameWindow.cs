// Stand-in for the XNA Framework 1.0 API (see README): the game window, which is never shown. Nothing is rasterised.
namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        private string title = "";

        internal GameWindow()
        {
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
    }
}
