using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BoardGames.UI;
using TicTacToe.Logic;

namespace TicTacToe.UI
{
    /// <summary>
    /// The 3×3 board: one card view per cell, showing the mark it holds, numbered row by row from
    /// 0 to 8 as in the logic.
    /// </summary>
    public class TicTacToeTable : Grid
    {
        public event EventHandler<int> CellClicked;

        private List<CardView> cells = new List<CardView>();

        /// <summary>
        /// Cells are square, one card height wide, so the page must have set the item size first.
        /// </summary>
        public TicTacToeTable()
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;

            for (int i = 0; i < 9; ++i)
            {
                var cell = new CardView(Mark.Empty.ToString(), CardsList.SelectionMode.Clickable, true)
                {
                    WidthRequest = BoardGames.UI.Images.Height,
                    HeightRequest = BoardGames.UI.Images.Height,
                };
                int pos = i;
                cell.Clicked += (sender, args) => { CellClicked?.Invoke(this, pos); };
                cells.Add(cell);
                Children.Add(cell, i % 3, i / 3);
            }
        }

        public CardView GetCell(int pos) => cells[pos];

        public void Update(Mark[] board)
        {
            for (int i = 0; i < cells.Count; ++i)
            {
                cells[i].UpdateCard(board[i].ToString(), true);
            }
        }
    }
}
