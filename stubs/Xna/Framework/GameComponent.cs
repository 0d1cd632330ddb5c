// Stand-in for the XNA Framework 1.0 API (see README): game components and their collection. Nothing is rasterised.
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GameComponent
    {
        private Game game;
        private bool enabled = true;

        public GameComponent(Game game)
        {
            this.game = game;
        }

        public Game Game
        {
            get { return game; }
        }

        public bool Enabled
        {
            get { return enabled; }
            // Setting this raises no event in this stub; XNA's GameComponent raises EnabledChanged
            // when the value changes.
            set { enabled = value; }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    /// <summary>
    /// The game host calls LoadGraphicsContent(true) after Initialize and UnloadGraphicsContent(true)
    /// when the run ends.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        private bool visible = true;
        private int drawOrder;

        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        public bool Visible
        {
            get { return visible; }
            // No VisibleChanged event is raised here, unlike XNA.
            set { visible = value; }
        }

        public int DrawOrder
        {
            get { return drawOrder; }
            // No DrawOrderChanged event is raised here, unlike XNA.
            set { drawOrder = value; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)Game.Services.GetService(typeof(IGraphicsDeviceService));
                if (service == null)
                {
                    return null;
                }
                return service.GraphicsDevice;
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void LoadGraphicsContent(bool loadAllContent)
        {
        }

        protected virtual void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        internal void CallLoadGraphicsContent(bool loadAllContent)
        {
            LoadGraphicsContent(loadAllContent);
        }

        internal void CallUnloadGraphicsContent(bool unloadAllContent)
        {
            UnloadGraphicsContent(unloadAllContent);
        }
    }

    public class GameComponentCollection : Collection<GameComponent>
    {
    }
}
