using System;
using System.Collections.Generic;
using Xamarin.Forms;
using TicTacToe.Logic;

namespace TicTacToe.UI
{
    /// <summary>
    /// The 3×3 board: one button per cell, numbered row by row from 0 to 8 as in the logic.
    /// </summary>
    public class TicTacToeTable : Grid
    {
        public event EventHandler<int> CellClicked;

        private List<ImageButton> cells = new List<ImageButton>();

        /// <summary>
        /// Cells are square, one card height wide, so the page must have set the item size first.
        /// </summary>
        public TicTacToeTable()
        {
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;

            for (int i = 0; i < 9; ++i)
            {
                var cell = new ImageButton
                {
                    Source = Images.GetResource(Mark.Empty),
                    WidthRequest = BoardGames.UI.Images.Height,
                    HeightRequest = BoardGames.UI.Images.Height,
                };
                int pos = i;
                cell.Clicked += (sender, args) => { CellClicked?.Invoke(this, pos); };
                cells.Add(cell);
                Children.Add(cell, i % 3, i / 3);
            }
        }

        public ImageButton GetCell(int pos) => cells[pos];

        public void Update(Mark[] board)
        {
            for (int i = 0; i < cells.Count; ++i)
            {
                cells[i].Source = Images.GetResource(board[i]);
            }
        }
    }
}
