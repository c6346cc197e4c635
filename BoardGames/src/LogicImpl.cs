/*
 * Round logic for card games. Each round rebuilds the deck from the round's initial cards and
 * deals a hand of the given size to every player. Deck state is later exchanged as string lists.
 */
using System;
using System.Collections.Generic;

namespace BoardGames
{
	public abstract class LogicImpl<DeckClass> : IRoundLogic where DeckClass : IDeck, new()
	{
		public DeckClass Deck { get; private set; }
		protected int MinReshuffleCards = -1;

		public LogicImpl(GameSettings settings, Round round, int cardsInHand) : base(settings, round)
		{
			Deck = new DeckClass();
			Deck.Parse(round.InitialCards);
			var hands = Deck.NewHands(players.Count, cardsInHand);
			this.hands.AddRange(hands);
		}

		public sealed override IEnumerable<string> GetNewState()
		{
			if (Deck.ShuffleIfTooFewCards(MinReshuffleCards))
			{
				return Deck.ToStringList();
			}
			return null;
		}

		public sealed override void SetNewState(IEnumerable<string> cards)
		{
			Deck.Parse(cards);
		}
	}
}
