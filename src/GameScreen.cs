using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    /// <summary>
    /// Menu screens are used to initialize different states in the game
    /// GameScreens are put on a stack by the ScreenManager
    /// e.g. WelcomeScreen (initial screen), GamePlayScreen, PauseScreen
    /// A screen is update unless it's transitioning in or out or it is
    /// obscured by a screen higher in the stack
    /// A screen is responsible for loading and unloading only it's graphics content
    /// This allows a screen to be transitioned smoothly
    /// </summary>
    public abstract class GameScreen
    {
        /// <summary>
        /// The ScreenManager in white all GameScreens are managed
        /// </summary>
        private ScreenManager screenManager;

        /// <summary>
        /// If true then the screen is updated
        /// This is reset to false anytime a new screen is pushed on the gamescreens stack
        /// </summary>
        private bool active = false;

        /// <summary>
        /// Loads graphics content for this screen.
        /// loadAllContent is true when the graphics resources should be reloaded
        /// (when all graphics hardware resources are lost)
        /// </summary>
        public abstract void LoadGraphicsContent( bool loadAllContent );

        /// <summary>
        /// Unloads the screens' graphics hardware depedendent content
        /// unloadAllContent is true when all graphics resources should be unloaded
        /// (when all graphics hardware resources are lost or device is reset
        /// </summary>
        public abstract void UnloadGraphicsContent( bool unloadAllContent );

        /// <summary>
        /// Update to the GameScreen, gameTime is the timing values
        /// </summary>
        public abstract void Update( GameTime gameTime );

        /// <summary>
        /// Renders the GameScreen
        /// </summary>
        /// <param name="gameTime"></param>
        public abstract void Render( GameTime gameTime );

        /// <summary>
        /// Get or Set the screen manager
        /// </summary>
        public ScreenManager ScreenManager
        {
            // Assigned by the manager when the screen is added; DrawTime and DrawTimeCentered need
            // it to be non-null.
            set { screenManager = value; }
            get { return screenManager; }
        }

        /// <summary>
        /// Get or Set if the screen is active (is on the top and is updated)
        /// </summary>
        public bool Active
        {
            set { active = value; }
            get { return active; }
        }

        /// <summary>
        /// Draws the label followed by the time as minutes.seconds.milliseconds at x, y in the
        /// given font and color.
        /// </summary>
        protected void DrawTime( float x, float y, string text, TimeSpan time, Color color, SpriteFont font )
        {
            string zero = "";

            // Pads seconds below ten with a leading zero so 1:05 shows as "1.05" rather than
            // "1.5"; minutes and milliseconds are not padded, so 65.007 s prints "1.05.7".
            if( time.Seconds < 10 )
            {
                zero = "0";
            }

            // Minutes come from TimeSpan.Minutes, which wraps at 60, so a time of one hour or more
            // loses its hours.
            ScreenManager.DrawText( x,
                                    y,
                                    text + time.Minutes + "." + zero + time.Seconds + "." + time.Milliseconds,
                                    color,
                                    font );
        }

        /// <summary>
        /// Same formatting as DrawTime, but the text is drawn centered on x, y through the screen
        /// manager.
        /// </summary>
        protected void DrawTimeCentered( float x, float y, string text, TimeSpan time, Color color, SpriteFont font )
        {
            string zero = "";

            if( time.Seconds < 10 )
            {
                zero = "0";
            }

            // Like DrawTime, this requires ScreenManager to have been set; a screen not yet handed
            // to a manager has no target to draw through.
            ScreenManager.DrawTextCentered( x,
                                    y,
                                    text + time.Minutes + "." + zero + time.Seconds + "." + time.Milliseconds,
                                    color,
                                    font );
        }
    }
}
