using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
    /// <summary>
    /// A list of items under a header: Up and Down move the selection with wrap, Enter selects the
    /// item and Escape goes back to the menu this one replaced.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        protected List<string> selections = new List<string>();
        protected string header;
        protected int menuSelection = 0;

        /// <summary>
        /// The menu that ChangeMenu replaced with this one; null on the first menu.
        /// </summary>
        private MenuScreen previousMenu;

        protected abstract void Select(int index);

        public override void LoadGraphicsContent(bool loadAllContent)
        {
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (KeyboardHelper.KeyHit(Keys.Up))
            {
                menuSelection--;
                if (menuSelection < 0)
                {
                    menuSelection = selections.Count - 1;
                }
            }
            else if (KeyboardHelper.KeyHit(Keys.Down))
            {
                menuSelection = (menuSelection + 1) % selections.Count;
            }
            else if (KeyboardHelper.KeyHit(Keys.Enter))
            {
                Select(menuSelection);
            }
            else if (KeyboardHelper.KeyHit(Keys.Escape))
            {
                PopMenu();
            }
        }

        /// <summary>
        /// Draws the header and the items centred below the logo, the selected item in white.
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            Viewport viewport = BaseGame.Device.Viewport;
            float cx = viewport.Width * 0.5f;
            float cy = viewport.Height * 0.5f + 60;

            ScreenManager.SpriteBatch.Begin();

            if (header != null)
            {
                ScreenManager.DrawTextCentered(cx, cy, header, Color.White, ScreenManager.BigFont);
                cy += ScreenManager.BigFont.LineSpacing;
            }

            for (int i = 0; i < selections.Count; i++)
            {
                Color color = Color.Red;
                if (i == menuSelection)
                {
                    color = Color.White;
                }
                ScreenManager.DrawTextCentered(cx, cy, selections[i], color, ScreenManager.MediumFont);
                cy += ScreenManager.MediumFont.LineSpacing;
            }

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Replaces this menu with the given one, which remembers this one for PopMenu.
        /// </summary>
        protected void ChangeMenu(MenuScreen menu)
        {
            ScreenManager screenManager = ScreenManager;
            menu.previousMenu = this;
            screenManager.RemoveScreen(this);
            screenManager.AddScreen(menu);
        }

        /// <summary>
        /// Goes back to the menu this one replaced; nothing happens on the first menu.
        /// </summary>
        protected void PopMenu()
        {
            if (previousMenu == null)
            {
                return;
            }

            ScreenManager screenManager = ScreenManager;
            screenManager.RemoveScreen(this);
            screenManager.AddScreen(previousMenu);
        }
    }
}
