/*
 * Extends the shared hand view with a rotate switch and a row of role and instrument images under
 * the player's caption. GamePage fills these through SetRole and SetInstruments and reads RotateSw
 * when it builds board turns. The view turns its selected card upside down whenever the switch is
 * toggled or a card is clicked.
 */
using System;
using BoardGames.UI;
using Saboteur.Logic;
using Xamarin.Forms;

namespace Saboteur.UI
{
	public class HandView : BoardGames.UI.HandView
	{
		/// <summary>
		/// Public so that GamePage can listen to it and read its state for board turns.
		/// </summary>
		public BoardGames.UI.ImageSwitch RotateSw;

		private StackLayout imagesStack;

		public Image RoleImg;
		Image LampImg;
		Image TruckImg;
		Image PikeImg;

		public HandView() : base()
		{
			RotateSw = new ImageSwitch("rotate") { WidthRequest = 30, HeightRequest = 30 };
			imagesStack = new StackLayout() { Orientation = StackOrientation.Horizontal };
			// The role image sits at the start of the row and the three instrument images at the
			// end, each 20 by 30.
			RoleImg = new Image() { WidthRequest = 20, HeightRequest = 30, HorizontalOptions = LayoutOptions.Start };
			LampImg = new Image() { WidthRequest = 20, HeightRequest = 30, HorizontalOptions = LayoutOptions.End };
			TruckImg = new Image() { WidthRequest = 20, HeightRequest = 30, HorizontalOptions = LayoutOptions.End };
			PikeImg = new Image() { WidthRequest = 20, HeightRequest = 30, HorizontalOptions = LayoutOptions.End };

			RotateSw.VerticalOptions = LayoutOptions.Center;
			RotateSw.IsTabStop = true;
			RotateSw.Toggled += (object sender, EventArgs args) => { setRotation(); };
			CaptionStack.Children.Add(RotateSw);
			imagesStack.Children.Add(RoleImg);
			imagesStack.Children.Add(LampImg);
			imagesStack.Children.Add(TruckImg);
			imagesStack.Children.Add(PikeImg);
			imagesStack.Spacing = 1;
			CaptionStack.Children.Add(imagesStack);

			// Single selection lets GamePage read one chosen card through GetSingleSelectedCard.
			CardsList.Mode = CardsList.SelectionMode.Single;
			CardsList.CardClicked += (object sender, int index) => { setRotation(); };
		}

		public void SetRole(Role role, bool changeSaboteurColor)
		{
			RoleImg.Source = Images.GetResource(role);
			// The name turns to SaboteurColor only when the caller allows it and the role is
			// Saboteur; otherwise it uses the default color.
			PlayerName.TextColor = changeSaboteurColor && role == Role.Saboteur? (Color)Application.Current.Resources["SaboteurColor"] : Color.Default;
		}

		public void SetInstruments(Instrument instruments)
		{
			setInstrumentImage(LampImg, instruments, Instrument.Lamp);
			setInstrumentImage(TruckImg, instruments, Instrument.Truck);
			setInstrumentImage(PikeImg, instruments, Instrument.Pike);
		}

		private static void setInstrumentImage(Image img, Instrument instruments, Instrument flag)
		{
			Instrument equipFlag = flag;
			// A missing tool is drawn as its flag combined with Sabotage; for example, no Lamp
			// gives the image for Lamp | Sabotage.
			if (!instruments.HasFlag(flag))
			{
				equipFlag |= Instrument.Sabotage;
			}
			img.Source = Images.GetResource(new CardValue(equipFlag));
		}

		private void setRotation()
		{
			foreach (CardView cardView in CardsList.Cards.Children)
			{
				// Only the selected card turns, and only while the switch is on; every other card
				// is reset to 0.
				cardView.Rotation = cardView.IsSelected && RotateSw.IsToggled ? 180 : 0;
			}
		}
	}
}
