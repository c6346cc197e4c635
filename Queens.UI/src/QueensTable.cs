/*
 * Lays out twelve queen slot buttons around a central card strip that shows the last turn. It
 * picks a tall three-column grid or a wide five-column grid from the control's aspect ratio. Size
 * changes build or rebuild the grid and resize its columns, while Update refreshes each slot from
 * the deck and the strip from the turn. Clicks on slots holding a queen are raised again as
 * QueenClicked with the slot index, and clicks on empty slots raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Queens.Logic;
using BoardGames.UI;

namespace Queens.UI
{
	// Compound control
	public class QueensTable : Grid
	{
		/// <summary>
		/// Carries the slot index of a clicked button, raised only when that slot held a queen at
		/// the last Update.
		/// </summary>
		public event EventHandler<int> QueenClicked;
		/// <summary>
		/// Shows the last turn's cards but ignores taps and has no selection, so only queen buttons
		/// react to input.
		/// </summary>
		public CardsList LastTurn = new CardsList() { Mode = CardsList.SelectionMode.None, InputTransparent = true};

		ImageSource backSource;
		ImageSource emptySource;

		/// <summary>
		/// Holds the buttons in index order, and that index is both the deck position passed to
		/// HasQueenAt and the layout position used by getQueenButtonPos.
		/// </summary>
		List<QueenButton> queenButtons = new List<QueenButton>();

		public QueensTable()
		{
			this.backSource = Images.GetResource("queens-back-queen");
			this.emptySource = Images.GetResource("queens-empty");

			this.LastTurn.HorizontalOptions = LayoutOptions.CenterAndExpand;
			this.LastTurn.VerticalOptions = LayoutOptions.CenterAndExpand;

			// Buttons start face down and are placed on the grid only in createGrid, once a size
			// is known.
			for (int i = 0; i < 12; ++i)
			{
				var queenButton = new QueenButton();
				queenButton.Source = this.backSource;
				queenButton.Clicked += this.QueenBtn_Clicked;

				this.queenButtons.Add(queenButton);
			}
			this.SizeChanged += QueensTable_SizeChanged;
		}

		public ImageButton GetQueenButton(int index)
		{
			return this.queenButtons[index];
		}

		bool verticalGridRequired()
		{
			// For example, a width of 300 needs a height above 450.
			return Height > 1.5 * Width;
		}

		bool isCurrentGridVertical()
		{
			// The tall layout has three columns and the wide one five, so the column count tells
			// which grid is built.
			return ColumnDefinitions.Count == 3;
		}

		void createGrid()
		{
			this.ColumnDefinitions.Clear();
			this.RowDefinitions.Clear();
			this.Children.Clear();

			if (verticalGridRequired())
			{
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

				// Each of the four button rows gets at most one card height, shrunk so that four
				// rows plus one card height fit the height and a card fits a third of the width.
				double heightValue = Math.Min(BoardGames.UI.Images.Height, (Height - BoardGames.UI.Images.Height) / 4);
				heightValue = Math.Min(heightValue, BoardGames.UI.Images.HeightFromWidth(Width / 3));
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(heightValue, GridUnitType.Absolute) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(heightValue, GridUnitType.Absolute) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(heightValue, GridUnitType.Absolute) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(heightValue, GridUnitType.Absolute) });
			}
			else
			{
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Auto) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Auto) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Auto) });
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Auto) });

				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
				this.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
			}


			// The definitions above must exist before this loop, because getQueenButtonPos reads
			// them to choose the layout.
			for (int i = 0; i < this.queenButtons.Count; ++i)
			{
				int column, row;
				this.getQueenButtonPos(i, out column, out row);
				this.Children.Add(this.queenButtons[i], column, row);
			}

			if (verticalGridRequired())
			{
				this.Children.Add(LastTurn, 0, 2);
				SetColumnSpan(LastTurn, this.ColumnDefinitions.Count);
			}
			else
			{
				this.Children.Add(LastTurn, 2, 0);
				SetRowSpan(LastTurn, this.RowDefinitions.Count);
			}
		}

		void getQueenButtonPos(int index, out int column, out int row)
		{
			if (isCurrentGridVertical())
			{
				// Three columns of four button rows, with row 2 skipped: index 6 gives row 2,
				// moved to 3, in column 1.
				row = index % (this.RowDefinitions.Count - 1);
				if (row >= 2) row = row + 1; // skip last turn

				column = index / (this.RowDefinitions.Count - 1);
				return;
			}
			// Three rows of four button columns, with column 2 skipped: index 7 gives column 3,
			// moved to 4, in row 1.
			column = index % (this.ColumnDefinitions.Count - 1);
			if (column >= 2) column = column + 1; // skip last turn
			row = index / (this.ColumnDefinitions.Count - 1);
		}

		private void QueensTable_SizeChanged(object sender, EventArgs e)
		{
			// No grid is built until the control is wider than one card, and after that it is
			// rebuilt only when it is empty or the needed orientation changes.
			if (Width > BoardGames.UI.Images.Width)
			{
				if (Children.Count == 0 || isCurrentGridVertical() != verticalGridRequired())
				{
					createGrid();
				}
			}

			// With no grid yet (the control is still no wider than a card) there are no columns to
			// size.
			if (ColumnDefinitions.Count > 0 && !isCurrentGridVertical())
			{
				// Above six card widths, the four side columns are fixed at one card each and
				// LastTurn takes the rest. Narrower, the columns share width 1:1:2:1:1 and
				// LastTurn requests two fifths of the width.
				if (Width > BoardGames.UI.Images.Width * 6)
				{
					this.ColumnDefinitions[0].Width = this.ColumnDefinitions[1].Width =
						this.ColumnDefinitions[3].Width = this.ColumnDefinitions[4].Width = new GridLength(BoardGames.UI.Images.Width, GridUnitType.Absolute);
					this.ColumnDefinitions[2].Width = new GridLength(1.0, GridUnitType.Star);
					this.LastTurn.WidthRequest = Width - 4 * BoardGames.UI.Images.Width;
				}
				else
				{
					this.ColumnDefinitions[0].Width = this.ColumnDefinitions[1].Width =
						this.ColumnDefinitions[3].Width = this.ColumnDefinitions[4].Width = new GridLength(1.0, GridUnitType.Star);
					this.ColumnDefinitions[2].Width = new GridLength(2.0, GridUnitType.Star);
					this.LastTurn.WidthRequest = 2 * Width / 5;
				}
			}
		}

		void QueenBtn_Clicked(object sender, EventArgs e)
		{
			var btn = sender as QueenButton;
			if (btn.Pos != null)
				this.QueenClicked?.Invoke(this, btn.Pos.Value);
		}

		public void Update(Deck deck, Turn turn)
		{
			this.updateGrid(deck);
			this.setLastTurn(turn);
		}

		private void updateGrid(Deck deck)
		{
			for (int i = 0; i < this.queenButtons.Count; ++i)
			{
				QueenButton button = this.queenButtons[i];
				// A null Pos marks an empty slot, so QueenBtn_Clicked drops clicks on it.
				button.Pos = deck.HasQueenAt(i) ? i : (int?)null;
				this.queenButtons[i].Source = deck.HasQueenAt(i) ? this.backSource : this.emptySource;
			}
		}

		static IEnumerable<string> getSortedCards(Turn turn)
		{
			(IEnumerable<CardValue> left, IEnumerable<CardValue> right) = Turn.SplitToEquation(turn.Cards);
			// When both sides split, the cards are shown as the left side, an empty-card image as
			// separator, then the right side; otherwise they keep GetCards order.
			if (left != null && right != null)
			{
				var result = new List<string>();
				result.AddRange(left.Select(item => item.ToString()));
				result.Add("queens-empty");
				result.AddRange(right.Select(item => item.ToString()));
				return result;
			}
			else return turn.GetCards();
		}

		private void setLastTurn(Turn turn)
		{
			if (turn == null)
			{
				// With no turn, the strip shows a single empty-card image.
				this.LastTurn.SetCards(new List<string> { "queens-empty" });
				return;
			}

			this.LastTurn.SetCards(getSortedCards(turn).ToList());
		}
	}
}
