using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using BoardGames;
using BoardGames.UI;
using UNO.Logic;

namespace UNO.UI
{
	/// <summary>
	/// Table page for the human and computer players; the human selects one or more equal cards
	/// in their own hand and taps the table to play them, or taps the deck to take a card, to pass
	/// or to take an attack's cards.
	/// </summary>
	public class GamePage : GamePageImpl<Logic.Logic, HandView>
	{
		private UnoTable table;

		private const double handViewHorizontalMargin = 40;

		public GamePage()
		{
			// Set before any card view is built, so every face-down card takes the back image
			// registered under this name in the Images static constructor.
			BoardGames.UI.Images.BackResourceName = "uno-back";
		}

		public override void OnStartingGame(Engine gameEngine)
		{
			base.OnStartingGame(gameEngine);

			// Top and bottom rows hold a card and the player's name; side columns fit one vertical
			// hand, and the table takes the rest.
			MainLayout.RowDefinitions[0].Height = new GridLength(1.5 * BoardGames.UI.Images.Height, GridUnitType.Absolute);
			MainLayout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
			MainLayout.RowDefinitions[2].Height = new GridLength(1.5 * BoardGames.UI.Images.Height, GridUnitType.Absolute);
			MainLayout.ColumnDefinitions[0].Width = new GridLength(BoardGames.UI.Images.Width + handViewHorizontalMargin, GridUnitType.Absolute);
			MainLayout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
			MainLayout.ColumnDefinitions[2].Width = new GridLength(BoardGames.UI.Images.Width + handViewHorizontalMargin, GridUnitType.Absolute);
		}

		/// <summary>
		/// The base calls this to build the centre view; the table field is null until then.
		/// </summary>
		protected override View CreateTable()
		{
			table = new UnoTable();

			table.DeckBtn.Clicked += Deck_Clicked;

			// A tap on the table plays the selected cards.
			TapGestureRecognizer tableTap = new TapGestureRecognizer();
			tableTap.Tapped += (object sender, EventArgs args) => { OnGameTapped(); };
			table.GestureRecognizers.Add(tableTap);

			return table;
		}

		/// <summary>
		/// Played cards fly from the hand to the current card, drawn cards from the deck to the
		/// hand; a pass has no animation.
		/// </summary>
		protected override void AddTurnAnimation(ITurn _turn, ICollection<IAnimation> animations)
		{
			var turn = (Turn)_turn;

			var hand = HandViewByID(turn.UserID);

			if (turn.Card != null)
			{
				// A wild card flies as it is held in the hand (Special), then the table shows it
				// with its chosen suit.
				var handCard = turn.Card.IsNewColor ?
					new Deck.Card { Suit = CardSuit.Special, Value = turn.Card.Value } :
					turn.Card;
				var cards = Enumerable.Repeat(handCard.ToString(), turn.CardsCount);

				animations.Add(new MovingAnimation(MainContent, hand.CardsList, hand.CardsList.FindSelectedViewForCard(handCard.ToString()), table.CurrentCard, cards));
				animations.Add(new ImageUpdateAnimation(table.CurrentCard.Cards, turn.Card.ToString()));
			}
			else if (turn.CardsCount > 0)
			{
				// GetCards lists a null, drawn face down, for every card taken.
				animations.Add(new MovingAnimation(MainContent, null, table.DeckBtn, hand.CardsList.FindNewCardDest(), turn.GetCards()));
			}
		}

		/// <summary>
		/// The logic has already given the two penalty cards of a missing or false UNO call; the
		/// player's hand says why.
		/// </summary>
		public override void AfterTurn(ITurn turn)
		{
			base.AfterTurn(turn);

			if (Logic == null)
				return;

			if (Logic.UnoRuleViolated)
			{
				HandViewByID(turn.UserID).ShowInfo("UNO! +2");
			}
		}

		protected override void updateTable()
		{
			base.updateTable();

			if (Logic == null)
				return;

			table.Update(Logic.CurrentCard);
		}

		/// <summary>
		/// Takes a card, passes once a card was taken, or takes an attack's cards.
		/// </summary>
		private void Deck_Clicked(object sender, EventArgs e)
		{
			if (!IsHumanTurn())
				return;

			MakeTurn(Logic.GetSkipTurn());
		}

		/// <summary>
		/// The selected cards are played together only if they are equal; a wild card asks for its
		/// suit after the rules have accepted it. The UNO switch goes with the cards and is then
		/// reset.
		/// </summary>
		protected override async void MakeHumanTurn()
		{
			var cards = HumanPlayerHandView.CardsList.GetSelectedCards().ToList();

			if (cards.Any(name => name != cards[0]))
			{
				showInvalidTurnAlert();
				return;
			}

			var card = new Deck.Card();
			card.Parse(cards[0]);

			var turn = new Turn(table.UnoSw.IsToggled, card, cards.Count);

			if (!Logic.CanMakeTurn(turn))
			{
				showInvalidTurnAlert();
				return;
			}

			if (card.IsNewColor)
			{
				string suit = await DisplayActionSheet("Choose a colour", null, null,
					CardSuit.Green.ToString(), CardSuit.Yellow.ToString(), CardSuit.Blue.ToString(), CardSuit.Red.ToString());

				if (suit == null)
					return;

				card.Suit = suit.ParseEnum<CardSuit>();
			}

			table.UnoSw.IsToggled = false;

			MakeTurn(turn);
		}
	}
}
