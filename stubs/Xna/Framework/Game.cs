// Stand-in for the XNA Framework 1.0 API (see README): the game host, driven by lines of standard input. Nothing is rasterised.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Run creates the device, calls Initialize, then runs one frame of 1/60 s per input line
    /// (see FrameScript for the line format) until the input ends or Exit is called.
    /// </summary>
    public class Game : IDisposable
    {
        private static readonly TimeSpan FrameTime = TimeSpan.FromTicks(166667);

        private GameServiceContainer services = new GameServiceContainer();
        private GameComponentCollection components = new GameComponentCollection();
        private GameWindow window = new GameWindow();
        /// <summary>
        /// Has no effect on timing in this stub: every frame advances by the same 1/60 s. In XNA,
        /// setting this to false steps by the measured time.
        /// </summary>
        private bool isFixedTimeStep = true;
        private bool exitRequested;
        private TimeSpan totalTime = TimeSpan.Zero;

        internal GraphicsDeviceManager GraphicsManager;

        public Game()
        {
        }

        public GameServiceContainer Services
        {
            get { return services; }
        }

        public GameComponentCollection Components
        {
            get { return components; }
        }

        public GameWindow Window
        {
            get { return window; }
        }

        public bool IsFixedTimeStep
        {
            get { return isFixedTimeStep; }
            set { isFixedTimeStep = value; }
        }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in components.ToList())
            {
                component.Initialize();
            }
            LoadGraphicsContent(true);
            foreach (GameComponent component in components.ToList())
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                {
                    drawable.CallLoadGraphicsContent(true);
                }
            }
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in components.ToList())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            List<DrawableGameComponent> drawables = components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToList();
            foreach (DrawableGameComponent drawable in drawables)
            {
                if (drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
        }

        public void Exit()
        {
            exitRequested = true;
        }

        /// <summary>
        /// Runs from standard input instead of a window and clock. Each line is either one or more
        /// frames or a "show", and no real time passes between frames.
        /// </summary>
        public void Run()
        {
            Keyboard.Current = new KeyboardState();
            Mouse.Current = new MouseState();
            if (GraphicsManager != null)
            {
                GraphicsManager.CreateDevice();
            }
            Initialize();

            string line;
            while (!exitRequested && (line = Console.In.ReadLine()) != null)
            {
                FrameScript frame = FrameScript.Parse(line);
                if (frame.IsShow)
                {
                    Show();
                    continue;
                }
                for (int i = 0; i < frame.Repeat && !exitRequested; i++)
                {
                    RunFrame(frame);
                }
            }

            UnloadGraphicsContent(true);
            foreach (GameComponent component in components.ToList())
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null)
                {
                    drawable.CallUnloadGraphicsContent(true);
                }
            }
        }

        private void RunFrame(FrameScript frame)
        {
            Keyboard.Current = new KeyboardState(frame.HeldKeys.ToArray());
            Mouse.Current = frame.ApplyTo(Mouse.Current);
            GraphicsDevice device = CurrentDevice;
            if (device != null)
            {
                device.ResetFrameStatistics();
            }

            totalTime = totalTime + FrameTime;
            // Real time and game time are the same here. FrameTime is 166667 ticks, which is
            // 16.6667 ms, so after 60 frames TotalGameTime is 10,000,020 ticks, just over one
            // second.
            GameTime gameTime = new GameTime(totalTime, FrameTime, totalTime, FrameTime);
            Update(gameTime);
            Draw(gameTime);
        }

        private void Show()
        {
            GraphicsDevice device = CurrentDevice;
            int points = 0;
            int lines = 0;
            int triangles = 0;
            if (device != null)
            {
                foreach (string text in device.DrawnTexts.Distinct())
                {
                    Console.Out.WriteLine(text);
                }
                points = device.PointsDrawn;
                lines = device.LinesDrawn;
                triangles = device.TrianglesDrawn;
            }
            Console.Out.WriteLine("drawn: " + points + " points, " + lines + " lines, " + triangles + " triangles");
            Console.Out.Flush();
        }

        private GraphicsDevice CurrentDevice
        {
            get
            {
                if (GraphicsManager == null)
                {
                    return null;
                }
                return GraphicsManager.GraphicsDevice;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && GraphicsManager != null)
            {
                GraphicsManager.Dispose();
            }
        }
    }
}
