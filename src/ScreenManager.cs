/*
 * Keeps an ordered list of game screens plus the shared sprite batch and fonts they draw with. A
 * screen added once the graphics device exists loads at once; otherwise LoadGraphicsContent loads
 * the manager's own resources and then every screen's, and UnloadGraphicsContent undoes that,
 * screens first. Update and Render walk the list in insertion order and skip inactive screens, so
 * the last screen added draws on top and is the one TopmostScreen returns. The text helpers need
 * the sprite batch to be between Begin and End.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace JetOut
{
    public class ScreenManager
    {
        /// <summary>
        /// Members follow the same order as the fonts placed in fontArray.
        /// </summary>
        public enum FontType
        {
            SmallFont,
            MediumFont,
            BigFont
        }
   

        SpriteBatch spriteBatch;
        SpriteFont fontSmall;

        SpriteFont fontMed;
        SpriteFont fontBig;
        SpriteFont fontArial;

        public SpriteFont SmallFont
        {
            get { return fontSmall; }
        }
        public SpriteFont MediumFont
        {
            get { return fontMed; }
        }
        public SpriteFont BigFont
        {
            get { return fontBig; }
        }
        public SpriteFont ArialFont
        {
            get { return fontArial; }
        }

        public SpriteBatch SpriteBatch
        {
            get
            {
                return spriteBatch;
            }
        }


        /// <summary>
        /// Small, medium and big fonts in that order, rebuilt on each full load; the Arial font is
        /// not included.
        /// </summary>
        List<SpriteFont> fontArray = new List<SpriteFont>();

        /// <summary>
        /// The visible screens
        /// </summary>
        private List<GameScreen> screens = new List<GameScreen>();

      



        /// <summary>
        /// Origin is half the measured text size, so (x, y) is the text's centre: text measuring
        /// 100 by 20 gets origin (50, 10). A black copy is drawn first and the coloured copy 2
        /// pixels to its right, both at layer depth 0.5.
        /// </summary>
        public void DrawTextCentered(float x, float y, string text, Color color, SpriteFont font)
        {
            Vector2 origin = font.MeasureString(text) * .5f;
            Vector2 position = new Vector2(x, y);
            float rotation = 0f;
           
            spriteBatch.DrawString(font, text, position,
                Color.Black, rotation, origin, 1.0f,
                SpriteEffects.None, .5f);

            position.X += 2;
            spriteBatch.DrawString(font, text, position,
            color, rotation, origin, 1.0f,
            SpriteEffects.None, .5f);

           

        }

        /// <summary>
        /// draws text
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <param name="color"></param>
        /// <param name="font"></param>
        public void DrawText(float x, float y, string text, Color color, SpriteFont font)
        {
            // A zero origin makes (x, y) the top-left corner; the shadow drawing matches
            // DrawTextCentered.
            Vector2 origin = new Vector2(0,0);
            Vector2 position = new Vector2(x, y);
            float rotation = 0f;

            spriteBatch.DrawString(font, text, position,
                Color.Black, rotation, origin, 1.0f,
                SpriteEffects.None, .5f);

            position.X += 2;
            spriteBatch.DrawString(font, text, position,
            color, rotation, origin, 1.0f,
            SpriteEffects.None, .5f);



        }

        /// <summary>
        /// adds a screen to the list of screens
        /// </summary>
        /// <param name="screen"></param>
        public void AddScreen(GameScreen screen)
        {
            // Set before loading so the screen's load code already sees its manager and active
            // state.
            screen.ScreenManager = this;
            screen.Active = true;
            screens.Add(screen);

            //if we're initalized, go ahead and load already
            if (BaseGame.Device != null)
            {
                screen.LoadGraphicsContent(true);

            }
           
        }

        /// <summary>
        /// removes a screen from the list of screens and makes
        /// sure that screen is unloaded before exiting
        /// </summary>
        /// <param name="screen"></param>
        public void RemoveScreen(GameScreen screen)
        {
            // Graphics are released only when a device exists; the screen is marked inactive and
            // leaves the list either way.
            if (BaseGame.Device != null)
            {
                screen.UnloadGraphicsContent(true);
            }
            screen.Active = false;
            screens.Remove(screen);
        }


        public void LoadGraphicsContent(bool loadAllContent)
        {
            // A partial load keeps the existing batch and fonts and only forwards the flag to the
            // screens.
            if (loadAllContent)
            {
                spriteBatch = new SpriteBatch(BaseGame.Device);


                fontSmall = BaseGame.Content.Load<SpriteFont>(@"Content\LowRiderSmall");
                fontMed = BaseGame.Content.Load<SpriteFont>(@"Content\LowRiderMed");
                fontBig = BaseGame.Content.Load<SpriteFont>(@"Content\LowRiderBig");
                fontArial = BaseGame.Content.Load<SpriteFont>(@"Content\ArialFont");
                
                // Cleared first so repeated full loads do not append duplicate fonts.
                fontArray.Clear();

                fontArray.Add(fontSmall);
                fontArray.Add(fontMed);
                fontArray.Add(fontBig);
               
            }
            foreach (GameScreen screen in screens)
            {
                screen.LoadGraphicsContent(loadAllContent);
            }
        }

        /// <summary>
        /// Unloads all content
        /// </summary>
        /// <param name="unloadAllContent"></param>
        public void UnloadGraphicsContent(bool unloadAllContent)
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadGraphicsContent(unloadAllContent);
            }

            // The sprite batch is made anew on each full load.
            if (unloadAllContent)
            {
                spriteBatch.Dispose();
            }
        }

        /// <summary>
        /// Gets all the screens from the screen manager
        /// </summary>
        public GameScreen[] Screens
        {
            // Returns a fresh array, so callers may add or remove screens while iterating it.
            get { return screens.ToArray(); }
        }

      

        /// <summary>
        /// The topmost screen
        /// </summary>
        public GameScreen TopmostScreen
        {
            // Needs at least one screen; an empty list makes the index -1 and throws.
            get { return screens[screens.Count - 1]; }
        }


        /// <summary>
        /// Updates each item in the list
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Iterates a copy so a screen may add or remove screens during its Update without
            // breaking the loop; screens added in this pass wait for the next Update.
            List<GameScreen> screenCopy = new List<GameScreen>(screens);
            foreach (GameScreen screen in screenCopy)
            {
                if (screen.Active)
                {
                    screen.Update(gameTime);
                }
            }
        }
        /// <summary>
        /// Renders each active element in the list
        /// </summary>
        /// <param name="gameTime"></param>
        public void Render(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.Active)
                {
                    screen.Render(gameTime);
                }
            }
        }

        public ScreenManager()
        {

        }

    }
}
