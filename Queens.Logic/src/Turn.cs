/*
 * Describes one move as a list of cards plus Index and HandID, where -1 means unused; Index is a
 * table slot or a queen position in the target's hand, and HandID is a player ID. The kind of turn
 * (attack, Rose Queen, Take a Chance) is derived from these fields rather than stored. Turns
 * travel as card names followed by Index and HandID. Static helpers decide whether a group of
 * number cards forms a valid equation.
 */
using BoardGames;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Queens.Logic
{
	public class Turn: ITurn
	{
		[JsonIgnore]
		public CardValue Card //Only for Normal Turn
		{
			get
			{
				// Only valid on single-card turns; equations have no single card.
				Trace.Assert( IsSingleCard );
				return Cards.First();
			}
		}

		[JsonIgnore]
		public bool IsSingleCard => (Cards.Count == 1);

		[JsonIgnore]
		public List<CardValue> Cards { get; private set; } = new List<CardValue>();

		[JsonIgnore]
		public int Index { get; private set; } = -1;

		[JsonIgnore]
		public int HandID { get; private set; } = -1;

		public Turn() { }

		public Turn( int userId, CardValue card )
		{
			UserID = userId;
			Cards.Add( card );
		}

		public Turn( int userId, IEnumerable<CardValue> cards )
		{
			UserID = userId;
			Cards.AddRange( cards );
		}

		//Only for special turns
		public Turn( int userId, CardValue card, int index, int handId = -1 )
		{
			Trace.Assert( Deck.CardSuits[card] == CardSuit.King ||
				Deck.CardSuits[card] == CardSuit.SleepingPotion ||
				Deck.CardSuits[card] == CardSuit.Knight ||
				Deck.CardSuits[card] == CardSuit.Queen ||
				Deck.CardSuits[card] == CardSuit.Number );
			UserID = userId;
			Cards.Add( card );
			Index = index;
			HandID = handId;
		}

		public override void Parse( string[] parts )
		{
			// Everything before the last two parts is a card; for example V2, V3, V5, -1, -1 is an
			// equation with no index or target.
			for(int i = 0; i < parts.Length - 2; ++i)
				Cards.Add( parts[i].ParseEnum<CardValue>() );
			Index = int.Parse( parts[parts.Length - 2] );
			HandID = int.Parse( parts.Last() );
		}

		public override IEnumerable<string> ToStringList()
		{
			var result = Cards.Select( card => card.ToString() ).ToList();
			result.Add( Index.ToString() );
			result.Add( HandID.ToString() );
			return result;
		}

		public override IEnumerable<string> GetCards()
		{
			return Cards.Select( card => card.ToString() );
		}

		public static int CardValueComparator( CardValue card1, CardValue card2 )
		{
			// Only number and queen cards have points; other cards throw here.
			return Deck.CardValues[card1] - Deck.CardValues[card2];
		}

		/// <summary>
		/// An attack names both the target player and the position of the queen in that player's
		/// hand.
		/// </summary>
		public bool IsAttack => IsSingleCard
			&& (Deck.CardSuits[Card] == CardSuit.Knight
			 || Deck.CardSuits[Card] == CardSuit.SleepingPotion)
			&& Index >= 0 && HandID >= 0;

		/// <summary>
		/// Produced by Logic when a king takes the Rose, letting the same player pick another
		/// queen.
		/// </summary>
		public bool IsRoseQueen =>
			IsSingleCard
			&& Card == CardValue.Rose
			&& Index == -1
			&& HandID == -1;

		public bool IsPartial => IsAttack || IsRoseQueen || IsTakeAChance;

		/// <summary>
		/// Produced by a jester that draws a number; HandID is the player who must take a queen.
		/// </summary>
		public bool IsTakeAChance =>
			IsSingleCard
			&& Deck.CardSuits[Card] == CardSuit.Number
			&& HandID >= 0;

		public bool CanCompleteWith( CardValue responseCard )
		{
			Trace.Assert( IsPartial );
			// A queen answer is always accepted; it is how a player gives up or picks a queen.
			if(Deck.CardSuits[responseCard] == CardSuit.Queen) //Target Queens
				return true;
			if(Deck.CardSuits[Card] == CardSuit.Knight
					&& Deck.CardSuits[responseCard] == CardSuit.Dragon) //Dragon
				return true;
			if(Deck.CardSuits[Card] == CardSuit.SleepingPotion
					&& Deck.CardSuits[responseCard] == CardSuit.Wand) //Wand
				return true;
			return false;
		}

		public static bool CanMakeTurn( IEnumerable<CardValue> cards )
		{
			// A single card is always playable; two or more must form an equation.
			if(cards.Count() == 1)
				return true;
			(var row, var result) = SplitToEquation( cards );
			return row != null && result != null;
		}

		//Returns row and result parts
		public static (IEnumerable<CardValue>?, IEnumerable<CardValue>?) SplitToEquation(
			IEnumerable<CardValue> cards )
		{
			// Any non-number card rules out an equation.
			if(cards.FirstOrDefault( card => Deck.CardSuits[card] != CardSuit.Number ) != CardValue.Null)
				return (null, null);
			var orderedCards = new List<CardValue>();
			orderedCards.AddRange( cards );
			orderedCards.Sort( CardValueComparator );
			int total = orderedCards.Sum( card => Deck.CardValues[card] );
			// The largest card equals the sum of the rest when the total is twice it: 2, 3, 5
			// totals 10, giving row 2, 3 and result 5.
			if(total == 2 * Deck.CardValues[orderedCards.Last()])
			{
				var resultCards = new List<CardValue>() { orderedCards.Last() };
				orderedCards.RemoveAt( orderedCards.Count - 1 );
				return (orderedCards, resultCards);
			}
			for(int i = 0; i < orderedCards.Count; ++i)
			{
				for(int j = i + 1; j < orderedCards.Count; ++j)
				{
					// Otherwise a pair summing to half the total is the result: 1, 2, 4, 5 totals
					// 12, so the pair 1 and 5 is the result and 2 and 4 the row.
					if(2 * (Deck.CardValues[orderedCards[i]] + Deck.CardValues[orderedCards[j]]) == total)
					{
						var resultCards = new List<CardValue>() { orderedCards[i], orderedCards[j] };
						// Removing j first keeps index i pointing at the same card, since j > i.
						orderedCards.RemoveAt( j ); //backwards
						orderedCards.RemoveAt( i ); //remove first
						return (orderedCards, resultCards);
					}
				}
			}
			return (null, null);
		}
	}
}
