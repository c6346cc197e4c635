// SKELETON (to be replaced by the Tic-Tac-Toe work): exists so that App compiles.
using System;
using BoardGames;

namespace TicTacToe.Logic
{
	public class Logic
	{
		public enum Mode { Naughts, Crosses }
	}

	public class Rules : IGameRules
	{
		public Rules(Logic.Mode mode)
		{
		}

		public (int Min, int Max) PlayersCountRange => (2, 2);
		public IDeck GetInitialDeck(int playersCount) => throw new NotImplementedException();
		public ITurn CreateTurn() => throw new NotImplementedException();
		public IRoundLogic CreateRoundLogic(GameSettings settings, Round round) => throw new NotImplementedException();
	}
}
