/*
 * Builds the Queens card supply: a shuffled draw pile of number, special, knight and king cards
 * held by the base deck, and a separate shuffled row of queen slots on the table. A taken queen
 * leaves Null in its slot instead of being removed, so slot positions stay fixed while queens move
 * between the table and the players' hands. Logic and Turn read the two static tables here for
 * every card's points and suit, and Hand uses the points table for scoring.
 */
using BoardGames;
using System.Collections.Generic;
using System.Linq;

namespace Queens.Logic
{
	public class Deck: Deck<CardValue>
	{
		/// <summary>
		/// Adds 40 number cards (four of each value 1 to 10), 15 action cards, 4 knights and 8
		/// kings, 67 in all, then shuffles once after every card is in.
		/// </summary>
		private void addMainCards()
		{
			addCards( CardValue.V1,  4 );
			addCards( CardValue.V2,  4 );
			addCards( CardValue.V3,  4 );
			addCards( CardValue.V4,  4 );
			addCards( CardValue.V5,  4 );
			addCards( CardValue.V6,  4 );
			addCards( CardValue.V7,  4 );
			addCards( CardValue.V8,  4 );
			addCards( CardValue.V9,  4 );
			addCards( CardValue.V10, 4 );

			addCards( CardValue.Jester, 5 );
			addCards( CardValue.Dragon, 3 );
			addCards( CardValue.SleepingPotion, 4 );
			addCards( CardValue.Wand,   3 );

			addCards( CardValue.BlackKnight, 1 );
			addCards( CardValue.BlueKnight,  1 );
			addCards( CardValue.RedKnight,   1 );
			addCards( CardValue.GreenKnight, 1 );

			addCards( CardValue.Chess,     1 );
			addCards( CardValue.ChewingGum, 1 );
			addCards( CardValue.Cookies,   1 );
			addCards( CardValue.Fire,      1 );
			addCards( CardValue.Hat,       1 );
			addCards( CardValue.Puzzle,    1 );
			addCards( CardValue.TieDye,    1 );
			addCards( CardValue.Turtle,    1 );

			shuffle();
		}

		/// <summary>
		/// One entry per table slot; Null marks a slot whose queen has been taken, so QueensCount
		/// stays at the number of slots, not the number of queens still on the table.
		/// </summary>
		private readonly List<CardValue> queens = new List<CardValue>();

		private void addQueens()
		{
			addQueen( CardValue.Cake );
			addQueen( CardValue.Cat );
			addQueen( CardValue.Dog );
			addQueen( CardValue.Heart );
			addQueen( CardValue.LadyBug );
			addQueen( CardValue.Moon );
			addQueen( CardValue.Pancake );
			addQueen( CardValue.Peacock );
			addQueen( CardValue.Rainbow );
			addQueen( CardValue.Rose );
			addQueen( CardValue.SeaStar );
			addQueen( CardValue.Sunflower );

			// Randomizes which queen sits at each slot index, separately from the draw pile
			// shuffle.
			queens.Shuffle();
		}

		private void addQueen( CardValue queen )
		{
			queens.Add( queen );
		}

		/// <summary>
		/// Routes queen values, and the Null of a taken queen's slot, into the table slots so they
		/// never enter the draw pile.
		/// </summary>
		protected override void addCard( CardValue card )
		{
			// Null is tested first because CardSuits has no Null key and its indexer would throw
			// KeyNotFoundException.
			if(card == CardValue.Null || CardSuits[card] == CardSuit.Queen)
				addQueen( card );
			else
				base.addCard( card );
		}

		protected override void clear()
		{
			base.clear();
			// Clearing the slots as well keeps a new Initialize from appending a second set of
			// twelve queens.
			queens.Clear();
		}

		public Deck() { }

		public override void Initialize( int playersCount )
		{
			addMainCards();
			// Queens are added after the main cards, so neither shuffle mixes the queens into the
			// draw pile.
			addQueens();
		}

		public override IEnumerable<string> ToStringList()
		{
			// Queen slots follow the base deck's entries, with each empty slot written as Null.
			var result = new List<string>( base.ToStringList() );
			result.AddRange( queens.Select( item => item.ToString() ) );
			return result;
		}

		/// <summary>
		/// Each base hand's cards are copied into a Queens Hand, so Logic can later cast every hand
		/// to Hand and use its queen list.
		/// </summary>
		public override IEnumerable<IHand> NewHands( int handCount, int cardsCount )
		{
			var hands = new List<Hand>();
			var baseHands = base.NewHands( handCount, cardsCount );
			foreach(var baseHand in baseHands)
			{
				var hand = new Hand();
				hand.AddCards( (Hand<CardValue>)baseHand );
				hands.Add( hand );
			}
			return hands;
		}

		public int QueensCount => queens.Count;

		public bool HasQueenAt( int pos )
		{
			return queens[pos] != CardValue.Null;
		}

		public CardValue QueenAt( int pos )
		{
			return queens[pos];
		}

		public int FindQueenIndex( CardValue queen )
		{
			return queens.FindIndex( item => item == queen );
		}

		/// <summary>
		/// Leaves Null in place rather than removing, so indices held by other turns still point at
		/// the same slots.
		/// </summary>
		public CardValue TakeQueen( int pos )
		{
			var queen = queens[pos];
			queens[pos] = CardValue.Null;
			return queen;
		}

		/// <summary>
		/// Overwrites the slot without checking it; callers get an empty position from
		/// FindReturnQueenPos.
		/// </summary>
		public void ReturnQueen( CardValue queen, int pos )
		{
			queens[pos] = queen;
		}

		public int FindReturnQueenPos()
		{
			// With no empty slot the loop below could never end, so at least one queen must have
			// been taken.
			System.Diagnostics.Trace.Assert( queens.FindIndex( item => item == CardValue.Null ) != -1 );
			int resultPos;
			do
			{
				// Retries random slots until an empty one comes up; with 12 slots and one empty,
				// about 12 tries are needed on average.
				resultPos = Extensions.Rnd.Next( QueensCount );
			} while(HasQueenAt( resultPos ));
			return resultPos;
		}

		/// <summary>
		/// Points only for number cards and queens; looking up any other card throws
		/// KeyNotFoundException, so callers filter by suit first.
		/// </summary>
		public static Dictionary<CardValue, int> CardValues = new Dictionary<CardValue, int>
		{
			{ CardValue.V1, 1 },
			{ CardValue.V2, 2 },
			{ CardValue.V3, 3 },
			{ CardValue.V4, 4 },
			{ CardValue.V5, 5 },
			{ CardValue.V6, 6 },
			{ CardValue.V7, 7 },
			{ CardValue.V8, 8 },
			{ CardValue.V9, 9 },
			{ CardValue.V10, 10 },
			{ CardValue.Cake, 5 },
			{ CardValue.Cat, 15 },
			{ CardValue.Dog, 15 },
			{ CardValue.Heart, 20 },
			{ CardValue.LadyBug, 10 },
			{ CardValue.Moon, 10 },
			{ CardValue.Pancake, 15 },
			{ CardValue.Peacock, 10 },
			{ CardValue.Rainbow, 5 },
			{ CardValue.Rose, 5 },
			{ CardValue.SeaStar, 5 },
			{ CardValue.Sunflower, 10 },
		};

		/// <summary>
		/// Empty is listed with the queens; Null has no entry.
		/// </summary>
		public static Dictionary<CardValue, CardSuit> CardSuits = new Dictionary<CardValue, CardSuit>
		{
			{ CardValue.V1, CardSuit.Number },
			{ CardValue.V2, CardSuit.Number },
			{ CardValue.V3, CardSuit.Number },
			{ CardValue.V4, CardSuit.Number },
			{ CardValue.V5, CardSuit.Number },
			{ CardValue.V6, CardSuit.Number },
			{ CardValue.V7, CardSuit.Number },
			{ CardValue.V8, CardSuit.Number },
			{ CardValue.V9, CardSuit.Number },
			{ CardValue.V10, CardSuit.Number },

			{ CardValue.Dragon, CardSuit.Dragon },
			{ CardValue.Jester, CardSuit.Jester },
			{ CardValue.SleepingPotion, CardSuit.SleepingPotion },
			{ CardValue.Wand, CardSuit.Wand },

			{ CardValue.Chess, CardSuit.King },
			{ CardValue.ChewingGum, CardSuit.King },
			{ CardValue.Cookies, CardSuit.King },
			{ CardValue.Fire, CardSuit.King },
			{ CardValue.Hat, CardSuit.King },
			{ CardValue.Puzzle, CardSuit.King },
			{ CardValue.TieDye, CardSuit.King },
			{ CardValue.Turtle, CardSuit.King },

			{ CardValue.BlackKnight, CardSuit.Knight },
			{ CardValue.BlueKnight, CardSuit.Knight },
			{ CardValue.GreenKnight, CardSuit.Knight },
			{ CardValue.RedKnight, CardSuit.Knight },

			{ CardValue.Cake, CardSuit.Queen },
			{ CardValue.Cat, CardSuit.Queen },
			{ CardValue.Dog, CardSuit.Queen },
			{ CardValue.Heart, CardSuit.Queen },
			{ CardValue.LadyBug, CardSuit.Queen },
			{ CardValue.Moon, CardSuit.Queen },
			{ CardValue.Pancake, CardSuit.Queen },
			{ CardValue.Peacock, CardSuit.Queen },
			{ CardValue.Rainbow, CardSuit.Queen },
			{ CardValue.Rose, CardSuit.Queen },
			{ CardValue.SeaStar, CardSuit.Queen },
			{ CardValue.Sunflower, CardSuit.Queen },
			{ CardValue.Empty, CardSuit.Queen },
		};
	}
}
