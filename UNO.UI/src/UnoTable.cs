using System.Collections.Generic;
using BoardGames.UI;
using UNO.Logic;
using Xamarin.Forms;

namespace UNO.UI
{
	/// <summary>
	/// Compound control: the deck to take cards from, the current card, and the switch that says
	/// UNO with the next cards played.
	/// </summary>
	public class UnoTable : StackLayout
	{
		public ImageButton DeckBtn = new ImageButton();

		/// <summary>
		/// Input-transparent, so a tap on the current card is a tap on the table.
		/// </summary>
		public CardsList CurrentCard = new CardsList { Mode = CardsList.SelectionMode.None, InputTransparent = true };

		public ImageSwitch UnoSw = new ImageSwitch("uno") { WidthRequest = 40, HeightRequest = 40 };

		public UnoTable()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			VerticalOptions = LayoutOptions.CenterAndExpand;

			// Sized to exactly one card so the deck lines up with the current card.
			DeckBtn.Source = Images.GetResource(BoardGames.UI.Images.BackResourceName);
			DeckBtn.HeightRequest = BoardGames.UI.Images.Height;
			DeckBtn.WidthRequest = BoardGames.UI.Images.Width;
			DeckBtn.VerticalOptions = LayoutOptions.Center;

			CurrentCard.VerticalOptions = LayoutOptions.Center;
			UnoSw.VerticalOptions = LayoutOptions.Center;

			Children.Add(DeckBtn);
			Children.Add(CurrentCard);
			Children.Add(UnoSw);
		}

		public void Update(Deck.Card currentCard)
		{
			CurrentCard.SetCards(new List<string> { currentCard.ToString() });
		}
	}
}
