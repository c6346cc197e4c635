/*
 * Builds the 108-card UNO deck and defines its cards. Initialize adds four colored suits of 25
 * cards each, plus 4 ChooseColor and 4 ChooseColorPlusFour cards under the Special suit (4 × 25 +
 * 8 = 108). It then shuffles through the base deck. A Card orders and compares by suit first, then
 * value. It writes itself as "Suit-Value" text, which Parse reads back.
 */
using BoardGames;
using System.Collections.Generic;
using System.Diagnostics;

namespace UNO.Logic
{
	public enum CardSuit
	{
		Green,
		Yellow,
		Blue,
		Red,
		Special,
	};

	public enum CardValue
	{
		V0,
		V1,
		V2,
		V3,
		V4,
		V5,
		V6,
		V7,
		V8,
		V9,
		SkipTurn,
		PlusTwo,
		ChangeDirection,
		ChooseColor,
		ChooseColorPlusFour,
	}

	public class Deck : BoardGames.Deck<Deck.Card>
	{
		public Deck()
		{
		}

		public override void Initialize(int playersCount)
		{
			// Numeric cards
			addSuit(CardSuit.Green);
			addSuit(CardSuit.Yellow);
			addSuit(CardSuit.Red);
			addSuit(CardSuit.Blue);

			// Special cards
			addCards(CardSuit.Special, CardValue.ChooseColor, 4);
			addCards(CardSuit.Special, CardValue.ChooseColorPlusFour, 4);

			shuffle();
		}

		/// <summary>
		/// Per suit: one zero, two of each of 1–9 and two of each action card, so 1 + 18 + 6 = 25
		/// cards.
		/// </summary>
		private void addSuit(CardSuit suit)
		{
			addCards(suit, CardValue.V0, 1);
			addCards(suit, CardValue.V1, 2);
			addCards(suit, CardValue.V2, 2);
			addCards(suit, CardValue.V3, 2);
			addCards(suit, CardValue.V4, 2);
			addCards(suit, CardValue.V5, 2);
			addCards(suit, CardValue.V6, 2);
			addCards(suit, CardValue.V7, 2);
			addCards(suit, CardValue.V8, 2);
			addCards(suit, CardValue.V9, 2);

			addCards(suit, CardValue.SkipTurn, 2);
			addCards(suit, CardValue.PlusTwo, 2);
			addCards(suit, CardValue.ChangeDirection, 2);
		}

		private void addCards(CardSuit suit, CardValue value, int count)
		{
			addCards(new Card { Suit = suit, Value = value }, count);
		}

		/// <summary>
		/// Equals goes through CompareTo, so two separate Card objects with the same suit and value
		/// count as equal.
		/// </summary>
		public new class Card : System.IComparable, IParseable,
			System.IEquatable<Card>
		{
			public CardSuit Suit;
			public CardValue Value;

			public int CompareTo(object obj)
			{
				// The cast means obj must be a Card; any other type throws InvalidCastException.
				var card = (Card)obj;
				var temp = Suit.CompareTo(card.Suit);
				if (temp != 0)
					return temp;
				return Value.CompareTo(card.Value);
			}

			public void Parse(string s)
			{
				// Expects the ToString form, for example "Red-V7" splitting into "Red" and "V7";
				// Trace.Assert reports input without exactly one dash.
				string[] parts = s.Split('-');
				Trace.Assert(parts.Length == 2);
				Suit = parts[0].ParseEnum<CardSuit>();
				Value = parts[1].ParseEnum<CardValue>();
			}

			public override string ToString()
			{
				return string.Join("-", Suit, Value);
			}

			public bool Equals(Card other)
			{
				return CompareTo(other) == 0;
			}

			/// <summary>
			/// Holds every non-numeric value, so IsSpecial is false only for V0 through V9.
			/// </summary>
			private static HashSet<CardValue> specialValues =
				new HashSet<CardValue>
			{
				CardValue.SkipTurn,
				CardValue.PlusTwo,
				CardValue.ChangeDirection,
				CardValue.ChooseColor,
				CardValue.ChooseColorPlusFour,
			};

			public bool IsSpecial
			{
				get
				{
					return specialValues.Contains(Value);
				}
			}

			public bool IsNewColor
			{
				get
				{
					return Value == CardValue.ChooseColor
						|| Value == CardValue.ChooseColorPlusFour;
				}
			}

			/// <summary>
			/// ChooseColorPlusFour is both an attack and a new-color card; PlusTwo is only an
			/// attack.
			/// </summary>
			public bool IsAttack
			{
				get
				{
					return Value == CardValue.PlusTwo
						|| Value == CardValue.ChooseColorPlusFour;
				}
			}
		}
	}
}
