/*
 * Card containers, generic over the card type. Deck holds a draw pile, read from index 0, and a
 * discard list. Cards come from Parse over strings, or from subclasses that override Initialize
 * and call addCards. NewHands deals them into Hand objects. Cards passed to UsedCard are drawn
 * again only after ShuffleIfTooFewCards moves them back.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace BoardGames
{
	//<<<<<<<<<<<< Common: Hand >>>>>>>>>>>>>>>>>>>
	public class Hand<CardClass> : IEnumerable<CardClass>, IHand
	{
		List<CardClass> hand = new List<CardClass>();

		public Hand()
		{
		}

		public void AddCard(CardClass card)
		{
			hand.Add(card);
		}

		public void AddCards(IEnumerable<CardClass> cards)
		{
			hand.AddRange(cards);
		}

		public void RemoveCard(CardClass other)
		{
			hand.Remove(other);
		}

		public int Length 
		{ 
			get { return hand.Count; }
		}

		public CardClass this[int i]
		{
			get { return hand[i]; }
		}

		//===============
		IEnumerator<CardClass> IEnumerable<CardClass>.GetEnumerator()
		{
			return hand.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return hand.GetEnumerator();
		}

		IList<string> IHand.GetCards()
		{
			return hand.ConvertAll(src => src.ToString());
		}
	}
	//<<<<<<<<<<<<<<<<< Common: Deck >>>>>>>>>>>>>>>>>>>>>>
	public class Deck<CardClass> : IDeck where CardClass : IComparable, new()
	{
		List<CardClass> deck = new List<CardClass>();
		List<CardClass> usedCards = new List<CardClass>();

		public Deck()
		{
		}

		public void Parse(IEnumerable<string> cards)
		{
			clear();
			foreach (var card in cards)
			{
				// Card types that implement IParseable are built from their string. Any other type
				// is parsed as an enum member name, and Enum.Parse throws for a non-enum type or
				// an unknown name.
				if (typeof(IParseable).IsAssignableFrom(typeof(CardClass)))
				{
					var newCard = new CardClass();
					((IParseable)newCard).Parse(card);
					addCard(newCard);
				}
				else
				{
					var newCard = (CardClass)Enum.Parse(typeof(CardClass), card);
					addCard(newCard);
				}
			}
		}

		public virtual void Initialize(int playersCount)
		{

		}

		public virtual IEnumerable<string> ToStringList()
		{
			return deck.Select(card => card.ToString());
		}

		public int Length
		{
			get { return deck.Count; }
		}

		public CardClass TopCard
		{
			get
			{
				return deck[0];
			}
		}

		protected void addCards(CardClass card, int count = 1)
		{
			// Enum cards are copied by value. Reference cards are cloned through ToString and
			// Parse, so each deck entry is a separate object; this requires the type to implement
			// IParseable.
			for (var i = 0; i < count; i++)
				if (card is ValueType)
					addCard(card);
				else
				{
					var newCard = new CardClass();
					((IParseable)newCard).Parse(card.ToString());
					addCard(newCard);
				}
		}

		protected virtual void addCard(CardClass card)
		{
			deck.Add(card);
		}

		protected virtual void clear()
		{
			deck.Clear();
			usedCards.Clear();
		}

		public virtual IEnumerable<IHand> NewHands(int handCount, int cardsCount)
		{
			var hands = new List<IHand>();
			// Deals in blocks, not round-robin: with 2 hands of 3 cards, hand one gets the top
			// three cards and hand two the next three.
			for (var i=0; i<handCount; i++)
			{
				var newHand = new Hand<CardClass>();
				for (var j=0; j<cardsCount; j++)
					newHand.AddCard(DrawCard());
				hands.Add(newHand);
			}
			return hands;
		}

		protected void shuffle()
		{
			deck.Shuffle();
		}

		public bool ShuffleIfTooFewCards(int minCards)
		{
			// Example: with minCards 5 and 3 cards left, the discards are added and the whole pile
			// is reshuffled. The assertion expects discards to exist at that point.
			if (deck.Count >= minCards)
				return false;

			Trace.Assert(usedCards.Count > 0);
			deck.AddRange(usedCards);
			usedCards.Clear();
			deck.Shuffle();
			return true;
		}

		public CardClass DrawCard()
		{
			Trace.Assert(deck.Count > 0);
			var result = deck[0];
			deck.RemoveAt(0);
			return result;
		}

		public void UsedCard(CardClass card)
		{
			usedCards.Add(card);
		}
	}
}
