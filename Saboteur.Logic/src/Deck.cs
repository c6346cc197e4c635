/*
 * Builds the full card set for one game: tool, action and plain path cards for both modes, then
 * the standard or the other mode's cards chosen by Mode, and three finish cards. addCard is
 * overridden to sort each card by suit into a finish list, a role list or the base draw pile.
 * After building, the pile and both lists are shuffled. RoleCard and FinishCard then read the side
 * lists by index, and ToStringList writes all three in order.
 */
using BoardGames;
using System.Collections.Generic;
using System.Linq;

namespace Saboteur.Logic
{
	public class Deck : Deck<CardValue>
	{
		/// <summary>
		/// Must be set before Initialize, which reads it to choose the card set.
		/// </summary>
		public RulesMode Mode;
		/// <summary>
		/// Finish and role cards are kept apart from the draw pile held by the base deck.
		/// </summary>
		private List<CardValue> finishCards = new List<CardValue>();
		private List<CardValue> roleCards = new List<CardValue>();

		public Deck() { }

		public override void Initialize(int playersCount)
		{
			// Tools: three sabotage cards per tool, two single repairs per tool and one repair for
			// each pair of tools, 18 in all.
			addCards(Instrument.Lamp | Instrument.Sabotage, 3);
			addCards(Instrument.Pike | Instrument.Sabotage, 3);
			addCards(Instrument.Truck | Instrument.Sabotage, 3);
			addCards(Instrument.Lamp, 2);
			addCards(Instrument.Pike, 2);
			addCards(Instrument.Truck, 2);
			addCards(Instrument.Lamp | Instrument.Pike, 1);
			addCards(Instrument.Pike | Instrument.Truck, 1);
			addCards(Instrument.Lamp | Instrument.Truck, 1);

			// Map and Rockfall are the action cards that IsBoardCard treats as played on the
			// board.
			addCards(BoardAction.Map, 3);
			addCards(BoardAction.Rockfall, 3);

			// Plain path cards for both modes; the sets without Center are dead ends and the rest
			// count as Path.
			addCards(BoardPath.Right | BoardPath.Bottom, null, 1);
			addCards(BoardPath.Left | BoardPath.Bottom, null, 1);
			addCards(BoardPath.Top | BoardPath.Bottom, null, 1);
			addCards(BoardPath.Right, null, 1);
			addCards(BoardPath.Top, null, 1);
			addCards(BoardPath.Top | BoardPath.Right | BoardPath.Bottom, null, 1);
			addCards(BoardPath.AllDeadEnds, null, 2);
			addCards(BoardPath.Left | BoardPath.Right, null, 1);
			addCards(BoardPath.Left | BoardPath.Top | BoardPath.Right, null, 1);
			addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, null, 5);
			addCards(BoardPath.Left | BoardPath.Right | BoardPath.Bottom | BoardPath.Center, null, 5);
			addCards(BoardPath.Right | BoardPath.Bottom | BoardPath.Center, null, 5);
			addCards(BoardPath.Left | BoardPath.Bottom | BoardPath.Center, null, 5);
			addCards(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null, 5);
			addCards(BoardPath.Left | BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null, 5);
			addCards(BoardPath.AllPaths, null, 5);

			if (Mode == RulesMode.Standard)
			{
				addCards(Role.Saboteur, 1);
				// Standard mode gives one saboteur and three diggers, or four diggers with four
				// players, so four or five role cards.
				addCards(Role.Digger, playersCount == 4 ? 4 : 3);
			}
			else
			{
				// The other mode adds gem, door and stairway cards, cards with a second route, and
				// 15 role cards.
				addCards(BoardPath.Bottom, BoardPathItem.Gem);
				addCards(BoardPath.Left, BoardPathItem.Gem);
				addCards(BoardPath.Top | BoardPath.Right | BoardPath.Bottom | BoardPath.Center, BoardPathItem.Gem);
				addCards(BoardPath.AllPaths, BoardPathItem.Gem);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Bottom | BoardPath.Center, BoardPathItem.Gem, 3);
				// A third BoardPath argument picks the overload that sets Path2.
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Bottom | BoardPath.Center, BoardPathItem.Gem, BoardPath.Top);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, BoardPathItem.Gem, BoardPath.Bottom);
				addCards(BoardPath.Left | BoardPath.Top | BoardPath.Bottom | BoardPath.Center, BoardPathItem.Gem, BoardPath.Right);
				addCards(BoardPath.Left | BoardPath.Bottom | BoardPath.Center, BoardPathItem.BlueDoor);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, BoardPathItem.BlueDoor);
				addCards(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, BoardPathItem.BlueDoor);
				addCards(BoardPath.Right | BoardPath.Bottom | BoardPath.Center, BoardPathItem.GreenDoor);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, BoardPathItem.GreenDoor);
				addCards(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, BoardPathItem.GreenDoor, BoardPath.Right);
				addCards(BoardPath.Left, BoardPathItem.Stairway);
				addCards(BoardPath.Bottom, BoardPathItem.Stairway);
				addCards(BoardPath.Left | BoardPath.Top | BoardPath.Center, BoardPathItem.Stairway);
				addCards(BoardPath.Top | BoardPath.Right | BoardPath.Center, BoardPathItem.Stairway);
				addCards(BoardPath.Top, null, BoardPath.Right | BoardPath.Bottom | BoardPath.Center, 2);
				addCards(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null, BoardPath.Left | BoardPath.Right, 1);
				addCards(BoardPath.Top | BoardPath.Bottom | BoardPath.Center, null, BoardPath.Right, 1);
				addCards(BoardPath.Top | BoardPath.Right | BoardPath.Center, null, BoardPath.Bottom, 1);
				addCards(BoardPath.Left | BoardPath.Top | BoardPath.Center, null, BoardPath.Right | BoardPath.Bottom | BoardPath.Center, 1);
				addCards(BoardPath.Left | BoardPath.Bottom | BoardPath.Center, null, BoardPath.Top | BoardPath.Right | BoardPath.Center, 1);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, null, BoardPath.Top | BoardPath.Bottom | BoardPath.Center, 2);
				addCards(BoardPath.Left | BoardPath.Right | BoardPath.Center, null, BoardPath.Top | BoardPath.Bottom, 1);
				addCards(Role.Saboteur, 3);
				addCards(Role.BlueDigger, 4);
				addCards(Role.GreenDigger, 4);
				addCards(Role.Boss, 1);
				addCards(Role.Trader, 1);
				addCards(Role.Geologist, 2);
			}

			// Finish cards have no open sides, and GetCardSuit tells them apart by their item.
			addCards(BoardPath.NoPath, BoardPathItem.Rocks, 2);
			addCards(BoardPath.NoPath, BoardPathItem.Gold, 1);

			// The base pile and both side lists are shuffled separately, so the order of role and
			// finish cards does not depend on the draw pile.
			shuffle();

			roleCards.Shuffle();
			finishCards.Shuffle();
		}

		private void addCards(BoardPath path, BoardPathItem? item, int count = 1) =>
			addCards(new CardValue(path, item), count);

		private void addCards(BoardPath path, BoardPathItem? item, BoardPath path2, int count = 1) =>
			addCards(new CardValue(path, item, path2), count);

		private void addCards(Instrument instrument, int count = 1) =>
			addCards(new CardValue(instrument), count);

		private void addCards(BoardAction action, int count = 1) =>
			addCards(new CardValue(action), count);

		private void addCards(Role role, int count = 1) =>
			addCards(new CardValue(role), count);

		/// <summary>
		/// Writes the base pile first, then role cards, then finish cards, each as
		/// CardValue.ToString text.
		/// </summary>
		public override IEnumerable<string> ToStringList()
		{
			var list = new List<string>();
			list.AddRange(base.ToStringList());
			list.AddRange(roleCards.Select(card => card.ToString()));
			list.AddRange(finishCards.Select(card => card.ToString()));
			return list;
		}

		protected override void addCard(CardValue card)
		{
			// Finish and role cards go to their own lists and never into the base pile; every
			// other suit goes to base.addCard.
			switch (card.GetCardSuit())
			{
				case CardSuit.Finish:
					finishCards.Add(card);
					return;

				case CardSuit.Role:
					roleCards.Add(card);
					return;
			}

			base.addCard(card);
		}

		protected override void clear()
		{
			// The side lists are cleared together with the base pile.
			base.clear();
			roleCards.Clear();
			finishCards.Clear();
		}

		/// <summary>
		/// Only cards of the Role suit reach this list, so Role is always set; an index outside the
		/// list throws.
		/// </summary>
		public Role RoleCard(int index) => roleCards[index].Role.Value;
		public CardValue FinishCard(int index) => finishCards[index];
	}
}
