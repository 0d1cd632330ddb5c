/*
 * Sets up the shared graphics device manager, content manager, optional bloom component and sound,
 * and exposes them through static members so other classes can reach them without an instance. It
 * also exposes two 256-square render targets the same way. The constructor reads GameSettings and
 * may add bloom. Initialize applies the display settings and builds the line renderer and render
 * targets, then calls base.Initialize, which in XNA triggers LoadGraphicsContent(true) to load
 * fonts, the sprite batch and BoundingModel resources. Each frame, Update advances the audio
 * engine, and Draw calls the RenderFrame hook before base.Draw draws components such as bloom.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    /// <summary>
    /// Base class of the game: sets up the graphics device, content, bloom, sound and render targets.
    /// </summary>
    public class BaseGame : Microsoft.Xna.Framework.Game
    {
        /*************************************************************************/
        // FIELDS

        // Provides access to basic graphics device functionality.
        protected static GraphicsDeviceManager graphics;

        // Provides access to font and effect content.
        protected static ContentManager content;

        // Render target used by the reflection shader
        private const int ReflectionRenderTargetSize = 256;

        /// <summary>
        /// Stays null until Initialize creates it, which happens before base.Initialize loads
        /// graphics content and calls its Load.
        /// </summary>
        static LineRenderer lineRenderer = null;

        private static List<IGraphicsContent> graphicsContent = new List<IGraphicsContent>();

        /// <summary>
        /// Filled in Initialize, with the reflection target at index 0 and the half-scene target at
        /// index 1.
        /// </summary>
        private static List<RenderTarget2D> renderTargets = new List<RenderTarget2D>();

        /// <summary>
        /// Set in the constructor so the static Exit can reach the running game instance.
        /// </summary>
        private static Game self = null;

        /// <summary>
        /// Shared by the whole game and created only when LoadGraphicsContent gets loadAllContent
        /// true, so all three are null before the first full load.
        /// </summary>
        protected static SpriteBatch foregroundBatch;
        protected static SpriteFont arialFont;
        protected static SpriteFont boldFont;

        #region manual framerate gathering

        private FrameStats frameStats = new FrameStats();

        /// <summary>
        /// Averages the frame rate over blocks of 60 rendered frames using total game time.
        /// Example: if 60 frames take 1.2 seconds, fps becomes 60 / 1.2 = 50.
        /// </summary>
        private class FrameStats
        {
            /// <summary>
            /// -1 marks that no starting time has been taken yet. Reset only records one in that
            /// state, so repeated Reset calls do not restart the measurement.
            /// </summary>
            public int framesRendered = -1;
            public float fps = 0;
            public TimeSpan lastTime;

            public void Reset( GameTime gameTime )
            {
                if( framesRendered == -1 )
                {
                    lastTime = gameTime.TotalGameTime;
                    framesRendered = 0;
                }
            }

            public void FrameRendered( GameTime gameTime )
            {
                ++framesRendered;
                if( framesRendered >= 60 ) // update framerate at 1 second intervals
                {
                    framesRendered = 0;
                    TimeSpan currentTime = gameTime.TotalGameTime;
                    TimeSpan diff = currentTime - lastTime;
                    lastTime = currentTime;
                    fps = 60 / (float)diff.TotalSeconds;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only created when bloom is enabled in the settings and stays null otherwise.
        /// </summary>
        BloomPostprocess.BloomComponent bloom;

        Sound sound;


        /*************************************************************************/
        // PROPERTIES

        /// <summary>
        /// Gets the list of render targets.
        /// </summary>
        public static List<RenderTarget2D> RenderTargets
        {
            get { return renderTargets; }
        }

        /// <summary>
        /// Gets the line renderer.
        /// </summary>
        public static LineRenderer LineRenderer
        {
            get { return lineRenderer; }
        }

        /// <summary>
        /// Provides access to the underlying XNA graphics device.
        /// </summary>
        public static GraphicsDevice Device
        {
            get { return graphics.GraphicsDevice; }
        }


        /// <summary>
        /// Provides access to the content manager.
        /// </summary>
        public static ContentManager Content
        {
            get { return content; }
        }


        /*************************************************************************/
        // METHODS

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseGame()
        {
            // Settings must be loaded before anything below reads GameSettings.Instance.
            GameSettings.Load();

            Window.Title = "JetSet";

            // Both managers go into static fields, so the static Device and Content properties
            // work only after a BaseGame has been constructed.
            graphics = new GraphicsDeviceManager( this );
            content = new ContentManager( Services );
            self = this;

            IsFixedTimeStep = true;

            if( GameSettings.Instance.BloomEnabled )
            {
                bloom = new BloomPostprocess.BloomComponent( this );
                // BloomMode indexes the preset table directly, so a value outside its range throws
                // while the game is being constructed.
                bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[GameSettings.Instance.BloomMode];
                bloom.Visible = true;
                // Added to Components so the framework updates and draws it with the game. Its
                // drawing happens in base.Draw, after RenderFrame.
                Components.Add( bloom );
            }
        }


        public static void Exit()
        {
            // Uses the instance stored by the constructor. Before any BaseGame exists, self is
            // null and this throws.
            self.Exit();
        }

        #region initialization

        /// <summary>
        /// Applies the display settings and creates the line renderer and the render targets.
        /// </summary>
        protected override void Initialize()
        {
            sound = new Sound();

            // The preferred sizes and the full-screen toggle take effect together when
            // ApplyChanges runs.
            graphics.PreferredBackBufferWidth = GameSettings.Instance.ScreenWidth;
            graphics.PreferredBackBufferHeight = GameSettings.Instance.ScreenHeight;

            graphics.SynchronizeWithVerticalRetrace = true;

            if( GameSettings.Instance.FullScreen )
            {
                graphics.ToggleFullScreen();
            }

            graphics.ApplyChanges();

            lineRenderer = new LineRenderer();

            // Initialize the reflection render target, and put it on the list of render targets so
            // it will be updated on device reset.
            RenderTarget2D reflectionRenderTarget = new RenderTarget2D( Device,
                                                                        ReflectionRenderTargetSize,
                                                                        ReflectionRenderTargetSize,
                                                                        1,
                                                                        Device.PresentationParameters.BackBufferFormat,
                                                                        Device.PresentationParameters.MultiSampleType,
                                                                        Device.PresentationParameters.MultiSampleQuality );

            renderTargets.Add( reflectionRenderTarget );

            // Uses the same size and formats as the reflection target and is kept on the list for
            // the same reason.
            RenderTarget2D halfSceneRenderTarget = new RenderTarget2D( Device,
                                                               ReflectionRenderTargetSize,
                                                               ReflectionRenderTargetSize,
                                                               1,
                                                               Device.PresentationParameters.BackBufferFormat,
                                                               Device.PresentationParameters.MultiSampleType,
                                                               Device.PresentationParameters.MultiSampleQuality );

            renderTargets.Add( halfSceneRenderTarget );

            // Called last because in XNA base.Initialize triggers LoadGraphicsContent(true), which
            // needs the line renderer created above.
            base.Initialize();
        }

        #endregion

        #region main graphics frame

        /// <summary>
        /// Loads the fonts, the sprite batch and the bounding model rendering resources.
        /// </summary>
        protected override void LoadGraphicsContent( bool loadAllContent )
        {
            // Everything here is rebuilt only on a full load. A partial reload leaves the fonts,
            // batch and BoundingModel resources as they are.
            if( loadAllContent )
            {
                arialFont = content.Load<SpriteFont>( "Content\\ArialFont" );
                boldFont = content.Load<SpriteFont>( "Content\\BoldFont" );
                foregroundBatch = new SpriteBatch( graphics.GraphicsDevice );

                // Sets static members of BoundingModel, so every BoundingModel shares this effect
                // and vertex declaration.
                BoundingModel.effect = content.Load<Effect>( "Content\\Shaders\\hud" );

                BoundingModel.vertexDecl = new VertexDeclaration( graphics.GraphicsDevice,
                                                                  VertexPositionColor.VertexElements );

                lineRenderer.Load();
            }
        }

        protected override void UnloadGraphicsContent( bool unloadAllContent )
        {
            if( unloadAllContent )
            {
                // Unloads every asset loaded through this content manager, including the fonts,
                // the shader and the textures that Material.Load pulled in through
                // BaseGame.Content.
                content.Unload();
                lineRenderer.Dispose();
                foregroundBatch.Dispose();
                BoundingModel.vertexDecl.Dispose();
            }
        }


        /// <summary>
        /// Updates the audio engine once per frame.
        /// </summary>
        protected override void Update( GameTime gameTime )
        {
            // Runs once per frame, before the components update in base.Update.
            Sound.AudioEngine.Update();

            base.Update( gameTime );
        }

        protected override void Draw( GameTime gameTime )
        {
            // The subclass scene is drawn first. base.Draw then draws the components, so bloom,
            // when enabled, draws after what RenderFrame produced.
            RenderFrame( gameTime );
            base.Draw( gameTime );
        }

        /// <summary>
        /// Empty hook for subclasses. MyGame overrides it to draw either the screens or the
        /// particle test screen.
        /// </summary>
        protected virtual void RenderFrame( GameTime gameTime )
        {
        }

        #endregion
        #region helper methods

        /// <summary>
        /// Gets the default game font.
        /// </summary>
        public static SpriteFont GameFont
        {
            get
            {
                return arialFont;
            }
        }

        public static float FontHeight
        {
            get
            {
                // Reads arialFont, so it throws until LoadGraphicsContent has loaded the fonts.
                return arialFont.LineSpacing;
            }
        }

        #endregion
    }
}
