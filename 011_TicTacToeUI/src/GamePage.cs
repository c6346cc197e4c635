// SKELETON (to be replaced by the Tic-Tac-Toe work): exists so that App compiles.
using System.Collections.Generic;
using BoardGames;
using BoardGames.UI;

namespace TicTacToe.UI
{
	public static class Images
	{
		public static void Start()
		{
		}
	}

	public class GamePage : BoardGames.UI.GamePage
	{
		protected override HandView CreateHandView() => new HandView();

		protected override void AddTurnAnimation(ITurn turn, ICollection<IAnimation> animations)
		{
		}
	}
}
