/*
 * Extends the shared hand with a list of queens the player has won, kept apart from the playable
 * cards. Scores are the sum of those queens' points, and the Cat and Dog queens may not be held
 * together: adding one is refused while the other is present.
 */
using BoardGames;
using System.Collections.Generic;
using System.Linq;

namespace Queens.Logic
{
	public class Hand: Hand<CardValue>
	{
		private readonly List<CardValue> queens = new List<CardValue>();

		public int QueensCount => queens.Count;

		public CardValue GetQueen( int i )
		{
			return queens[i];
		}

		public void AddQueen( CardValue queen )
		{
			queens.Add( queen );
		}

		public void RemoveQueenAt( int index )
		{
			queens.RemoveAt( index );
		}

		/// <summary>
		/// Removes only the first matching queen; does nothing if the queen is absent.
		/// </summary>
		public void RemoveQueen( CardValue queen )
		{
			queens.Remove( queen );
		}

		public int ScoreQueens()
		{
			return queens.Sum( queen => Deck.CardValues[queen] );
		}

		/// <summary>
		/// Returns the index of the held queen that clashes with the given one, or -1; only Cat and
		/// Dog clash.
		/// </summary>
		public int FindIncompatibleQueenIndex( CardValue queen )
		{
			if(queen == CardValue.Cat)
				return queens.FindIndex( card => card == CardValue.Dog );
			if(queen == CardValue.Dog)
				return queens.FindIndex( card => card == CardValue.Cat );
			return -1;
		}

		public bool CanAddQueen( CardValue queen )
		{
			return FindIncompatibleQueenIndex( queen ) == -1;
		}
	}
}
