/*
 * Runs a Queens game: chooses moves for computer players, checks whether a move is allowed, and
 * applies it to hands, the deck and the table. MakeTurn removes the played cards, applies a single
 * special card's effect, checks for a winner, refills the hand to five cards and picks the next
 * player. Attacks, Rose Queen and Take a Chance turns are partial: they are stored in LastTurn and
 * pass control to a player who must answer before normal play resumes, so every answer is checked
 * against that stored turn.
 */
using BoardGames;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Queens.Logic
{
	public class Logic: LogicImpl<Deck>
	{
		private const int cardsInHand = 5;

		public Logic( GameSettings settings, Round round )
			: base( settings, round, cardsInHand )
		{
			MinReshuffleCards = cardsInHand;
		}

		public override ITurn GetAITurn()
		{
			// A pending partial turn must be answered before anything else.
			if(IsLastTurnPartial)
			{
				if(LastTurn!.IsRoseQueen || LastTurn.IsTakeAChance) //The Rose Queen or Take a Chance
					return new Turn( CurrentHandID,
						Deck.QueenAt( findRandomTableQueenIndex() ) ); //Take random Queen from table
				return findDefenceTurn();
			}
			// FirstOrDefault yields CardValue.Null, the enum default, when no card matches, hence
			// the comparisons with Null.
			var card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] == CardSuit.King );
			if(card != CardValue.Null) // King
				return new Turn( CurrentHandID, card, findRandomTableQueenIndex() );
			card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] == CardSuit.Jester );
			if(card != CardValue.Null) // Jester
				return new Turn( CurrentHandID, card );
			card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] == CardSuit.Knight );
			// Compatibility is checked for knights because the stolen queen ends up in the current
			// hand.
			var (handId, queenPos) = findMaxPointsQueen( true ); // Knight
			if(card != CardValue.Null && handId >= 0)
				return new Turn( CurrentHandID, card, queenPos, handId );
			card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] == CardSuit.SleepingPotion );
			(handId, queenPos) = findMaxPointsQueen( false );
			if(card != CardValue.Null && handId >= 0)
				return new Turn( CurrentHandID, card, queenPos, handId );
			var numberTurn = findNumberTurn();
			if(numberTurn != null)
				return numberTurn;
			return new Turn( CurrentHandID, findOrdinaryCard() );
		}

		private Turn findDefenceTurn()
		{
			Trace.Assert( IsLastTurnPartial );
			foreach(var card in CurrentHand)
			{
				if(LastTurn!.CanCompleteWith( card ))
					return new Turn( CurrentHandID, card );
			}
			// If no card blocks the attack, the player gives up the queen.
			return GetFleeTurn(); //Run if can't reply
		}

		// Generates all non-empty combinations of the cards
		private static List<List<CardValue>> getAllCombinations( IEnumerable<CardValue> src )
		{
			int length = src.Count();
			var result = new List<List<CardValue>>();
			// Each mask i from 1 to 2^n - 1 picks the cards whose bit is set; with 5 cards that is
			// 31 subsets, and mask 5 (binary 101) picks cards 0 and 2.
			for(int i = 1; i < (1 << length); ++i)
			{
				var combination = new List<CardValue>();
				int pos = 0;
				foreach(var card in src)
				{
					if((i & (1 << pos)) != 0)
						combination.Add( card );
					++pos;
				}
				result.Add( combination );
			}
			return result;
		}

		private Turn? findNumberTurn()
		{
			// Larger combinations are tried first so the AI discards as many cards as it can; a
			// single card always passes, so null means no number card is held.
			foreach(var comb
				in getAllCombinations( CurrentHand.Where( item => Deck.CardSuits[item] == CardSuit.Number ) )
				.OrderByDescending( item => item.Count ))
			{
				if(Turn.CanMakeTurn( comb ))
					return new Turn( CurrentHandID, comb );
			}
			return null;
		}

		private CardValue findOrdinaryCard()
		{
			var card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] == CardSuit.Number );
			if(card != CardValue.Null)
				return card;
			// Falls back to a card that does not need a target, such as a jester, dragon or wand.
			card = CurrentHand.FirstOrDefault( item => Deck.CardSuits[item] != CardSuit.Knight
				&& Deck.CardSuits[item] != CardSuit.King
				&& Deck.CardSuits[item] != CardSuit.SleepingPotion );
			if(card != CardValue.Null)
				return card;
			return CurrentHand[0];
		}

		//Returns HandID & QueenID
		private (int, int) findMaxPointsQueen( bool checkCompatibility )
		{
			int maxScore = 0, handId = -1, queenPos = -1;
			for(int i = 0; i < hands.Count; ++i)
			{
				if(i == currentHandIndex) //Exclude CurrentPlayer
					continue;
				for(int j = 0; j < handByIndex( i ).QueensCount; ++j)
				{
					var item = handByIndex( i ).GetQueen( j );
					// A strict comparison keeps the first queen found when points are tied.
					if(Deck.CardValues[item] <= maxScore)
						continue;
					if(checkCompatibility && !CurrentHand.CanAddQueen( item ))
						continue;
					maxScore = Deck.CardValues[item];
					// Records the player ID, not the hand index; (-1, -1) means no rival holds a
					// usable queen.
					handId = players[i].ID;
					queenPos = j;
				}
			}
			return (handId, queenPos);
		}

		private int findRandomTableQueenIndex()
		{
			// Starts at a random slot and walks forward with wraparound; with 12 slots, a start at
			// an empty slot 11 moves on to slot 0.
			int pos = Extensions.Rnd.Next( Deck.QueensCount );
			while(!(Deck.HasQueenAt( pos )))
			{
				++pos;
				pos %= Deck.QueensCount;
			}
			return pos;
		}

		public override int GetPlayerScore( int id )
		{
			return GetHand( id ).ScoreQueens();
		}

		public override void MakeTurn( ITurn _turn )
		{
			var turn = _turn as Turn;
			Trace.Assert( CurrentHandID == turn!.UserID );
			Trace.Assert( !IsLastTurnPartial //No Partial Turn
				|| LastTurn!.CanCompleteWith( turn.Card ) );
			// Queens played as answers live in queen lists, not among hand cards, so only other
			// cards leave the hand.
			foreach(var card in turn.Cards)
			{
				if(Deck.CardSuits[card] != CardSuit.Queen)
				{
					CurrentHand!.RemoveCard( card );
					Deck.UsedCard( card );
				}
			}
			Turn? partialTurn = null;
			// Only single non-number cards have effects; number equations and single numbers are
			// simply discarded.
			if(turn.IsSingleCard && Deck.CardSuits[turn.Card] != CardSuit.Number)
				partialTurn = processSpecialTurn( turn );
			// The winner is checked before refilling, so a final turn does not draw; it still becomes
			// the last turn, so no pending turn is left over it.
			if(checkWinner()) { LastTurn = turn; return; } //Game has Ended
			// Refills to five cards, which also replaces the cards played this turn.
			while(CurrentHand!.Count() < cardsInHand)
				CurrentHand!.AddCard( Deck.DrawCard() );
			// A Rose keeps the same player, who then picks another queen; a Take a Chance hands
			// control to its target.
			if(partialTurn != null)
				currentHandIndex = partialTurn.IsRoseQueen
					? currentHandIndex
					: indexById( partialTurn.HandID );
			else if(IsLastTurnPartial)
				currentHandIndex = turn.IsRoseQueen
					? currentHandIndex
					: (indexById( LastTurn!.UserID ) + 1) % hands.Count;
			else if(turn.IsPartial)
				currentHandIndex = indexById( turn.HandID );
			else if(!(turn.IsSingleCard && Deck.CardSuits[turn.Card] == CardSuit.Jester)) //No Jester
				currentHandIndex = (currentHandIndex + 1) % hands.Count; //Next
			// Stores a generated follow-up turn in place of the played card, so the next player
			// answers that.
			LastTurn = partialTurn ?? turn; //Hack
		}

		private Turn? processSpecialTurn( Turn turn )
		{
			switch(Deck.CardSuits[turn.Card])
			{
				case CardSuit.King:
					// An invalid slot, an empty slot or a Cat/Dog clash makes the king take
					// nothing.
					if(turn.Index < 0
						|| turn.Index >= Deck.QueensCount
						|| !Deck.HasQueenAt( turn.Index )
						|| !(CurrentHand!.CanAddQueen( Deck.QueenAt( turn.Index ) )))
						return null;
					var card = Deck.TakeQueen( turn.Index );
					CurrentHand!.AddQueen( card );
					if(card == CardValue.Rose)
						return new Turn( CurrentHandID, card );
					return null;
				case CardSuit.SleepingPotion: //DoNothing
				case CardSuit.Knight: //DoNothing
					return null;
				// A played queen is an answer: a slot index returns it to the table, a hand ID
				// gives it to that player, and neither takes the named queen from the table.
				case CardSuit.Queen:
					if(turn.Index >= 0)
					{
						if(turn.Index < Deck.QueensCount
							&& !Deck.HasQueenAt( turn.Index )
							&& hasQueen( CurrentHand!, turn.Card ))
						{
							CurrentHand!.RemoveQueen( turn.Card );
							Deck.ReturnQueen( turn.Card, turn.Index );
						}
					}
					else if(turn.HandID >= 0)
					{
						if(hasPlayer( turn.HandID )
							&& hasQueen( CurrentHand!, turn.Card )
							&& GetHand( turn.HandID ).CanAddQueen( turn.Card ))
						{
							CurrentHand!.RemoveQueen( turn.Card );
							GetHand( turn.HandID ).AddQueen( turn.Card );
						}
					}
					else
					{
						var pos = Deck.FindQueenIndex( turn.Card );
						if(pos >= 0 && CurrentHand!.CanAddQueen( turn.Card ))
						{
							var queen = Deck.TakeQueen( pos );
							CurrentHand!.AddQueen( queen );
						}
					}
					return null;
				case CardSuit.Jester:
					var drawnCard = Deck.DrawCard();
					if(Deck.CardSuits[drawnCard] == CardSuit.Number)
					{
						// Counts seats from the current player; with 3 hands, the current player
						// at 0 and a drawn 5, (0 + 5 - 1) % 3 = 1, while a 1 targets the current
						// player.
						int handIndex = (currentHandIndex
							+ Deck.CardValues[drawnCard] - 1) % hands.Count;
						return new Turn( CurrentHandID, drawnCard,
							-1, players[handIndex].ID );
					}
					// A drawn non-number card goes into the hand instead.
					CurrentHand!.AddCard( drawnCard );
					return null;
			}
			return null;
		}

		private static bool hasQueen( Hand hand, CardValue queen )
		{
			for(int i = 0; i < hand.QueensCount; ++i)
			{
				if(hand.GetQueen( i ) == queen)
					return true;
			}
			return false;
		}

		private bool hasPlayer( int id )
		{
			for(int i = 0; i < players.Count; ++i)
			{
				if(players[i].ID == id)
					return true;
			}
			return false;
		}

		private bool isValidTarget( int handId, int queenIndex )
		{
			for(int i = 0; i < players.Count; ++i)
			{
				if(players[i].ID == handId)
					return queenIndex >= 0 && queenIndex < handByIndex( i ).QueensCount;
			}
			return false;
		}

		private bool checkWinner()
		{
			for(int i = 0; i < players.Count; ++i) //Should be <= 1 always
			{
				// Reaching the target score wins at once.
				if(handByIndex( i ).ScoreQueens() >= scoreToWin) //Reached max
				{
					WinnerID = players[i].ID;
					return true;
				}
			} //Everybody cleaned table
			// While any queen is still on the table the game goes on.
			for(int i = 0; i < Deck.QueensCount; ++i)
			{
				if(Deck.HasQueenAt( i ))
					return false;
			}
			//Find winner between others
			int maxScore = 0;
			for(int i = 0; i < hands.Count; ++i)
			{
				// With the table empty, the highest score wins; ties go to the earliest hand.
				if(maxScore < handByIndex( i ).ScoreQueens())
				{
					maxScore = handByIndex( i ).ScoreQueens();
					WinnerID = players[i].ID;
				}
			}
			return true;
		}

		/// <summary>
		/// Fewer players need more points: 50 with up to three hands, 40 with four or more.
		/// </summary>
		private int scoreToWin => (hands.Count <= 3) ? 50 : 40;

		public Turn? LastTurn { get; private set; }
		public bool IsLastTurnPartial => LastTurn != null && LastTurn.IsPartial;

		public new Hand CurrentHand => (Hand)base.CurrentHand;

		public Hand GetHand( int id )
		{
			return ( Hand )base.GetHand( id );
		}

		public Hand handByIndex( int i )
		{
			return ( Hand )base.hands[i];
		}

		//Only to be used when IsLastTurnPartial
		public Turn GetFleeTurn()
		{
			Trace.Assert( IsLastTurnPartial );
			// A potion victim puts the attacked queen back in a random empty slot; a knight victim
			// hands the queen to the attacker.
			switch(Deck.CardSuits[LastTurn!.Card])
			{
				case CardSuit.SleepingPotion:
					Trace.Assert( LastTurn.HandID == CurrentHandID );
					return new Turn( CurrentHandID,
						CurrentHand!.GetQueen( LastTurn.Index ),
						Deck.FindReturnQueenPos(), -1 );
				case CardSuit.Knight:
					Trace.Assert( LastTurn.HandID == CurrentHandID );
					return new Turn( CurrentHandID, //Win Turn
						CurrentHand!.GetQueen( LastTurn.Index ), -1, LastTurn.UserID );
			}
			Trace.Assert( false );
			return null!;
		}

		public bool CanMakeTurn( Turn turn )
		{
			// Attack targets are checked first: the target player must exist and the queen index
			// must be within that player's queen list.
			if(turn.IsAttack && !isValidTarget( turn.HandID, turn.Index ))
				return false;
			if(IsLastTurnPartial)
				return turn.IsSingleCard && LastTurn!.CanCompleteWith( turn.Card );
			return Turn.CanMakeTurn( turn.Cards );
		}
	}
}
