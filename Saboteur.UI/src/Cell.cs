/*
 * An image button that keeps the board column and row it was created for; both are fixed after
 * construction.
 */
using Xamarin.Forms;

namespace Saboteur.UI
{
    internal class Cell : ImageButton
    {
        public int Row { get; private set; }
        public int Column { get; private set; }

        public Cell(int column, int row)
        {
            Row = row;
            Column = column;
        }
    }
}
