// Stand-in for the XNA Framework 1.0 API (see README): the device manager; its device only keeps state. Nothing is rasterised.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Registers itself with the game; the game's Run creates the device before Initialize.
    /// </summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        private Game game;
        private GraphicsDevice device;
        private int preferredBackBufferWidth = 800;
        private int preferredBackBufferHeight = 600;
        private bool synchronizeWithVerticalRetrace = true;
        private bool isFullScreen;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.GraphicsManager = this;
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return device; }
        }

        public int PreferredBackBufferWidth
        {
            get { return preferredBackBufferWidth; }
            set { preferredBackBufferWidth = value; }
        }

        public int PreferredBackBufferHeight
        {
            get { return preferredBackBufferHeight; }
            set { preferredBackBufferHeight = value; }
        }

        public bool SynchronizeWithVerticalRetrace
        {
            get { return synchronizeWithVerticalRetrace; }
            set { synchronizeWithVerticalRetrace = value; }
        }

        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set { isFullScreen = value; }
        }

        public void ToggleFullScreen()
        {
            isFullScreen = !isFullScreen;
        }

        /// <summary>
        /// Resizes the back buffer, presentation parameters and viewport to the preferred size.
        /// </summary>
        public void ApplyChanges()
        {
            if (device != null)
            {
                device.ResizeBackBuffer(preferredBackBufferWidth, preferredBackBufferHeight);
            }
        }

        internal void CreateDevice()
        {
            if (device == null)
            {
                device = new GraphicsDevice(preferredBackBufferWidth, preferredBackBufferHeight);
            }
        }

        public void Dispose()
        {
            if (device != null)
            {
                device.Dispose();
            }
        }
    }
}
