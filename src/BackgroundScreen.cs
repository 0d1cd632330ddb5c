/*
 * Draws a black background with a fixed-size logo near the centre and has no per-frame logic.
 * LoadGraphicsContent must create the sprite batch before Render can run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace JetOut
{
    /// <summary>
    /// This screen displays the background logo.
    /// </summary>
    public class BackgroundScreen : GameScreen 
    {
        private const float worldSize = 5000;
        private const float viewDistance = 5000;
        private const float worldHeight = 100f;

        private Camera camera = new Camera(new Vector3(-20, 80, 200), new Vector3(0, 0, 0));
        private Terrain terrain;
        private Water water;
        private Skybox skybox;
        private World world;
        private SpriteBatch logoBatch;
        private Texture2D logoTexture;
        private Texture2D reflectionMap;

        public BackgroundScreen()
            : base()
        {
        }

        public override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // The sprite batch and the logo texture are created only on a full load. The
                // texture comes from the shared content manager.
                logoBatch = new SpriteBatch(BaseGame.Device);
                logoTexture = BaseGame.Content.Load<Texture2D>(@"Content\Textures\jetoutlogo");
            }
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                // Only the sprite batch is disposed here. The logo texture was loaded through the
                // content manager and is left to it.
                logoBatch.Dispose();
            }
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Render(GameTime gameTime)
        {
      
            BaseGame.Device.RenderState.DepthBufferEnable = true;
            BaseGame.Device.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.Black, 1, 0);
           
            Viewport viewport = BaseGame.Device.Viewport;

            logoBatch.Begin();
            int xo = viewport.Width / 2;
            int yo = viewport.Height / 2;
            Rectangle destination = new Rectangle();
            // The 1024×256 logo is centred horizontally, and its centre sits 100 pixels above the
            // viewport's centre. On a 1280×720 viewport its top-left corner lands at (128, 132).
            destination.X = xo - 512;
            destination.Y = yo - 128 - 100;
            destination.Width = 1024;
            destination.Height = 256;
            logoBatch.Draw(logoTexture, destination, Color.White);
            logoBatch.End();
        }
    }
}
