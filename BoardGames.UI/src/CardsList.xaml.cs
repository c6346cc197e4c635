/*
 * Shows a hand of card names as a row or column of CardView image buttons in a scroll view, and
 * keeps that row in step with a changing list of names. SetCards matches the existing views
 * against the new list. addCardView routes each view's size changes to UpdateCardSpacing and its
 * clicks to CardView_Clicked. The selection queries read the IsSelected flag that each CardView
 * toggles for itself. Spacing can go negative so that a long hand overlaps to fit inside its
 * parent HandView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardsList : ContentView
	{
		/// <summary>
		/// Raised with the clicked card's index within Cards.Children, after any Single-mode
		/// deselection has been applied.
		/// </summary>
		public event EventHandler<int> CardClicked;

		public enum SelectionMode { None, Clickable, Single, Multi };

		/// <summary>
		/// Read only in addCardView, where it picks the face or back image and also sets IsEnabled,
		/// so face-down cards cannot be selected by clicking.
		/// </summary>
		public bool ShowCardValue = true;
		/// <summary>
		/// Passed to each new CardView and also checked on every click; changing it later leaves
		/// existing cards with their old mode.
		/// </summary>
		public SelectionMode Mode = SelectionMode.Multi;

		public CardsList()
		{
			InitializeComponent();

			MinimumWidthRequest = Images.Width;
		}

		public void SetOrientation(StackOrientation orientation)
		{
			Cards.Orientation = orientation;
			HandScroll.Orientation = (orientation == StackOrientation.Vertical)
				? ScrollOrientation.Vertical
				: ScrollOrientation.Horizontal;
		}

		/// <summary>
		/// A null hand empties the list. When one view is shown and the hand holds one different
		/// card, the new view is added before the old one is removed, and that path returns without
		/// recomputing spacing.
		/// </summary>
		public void SetCards(IList<string> hand)
		{
			if (hand == null)
			{
				Cards.Children.Clear();
				return;
			}
			// Common case: trick 1
			if (Cards.Children.Count == 1 && hand.Count == 1 && !hand[0].Equals((Cards.Children[0] as CardView).Card))
			{
				addCardView(hand[0]);
				Cards.Children.RemoveAt(0);
				return;
			}

			// Update existing hand while keeping already made selections
			int numCards = 0;
			int viewNum = 0;
			// Walks both lists in step. A matching view is kept, with its selection cleared and
			// made visible. A non-matching view is dropped, and the same hand card is tried
			// against the next view. For example, views [A,B,C] and hand [A,C,D] keep A, drop B,
			// keep C, and D is appended below.
			while (numCards < hand.Count && viewNum < Cards.Children.Count)
			{
				var cardView = Cards.Children[viewNum] as CardView;
				if (cardView.Card.Equals(hand[numCards]))
				{
					numCards++;
					viewNum++;
					cardView.IsSelected = false;
					cardView.IsVisible = true;
				}
				else
				{
					Cards.Children.RemoveAt(viewNum);
				}
			}
			// Views left over after the hand ran out are removed.
			while (viewNum < Cards.Children.Count)
			{
				Cards.Children.RemoveAt(viewNum);
			}

			// Add other cards at the end
			while (numCards < hand.Count)
			{
				addCardView(hand[numCards]);
				numCards++;
			}

			UpdateCardSpacing();
		}

		private void addCardView(string cardName)
		{
			var card = new CardView(cardName, Mode, ShowCardValue);
			// Spacing depends on the first child's size, so it is recomputed whenever any card's
			// size changes.
			card.SizeChanged += (sender, args) =>
			{
				UpdateCardSpacing();
			};

			card.Clicked += CardView_Clicked;
			card.IsEnabled = ShowCardValue;
			Cards.Children.Add(card);
		}

		private void CardView_Clicked(object sender, EventArgs e)
		{
			// IndexOf gives -1 if the sender is no longer a child, and then no CardClicked is
			// raised.
			var pos = Cards.Children.IndexOf(sender as View);
			if (Mode == SelectionMode.Single)
			{
				// CardView subscribes its own toggling handler in its constructor, before this one
				// is added, so the sender keeps its new state while every other card is cleared.
				foreach (var child in Cards.Children)
				{
					if (sender != child)
					{
						(child as CardView).IsSelected = false;
					}
				}
			}

			if (pos != -1)
			{
				CardClicked?.Invoke(this, pos);
			}
		}

		public void UpdateCardSpacing()
		{
			var parent = this.GetParent<HandView>();

			// A bit hacky, but I couldn't find another way to get the parent bounds
			var parentWidth = (parent != null) ? parent.Width - parent.Hand.Margin.HorizontalThickness : Width;
			var parentHeight = (parent != null) ? parent.Height - parent.Hand.Margin.VerticalThickness - parent.CaptionStack.Height : Height;
			var visibleDimension = Cards.Orientation == StackOrientation.Vertical ? parentHeight : parentWidth;

			// Length of all cards laid end to end, estimated from the first child's size; with
			// zero or one card it is 1, so no overlap is computed.
			var requestedDimension = Cards.Orientation == StackOrientation.Vertical
				? ((Cards.Children.Count > 1) ? Cards.Children[0].Height * Cards.Children.Count : 1)
				: ((Cards.Children.Count > 1) ? Cards.Children[0].Width * Cards.Children.Count : 1);

			// Calculate a new spacing that makes the hand fit well
			double newDimension = (requestedDimension > visibleDimension && visibleDimension > Images.Width)
				? (visibleDimension - requestedDimension) / (Cards.Children.Count - 1)
				: 1D;
			// For example, 5 cards 100 wide in 300 of visible width give (300-500)/4 = -50, so
			// each card overlaps the previous by 50 and 5*100+4*(-50)=300 fits. Otherwise spacing
			// is 1.
			if (Math.Abs(newDimension - Cards.Spacing) > 0.01)
			{
				Cards.Spacing = newDimension;
			}
		}

		/// <summary>
		/// Hides the selected cards, or, if none are selected, every card with the given name.
		/// </summary>
		public void HideSelectedCards(string card)
		{
			foreach (var cardView in findSelectedCards(card))
			{
				(cardView as CardView).Hide();
			}
		}

		public void ShowAllCards()
		{
			foreach (var cardView in Cards.Children)
			{
				(cardView as CardView).ShowCardValue();
			}
		}

		public void ClearSelection()
		{
			foreach (var cardView in Cards.Children)
			{
				(cardView as CardView).IsSelected = false;
			}
		}

		public IEnumerable<View> GetSelectedViews()
		{
			return Cards.Children.Where(vw => (vw as CardView).IsSelected);
		}

		public IEnumerable<string> GetSelectedCards()
		{
			return GetSelectedViews().Select(vw => (vw as CardView).Card);
		}

		public string GetSingleSelectedCard()
		{
			var selectedCards = GetSelectedCards();
			// Null for no selection or for more than one selected card.
			if (selectedCards.Count() != 1)
			{
				return null;
			}
			return selectedCards.First();
		}

		/// <summary>
		/// Any selection takes priority over the card name; a null card matches nothing.
		/// </summary>
		private IEnumerable<View> findSelectedCards(string card)
		{
			var selection = GetSelectedViews();
			if (selection.Count() > 0)
			{
				return selection;
			}
			selection = Cards.Children.Where(vw => vw is CardView cardView && (card?.Equals(cardView.Card) ?? false));
			return selection;
		}

		public View FindSelectedViewForCard(string card)
		{
			var firstView = findSelectedCards(card)?.FirstOrDefault();
			if (firstView == null)
			{
				// Falls back to the first child; First throws InvalidOperationException when the
				// list is empty.
				return Cards.Children.First();
			}
			return firstView;
		}

		public View FindNewCardDest()
		{
			var lastCard = Cards.Children.LastOrDefault();
			if (lastCard == null)
			{
				// With no cards, the list itself is the target.
				return this;
			}
			return lastCard;
		}

		public CardView GetCard(int pos)
		{
			return Cards.Children[pos] as CardView;
		}
	}

	public class CardView : ImageButton
	{
		public string Card { get; private set; }
		public bool IsHidden { get { return HiddenCard.Equals(Card); } }

		private bool isSelected;

		public readonly CardsList.SelectionMode Mode;
		/// <summary>
		/// Hidden cards carry this sentinel in place of a real name, which also stops their clicks
		/// from toggling selection.
		/// </summary>
		private readonly string HiddenCard = "$hidden$";

		public CardView(string card, CardsList.SelectionMode mode, bool showValue)
		{
			IsSelected = false;
			Mode = mode;
			IsTabStop = true;
			Clicked += CardView_Clicked;
			HorizontalOptions = LayoutOptions.Center;
			VerticalOptions = LayoutOptions.Center;
			// In None mode the view ignores input entirely.
			InputTransparent = (Mode == CardsList.SelectionMode.None);
			UpdateCard(card, showValue);
		}

		public void RefreshSizeRequest()
		{
			// Height is only requested once Images.Height is positive.
			if (Images.Height > 0)
			{
				HeightRequest = Images.Height;
			}
		}

		public bool IsSelected
		{
			get
			{
				return this.isSelected;
			}
			set
			{
				this.isSelected = value;
				// Selected cards are drawn at 75% size.
				Scale = value ? 0.75 : 1;
			}
		}

		public void ShowCardValue()
		{
			UpdateCard(Card, true);
		}

		/// <summary>
		/// Clears selection on every update, so ShowCardValue also deselects.
		/// </summary>
		public void UpdateCard(string card, bool showCardValue)
		{
			Source = Images.GetResource(showCardValue ? card : Images.BackResourceName);
			Card = card;
			IsSelected = false;
			RefreshSizeRequest();
		}

		public void Hide()
		{
			// The view stays in the layout and keeps its slot with an empty image, so the indices
			// CardClicked reports for the other cards do not shift.
			Source = Images.GetResource("empty");
			Card = HiddenCard;
			BackgroundColor = Color.Transparent;
		}

		private void CardView_Clicked(object sender, EventArgs e)
		{
			// Disabled (face-down) or hidden cards never toggle; Clickable mode only raises the
			// click.
			if (IsEnabled && !IsHidden)
			{
				if (Mode == CardsList.SelectionMode.Single || Mode == CardsList.SelectionMode.Multi)
				{
					IsSelected = !IsSelected;
				}
			}
		}
	}
}
