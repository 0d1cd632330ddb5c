/*
 * Maps the four player indices to array slots and answers pad queries; every query reports no pad
 * connected and returns one shared default state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace JetOut
{
	public class GamePadHelper
	{
		private static int MaxPlayers = 4;
		
		private static PlayerIndex[] IntToIndex = new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };
		private static GamePadState emptyState = new GamePadState();

		/// <summary>
		/// PlayerIndex.Four and any other value map to 3.
		/// </summary>
		private static int IndexToInt(PlayerIndex index)
		{
			if (index == PlayerIndex.One)
				return 0;
			if (index == PlayerIndex.Two)
				return 1;
			if (index == PlayerIndex.Three)
				return 2;
			return 3;
		}

		public static void UpdateState()
		{
		}

		public static bool IsConnected(PlayerIndex index)
		{
			return false;
		}

		public static GamePadState GetState(PlayerIndex index)
		{
			return emptyState;
		}

		public static GamePadState GetPrevState(PlayerIndex index)
		{
			return emptyState;
		}
	}
}
