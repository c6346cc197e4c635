using BoardGames;
using System.Collections.Generic;
using System.Linq;

namespace TicTacToe.Logic
{
	public class Logic : IRoundLogic
	{
		/// <summary>
		/// Naughts: a naught and a cross, three in a row wins. Crosses: both place crosses, and
		/// whoever completes a line of three loses.
		/// </summary>
		public enum Mode { Naughts, Crosses }

		public Mode GameMode { get; private set; }

		/// <summary>
		/// The 3×3 board, row by row.
		/// </summary>
		public Mark[] Board { get; } = new Mark[9];

		private static readonly int[][] lines =
		{
			new[] { 0, 1, 2 }, new[] { 3, 4, 5 }, new[] { 6, 7, 8 },
			new[] { 0, 3, 6 }, new[] { 1, 4, 7 }, new[] { 2, 5, 8 },
			new[] { 0, 4, 8 }, new[] { 2, 4, 6 },
		};

		/// <summary>
		/// Each hand holds one card, the mark its player places; in Naughts the starting player
		/// places crosses.
		/// </summary>
		public Logic(GameSettings settings, Round round, Mode mode)
			: base(settings, round)
		{
			GameMode = mode;
			for (int i = 0; i < players.Count; ++i)
			{
				var hand = new Hand<Mark>();
				hand.AddCard(mode == Mode.Crosses || i == currentHandIndex ? Mark.Cross : Mark.Naught);
				hands.Add(hand);
			}
		}

		public Mark CurrentMark => ((Hand<Mark>)CurrentHand)[0];

		private Mark otherMark => CurrentMark == Mark.Cross ? Mark.Naught : Mark.Cross;

		public bool CanMakeTurn(Turn turn)
		{
			return turn.Cell >= 0 && turn.Cell < Board.Length && Board[turn.Cell] == Mark.Empty;
		}

		/// <summary>
		/// Would putting mark on this free cell complete a line of three?
		/// </summary>
		private bool completesLine(int cell, Mark mark)
		{
			return lines.Any(line => line.Contains(cell) && line.All(i => i == cell || Board[i] == mark));
		}

		/// <summary>
		/// A line ends the round: in Naughts its player wins, in Crosses the other player does. A
		/// full board without a line is a tie (-1). Otherwise the next player moves.
		/// </summary>
		public override void MakeTurn(ITurn _turn)
		{
			var turn = (Turn)_turn;
			TraceExt.WriteLine($"Turn={turn}. Player {currentHandIndex}");
			var lineCompleted = completesLine(turn.Cell, CurrentMark);
			Board[turn.Cell] = CurrentMark;
			if (lineCompleted)
				WinnerID = GameMode == Mode.Naughts ? CurrentHandID : players[(currentHandIndex + 1) % players.Count].ID;
			else if (!Board.Contains(Mark.Empty))
				WinnerID = -1;
			else
				currentHandIndex = (currentHandIndex + 1) % players.Count;
		}

		/// <summary>
		/// Naughts: win if possible, else block the other player's line. Crosses: never complete a
		/// line while another cell is free. Otherwise any free cell.
		/// </summary>
		public override ITurn GetAITurn()
		{
			var free = Enumerable.Range(0, Board.Length).Where(cell => Board[cell] == Mark.Empty).ToList();
			var choices = GameMode == Mode.Naughts
				? firstNotEmpty(free.Where(cell => completesLine(cell, CurrentMark)), free.Where(cell => completesLine(cell, otherMark)), free)
				: firstNotEmpty(free.Where(cell => !completesLine(cell, CurrentMark)), free);
			return new Turn(CurrentHandID, choices[Extensions.Rnd.Next(choices.Count)]);
		}

		private static List<int> firstNotEmpty(params IEnumerable<int>[] choices)
		{
			return choices.Select(cells => cells.ToList()).First(cells => cells.Count > 0);
		}

		public override int GetPlayerScore(int id)
		{
			return id == WinnerID ? 1 : 0;
		}
	}
}
