using Newtonsoft.Json;
using System.Collections.Generic;

namespace TicTacToe.Logic
{
	/// <summary>
	/// One move: the board cell, 0 to 8 row by row, where the player puts their mark.
	/// </summary>
	public class Turn : BoardGames.ITurn
	{
		[JsonIgnore]
		public int Cell { get; private set; } = -1;

		public Turn()
		{
		}

		public Turn(int userId, int cell)
		{
			UserID = userId;
			Cell = cell;
		}

		public override IEnumerable<string> ToStringList()
		{
			return new[] { Cell.ToString() };
		}

		public override void Parse(string[] parts)
		{
			Cell = int.Parse(parts[0]);
		}

		/// <summary>
		/// A move plays no card: the mark is the player's, found in their hand.
		/// </summary>
		public override IEnumerable<string> GetCards()
		{
			return new string[0];
		}
	}
}
