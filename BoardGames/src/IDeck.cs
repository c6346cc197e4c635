/*
 * Contract for a card deck that is held as strings, dealt into hands and round-tripped through a
 * string list.
 */
using System.Collections.Generic;

namespace BoardGames
{
	public interface IDeck
	{
		void Initialize(int playerCount);

		IEnumerable<string> ToStringList();
		void Parse(IEnumerable<string> cards);

		IEnumerable<IHand> NewHands(int playersCount, int cardsInHand);
		bool ShuffleIfTooFewCards(int minCards);
	}

}
