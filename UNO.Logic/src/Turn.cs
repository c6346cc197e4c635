/*
 * A turn holds the UNO call flag, the card played (null when no card is played) and how many
 * copies of it. It round-trips as three strings through ToStringList and Parse.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UNO.Logic
{
	public class Turn : BoardGames.ITurn
	{
		/// <summary>
		/// Excluded from Newtonsoft JSON; ToStringList and Parse carry these values instead.
		/// </summary>
		[JsonIgnore]
		public bool UNO { get; private set; }

		[JsonIgnore]
		public Deck.Card Card { get; private set; }

		[JsonIgnore]
		public int CardsCount { get; private set; }

		public Turn(int cardsCount)
		{
			UNO = false;
			Card = null;
			CardsCount = cardsCount;
		}

		public Turn()
		{
			UNO = false;
			Card = null;
			CardsCount = 0;
		}

		public Turn(bool uno, Deck.Card card, int cardsCount = 1)
		{
			UNO = uno;
			Card = card;
			CardsCount = cardsCount;
		}

		public override IEnumerable<string> ToStringList()
		{
			// A null card is written as an empty string, which Parse maps back to null.
			return new[]
			{
				UNO.ToString(),
				Card?.ToString() ?? "",
				CardsCount.ToString(),
			};
		}

		public override void Parse(string[] parts)
		{
			UNO = bool.Parse(parts[0]);
			// An empty second part means no card was played, as when a card is taken or a turn is
			// passed.
			if (parts[1].Length > 0)
			{
				Card = new Deck.Card();
				Card.Parse(parts[1]);
			}
			else
			{
				Card = null;
			}
			CardsCount = int.Parse(parts[2]);
		}

		public override IEnumerable<string> GetCards()
		{
			var cards = new List<string>();
			// Yields one entry per copy, for example "Red-V5" twice when CardsCount is 2; entries
			// are null when Card is null.
			for (int i = 0; i < CardsCount; ++i)
			{
				cards.Add(Card?.ToString());
			}
			return cards;
		}
	}
}
