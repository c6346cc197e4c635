/*
 * Runs the Saboteur game screen on top of the shared game page. It places the player hands around
 * a central board table, redraws the board and each hand's role and instruments from the logic,
 * and turns the human's taps into turns. A board card needs two taps on the same cell: the first
 * shows the selected card flashing there as a preview, and the second builds the turn and checks
 * it. The deck button and the hand views take cards that are not placed on the board. selectedCell
 * is shared by the click handlers and the flashing methods, and stopFlashing and AfterTurn clear
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Saboteur.Logic;
using BoardGames;
using BoardGames.UI;

namespace Saboteur.UI
{
	public class GamePage : BoardGames.UI.GamePageImpl<Saboteur.Logic.Logic, HandView>
	{
		/// <summary>
		/// The cell tapped once while a board card was selected; a second tap on this same cell
		/// commits the turn. It is null while no preview is shown.
		/// </summary>
		private Cell selectedCell;

		/// <summary>
		/// Room added beside the card width in each side column that holds a hand view; CreateTable
		/// subtracts it too when it fits the board.
		/// </summary>
		private const double handViewHorizontalMargin = 40;

		private SaboteurTable table = new SaboteurTable();

		public GamePage() : base()
		{
			// getAnimationCards uses this name to show an opponent's untargeted card face down.
			BoardGames.UI.Images.BackResourceName = "back-tools";
		}

		public override void OnStartingGame(BoardGames.Engine newEngine)
		{
			base.OnStartingGame(newEngine);
			// The page was left before its game started.
			if (Settings == null)
				return;

			// One recognizer is shared by every hand view; HandTap_Tapped reads the tapped
			// HandView from the sender.
			TapGestureRecognizer handViewTapRecognizer = new TapGestureRecognizer();
			handViewTapRecognizer.Tapped += HandTap_Tapped;

			foreach(BoardGames.GameSettings.Player player in Settings.Players)
			{
				HandView handView = HandViewByID(player.ID);
				// Only the human's hand refreshes the preview when the selection or rotation
				// changes; opponents' card lists take no selection and no input.
				if (player.ID == HumanPlayerID)
				{
					handView.RotateSw.Toggled += (object sender, EventArgs args) => { updateFlashingElement(); };
					handView.CardsList.CardClicked += (object sender, int args) => { updateFlashingElement(); };
				}
				else
				{
					handView.CardsList.Mode = CardsList.SelectionMode.None;
					handView.CardsList.InputTransparent = true;
				}

				handView.GestureRecognizers.Add(handViewTapRecognizer);
			}

			// Так как может быть установлен случайный фон, нельзя использовать столбцы/строки таблицы Table как часть основной сетки
			// Кроме того, таблица Table может иметь отрицательные координаты, и проще использовать отдельные
			// элементы для таблицы и игроков игры, чем использовать (0,0) в качестве исходной точки всех элементов.
			MainLayout.RowDefinitions[0].Height = new GridLength(1.5 * BoardGames.UI.Images.Height, GridUnitType.Absolute);
			MainLayout.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
			// The top and bottom rows are each one and a half card heights.
			MainLayout.RowDefinitions[2].Height = new GridLength(1.5 * BoardGames.UI.Images.Height, GridUnitType.Absolute);
			// The side columns are one card wide plus the margin, and the board gets the
			// star-sized middle.
			MainLayout.ColumnDefinitions[0].Width = new GridLength(BoardGames.UI.Images.Width + handViewHorizontalMargin, GridUnitType.Absolute);
			MainLayout.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
			MainLayout.ColumnDefinitions[2].Width = new GridLength(BoardGames.UI.Images.Width + handViewHorizontalMargin, GridUnitType.Absolute);
			MainLayout.ColumnSpacing = MainLayout.RowSpacing = 0;
		}

		protected override View CreateTable()
		{
			// The card size follows the page height and must be set before the scale below reads
			// Images.Width and Images.Height.
			BoardGames.UI.Images.SetItemSize(Height / 8, 30.0 / 43);
			table.DeckBtn.Clicked += Deck_Clicked;

			PinchGestureRecognizer pinchRecognizer = new PinchGestureRecognizer();
			pinchRecognizer.PinchUpdated += Table_PinchUpdated;
			table.GestureRecognizers.Add(pinchRecognizer);

			table.AddCellClickedHandler(BoardCell_Clicked);

			// Fits a 9 by 9 cell area into the space left by both hand columns and two card
			// heights, takes the smaller scale, and never goes below 0.75. For example, with a
			// page of 1200 by 800, a card of 70 by 100 and a margin of 40: width gives 980/630 ≈
			// 1.56, height gives 600/900 ≈ 0.67, so the scale is clamped to 0.75.
			double widthScale = (Width - 2 * (BoardGames.UI.Images.Width + handViewHorizontalMargin)) / (9 * BoardGames.UI.Images.Width);
			double heightScale = (Height - 2 * BoardGames.UI.Images.Height) / (9 * BoardGames.UI.Images.Height);
			table.SetCellScale(Math.Max(0.75, Math.Min(widthScale, heightScale)));
			return table;
		}

		public override void OnNewRound()
		{
			base.OnNewRound();
			if (Logic == null)
			{
				return;
			}

			foreach (BoardGames.GameSettings.Player player in Settings.Players)
			{
				HandView handView = HandViewByID(player.ID);
				if (HumanPlayerID == player.ID)
				{
					// Only the human gets the start-of-round message, looked up as "StartRound."
					// followed by their role name.
					handView.ShowInfo(StringResources.ResourceManager.GetString("StartRound." + Logic.GetRoleById(player.ID).ToString()));
				}

				handView.RotateSw.IsToggled = false;
				handView.RotateSw.IsVisible = player.ID == HumanPlayerID;
				// With no human player every role shows; otherwise only the human's own role
				// shows.
				handView.RoleImg.IsVisible = HumanPlayerID == null || player.ID == HumanPlayerID;
				handView.RotateSw.IsEnabled = player.ID == HumanPlayerID;
			}
		}

		private void Table_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			// A pinch is only logged; the table scale stays as it is.
			TraceExt.WriteLine($"Status={e.Status}, ScaleOrigin={e.ScaleOrigin}, Scale={e.Scale:F2}");
		}

		protected override void updateTable()
		{
			// An ended round's logic is gone (the score panel shown again from the trophy): the
			// board stays as it is.
			if (Logic == null)
			{
				return;
			}

			foreach (Cell cell in table.GetCells())
			{
				CardValue cardOnTable = Logic.GetBoardCard(cell.Column, cell.Row);
				if (cardOnTable == null)
				{
					cell.Source = Images.GetResource("empty");
				}
				else if (cardOnTable.GetCardSuit() == CardSuit.Finish)
				{
					// A finish card shows its face once the round has a winner or a path reaches
					// that cell; until then it shows "finish-back".
					cell.Source = Logic.WinnerID.HasValue || Logic.FinishCellHasPath(cell.Column, cell.Row) ? Images.GetResource(cardOnTable) : Images.GetResource("finish-back");
				}
				else
				{
					cell.Source = Images.GetResource(cardOnTable);
				}
			}

			foreach (BoardGames.GameSettings.Player player in Settings.Players)
			{
				HandView handView = HandViewByID(player.ID);
				handView.RotateSw.IsToggled = false;
				// The name takes the saboteur colour only where the role may be seen, which is the
				// same rule as the role image.
				handView.SetRole(Logic.GetRoleById(player.ID), HumanPlayerID == null || player.ID == HumanPlayerID);
				handView.SetInstruments(Logic.GetInstrumentsById(player.ID));
			}
		}

		protected override void showFinishRoundPanel(bool show)
		{
			base.showFinishRoundPanel(show);
			// Once there is a winner, every role and saboteur name is revealed.
			if (show && Logic?.WinnerID != null)
			{
				foreach (BoardGames.GameSettings.Player player in Settings.Players)
				{
					HandView handView = HandViewByID(player.ID);
					HandViewByID(player.ID).RoleImg.IsVisible = true;
					handView.SetRole(Logic.GetRoleById(player.ID), true);
				}
			}
		}

		protected override void AddTurnAnimation(ITurn _turn, ICollection<IAnimation> animations)
		{
			Turn turn = (Turn)_turn;
			HandView handView = HandViewByID(turn.UserID);
			// The source card is found in the player's card list by the turn card's text form.
			View srcView = HandViewByID(turn.UserID).CardsList.FindSelectedViewForCard(turn.Card.ToString());
			View dstView = getAnimationDst(turn);
			MovingAnimation va = new MovingAnimation(MainContent, handView.CardsList, srcView, dstView, getAnimationCards(turn));
			animations.Add(va);
			// Row -1 marks a turn not aimed at a board cell, so the extra flash only runs for a
			// map played on the board by the human.
			if (turn.Card.Action == BoardAction.Map && turn.UserID == HumanPlayerID && turn.Row != -1)
			{
				CardValue cardOnBoard = Logic.GetBoardCard(turn.Column, turn.Row);
				FlashingAnimation animation = new FlashingAnimation(MainContent, table.FindCell(turn.Column, turn.Row), cardOnBoard.ToString());
				animations.Add(animation);
			}
		}

		private IEnumerable<string> getAnimationCards(Turn turn)
		{
			// An opponent's turn that has no board cell and no target hand animates a card back,
			// so the human does not see that card; with no human player, every card is shown.
			if (HumanPlayerID != null && turn.UserID != HumanPlayerID && turn.Row == -1 && turn.TargetUserID == -1)
				return new string[] { BoardGames.UI.Images.BackResourceName };
			return turn.GetCards();
		}

		private View getAnimationDst(Turn turn)
		{
			// The destination is the board cell if the turn has a row, the other player's hand if
			// another player is targeted, and otherwise the deck button, which includes a turn
			// aimed at the player's own hand.
			if (turn.Row != -1)
			{
				return table.FindCell(turn.Column, turn.Row);
			}
			if (turn.TargetUserID != -1 && turn.TargetUserID != turn.UserID)
			{
				return HandViewByID(turn.TargetUserID);
			}
			return table.DeckBtn;
		}

		private CardValue getSingleSelectedCard()
		{
			string cardName = HumanPlayerHandView.CardsList.GetSingleSelectedCard();
			// Null unless the list gives a single selected card.
			if (cardName == null)
				return null;
			CardValue card = new CardValue();
			card.Parse(cardName);
			return card;
		}

		private void Deck_Clicked(object sender, EventArgs e)
		{
			if (!IsHumanTurn())
			{
				return;
			}
			CardValue card = getSingleSelectedCard();
			if (card == null)
			{
				showInvalidTurnAlert();
			}
			else if (card.GetCardSuit() == CardSuit.Repair)
			{
				MakeTurn(new Turn(Logic.CurrentHandID, card, Logic.CurrentHandID));
			}
			else
			{
				MakeTurn(new Turn(Logic.CurrentHandID, card));
			}
		}

		public override void AfterTurn(ITurn turn)
		{
			base.AfterTurn(turn);
			// Drops the preview cell so the next cell tap starts a new preview.
			selectedCell = null;
		}

		private void BoardCell_Clicked(object sender, EventArgs e)
		{
			if (!IsHumanTurn())
			{
				return;
			}

			CardValue card = getSingleSelectedCard();
			// With no card, or a card that cannot go on the board, the preview is cancelled.
			if (card == null || !card.IsBoardCard)
			{
				stopFlashing();
				return;
			}

			Cell cell = (Cell)sender;
			// A tap on a new cell only moves the preview there and plays nothing.
			if (selectedCell != cell)
			{
				startFlashing(cell);
				return;
			}
			// второй клик на выбранной ячейке
			stopFlashing();
			// Any instrument missing from All blocks every board card, before the turn is
			// built or checked.
			if (Logic.GetInstrumentsById(Logic.CurrentHandID) != Instrument.All)
			{
				showInfo(StringResources.BrokenInstrument);
				return;
			}
			// Rotation comes from the switch as it stands at the second tap.
			Turn turn = new Turn(Logic.CurrentHandID, card, cell.Column, cell.Row, HumanPlayerHandView.RotateSw.IsToggled);
			if (Logic.CanMakeTurn(turn))
			{
				MakeTurn(turn);
			}
			else
			{
				showInvalidTurnAlert();
			}
		}

		private void HandTap_Tapped(object sender, EventArgs e)
		{
			if (!IsHumanTurn())
			{
				return;
			}

			CardValue card = getSingleSelectedCard();
			// Only repair and sabotage cards can be played on a hand; any other card just cancels the cell
			// preview.
			if (card == null || (card.GetCardSuit() != CardSuit.Repair && card.GetCardSuit() != CardSuit.Sabotage))
			{
				stopFlashing();
				return;
			}

			HandView handView = (HandView)sender;
			// The target is the tapped hand, which may be the current player's own.
			Turn turn = new Turn(Logic.CurrentHandID, card, handView.ID);
			if (Logic.CanMakeTurn(turn))
			{
				MakeTurn(turn);
			}
			else
			{
				showInvalidTurnAlert();
			}
		}

		protected override void stopFlashing()
		{
			base.stopFlashing();
			// After this, the next cell tap counts as a first tap again.
			selectedCell = null;
		}

		private void startFlashing(Cell cell)
		{
			// Set after the base call, whose stopFlashing forgets the chosen cell.
			base.startFlashing(new Image(), cell);
			selectedCell = cell;
			// Fills the new flashing image with the selected card straight away.
			updateFlashingElement();
		}

		private void updateFlashingElement()
		{
			CardValue card = getSingleSelectedCard();
			// Nothing to draw while no preview is active or the selected card cannot go on the
			// board.
			if (flashingElement == null || card == null || !card.IsBoardCard)
			{
				return;
			}

			Image image = (Image)flashingElement;
			image.Source = Images.GetResource(card);
			// Uses the same 180-degree rule as the hand view's setRotation, so the preview matches
			// the rotated card.
			image.Rotation = HumanPlayerHandView.RotateSw.IsToggled ? 180 : 0;
		}
	}
}
