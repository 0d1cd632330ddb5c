/*
 * Shows the main menu with three entries and turns a chosen index into an action: the first two
 * open a track menu for one or two players, and the last exits the game.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion


namespace JetOut
{
	public class MainMenuScreen: MenuScreen
	{
		private enum MenuSelection { OnePlayer, TwoPlayers, Quit}

		/// <summary>
		/// Kept in the same order as MenuSelection, because Select casts the chosen index straight
		/// to that enum.
		/// </summary>
		private string[] MenuStrings = { "One player", "Two players", "Quit"};

        public MainMenuScreen()
		{
            for (int i = 0; i < MenuStrings.Length; i++)
            {
                selections.Add(MenuStrings[i]);
            }  

            header = "JetOut";
		}

        protected override void Select(int sel)
        {
            switch ((MenuSelection)sel)
            {
                case MenuSelection.OnePlayer:
                    ChangeMenu(new TrackMenu(1));
                    break;
                case MenuSelection.TwoPlayers:
                    ChangeMenu(new TrackMenu(2));
                    break;
                case MenuSelection.Quit:
                    BaseGame.Exit();
                    break;
            }
        }

		public override void Render(GameTime gameTime)
		{
			base.Render(gameTime);
		}
	}
}
