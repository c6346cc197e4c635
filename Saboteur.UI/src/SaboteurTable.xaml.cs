/*
 * Shows the game board as a scrollable grid of Cell buttons, one for each board column and row,
 * plus a deck button. The constructor builds the grid with placeholder sizes. SetCellScale later
 * sets the real sizes from the shared image dimensions. The first size change that finds the
 * layout ready and not yet scrolled centres the view on row 6. Other code reaches the cells
 * through FindCell, GetCells and AddCellClickedHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Saboteur.Logic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Saboteur.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaboteurTable : ContentView
    {
        public SaboteurTable()
        {
            InitializeComponent();
            DeckBtn.Source = Images.GetResource("saboteur-deck");
            // Sizes of 1 are placeholders until SetCellScale runs.
            for (int i = 0; i < Board.ColumnsCount; ++i)
                TableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
            for (int i = 0; i < Board.RowsCount; ++i)
                TableGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
            for (int i = 0; i < Board.ColumnsCount; ++i)
                for (int j = 0; j < Board.RowsCount; ++j)
                {
                    // i is the column and j the row, which matches both Cell(column, row) and
                    // Children.Add(view, left, top).
                    Cell cell = new Cell(i,j)
                    {
                        Source = Images.GetResource("empty")
                    };
                    TableGrid.Children.Add(cell, i, j);
                }
            Scroller.SizeChanged += SaboteurTable_SizeChanged;
        }

        private void SaboteurTable_SizeChanged(object sender, EventArgs e)
        {
            // Runs only while the scroller is still at its origin, so a user who has scrolled away
            // is not pulled back on resize.
            if (Scroller.Width > 0 && FindCell(0, 0).Width > 0 && Scroller.ScrollX == 0 && Scroller.ScrollY == 0)
                scrollToInitialCells();
        }

        /// <summary>
        /// First throws if no cell has these coordinates, so callers must stay inside the board.
        /// </summary>
        internal Cell FindCell(int column, int row) =>
            TableGrid.Children.First(child => child is Cell cell && cell.Row == row && cell.Column == column) as Cell;
        
        internal void AddCellClickedHandler(EventHandler handler)
        {
            foreach (View child in TableGrid.Children)
                ((Cell)child).Clicked += handler;
        }

        internal void SetCellScale(double scale)
        {
            double w = BoardGames.UI.Images.Width * scale;
            double h = BoardGames.UI.Images.Height * scale;

            foreach (RowDefinition rd in TableGrid.RowDefinitions)
                rd.Height = new GridLength(h);
            foreach (ColumnDefinition cd in TableGrid.ColumnDefinitions)
                cd.Width = new GridLength(w);
            foreach (View child in TableGrid.Children)
            {
                VisualElement cell = (Cell)child;
                cell.WidthRequest = w;
                cell.HeightRequest = h;
            }
        }

        private void scrollToInitialCells()
        {
            Cell c = FindCell(0, 6);
            // For example, cell Y 600, height 100 and viewport height 400 give 450, which puts the
            // cell's middle at the viewport's middle. The scroll task is not awaited.
            Scroller.ScrollToAsync(0, c.Y + c.Height / 2 - Scroller.Height / 2, false);
        }

        internal IEnumerable<Cell> GetCells() =>
            TableGrid.Children.Cast<Cell>();
    }
}
