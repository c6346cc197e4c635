using System.Collections.Generic;
using Xamarin.Forms;
using BoardGames;
using BoardGames.UI;
using TicTacToe.Logic;

namespace TicTacToe.UI
{
    /// <summary>
    /// Page of both Tic-Tac-Toe games: the human taps a free cell on the board on their turn.
    /// </summary>
    public class GamePage : GamePageImpl<Logic.Logic, HandView>
    {
        private TicTacToeTable table;

        public GamePage()
        {
            // Face-down cards show an empty cell; OnNewRound turns every hand face up.
            BoardGames.UI.Images.BackResourceName = Mark.Empty.ToString();
        }

        /// <summary>
        /// The base calls this once the item size is known; the table field is null until then.
        /// </summary>
        protected override View CreateTable()
        {
            table = new TicTacToeTable();

            table.CellClicked += Table_CellClicked;

            return table;
        }

        /// <summary>
        /// Every player's hand shows the mark they place, the computer's too.
        /// </summary>
        public override void OnNewRound()
        {
            base.OnNewRound();

            if (Logic == null)
                return;

            foreach (var player in Settings.Players)
            {
                HandViewByID(player.ID).CardsList.ShowAllCards();
            }
        }

        /// <summary>
        /// The player's mark flies from their hand to the cell; the hand keeps it.
        /// </summary>
        protected override void AddTurnAnimation(ITurn _turn, ICollection<IAnimation> animations)
        {
            var turn = (Turn)_turn;

            animations.Add(new MovingAnimation(MainContent, null, HandViewByID(turn.UserID).CardsList, table.GetCell(turn.Cell), Logic.GetHand(turn.UserID).GetCards()));
        }

        protected override void updateTable()
        {
            base.updateTable();

            if (Logic == null)
                return;

            table.Update(Logic.Board);
        }

        private void Table_CellClicked(object sender, int cell)
        {
            if (!IsHumanTurn())
                return;

            var turn = new Turn(Logic.CurrentHandID, cell);

            if (Logic.CanMakeTurn(turn))
            {
                MakeTurn(turn);
            }
            else
            {
                showInvalidTurnAlert();
            }
        }
    }
}
